/*
 * Feature set for the hardware prefixes in Hardwares, which DeviceFeaturesFactory checks first. It
 * answers capability questions from the stored DeviceInfo or from fixed values, and unlike the
 * other feature sets it supplies per-link timeout values for storing configuration and formatting
 * the SD card.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using SerialPortWrapper;

#endregion

namespace UI.Core.Communication.DeviceExceptionalFeatures
{
    public sealed class Fmb640Features : IDeviceFeatures
    {
        /// <summary>
        /// Matched with StartsWith by the factory, so each entry acts as a prefix of
        /// DeviceInfo.HwVersion rather than an exact model name.
        /// </summary>
        public static readonly IReadOnlyCollection<string> Hardwares = new List<string> { "FMB640", "FMB641", "FMB650", "FMC640", "FMC650", "FMM640", "MCX301", "MCX3M1" };

        readonly DeviceInfo _deviceInfo;

        public Fmb640Features(DeviceInfo deviceInfo)
        {
            _deviceInfo = deviceInfo;
        }

        public bool Statuses()
        {
            // True from firmware 0.1.0 upward, e.g. 0.0.9 gives false and 0.1.0 gives true.
            return _deviceInfo.FirmwareVersion >= new Version(0, 1, 0);
        }

        public bool UartBootModeSupported()
        {
            return false;
        }

        /// <summary>
        /// Each call builds a new dictionary, so a caller may change it without affecting later
        /// calls. Only BlueTooth and SerialPort have entries, so lookups for other link types must
        /// handle a missing key.
        /// </summary>
        public Dictionary<LinkType, int> StoreConfigurationTimeouts()
        {
            return new Dictionary<LinkType, int>
            {
                { LinkType.BlueTooth, 20000 },
                { LinkType.SerialPort, 30000 }
            };
        }

        public Dictionary<LinkType, int> FormatSdCardTimeouts()
        {
            return new Dictionary<LinkType, int>
            {
                { LinkType.BlueTooth, 30000 },
                { LinkType.SerialPort, 45000 }
            };
        }

        public DeviceFamily GetFamily()
        {
            return DeviceFamily.FMX64;
        }
    }
}
