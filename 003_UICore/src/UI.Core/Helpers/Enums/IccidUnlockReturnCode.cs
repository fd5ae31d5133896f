/*
 * Unlock result byte: 0x00 means Successful and 0x01 means Failed.
 */
namespace UI.Core.Helpers.Enums
{
    public enum IccidUnlockReturnCode : byte
    {
        Successful = 0x00,
        Failed = 0x01,
    }
}
