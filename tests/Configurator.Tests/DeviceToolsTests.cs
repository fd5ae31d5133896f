/*
 * Drives the log, accelerometer, file, Bluetooth, BLE and configuration-save commands against the
 * DeviceStandIn process and checks the decoded results. Most tests go through ConnectAsync and the
 * CommandExecutor. The delete test uses a serial ConnectionManager on its own, and one Bluetooth
 * check parses a hand-built response with no device involved. Temporary files and directories are
 * removed before the assertions run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Configuration.Generator.Shared.XmlModels;
using SerialPortWrapper;
using Teltonika.Functional;
using UI.Core.Communication;
using UI.Core.Communication.ConnectionManagers;
using UI.Core.Communication.Responses;
using UI.Core.Conventions;
using UI.Core.Factory;
using Xunit;

namespace Configurator.Tests
{
    public class DeviceToolsTests : DeviceTest
    {
        [Fact]
        public async Task CapturesTheLogAndTheAccelerometerData()
        {
            await ConnectAsync();
            string logDirectory = Path.Combine(Path.GetTempPath(), "acc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(logDirectory);

            // The log is captured for 1.5 s and is expected to contain an uptime line.
            var log = await Executor.CaptureLog(TimeSpan.FromSeconds(1.5), None);
            // Capture is started with the argument 1, the test waits 1100 ms, and then stops it.
            // The upload is expected to hold 25 samples, with one CSV line per sample.
            var start = await Executor.StartCaptureAcc(1, None);
            await Task.Delay(1100);
            var stop = await Executor.StopCaptureAcc(None);
            var acc = await Executor.UploadAccData(logDirectory, None);
            // Single requires the upload to have written exactly one file into the new directory.
            string[] csv = File.ReadAllLines(Directory.GetFiles(logDirectory).Single());
            Directory.Delete(logDirectory, true);

            Assert.Contains("[LOG] uptime", log.Value.ToString());
            Assert.True(start.IsSuccess && stop.IsSuccess);
            Assert.Equal(25, acc.Value.Single().AccCoordinates.Count());
            Assert.Equal(25, csv.Length);
            // The last CSV row must end with the fields 24, -24 and 1000.
            Assert.EndsWith(";24;-24;1000", csv.Last());
        }

        [Fact]
        public async Task GetsTheInfoOfAFileOnTheDevice()
        {
            await ConnectAsync();

            var info = await Executor.RequestFileInfo("/sd/trip.csv", None);
            var missing = await Executor.RequestFileInfo("/sd/none.csv", None);

            // The existing file must report a size of 21 and a timestamp of 1700000200, and a path
            // that does not exist must fail.
            Assert.Equal(21, info.Value.FileSize);
            Assert.Equal(1700000200, info.Value.TimeStamp);
            Assert.True(missing.IsFailure);
        }

        // The window deletes through CommandExecutor, which sends on the Messenger (WPF): the connection manager is used alone.
        [Fact]
        public async Task DeletesAFileOnTheDevice()
        {
            // The manager is created directly, and the Maintenance feature is set before
            // connecting, with no probe or ConnectAsync.
            var manager = ConnectionManager.CreateSerial();
            manager.UpdateStatusProtocolFeatures(StatusProtocolFeatures.Maintenance);
            await manager.Connect(Port, None);

            var deleted = await manager.DeleteFilesFromDevice("/sd/trip.csv", None);
            // The second delete of the same path must report "File not found", which shows that
            // the first delete removed the file.
            var missing = await manager.DeleteFilesFromDevice("/sd/trip.csv", None);

            Assert.True(deleted.IsSuccess, deleted.Error);
            Assert.Equal("File not found", missing.Error);
        }

        [Fact]
        public async Task ControlsTheDevicesBluetoothAndScansBle()
        {
            await ConnectAsync();

            // Each Value is cast to the info type that the command is expected to return; any
            // other type throws InvalidCastException and fails the test.
            var discoverable = await Executor.EnableDiscoverable(None);
            await Executor.StartScan(None);
            var scanning = (BluetoothControlInfoScanState)(await Executor.GetScanState(None)).Value;
            var discovered = (BluetoothControlInfoDevList)(await Executor.GetDiscoveredList(None)).Value;
            var pairing = await Executor.StartPairing("A1B2C3D4E5F6", None);
            var waiting = (BluetoothControlInfoPairingState)(await Executor.GetPairingStatus(None)).Value;
            var pin = (BluetoothControlInfoDefault)(await Executor.EnterPin("1234", None)).Value;
            var paired = (BluetoothControlInfoDevList)(await Executor.GetPairedList(None)).Value;
            var cleared = (BluetoothControlInfoDefault)(await Executor.ClearPairedByAddress("A1B2C3D4E5F6", None)).Value;
            var clearedAll = (BluetoothControlInfoDefault)(await Executor.ClearAllPairedList(None)).Value;
            await Executor.StopScan(None);
            var ble = await Executor.DiscoverBleDevices(None);
            var services = await Executor.GetBleServices(new byte[] { 0x7C, 0xEC, 0x79, 0x01, 0x02, 0x03 }, None);
            // This parses a literal result line with no device involved; it must still yield the
            // one address-to-name entry.
            var shortList = (BluetoothControlInfoDevList)BluetoothControlResponse.GetResponseValues(new Response(Encoding.ASCII.GetBytes("<BTCMDRES>1,1,1,A1B2C3D4E5F6,Phone\r"))).Value;

            Assert.True(((BluetoothControlInfoDefault)discoverable.Value).Success);
            Assert.True(scanning.Running);
            // Discovered names must come back in this order, Phone first.
            Assert.Equal(new[] { "Phone", "Headset" }, discovered.List.Values);
            Assert.True(pairing.IsSuccess);
            Assert.Equal(1, waiting.State);
            Assert.True(pin.Success);
            Assert.Equal("Phone", paired.List["A1B2C3D4E5F6"]);
            Assert.Equal("Phone", shortList.List["A1B2C3D4E5F6"]);
            Assert.True(cleared.Success && clearedAll.Success);
            Assert.Equal(2, ble.Value.Count);
            Assert.Equal(new[] { "0000180f-0000-1000-8000-00805f9b34fb", "0000181a-0000-1000-8000-00805f9b34fb" }, services.Value.Select(x => x.Value));
        }

        [Fact]
        public async Task SavesTheConfigurationToAFileAndExitsBlueNrgTransparentMode()
        {
            await ConnectAsync();
            string path = Path.GetTempFileName();
            // PropertyVault.Default is shared, so it is cleared before the test's two properties
            // are added: 101 as a byte from 0 to 1, and 102 as a string of up to 20 characters.
            var vault = PropertyVault.Default;
            vault.Clear();
            vault.Add(PropertyObjectCreator.CreateByteDynamicProperty(new UiControl { ParameterId = 101, ParameterType = "byte", Default = "0", Min = 0, Max = 1 }));
            vault.Add(PropertyObjectCreator.CreateStringDynamicProperty(new UiControl { ParameterId = 102, ParameterType = "string", Default = "", TextMaxLength = 20 }));
            await Executor.OnStoreConfigurationAsyncCommand(new Dictionary<int, object> { { 101, 1 } }, None);
            // Parameter 101 is stored as 1, then the configuration is read back and the vault is
            // updated with the device's values.
            await vault.UpdatePropertyVaultWithNewValues((await Executor.OnReadConfigurationAsyncCommand(None)).Value);

            var configuration = new Configuration.Generator.Shared.XmlModels.Configuration { Version = "1.1.0", HwVersion = "FMB920-X", Title = "FMB extended", FmType = "FMB920X" };
            var save = await Executor.OnStoreConfigurationToFileAsyncCommand(Result.Ok(configuration), path, None);
            string saved = File.ReadAllText(path);
            File.Delete(path);
            var transparentModeOff = await Executor.OnEscapeTranspMode(None);

            Assert.True(save.IsSuccess, save.Error);
            // The file must end with FmType, SpecId and both parameters. 102 was never stored by
            // this test, so its value "FMB" comes from the configuration read back from the
            // device.
            Assert.EndsWith(";FmType:FMB920X;SpecId:1;101:1;102:FMB", saved);
            Assert.True(transparentModeOff.IsSuccess, transparentModeOff.Error);
        }
    }
}
