/*
 * Runs the device's keyword and SIM security commands through the CommandExecutor against the
 * DeviceStandIn process, with each test first probing or connecting through the DeviceTest
 * helpers. Every call is awaited in turn and all assertions wait until the end, so each step acts
 * on the device state that the earlier steps left behind.
 */
using System.Threading.Tasks;
using UI.Core.Conventions;
using Xunit;

namespace Configurator.Tests
{
    public class DeviceSecurityTests : DeviceTest
    {
        [Fact]
        public async Task SetsEntersChangesAndRemovesTheKeyword()
        {
            await InitializeAsync();
            // InitializeAsync only probes, so the keyword status is read before any login, and
            // OnConnectAsyncCommand is called afterwards.
            var status = await Executor.GetKeywordStatus(Port, true, None);
            await Executor.OnConnectAsyncCommand(None);

            var set = await Executor.SetKeyword("secret", "secret", None);
            var wrong = await Executor.EnterKeyword("guess", None);
            var login = await Executor.EnterKeyword("secret", None);
            var change = await Executor.ChangeKeyword("secret", "other", None);
            var remove = await Executor.RemoveKeyword(None);

            Assert.False(status.Value.IsSecured);
            Assert.True(set.Value.ResultSuccess && set.Value.IsSecured);
            Assert.False(wrong.Value.ResultSuccess);
            // A single wrong entry is expected to leave exactly 4 retries.
            Assert.Equal(4, wrong.Value.RetryLeft);
            Assert.True(login.Value.ResultSuccess && login.Value.IsAuthorized);
            Assert.True(change.Value.ResultSuccess);
            Assert.True(remove.Value.ResultSuccess);
            Assert.False(remove.Value.IsSecured);
        }

        [Fact]
        public async Task UnlocksAForgottenKeywordWithTheUnlockCode()
        {
            await ConnectAsync();
            // The keyword is set while logged in. The device is then disconnected and probed again
            // without a login, so the unlock code is read from a secured device that has not been
            // entered.
            await Executor.SetKeyword("forgotten", "forgotten", None);
            await Executor.OnDisconnectAsyncCommand(None);
            await InitializeAsync();

            // OnGetUnlockCode takes the port rather than the session and runs before
            // OnConnectAsyncCommand.
            var code = await Executor.OnGetUnlockCode(Port, None);
            await Executor.OnConnectAsyncCommand(None);
            var wrong = await Executor.UnlockDevice("00000000", None);
            var unlock = await Executor.UnlockDevice(code.Value, None);

            // The code is compared with its trailing carriage return, and that exact string, '\r'
            // included, is what UnlockDevice receives above.
            Assert.Equal("5A3C91E7\r", code.Value);
            Assert.False(wrong.Value.ResultSuccess);
            Assert.True(unlock.Value.ResultSuccess);
            Assert.False(unlock.Value.IsSecured);
        }

        [Fact]
        public async Task OperatesTheSimPinAndUnlocksTheSimLock()
        {
            await ConnectAsync();

            // This changes the PIN from "1234" to "4321", so the EnterPin that follows with the
            // old "1234" is expected to fail with "Operation error".
            var change = await Executor.OnSimPinOperationAsyncCommand(SimPinOperationCode.ChangePin, "1234", "4321", None);
            var wrongPin = await Executor.OnSimPinOperationAsyncCommand(SimPinOperationCode.EnterPin, "1234", string.Empty, None);
            var toggle = await Executor.OnSimPinOperationAsyncCommand(SimPinOperationCode.ToggleActiveSim, string.Empty, string.Empty, None);
            // The SIM toggle is checked through OnGetDeviceInfo, which must report SIM 2 as active
            // afterwards.
            var info = await Executor.OnGetDeviceInfo(None);
            var wrongCode = await Executor.UnlockSimCardCommand("00000000", None);
            var unlock = await Executor.UnlockSimCardCommand("1234ABCD", None);

            Assert.True(change.Value.Success);
            Assert.Equal("Operation error", wrongPin.Value.Result);
            Assert.True(toggle.Value.Success);
            Assert.Equal(2, info.Value.ActiveSim);
            // A rejected unlock code is reported in the result's Error and not as a failed Value.
            Assert.Equal("Failed to unlock SIM. Provided unlock code is invalid.", wrongCode.Error);
            Assert.True(unlock.IsSuccess, unlock.Error);
        }
    }
}
