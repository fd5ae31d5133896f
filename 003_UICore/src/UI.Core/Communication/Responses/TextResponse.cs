using System;
using System.Collections.Generic;
using System.Linq;
using SerialPortWrapper;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Text replies: CR-terminated lines, "&lt;TAG&gt;value,value...\r"
    /// </summary>
    internal static class TextResponse
    {
        public static IEnumerable<string> Lines(Response response)
        {
            // Empty pieces are dropped before LFs are trimmed, so CRLF endings work, but a lone LF
            // between two CRs becomes a kept empty line.
            return response.Text.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim('\n'));
        }

        /// <summary>
        /// The comma-separated values of the first line that starts with the tag, or null
        /// </summary>
        public static string[] TaggedValues(Response response, string tag)
        {
            var line = Lines(response).FirstOrDefault(x => x.StartsWith(tag, StringComparison.Ordinal));
            return line?.Substring(tag.Length).Split(',');
        }

        /// <summary>
        /// "key:value" lines, the value being everything after the first ':'; null when a line is not of that form
        /// </summary>
        public static List<ResponseValue> KeyValues(IEnumerable<string> lines)
        {
            var values = new List<ResponseValue>();
            foreach (var line in lines)
            {
                var separator = line.IndexOf(':');
                // The key must parse as an int, so "-5" passes while ":x" and lines without ':'
                // fail. The value may hold more colons.
                if (separator <= 0 || !int.TryParse(line.Substring(0, separator), out _))
                {
                    return null;
                }

                values.Add(new ResponseValue(line.Substring(0, separator), line.Substring(separator + 1)));
            }

            // No lines gives an empty list, not null.
            return values;
        }
    }
}
