/*
 * Per-device capability queries: two yes/no checks, two timeout tables keyed by link type, and the
 * device family.
 */
using System.Collections.Generic;
using UI.Core.Conventions;

namespace UI.Core.Communication.DeviceExceptionalFeatures
{
    public interface IDeviceFeatures
    {
        bool Statuses();

        bool UartBootModeSupported();

        Dictionary<SerialPortWrapper.LinkType, int> StoreConfigurationTimeouts();

        Dictionary<SerialPortWrapper.LinkType, int> FormatSdCardTimeouts();

        DeviceFamily GetFamily();
    }
}
