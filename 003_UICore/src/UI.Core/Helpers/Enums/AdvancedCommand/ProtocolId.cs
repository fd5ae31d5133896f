/*
 * 32-bit protocol identifiers stored as unsigned values; Unknown is zero.
 */
using System;

namespace UI.Core.Helpers.Enums.AdvancedCommand
{
    public enum ProtocolId : System.UInt32
    {
        Unknown = 0x00000000,
        FMBX = 0x46_4D_42_58
    }
}
