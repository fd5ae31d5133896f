/*
 * Firmware update stages stored as int, 0 to 12 without gaps; Unknown is 0, the default value.
 */
namespace UI.Core.Conventions
{
    public enum FirmwareUpdateState : int
    {
        Unknown = 0,
        Requested = 1,
        InternalError = 2,
        Error = 3,
        Initializing = 4,
        UartMode = 5,
        TransmittionStart = 6,
        Transmiting = 7,
        TransmittionEnd = 8,
        Rebooting = 9,
        End = 10,
        Reconnected = 11,
        TwoStages = 12
    }
}
