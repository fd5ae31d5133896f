/*
 * Flag set of protocol features, one bit each; bits 5 to 7, 12, 18 to 20 and 22 are unnamed, and
 * None is 0.
 */
using System;

namespace UI.Core.Conventions
{
    [Flags]
    public enum StatusProtocolFeatures : ulong
    {
        None = 0,
        /// <summary>
        /// Shifts are int arithmetic, so any bit at 31 or above needs a 1UL operand.
        /// </summary>
        StatusProtocol10Commands = 1 << 0,
        BleScanEnabled = 1 << 1,
        Maintenance = 1 << 2,
        Mqtt = 1 << 3,
        DallasTemperatureSensors = 1 << 4,
        GnssSatellites = 1 << 8,
        LogInList = 1 << 9,
        FmsCommands = 1 << 10,
        ExtendedStatusData = 1 << 11,
        LvCanObdPresence = 1 << 13,
        DynamicDouts = 1 << 14,
        RecordsDeleteSupported = 1 << 15,
        FileUploadByPathSupported = 1 << 16,
        FileInfoRequestSupported = 1 << 17,
        CanAutoScanEnabled = 1 << 21,
        CheckTsmConnectionEnabled = 1 << 23,
        Tst100LockFunctionality = 1 << 24,
        IccidBindingSupported = 1 << 25,
        ResetSpecId = 1 << 26
    }
}
