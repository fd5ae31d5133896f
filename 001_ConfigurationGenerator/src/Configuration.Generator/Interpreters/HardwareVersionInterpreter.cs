using System.Collections.Generic;
using System.Text.RegularExpressions;
using Configuration.Generator.Exceptions;

namespace Configuration.Generator.Interpreters
{
    public class HardwareVersionInterpreter : IHardwareVersionInterpreter
    {
        /// <summary>
        /// Each token is an optional name made of capital letters, digits or hyphens, then a colon,
        /// then either a number or a bracketed from-to range; text between tokens is ignored.
        /// </summary>
        private static readonly Regex VersionMatchRegex =
            new Regex(@"(?<name>[A-Z-0-9]*):(?<range>(?<single>\d+)|(?<multi>\[(?<from>\d+)-(?<to>\d+)\]))",
                RegexOptions.Compiled);

        public System.Collections.Generic.ICollection<string> ParseHardwareVersions(string pattern)
        {
            var matchCollection = VersionMatchRegex.Matches(pattern);
            if (matchCollection.Count == 0)
            {
                throw new InvalidConfigurationException($"Hardware version pattern '{pattern}' is not valid.");
            }

            var hardwareVersions = new List<string>();
            foreach (Match match in matchCollection)
            {
                // Single values are kept verbatim, so the pattern HW:[2-4] X:7 gives HW:2, HW:3,
                // HW:4 and X:7.
                if (match.Groups["single"].Success)
                {
                    hardwareVersions.Add(match.Value);
                }
                else if (match.Groups["multi"].Success)
                {
                    var from = int.Parse(match.Groups["from"].Value);
                    var to = int.Parse(match.Groups["to"].Value);

                    // Equal bounds give one version, and a reversed range throws rather than
                    // producing nothing.
                    if (from > to)
                    {
                        throw new InvalidConfigurationException(
                            $"Specified from version '{from}' is higher than to version '{to}' in pattern '{pattern}'.");
                    }

                    for (var i = from; i <= to; i++)
                    {
                        var hardwareVersion = match.Groups["name"]?.ToString() + ":" + i;
                        hardwareVersions.Add(hardwareVersion);
                    }
                }
            }

            return hardwareVersions;
        }
    }
}
