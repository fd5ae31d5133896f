/*
 * Stop is 0 and Run is 1; do not cast to the current-state enum.
 */
namespace UI.Core.Device.CurrentDeviceUpdateService.Enums
{
    public enum CurrentDeviceUpdateServiceState
    {
        Stop = 0,
        Run = 1,
    }
}
