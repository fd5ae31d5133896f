/*
 * Default feature set that DeviceFeaturesFactory returns when the hardware version matches no
 * FMB640 or TAT prefix, including when it is null or empty.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SerialPortWrapper;

#endregion

namespace UI.Core.Communication.DeviceExceptionalFeatures
{
    public sealed class FmbFeatures : IDeviceFeatures
    {
        public const string Name = "FMB";
        readonly DeviceInfo _deviceInfo;

        public FmbFeatures(DeviceInfo deviceInfo)
        {
            _deviceInfo = deviceInfo;
        }

        public bool Statuses()
        {
            // Needs firmware 1.0.20 or later, e.g. 1.0.19 gives false.
            return _deviceInfo.FirmwareVersion >= new Version(1, 0, 20);
        }

        public bool UartBootModeSupported()
        {
            return true;
        }

        /// <summary>
        /// Both timeout maps are empty, so no link type has a per-operation override here.
        /// </summary>
        public Dictionary<LinkType, int> StoreConfigurationTimeouts() => new ();

        public Dictionary<LinkType, int> FormatSdCardTimeouts() => new ();

        public DeviceFamily GetFamily()
        {
            return DeviceFamily.FMB;
        }
    }
}
