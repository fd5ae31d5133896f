/*
 * Bind states 0x00 to 0x04, plus Reading set apart at 0xFF.
 */
namespace UI.Core.Helpers.Enums
{
    public enum IccidBindStatus : byte
    {
        BindNone = 0x00,
        BindInitializing = 0x01,
        Bind = 0x02,
        Locked = 0x03,
        ForceLocked = 0x04,
        Reading = 0xFF,
    }
}
