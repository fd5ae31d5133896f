/*
 * Gives each test instance its own temporary directory holding two socat pty links, and optionally
 * starts the DeviceStandIn process on the device link. Device and Executor share one
 * CurrentDevice, so device fields that a test sets are seen by the executor. InitializeAsync
 * probes the port, and ConnectAsync builds on it by logging in and storing the reported protocol
 * features. Dispose stops the processes and deletes the directory with its links.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using SerialPortWrapper;
using UI.Core;
using UI.Core.Communication;
using UI.Core.Communication.Responses.AdvancedResponses.Parsers;
using UI.Core.Conventions;
using UI.Core.Device;
using UI.Core.Helpers.Enums;
using Xunit;

namespace Configurator.Tests
{
    // Each test gets its own pseudo-terminal pair (socat), the device stand-in on one end, and a CommandExecutor on the
    // other end, made as the example makes it; both processes are stopped when the test ends.
    public abstract class DeviceTest : IDisposable
    {
        /// <summary>
        /// A Guid in "N" form gives every instance a separate directory and separate link names.
        /// </summary>
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N"));
        private readonly Process _socat;
        private readonly Process _standIn;

        protected DeviceTest(bool startStandIn = true)
        {
            // Registration runs before anything else in the constructor, ahead of CommandExecutor
            // being built.
            Composition.EnsureRegistered();
            Directory.CreateDirectory(_directory);
            DevicePath = Path.Combine(_directory, "device");
            Port = Path.Combine(_directory, "port");

            _socat = Start("socat", $"pty,rawer,link={DevicePath} pty,rawer,link={Port}");
            // socat creates the links asynchronously. SpinUntil waits up to 5 s but its result is
            // ignored, so links that are still missing show up later as failures to open the port.
            SpinWait.SpinUntil(() => File.Exists(DevicePath) && File.Exists(Port), 5000);
            if (startStandIn)
            {
                _standIn = Start("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceStandIn.exe") + " " + DevicePath);
                // The constructor blocks until the process prints its first line, which marks it
                // as ready; the content of that line is discarded.
                _standIn.StandardOutput.ReadLine();
            }

            // The executor is created last, over the Device instance that the property initializer
            // has already made.
            Executor = new CommandExecutor(Device);
        }

        protected string Port { get; }

        protected string DevicePath { get; }

        protected CurrentDevice Device { get; } = new CurrentDevice();

        protected CommandExecutor Executor { get; }

        protected static CancellationToken None => CancellationToken.None;

        // Probe the port and take the device as the window does, without logging in.
        protected async Task<DeviceInfo> InitializeAsync()
        {
            var info = await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, None);
            // Error is read only when the probe failed, so the assert message is null on success.
            Assert.True(info.IsSuccess, info.IsFailure ? info.Error : null);
            Device.InitializeOnline(ConnectedDevice.Create(Port, ConnectionType.SerialPort, info.Value, null));
            return info.Value;
        }

        // Probe, log in, and take the status protocol features the device reports.
        protected async Task ConnectAsync()
        {
            await InitializeAsync();
            var connect = await Executor.OnConnectAsyncCommand(None);
            Assert.True(connect.IsSuccess, connect.IsFailure ? connect.Error : null);

            var features = await Executor.GetSingleParameterData(DeviceStatusParameterId.StatusTransferProtocolFeatures, None);
            // The single parameter's numeric value is cast directly to the StatusProtocolFeatures
            // flags.
            Device.StatusProtocolFeatures = (StatusProtocolFeatures)SingleParameterDataResponseParser.GetValue(features.Value).Value;
        }

        public void Dispose()
        {
            // _standIn is null when startStandIn was false, hence the null check. The
            // DeviceStandIn process is stopped before socat.
            foreach (var process in new[] { _standIn, _socat })
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }

            // The recursive delete also removes the two pty links.
            Directory.Delete(_directory, true);
        }

        private static Process Start(string fileName, string arguments)
        {
            // Standard output must be redirected for the ReadLine in the constructor.
            return Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        }
    }
}
