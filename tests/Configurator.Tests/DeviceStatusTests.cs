/*
 * Checks that status answers decode to the expected values, and that malformed, missing or
 * unexpected device answers come back as errors instead of hangs. DeviceStatusTests talks to the
 * DeviceStandIn process after ConnectAsync. The other two classes pass startStandIn false and open
 * the device end of the pseudo-terminal themselves, then reply from a background task, either with
 * fixed bytes or with text chosen by the request's prefix. Several calls use tokens that cancel
 * themselves after 500 ms, as a user cancelling would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SerialPortWrapper;
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Conventions;
using Xunit;

namespace Configurator.Tests
{
    public class DeviceStatusTests : DeviceTest
    {
        [Fact]
        public async Task ReadsTheStatusGroupsAndASingleParameter()
        {
            await ConnectAsync();

            var internalStatus = await Executor.OnGetInternalStatus(None);
            var io = await Executor.OnGetIoStatus(None);
            var obd = await Executor.OnGetObdStatus(None);
            var lvcan = await Executor.OnGetLvcanStatus(None);
            var extended = await Executor.OnGetExtendedStatusGroup(ExtendedStatusDataGroups.GsmInfo | ExtendedStatusDataGroups.BaseIo, None);

            // Each group is searched by key id: 3 in the internal status, 66 in IO, 36 in OBD and
            // 87 in LVCAN.
            Assert.Equal("24602", Status(internalStatus.Value, 3));
            Assert.Equal("12850", Status(io.Value, 66));
            Assert.Equal("850", Status(obd.Value, 36));
            Assert.Equal("123456", Status(lvcan.Value, 87));
            // The extended request ORs two group flags, and the single answer must carry entries
            // from both groups: id 0x0201 holds the internal value and id 66 holds the IO value.
            Assert.Equal("24602", Status(extended.Value, 0x0201));
            Assert.Equal("12850", Status(extended.Value, 66));
            // The mask keeps only these two flags, so other features that ConnectAsync read from
            // the device cannot affect the comparison; both flags must be set.
            Assert.Equal(StatusProtocolFeatures.ResetSpecId | StatusProtocolFeatures.Tst100LockFunctionality, Device.StatusProtocolFeatures & (StatusProtocolFeatures.ResetSpecId | StatusProtocolFeatures.Tst100LockFunctionality));
        }

        /// <summary>
        /// Single throws when the id is missing or appears twice, and the cast throws when the
        /// value is not StatusData, so any of these cases fails the test.
        /// </summary>
        internal static string Status(IEnumerable<ResponseValue> values, uint id)
        {
            return ((StatusData)values.Single(x => (uint)x.Key == id).Value).ConvertedValue;
        }
    }

    public class DeviceCorruptedFrameTests : DeviceTest
    {
        /// <summary>
        /// Without the DeviceStandIn process, nothing else reads the device end of the
        /// pseudo-terminal, so the test's own reads see every byte the executor sends.
        /// </summary>
        public DeviceCorruptedFrameTests() : base(startStandIn: false)
        {
        }

        // Here the test answers in the device's place: the login, then an acknowledgement whose CRC is wrong.
        [Fact]
        public async Task RefusesAFrameWithABadCrc()
        {
            // A buffer size of 1 turns off FileStream buffering, so each Write reaches the
            // pseudo-terminal at once.
            using (var device = new FileStream(DevicePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
            {
                var answering = Task.Run(() =>
                {
                    // The first read takes whatever the login sends, without parsing it, and the
                    // login is answered with the connect banner.
                    Read(device);
                    Write(device, Encoding.ASCII.GetBytes("<CFG_CONNECT>\r"));
                    byte[] request = Read(device);
                    // The reply reuses the first 8 bytes of the request and appends ten fixed
                    // bytes. This assumes the whole request arrived in one Read call.
                    Write(device, request.Take(8).Concat(new byte[] { 0x00, 0x01, 0x00, 0x04, 0, 0, 0, 1, 0xBA, 0xD0 }).ToArray());
                });
                // The device fields are set by hand instead of by InitializeAsync, because a probe
                // would send requests that this answering task never replies to.
                Device.Port = Port;
                Device.ConnectionType = ConnectionType.SerialPort;
                Device.ProtocolVersion = new Version(0, 0);
                Device.Initialized = true;

                var connect = await Executor.OnConnectAsyncCommand(None);
                var status = await Executor.OnGetInternalStatus(None);

                // Waiting at most 10 s makes a stuck answering task fail the test instead of
                // blocking it. An exception inside the task would come out of Wait as an
                // AggregateException.
                Assert.True(answering.Wait(10000));
                Assert.True(connect.IsSuccess, connect.Error);
                Assert.Equal("CRC", status.Error);
            }
        }

        /// <summary>
        /// Read blocks until at least one byte arrives and returns only as many bytes as it got; at
        /// end of stream the result is an empty array.
        /// </summary>
        private static byte[] Read(Stream device)
        {
            var buffer = new byte[256];
            return buffer.Take(device.Read(buffer, 0, buffer.Length)).ToArray();
        }

        private static void Write(Stream device, byte[] bytes)
        {
            // Each reply is flushed straight away so the executor is not left waiting on buffered
            // bytes.
            device.Write(bytes, 0, bytes.Length);
            device.Flush();
        }
    }

    public class DeviceOddAnswerTests : DeviceTest
    {
        public DeviceOddAnswerTests() : base(startStandIn: false)
        {
        }

        // Nothing answers; each request is given up after half a second, as a user cancels it.
        [Fact]
        public async Task ReleasesThePortAfterARequestThatGotNoAnswer()
        {
            // No Answer is set up, so every request below goes unanswered and each call ends only
            // through its token's timeout.
            Device.Port = Port;
            Device.ConnectionType = ConnectionType.SerialPort;
            Device.Initialized = true;

            // Each call gets a new token from Cancel, because the 500 ms timer starts when the
            // source is created; a shared token would already be cancelled for the later calls.
            var status = await Executor.GetKeywordStatus(Port, true, Cancel());
            var afterStatus = await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, Cancel());
            var code = await Executor.OnGetUnlockCode(Port, Cancel());
            var afterCode = await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, Cancel());
            var connect = await Executor.OnConnectAsyncCommand(Cancel());
            var afterConnect = await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, Cancel());

            Assert.Equal("Failed to disable log", status.Error);
            Assert.Equal("Failed to disable log", code.Error);
            Assert.True(connect.IsFailure);
            // Each follow-up probe must fail with "Not connected" rather than with an error about
            // the port, which is how the test checks that the earlier call released the port.
            Assert.All(new[] { afterStatus, afterCode, afterConnect }, x => Assert.Equal("Not connected", x.Error));
        }

        // A BlueNRG device whose log line comes in place of the asset info.
        [Fact]
        public async Task TakesTheInfoWhenTheAssetInfoIsNotGiven()
        {
            // Keys are matched with StartsWith against each request's text before '\r'. The asset
            // request gets a log line instead of asset info.
            Answer(new Dictionary<string, string>
            {
                [".log:0"] = "LOG:0\r",
                [":cfg_info"] = "cfg_info:0:03.27.07\rcfg_info:2:FMB920-X\rcfg_info:12:16384\r",
                ["@asset_send"] = "[LOG] uptime 3 s\r"
            });

            var info = await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, None);
            var again = await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, None);

            // When no asset info comes back, BlueFirmwareVersion is "-". The second probe checks
            // that the unmatched log line left nothing behind that breaks the next probe.
            Assert.Equal("-", info.Value.BlueFirmwareVersion);
            Assert.True(again.IsSuccess, again.Error);
        }

        [Fact]
        public async Task GivesUpTheResetWhenTheSaveIsNotAnswered()
        {
            // Only the login and the default request are answered; the save that follows gets no
            // reply, so the reset has to give up on its own.
            Answer(new Dictionary<string, string> { [":cfg_connect"] = "<CFG_CONNECT>\r", [":cfg_default"] = "<DEFAULT_CFG_END>\r" });
            await ConnectAsTheWindow();

            // The task is not awaited here so it can race a 40 s delay. Assert.Same then proves
            // that the reset finished first.
            var reset = Executor.OnResetToDefaultAsyncCommand(None);

            Assert.Same(reset, await Task.WhenAny(reset, Task.Delay(40000)));
            // The text is spelled exactly as the executor returns it.
            Assert.Equal("Failed get responce", (await reset).Error);
        }

        [Fact]
        public async Task SaysWhyTheTransparentModeWasNotLeft()
        {
            // The transparent-off request is answered with "ERROR\r", and the specific error text
            // below must come back.
            Answer(new Dictionary<string, string> { [":cfg_connect"] = "<CFG_CONNECT>\r", ["@asset_transp_off"] = "ERROR\r" });
            await ConnectAsTheWindow();

            var exit = await Executor.OnEscapeTranspMode(None);

            Assert.Equal("Failed to exit transparent mode", exit.Error);
        }

        private static CancellationToken Cancel() => new CancellationTokenSource(500).Token;

        /// <summary>
        /// This connects without probing: it sets only the fields that OnConnectAsyncCommand reads,
        /// then asserts that the login succeeded.
        /// </summary>
        private async Task ConnectAsTheWindow()
        {
            Device.Port = Port;
            Device.ConnectionType = ConnectionType.SerialPort;
            Device.Initialized = true;
            var connect = await Executor.OnConnectAsyncCommand(None);
            Assert.True(connect.IsSuccess, connect.Error);
        }

        // Answers, in the device's place, each text request that starts with a key with its reply; others get none.
        private void Answer(Dictionary<string, string> replies)
        {
            // The stream is opened outside the task so that an open failure is raised in the test.
            // The task is not awaited, and the using block disposes the stream once Read returns 0
            // or throws.
            var device = new FileStream(DevicePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            Task.Run(() =>
            {
                using (device)
                {
                    string received = string.Empty;
                    var buffer = new byte[256];
                    int count;
                    // Bytes pile up in received because one request can span several reads. Each
                    // pass of the for loop cuts off one request that ends in '\r' and keeps the
                    // rest; "abc\rde" yields the request "abc" and keeps "de".
                    while ((count = device.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        received += Encoding.ASCII.GetString(buffer, 0, count);
                        for (int end; (end = received.IndexOf('\r')) >= 0; received = received.Substring(end + 1))
                        {
                            string request = received.Substring(0, end);
                            // When no key matches, FirstOrDefault on the dictionary returns a
                            // default pair whose Value is null, so no reply is written. When
                            // several keys match, the first in enumeration order wins.
                            string reply = replies.FirstOrDefault(x => request.StartsWith(x.Key, StringComparison.Ordinal)).Value;
                            if (reply != null)
                            {
                                byte[] bytes = Encoding.ASCII.GetBytes(reply);
                                device.Write(bytes, 0, bytes.Length);
                                device.Flush();
                            }
                        }
                    }
                }
            });
        }
    }
}
