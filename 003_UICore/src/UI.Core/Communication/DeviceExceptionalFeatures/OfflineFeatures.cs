/*
 * Feature set that needs no DeviceInfo: statuses and UART boot mode report false, both timeout
 * maps are empty and the family is Undefined.
 */
#region Using Directives

using System.Collections.Generic;
using SerialPortWrapper;

#endregion

namespace UI.Core.Communication.DeviceExceptionalFeatures
{
    public sealed class OfflineFeatures : IDeviceFeatures
    {
        public bool Statuses()
        {
            return false;
        }

        public bool UartBootModeSupported()
        {
            return false;
        }

        /// <summary>
        /// New empty dictionaries on each call, so any timeout lookup finds no entry.
        /// </summary>
        public Dictionary<LinkType, int> StoreConfigurationTimeouts() => new ();

        public Dictionary<LinkType, int> FormatSdCardTimeouts() => new ();

        public DeviceFamily GetFamily()
        {
            return DeviceFamily.Undefined;
        }
    }
}
