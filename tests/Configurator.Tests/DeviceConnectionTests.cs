/*
 * Runs the connection commands of DeviceTest's Executor against Port and checks each answer
 * against a fixed expected value: the probed device info, connecting and disconnecting, reading
 * the configuration, writing parameters, resetting to default and rebooting. Each test starts with
 * InitializeAsync or ConnectAsync. DeviceAbsentTests passes startStandIn false and only probes, so
 * its two errors separate a port that opens but gives no answer from a port that cannot be opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SerialPortWrapper;
using Xunit;

namespace Configurator.Tests
{
    public class DeviceConnectionTests : DeviceTest
    {
        [Fact]
        public async Task ProbesAPortForTheDeviceInfo()
        {
            // InitializeAsync hands back the device info that the probe found; each field below is
            // compared with a fixed expected answer.
            var info = await InitializeAsync();

            Assert.Equal(new Version(3, 27, 7), info.FirmwareVersion);
            Assert.Equal("FMB920-X", info.HwVersion);
            Assert.Equal("352093081234567", info.Imei);
            Assert.Equal("WORKING", info.Sim1Status);
            Assert.Equal("ABSENT", info.Sim2Status);
            Assert.True(info.FwHwFeatures.HasFeature(14));
            Assert.Equal("1.4.2", info.BlueFirmwareVersion);
        }

        [Fact]
        public async Task ConnectsAndDisconnects()
        {
            await InitializeAsync();

            // The order matters: after the disconnect, reading the configuration must fail with
            // "Device not connected", while a fresh probe of the same port must still succeed, so
            // probing does not need a connected session.
            Assert.True((await Executor.OnConnectAsyncCommand(None)).IsSuccess);
            Assert.True(Device.Connected);
            Assert.True((await Executor.OnDisconnectAsyncCommand(None)).IsSuccess);
            Assert.False(Device.Connected);
            Assert.Equal("Device not connected", (await Executor.OnReadConfigurationAsyncCommand(None)).Error);
            Assert.True((await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, None)).IsSuccess);
        }

        [Fact]
        public async Task ConnectingAgainEndsTheOldSession()
        {
            await ConnectAsync();
            // The keyword is set in the first session so that an unauthorized status after the
            // second connect shows that reconnecting did not keep the old session's authorization.
            await Executor.SetKeyword("secret", "secret", None);

            var connect = await Executor.OnConnectAsyncCommand(None);
            var status = await Executor.GetKeywordStatus(None);

            Assert.True(connect.IsSuccess, connect.Error);
            Assert.False(status.Value.IsAuthorized);
        }

        [Fact]
        public async Task ReadsTheConfiguration()
        {
            await ConnectAsync();

            var values = await Executor.OnReadConfigurationAsyncCommand(None);

            // The read gives 11 values; the Value helper below picks 102 and 109 out of them by
            // id.
            Assert.Equal(11, values.Value.Count);
            Assert.Equal("FMB", Value(values.Value, 102));
            Assert.Equal("nested", Value(values.Value, 109));
        }

        [Fact]
        public async Task WritesParametersInBatchesAndSaves()
        {
            await ConnectAsync();
            // Both long values are 600 characters, so the read-back below checks that such text
            // arrives whole through the batched write, for 102 and for 109, which reads "nested"
            // in ReadsTheConfiguration.
            string longName = new string('n', 600);
            string longNested = new string('m', 600);

            var store = await Executor.OnStoreConfigurationAsyncCommand(new Dictionary<int, object> { { 101, 1 }, { 102, longName }, { 109, longNested } }, None);
            var values = (await Executor.OnReadConfigurationAsyncCommand(None)).Value;
            // Id 999 is meant to be refused, so the whole store fails with "SETPARAM_RESULT does
            // not match."; the test checks only that error, not whether 103 was written.
            var refused = await Executor.OnStoreConfigurationAsyncCommand(new Dictionary<int, object> { { 103, 2 }, { 999, 1 } }, None);

            Assert.True(store.IsSuccess, store.Error);
            Assert.Equal("1", Value(values, 101));
            Assert.Equal(longName, Value(values, 102));
            Assert.Equal(longNested, Value(values, 109));
            Assert.Equal("SETPARAM_RESULT does not match.", refused.Error);
        }

        [Fact]
        public async Task ResetsToDefaultAndReboots()
        {
            await ConnectAsync();
            // 107 is set to 9 first so that the reset shows: after OnResetToDefaultAsyncCommand it
            // reads back as "5".
            await Executor.OnStoreConfigurationAsyncCommand(new Dictionary<int, object> { { 107, 9 } }, None);

            var reset = await Executor.OnResetToDefaultAsyncCommand(None);
            var values = (await Executor.OnReadConfigurationAsyncCommand(None)).Value;
            var reboot = await Executor.OnRebootAsyncCommand(None);

            Assert.True(reset.IsSuccess, reset.Error);
            Assert.Equal("5", Value(values, 107));
            Assert.True(reboot.IsSuccess, reboot.Error);
        }

        /// <summary>
        /// Picks the one value whose key converts to id; Single throws when the id is absent or
        /// appears twice, and that fails the test. Key goes through Convert.ToInt32 and Value
        /// through ToString, so 101 written as the int 1 compares equal to "1".
        /// </summary>
        private static string Value(IEnumerable<ResponseValue> values, int id)
        {
            return values.Single(x => Convert.ToInt32(x.Key) == id).Value.ToString();
        }
    }

    public class DeviceAbsentTests : DeviceTest
    {
        public DeviceAbsentTests() : base(startStandIn: false)
        {
        }

        [Fact]
        public async Task RefusesAPortWhereNothingAnswers()
        {
            // With startStandIn false nothing answers on Port, so this probe fails with "Not
            // connected"; the name with "-missing" added cannot be opened at all, and its error
            // begins with "Failed to open port".
            var info = await Executor.OnGetDeviceInfoFromPort(Port, ConnectionType.SerialPort, None);
            var missing = await Executor.OnGetDeviceInfoFromPort(Port + "-missing", ConnectionType.SerialPort, None);

            Assert.Equal("Not connected", info.Error);
            Assert.StartsWith("Failed to open port", missing.Error);
        }
    }
}
