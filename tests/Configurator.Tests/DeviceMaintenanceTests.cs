/*
 * Runs the maintenance and advanced commands of DeviceTest's Executor on a connected device and
 * checks their fixed answers: counter resets, SD card formatting, sensor and login ids, DOUT
 * switching, TST100 lock commands, ICCID binding, LV-CAN program numbers and a dynamic command
 * built from StatusTransferArgs. Each test calls ConnectAsync first, and status entries are read
 * through DeviceStatusTests.Status. Within a test the calls keep a fixed order, because later
 * checks, such as the status read after the resets or the bind status after binding, depend on the
 * earlier calls.
 */
using System.Linq;
using System.Threading.Tasks;
using UI.Core.Communication.Models;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Factory;
using UI.Core.Helpers.Enums;
using Xunit;
using CommandId = UI.Core.Helpers.Enums.AdvancedCommand.CommandId;
using ResponseId = UI.Core.Helpers.Enums.AdvancedCommand.ResponseId;

namespace Configurator.Tests
{
    public class DeviceMaintenanceTests : DeviceTest
    {
        [Fact]
        public async Task ResetsCountersFormatsTheSdCardAndReadsSensorAndLoginIds()
        {
            await ConnectAsync();

            var resets = new[] { await Executor.OnResetSentData(None), await Executor.OnResetReceivedData(None), await Executor.OnResetSentSms(None), await Executor.OnResetReceivedSms(None) };
            var status = (await Executor.OnGetInternalStatus(None)).Value;
            var format = await Executor.OnFormatMicroSd(None);
            var lls = await Executor.GetSenorsIds(SensorType.LlsFuel, None);
            var dallas = await Executor.GetSenorsIds(SensorType.DallasTemperature, None);
            var tsm = await Executor.OnCheckTsmConnection(None);
            var logins = await Executor.GetLoginIds(None);

            Assert.All(resets, x => Assert.True(x.IsSuccess, x.Error));
            // After the four resets, status entries 10 to 13 must all read "0".
            Assert.Equal(new[] { "0", "0", "0", "0" }, new uint[] { 10, 11, 12, 13 }.Select(x => DeviceStatusTests.Status(status, x)));
            Assert.True(format.IsSuccess, format.Error);
            Assert.Equal(new byte[] { 1, 2 }, lls.Value);
            // LLS answers with the two ids 1 and 2, Dallas with eight bytes whose values are not
            // checked.
            Assert.Equal(8, dallas.Value.Length);
            Assert.True(tsm.IsSuccess, tsm.Error);
            Assert.Equal(new ulong[] { 0x123456789A, 0xABCDEF0123 }, logins.Value);
        }

        [Fact]
        public async Task SwitchesDoutsWorksTheTst100LockAndBindsTheIccid()
        {
            await ConnectAsync();
            // The TstLock is built from three dynamic properties with ParameterIds 1 to 3: a byte
            // in 0 to 2 defaulting to 1, a 12-character text defaulting to AABBCCDDEEFF, and a
            // byte in 0 to 1 defaulting to 1; the password model then goes from "000000" to
            // "123456" for LockPasswordChange.
            var lockType = PropertyObjectCreator.CreateByteDynamicProperty(new UiControl { ParameterId = 1, Default = "1", Min = 0, Max = 2 });
            var mac = PropertyObjectCreator.CreateStringDynamicProperty(new UiControl { ParameterId = 2, Default = "AABBCCDDEEFF", TextMaxLength = 12 });
            var enabled = PropertyObjectCreator.CreateByteDynamicProperty(new UiControl { ParameterId = 3, Default = "1", Min = 0, Max = 1 });
            var tstLock = new TstLock(0, lockType, null, mac, enabled);
            tstLock.PasswordModel.CurrentPassword = "000000";
            tstLock.PasswordModel.NewPassword = "123456";

            var on = await Executor.ToggleOnDout(1, None);
            // The DOUT status is read between switching on and switching off, so entry 179 must
            // read "1" at that point.
            string doutOn = DeviceStatusTests.Status((await Executor.OnGetIoStatus(None)).Value, 179);
            var off = await Executor.ToggleOffDout(1, None);
            // UpdateLockStatus is expected to fail with "No response from lock", while the three
            // lock commands after it must succeed.
            var lockStatus = await Executor.ExecuteLockCommand(tstLock, CommandId.UpdateLockStatus, None);
            var connectLock = await Executor.ExecuteLockCommand(tstLock, CommandId.ConnectToLock, None);
            var unlockLock = await Executor.ExecuteLockCommand(tstLock, CommandId.UnlockLock, None);
            var changePassword = await Executor.ExecuteLockCommand(tstLock, CommandId.LockPasswordChange, None);
            // The refused bind comes first: "WRONG" gets a Failed code and "ACT-4711" a Successful
            // one, and the bind status is read before UnlockIccid so that it shows Bind; each
            // answer is a one-byte payload.
            var refusedBind = await Executor.BindIccid("WRONG", None);
            var bind = await Executor.BindIccid("ACT-4711", None);
            var bound = await Executor.GetIccidBindStatus(None);
            var unlock = await Executor.UnlockIccid("ACT-4711", None);

            Assert.True(on.IsSuccess && off.IsSuccess);
            Assert.Equal("1", doutOn);
            Assert.Equal("No response from lock", lockStatus.Error);
            Assert.True(connectLock.IsSuccess && unlockLock.IsSuccess && changePassword.IsSuccess);
            Assert.Equal(new byte[] { (byte)IccidBindReturnCode.Failed }, refusedBind.Value.Payload);
            Assert.Equal(new byte[] { (byte)IccidBindReturnCode.Successful }, bind.Value.Payload);
            Assert.Equal(new byte[] { (byte)IccidBindStatus.Bind }, bound.Value.Payload);
            Assert.Equal(new byte[] { (byte)IccidUnlockReturnCode.Successful }, unlock.Value.Payload);
        }

        [Fact]
        public async Task ReadsLvCanProgramNumbersAndRunsTheDynamicCommand()
        {
            await ConnectAsync();

            var numbers = await Executor.OnGetLvCanProgramNumbers(None);
            // Asks for the login list with RequestLoginListIds, takes LoginListIds as the good
            // answer and Ack as the refusal, sends an empty payload and waits up to the given
            // timeout of 5000.
            var dynamic = await Executor.OnExecuteDynamicCommand(None, new StatusTransferArgs
            {
                RequestId = CommandId.RequestLoginListIds,
                ResponseAckId = ResponseId.LoginListIds,
                ResponseNackId = ResponseId.Ack,
                PayloadBytes = new byte[0],
                ResponseTimeout = 5000
            });

            // Two program numbers are expected, 0x0101 and then 0x0203.
            Assert.Equal(new ushort[] { 0x0101, 0x0203 }, numbers.Value);
            // The answer is the raw payload as hyphenated hex: the same two login ids that
            // GetLoginIds gives in the first test, each as eight big-endian bytes, so 0x123456789A
            // becomes 00-00-00-12-34-56-78-9A.
            Assert.Equal("00-00-00-12-34-56-78-9A-00-00-00-AB-CD-EF-01-23", dynamic.Value);
        }
    }
}
