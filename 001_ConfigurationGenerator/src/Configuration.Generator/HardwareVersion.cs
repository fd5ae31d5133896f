/*
 * Holds a hardware version with an optional alias and a comma-separated attribute string; Header
 * shows the alias when one is present and the version otherwise.
 */
using System.Collections.Generic;
using System.Linq;

namespace Configuration.Generator
{
    public class HardwareVersion
    {
        public HardwareVersion(string version, string alias, string attributes)
        {
            Version = version;
            Alias = alias;
            Attributes = attributes;
        }

        public HardwareVersion(string version)
        {
            Version = version;
        }

        public string Version { get; }
        public string Alias { get;  }
        public string Header => Alias ?? Version;
        public string Attributes { get; }

        public List<string> ParseAttributes()
        {
            if (string.IsNullOrEmpty(Attributes))
            {
                return new List<string>();
            }

            // Entries are split on commas without trimming, so "a, b" yields "a" and " b"; null or
            // empty attributes give an empty list.
            return Attributes.Split(',').ToList();
        }
    }
}
