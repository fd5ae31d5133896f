/*
 * Feature set DeviceFeaturesFactory returns when the hardware version starts with a TAT prefix and
 * no FMB640 prefix. It matches FmbFeatures in statuses threshold, UART boot support and empty
 * timeouts, differing only in the reported family.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SerialPortWrapper;

#endregion

namespace UI.Core.Communication.DeviceExceptionalFeatures
{
    public sealed class TatFeatures : IDeviceFeatures
    {
        public const string Name = "TAT";
        readonly DeviceInfo _deviceInfo;

        public TatFeatures(DeviceInfo deviceInfo)
        {
            _deviceInfo = deviceInfo;
        }

        public bool Statuses()
        {
            // Same 1.0.20 firmware threshold as FmbFeatures.
            return _deviceInfo.FirmwareVersion >= new Version(1, 0, 20);
        }

        public bool UartBootModeSupported()
        {
            return true;
        }

        public Dictionary<LinkType, int> StoreConfigurationTimeouts() => new ();

        public Dictionary<LinkType, int> FormatSdCardTimeouts() => new ();

        public DeviceFamily GetFamily()
        {
            return DeviceFamily.TAT;
        }

        /// <summary>
        /// Single prefix checked with StartsWith after the FMB640 list.
        /// </summary>
        public static readonly IReadOnlyCollection<string> Hardwares = new List<string> { "TAT1:1" };
    }
}
