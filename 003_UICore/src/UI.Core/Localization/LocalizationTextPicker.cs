/*
 * Picks the one Text variant that applies to the current device out of several candidates.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration.Generator.Extensions;

namespace UI.Core.Localization
{
    public class LocalizationTextPicker
    {
        public string GetLocalizedText(IEnumerable<Text> texts, object defaultValue, string deviceHwVersion,
            System.Version configurationVersion, int deviceSpecId)
        {
            // The list is reversed so a later matching entry beats an earlier one; entries with no
            // conditions are never removed.
            var list = texts.Reverse().ToArray().ToList();

            list.RemoveAll(x => x.HasHardware && !x.HardwareVersions.Contains(deviceHwVersion));
            list.RemoveAll(x => x.HasVersion && configurationVersion.ZeroOutUndefinedNumbers() <
                                x.Version.ZeroOutUndefinedNumbers());
            list.RemoveAll(x => x.HasSpec && deviceSpecId != x.SpecDependant);

            // defaultValue must be null or a string, because it is cast.
            return list.FirstOrDefault()?.Value ?? (string) defaultValue;
        }
    }
}
