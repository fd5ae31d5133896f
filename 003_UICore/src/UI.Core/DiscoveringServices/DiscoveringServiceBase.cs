/*
 * Runs a repeating scan for device addresses of one connection type and reports changes through
 * the shared Messenger. A Run message starts InfiniteDiscovering. Each pass calls the subclass's
 * DiscoverDeviceListCore and compares the result with _activeAddresses. It sends PortState.Removed
 * for addresses that are gone and PortState.Arrived for each new one, one at a time. Each Arrived
 * check waits until an OkPortEventArgs or InvalidPortEventArgs for this connection type comes
 * back, and only an OK report puts an address into _activeAddresses. A Stop message cancels the
 * token, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UI.Core.DiscoveringServices.Events;
using UI.Core.Helpers;
using NLog;
using SerialPortWrapper;
using System.Threading;
using System.Threading.Tasks;
using UI.Core.EventMessenger;

namespace UI.Core.DiscoveringServices
{
    public abstract class DiscoveringServiceBase
    {
        protected readonly Logger Log;

        /// <summary>
        /// Handlers are registered under the concrete runtime type. When this constructor runs off
        /// the dispatcher thread, the subscriptions are only queued and take effect later.
        /// </summary>
        protected DiscoveringServiceBase(ConnectionType connectionType)
        {
            _connectionType = connectionType;

            Log = LogManager.GetCurrentClassLogger();

            var discoveringServiceType = GetType();

            Messenger.Instance.Subscribe<DiscoveringServiceStateEventArgs>(
                discoveringServiceType,
                OnDiscoveringServiceStateChanged);

            Messenger.Instance.Subscribe<OkPortEventArgs>(
                discoveringServiceType,
                OnOkAddress);

            Messenger.Instance.Subscribe<InvalidPortEventArgs>(
                discoveringServiceType,
                OnInvalidAddress);
        }

        protected virtual bool IsEnabled() => true;

        readonly ConnectionType _connectionType;

        /// <summary>
        /// Holds only addresses confirmed by an OK report. It is locked on every access because the
        /// scan loop can continue on pool threads after its ConfigureAwait(false) awaits, while
        /// report handlers run on the dispatcher thread.
        /// </summary>
        private readonly HashSet<string> _activeAddresses = new();

        /// <summary>
        /// Non-null while a scan started by Run is active. Run installs a source only when this is
        /// null, and Stop swaps it out.
        /// </summary>
        private CancellationTokenSource? _cancellationTokenSource;


        private readonly AsyncSemaphore _semaphore = new();


        /// <summary>
        /// The awaited loop keeps this handler pending for the whole scan. If the field is already
        /// set, the CompareExchange fails and the fresh source is dropped, so a second Run does
        /// nothing.
        /// </summary>
        private async void OnDiscoveringServiceStateChanged(DiscoveringServiceStateEventArgs e)
        {
            switch (e.State)
            {
                case DiscoveringServiceState.Run:
                {
                    if (!IsEnabled())
                    {
                        Log.Warn($"{_connectionType} connection is disabled");
                        return;
                    }

                    var cancellationTokenSource = new CancellationTokenSource();
                    if (Interlocked.CompareExchange(ref _cancellationTokenSource, cancellationTokenSource, null) == null)
                    {
                        try
                        {
                            await InfiniteDiscovering(cancellationTokenSource.Token);
                        }
                        catch (Exception ex)
                        {
                            Log.Error(nameof(OnDiscoveringServiceStateChanged) + "(...)", ex);
                            // Clears the field only if it still holds this run's source, so a
                            // later Run can start after a failed scan.
                            Interlocked.CompareExchange(ref _cancellationTokenSource, null, cancellationTokenSource);
                        }
                    }
                }
                    break;
                case DiscoveringServiceState.Stop:
                    // Exchange takes the source and nulls the field in one step, so two Stop
                    // messages cancel at most once.
                    var cts = Interlocked.Exchange(ref _cancellationTokenSource, null);

                    if (cts != null)
                        cts.Cancel();
                    break;
            }
        }

        protected abstract Task<HashSet<string>> DiscoverDeviceListCore(CancellationToken cancellationToken);

        private async Task<HashSet<string>> DiscoverDeviceList(CancellationToken cancellationToken)
        {
            var stopwatch = Stopwatch.StartNew();

            int count = -1;
            
            try
            {
                var result = await DiscoverDeviceListCore(cancellationToken).ConfigureAwait(false);
                count = result.Count;
                return result;
            }
            finally
            {
                stopwatch.Stop();
                Log.Info($"[{stopwatch.Elapsed}] Discovered {count} devices.");
            }
        }


        private async Task InfiniteDiscovering(CancellationToken cancellationToken)
        {
            if (!_semaphore.TryWait())
            {
                Log.Warn($"{nameof(InfiniteDiscovering)} already running.");
                return;
            }

            try
            {
                // If Stop came before the loop started, OnStart is skipped here. The finally still
                // runs OnStop and releases the semaphore.
                cancellationToken.ThrowIfCancellationRequested();

                OnStart();

                while (!cancellationToken.IsCancellationRequested)
                {
                    var newAddresses = await DiscoverDeviceList(cancellationToken).ConfigureAwait(false);

                    cancellationToken.ThrowIfCancellationRequested();

                    var removedAddresses = new HashSet<string>();
                    var addedAddresses = new HashSet<string>();

                    // Example: active {COM3, COM4} and new {COM4, COM5} give removed {COM3} and
                    // added {COM5}. COM3 leaves the set now, but COM5 joins only when an OK report
                    // arrives. An address that failed its check stays outside the set, so it is
                    // added and checked again on every pass.
                    lock (_activeAddresses)
                    {
                        removedAddresses.UnionWith(_activeAddresses.Except(newAddresses));
                        addedAddresses.UnionWith(newAddresses.Except(_activeAddresses));
                        _activeAddresses.ExceptWith(removedAddresses);
                    }

                    foreach (string removedAddress in removedAddresses)
                    {
                        Messenger.Instance.Send(new PortChangedEventArgs(removedAddress,
                            PortState.Removed, _connectionType));
                        Log.Debug($"Address {removedAddress} removed");
                    }

                    foreach (string address in addedAddresses)
                    {
                        await CheckDeviceAsync(address).ConfigureAwait(false);
                    }

                    await TaskEx.Delay(5000, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation is the normal way the loop ends, so it is not rethrown. Other
                // exceptions reach the Run handler's catch.
                Log.Debug("Device scan was cancelled.");
            }
            finally
            {
                OnStop();
                _semaphore.Release();
                Log.Debug("Device scan was completed.");
            }
        }

        protected virtual void OnStart()
        {
            Messenger.Instance.Send(new DiscoveringEventArgs(_connectionType, DiscoveringState.Running));
        }

        protected virtual void OnStop()
        {
            Messenger.Instance.Send(new DiscoveringEventArgs(_connectionType, DiscoveringState.Stopped));
        }

        /// <summary>
        /// CheckDeviceAsync sets this for the pending check. The next OK or Invalid report for this
        /// connection type completes it, whatever port name that report carries.
        /// </summary>
        private TaskCompletionSource<bool>? _deviceCheckCompletionSource;


        private async Task CheckDeviceAsync(string device)
        {
            var stopwatch = Stopwatch.StartNew();

            lock (_activeAddresses)
            {
                // An OK report can land between the comparison and this check, so an address that
                // is already confirmed is not announced again.
                if (_activeAddresses.Contains(device))
                {
                    return;
                }
            }

            Log.Debug($"Next address: {device}");

            var completionSource = new TaskCompletionSource<bool>();
            _deviceCheckCompletionSource = completionSource;
            Messenger.Instance.Send(new PortChangedEventArgs(device,
                PortState.Arrived, _connectionType));
            // This wait has no timeout and does not use the token. It ends only when OnOkAddress
            // or OnInvalidAddress completes the source.
            await completionSource.Task.ConfigureAwait(false);
            _deviceCheckCompletionSource = null;

            stopwatch.Stop();
            Log.Info($"[{stopwatch.Elapsed}] Checked device: {device}");

        }

        private void OnOkAddress(OkPortEventArgs e)
        {
            if (e.ConnectionType != _connectionType)
            {
                return;
            }

            Log.Info($"Good address reported: {e.PortName}");
            bool addressAdded;
            lock (_activeAddresses)
            {
                addressAdded = _activeAddresses.Add(e.PortName);
            }

            if (addressAdded)
            {
                Log.Info($"Good address added: {e.PortName}");
            }
            
            _deviceCheckCompletionSource?.TrySetResult(true);
        }

        private void OnInvalidAddress(InvalidPortEventArgs e)
        {
            if (e.ConnectionType != _connectionType)
            {
                return;
            }

            Log.Info($"Invalid address reported: {e.PortName}");
            bool addressRemoved;

            lock (_activeAddresses)
            {
                addressRemoved = _activeAddresses.Remove(e.PortName);
            }

            if (addressRemoved)
            {
                Log.Info($"Invalid address removed: {e.PortName}");
            }

            // CheckDeviceAsync never reads the result, so an OK report and an Invalid report both
            // just let the loop move on.
            _deviceCheckCompletionSource?.TrySetResult(false);
        }
    }
}
