/*
 * Keeps a running list of nearby Bluetooth devices by starting a new asynchronous discovery each
 * time the previous one completes, for as long as the monitor is running. Progress and completion
 * events record the latest UTC time each device address was seen. Devices returns the addresses
 * seen within the last minute. Resume starts the loop and Stop ends it after the current pass;
 * both switch an interlocked int so calls from different threads agree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

using NLog;

namespace UI.Core.DiscoveringServices.Bluetooth
{
    public sealed class BluetoothDeviceMonitor
    {
        private const int STATE_RUNNING = 1;
        private const int STATE_STOPPED = 0;

        private const int DeviceServiceClass = 776;

        private readonly BluetoothComponent _component;
        /// <summary>
        /// Maps each address to its last-seen UTC time, compared case-insensitively. It is shared
        /// between the discovery callbacks and Devices, so every access takes a lock on it. Entries
        /// are only added or updated, never removed, and age filtering happens in Devices.
        /// </summary>
        private readonly Dictionary<string, DateTime> _entries = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private readonly Stopwatch _stopwatch = new Stopwatch();

        /// <summary>
        /// Starts at 0, which is STATE_STOPPED, so a new monitor does nothing until the first
        /// Resume.
        /// </summary>
        private int _state;

        public BluetoothDeviceMonitor()
        {
            _component = new BluetoothComponent();
            _component.DiscoverDevicesProgress += OnDiscoverDevicesProgress;
            _component.DiscoverDevicesComplete += OnDiscoverDevicesComplete;
            _component.Disposed += OnDisposed;
        }

        public void Stop()
        {
            // A discovery already in flight is not cancelled. When it finishes, Completed sees the
            // stopped state and does not start another pass.
            if (Interlocked.Exchange(ref _state, STATE_STOPPED) == STATE_RUNNING)
            {
                Log.Info("Stopping ...");
            }
        }

        public void Resume()
        {
            // Discovery starts only on a stopped-to-running transition, so repeated Resume calls
            // do not start parallel passes.
            if (Interlocked.CompareExchange(ref _state, STATE_RUNNING, STATE_STOPPED) == STATE_STOPPED)
            {
                Log.Info("Resuming ...");
                StartAsync();
            }
        }

        public HashSet<string> Devices()
        {
            // For example, at 12:00:30 UTC the cutoff is 11:59:30. A device last seen at 11:59:20
            // is skipped, and one seen at exactly 11:59:30 is kept.
            var maxLastSeen = DateTime.UtcNow.AddMinutes(-1.0);

            lock (_entries)
            {
                var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (var entry in _entries)
                {
                    var key = entry.Key;
                    var date = entry.Value;

                    if (maxLastSeen > date)
                    {
                        continue;
                    }

                    result.Add(key);
                }

                return result;
            }
        }

        private void StartAsync()
        {
            _stopwatch.Restart();
            // The monitor itself is passed as the user state. The static handlers cast it back
            // from e.UserState to reach this instance.
            _component.DiscoverDevicesAsync(255, true, false, false, true, this);
        }

        private static void OnDiscoverDevicesProgress(object sender, DiscoverDevicesEventArgs e)
        {
            var error = e.Error;

            if (error != null)
            {
                ((BluetoothDeviceMonitor)e.UserState).Error(error);
                return;
            }

            ((BluetoothDeviceMonitor)e.UserState).Update(e.Devices);
        }

        private static void OnDiscoverDevicesComplete(object sender, DiscoverDevicesEventArgs e)
        {
            var error = e.Error;

            if (error != null)
            {
                ((BluetoothDeviceMonitor)e.UserState).Error(error);
            }
            else
            {
                ((BluetoothDeviceMonitor)e.UserState).Update(e.Devices);
            }

            ((BluetoothDeviceMonitor)e.UserState).Completed();
        }

        private static void OnDisposed(object sender, EventArgs e)
        {
            Log.Warn("Disposed");
        }

        private void Update(BluetoothDeviceInfo[] devices)
        {
            if (devices == null || devices.Length == 0)
            {
                return;
            }

            var now = DateTime.UtcNow;
            // Keeps only authenticated devices whose service class equals DeviceServiceClass. A
            // LastSeen of DateTime.MinValue is replaced with the current time, and other values
            // are treated as local time and converted to UTC. When an address appears more than
            // once, the latest time is kept.
            var bag = devices
                .Where(x => x.Authenticated)
                .Where(x => (int)x.ClassOfDevice.Service == DeviceServiceClass)
                .GroupBy(x => x.DeviceAddress.ToString(), x => x.LastSeen == DateTime.MinValue ? now : DateTime.SpecifyKind(x.LastSeen, DateTimeKind.Local).ToUniversalTime())
                .ToDictionary(x => x.Key, x => x.Max());

            if (bag.Count == 0)
            {
                return;
            }

            lock (_entries)
            {
                foreach (var device in bag)
                {
                    _entries[device.Key] = device.Value;
                }
            }

            Log.Info($"[{_stopwatch.Elapsed}] Devices: \n{string.Join("\n", bag.Select(e => $"  * {e.Key}: {e.Value:O}"))}");
        }

        private void Error(Exception error)
        {
            Log.Error("Error", error);
        }

        private void Completed()
        {
            // Comparing against RUNNING and writing the same value acts as an atomic read of the
            // state, so the loop restarts only while the monitor is running.
            if (Interlocked.CompareExchange(ref _state, STATE_RUNNING, STATE_RUNNING) == STATE_RUNNING)
            {
                StartAsync();
            }
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
    }
}
