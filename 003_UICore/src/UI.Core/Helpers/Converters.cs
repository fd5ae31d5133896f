using System;
using System.Globalization;

namespace UI.Core.Helpers
{
    public static class Converters
    {
        /// <summary>
        /// Converts a hex string ("0A1B...") to bytes; null if the string is not an even number of hex digits
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            if (string.IsNullOrEmpty(hex) || hex.Length % 2 != 0)
            {
                return null;
            }

            var bytes = new byte[hex.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
                {
                    return null;
                }
            }

            return bytes;
        }
    }
}
