/*
 * Running is 0 and Stopped is 1, the reverse order of CurrentDeviceUpdateServiceState.
 */
namespace UI.Core.Device.CurrentDeviceUpdateService.Enums
{
    public enum CurrentDeviceUpdateServiceCurrentState
    {
        Running = 0,
        Stopped = 1,
    }
}
