/*
 * Flag set of status groups; bits 0 to 9 are named, and All sets bits 0 to 15, so it includes six
 * unnamed bits.
 */
using System;

namespace UI.Core.Conventions
{
    [Flags]
    public enum ExtendedStatusDataGroups : ulong
    {
        DeviceInfo = 1 << 0,
        GnssInfo = 1 << 1,
        GsmInfo = 1 << 2,
        BaseIo = 1 << 3,
        ObdIo = 1 << 4,
        LvCanIo = 1 << 5,
        FmsIo = 1 << 6,
        ManualCanIo = 1 << 7,
        TachographIo = 1 << 8,
        BeaconsList = 1 << 9,
        All = 0x0000_0000_0000_FFFF,
    }
}
