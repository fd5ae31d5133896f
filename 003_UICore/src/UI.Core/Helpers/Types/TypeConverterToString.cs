/*
 * Formats values as text, giving float and double a fixed invariant format and sending every other
 * type to Convert.ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UI.Core.Helpers.Types
{
    public class TypeConverterToString
    {
        private static readonly Dictionary<Type, Func<object, string>> TypeConverters = new Dictionary<Type, Func<object, string>>()
        {
            {typeof(double), Double},
            {typeof(float), Float}
        };

        public static string ConvertValue(object value)
        {
            // The lookup uses the exact runtime type, so a null value throws here.
            if (TypeConverters.TryGetValue(value.GetType(), out var convertFunc))
                return convertFunc.Invoke(value);
            return Convert.ToString(value);
        }

        private static string Float(object value)
        {
            // Prints up to 15 decimals with no exponent or grouping and drops trailing zeros, so
            // 2.5 gives "2.5" and 3.0 gives "3".
            return ((float)value).ToString("0.###############", CultureInfo.InvariantCulture);
        }

        public static string Double(object value)
        {
            return ((double)value).ToString("0.###############", CultureInfo.InvariantCulture);
        }
    }
}
