/*
 * Tells whether a value appears in a comma-separated list whose entries are single values or
 * inclusive numeric ranges. Both sides are formatted with the invariant culture and entries are
 * trimmed. An entry matches on case-insensitive equality or, failing that, as a min-max range that
 * holds the number. Example: "1,3,5-7" holds 3 and 6 but not 4.
 */
using System;
using System.Globalization;
using System.Linq;

namespace UI.Core.Converters
{
    /// <summary>
    /// A list of dependency values as the configuration writes it: "1,3,5-7".
    /// </summary>
    internal static class ValueList
    {
        public static bool Contains(object values, object value)
        {
            var text = string.Format(CultureInfo.InvariantCulture, "{0}", value);
            return string.Format(CultureInfo.InvariantCulture, "{0}", values)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .Any(x => string.Equals(x, text, StringComparison.OrdinalIgnoreCase) || InRange(x, text));
        }

        private static bool InRange(string range, string text)
        {
            // Searching from index 1 keeps a leading minus with the lower bound, so "-5-3" splits
            // at index 2 into -5 and 3.
            var separator = range.IndexOf('-', 1);
            return separator > 0
                   && decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)
                   && decimal.TryParse(range.Substring(0, separator), NumberStyles.Float, CultureInfo.InvariantCulture, out var min)
                   && decimal.TryParse(range.Substring(separator + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var max)
                   && number >= min && number <= max;
        }
    }
}
