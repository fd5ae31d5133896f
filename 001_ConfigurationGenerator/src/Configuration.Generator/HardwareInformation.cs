/*
 * Collects hardware option value strings; Set appends to the list rather than replacing it, so
 * repeated calls accumulate values, duplicates included.
 */
using System.Collections.Generic;

namespace Configuration.Generator
{
    public sealed class HardwareInformation
    {
        public List<string> HardwareOptionValues { get; } = new List<string>();

        public void Set(IEnumerable<string> optionValues)
        {
            HardwareOptionValues.AddRange(optionValues);
        }
    }
}
