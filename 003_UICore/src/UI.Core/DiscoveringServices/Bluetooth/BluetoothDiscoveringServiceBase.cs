/*
 * Provides Bluetooth discovery for the discovering service. When the radio is supported, it owns a
 * BluetoothDeviceMonitor, starts and stops it along with the service, and answers device-list
 * requests with the monitor's recent addresses. Without radio support the list is always empty.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using InTheHand.Net.Bluetooth;

using NLog;

namespace UI.Core.DiscoveringServices.Bluetooth
{
    public sealed class BluetoothDiscoveringServiceBase : DiscoveringServiceBase
    {
        private readonly BluetoothDeviceMonitor _monitor;

        private bool? _isEnabled;

        public BluetoothDiscoveringServiceBase()
            : base(SerialPortWrapper.ConnectionType.Bluetooth)
        {
            _monitor = IsEnabled() ? new BluetoothDeviceMonitor() : null;
        }

        protected override bool IsEnabled()
        {
            // The support check runs once and its result is cached in _isEnabled, even when the
            // result is false.
            return _isEnabled ?? (_isEnabled = IsEnabledCore()) == true;
        }

        private bool IsEnabledCore()
        {
            try
            {
                return BluetoothRadio.IsSupported;
            }
            catch (Exception error)
            {
                Log.Error(error, "BluetoothDiscoveringService");

                return false;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (_monitor != null)
            {
                _monitor.Resume();
            }
        }

        protected override void OnStop()
        {
            if (_monitor != null)
            {
                _monitor.Stop();
            }

            base.OnStop();
        }

        protected override Task<HashSet<string>> DiscoverDeviceListCore(CancellationToken cancellationToken)
        {
            // Runs the snapshot on a task through TaskEx.Run with the caller's token. No new scan
            // happens here; it only reads what the monitor has already collected.
            return TaskEx.Run(() => DiscoverDeviceList(), cancellationToken);
        }

        private HashSet<string> DiscoverDeviceList()
        {
            return _monitor != null
                ? _monitor.Devices()
                : new HashSet<string>();
        }
    }
}
