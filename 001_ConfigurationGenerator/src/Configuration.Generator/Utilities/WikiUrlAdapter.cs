/*
 * Rewrites the device segment of wiki URLs so that it names a given device type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Configuration.Generator.Utilities
{
    public class WikiUrlAdapter
    {
        private static readonly int MaxFmTypeLength = 6;
        private static readonly string WikiPattern = "https://wiki.devices.example/view/";
        private static readonly string WikiRegex = @"https:\/\/wiki.devices.example\/view\/[^\\_]+";

        private static readonly Dictionary<string, string> FmTypeTable
            = new Dictionary<string, string>
            {
                { "FMB100, FMB110", "FMB110" },
                { "FMB100, FMB110 BLE", "FMB110" },
            };

        public static string Change(string wikiUrl, string fmType)
        {
            var preparedFmType = fmType;
            // The combined type names listed in the table map to one fixed name; any other name
            // longer than six characters is cut to its first six, so ABCDEFGH becomes ABCDEF.
            if (FmTypeTable.Keys.Contains(fmType))
            {
                preparedFmType = FmTypeTable[fmType];
            }
            else if (fmType.Length > MaxFmTypeLength)
            {
                preparedFmType = preparedFmType.Substring(0, MaxFmTypeLength);
            }

            // URLs without the wiki base prefix are returned unchanged. Otherwise the prefix and
            // the run of characters after it, up to a backslash or underscore, are replaced, so
            // the base followed by X1_Manual becomes the base followed by the prepared type and
            // _Manual.
            return wikiUrl.Contains(WikiPattern)
                ? Regex.Replace(wikiUrl, WikiRegex, WikiPattern + preparedFmType)
                : wikiUrl;
        }
    }
}
