/*
 * Picks the feature set for a connected device by prefix-matching its hardware version against the
 * FMB640 list, then the TAT list, falling back to FMB features when neither matches or the version
 * is null or empty.
 */
#region Using Directives

using System.Linq;

#endregion

namespace UI.Core.Communication.DeviceExceptionalFeatures
{
    public class DeviceFeaturesFactory
    {
        public static IDeviceFeatures Create(DeviceInfo deviceInfo)
        {
            // Order matters: a version matching both lists gets FMB640 features, e.g. "FMB6401"
            // matches the "FMB640" prefix. deviceInfo must be non-null because the lambda reads
            // it.
            if (Fmb640Features.Hardwares.Any(hardware => !string.IsNullOrEmpty(deviceInfo.HwVersion) && deviceInfo.HwVersion.StartsWith(hardware)))
            {
                return new Fmb640Features(deviceInfo);
            }

            if (TatFeatures.Hardwares.Any(hardware => !string.IsNullOrEmpty(deviceInfo.HwVersion) && deviceInfo.HwVersion.StartsWith(hardware)))
            {
                return new TatFeatures(deviceInfo);
            }

            return new FmbFeatures(deviceInfo);
        }
    }
}
