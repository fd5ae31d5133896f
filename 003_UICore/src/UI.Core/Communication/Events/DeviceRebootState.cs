/*
 * Reboot progress states, with Starting as 0 and Failed as 3.
 */
namespace UI.Core.Communication.Events
{
    public enum DeviceRebootState
    {
        Starting = 0,
        DeviceInfoUpdateRequired = 1,
        Completed = 2,
        Failed = 3
    }
}
