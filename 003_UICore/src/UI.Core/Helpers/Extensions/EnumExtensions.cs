/*
 * Reads attributes from enum members and turns an enum's numeric value into bytes through its hex
 * text.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace UI.Core.Helpers.Extensions
{
    public static class EnumExtensions
    {
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            // Expects a named member and returns null when the attribute is absent.
            var attributes = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(T), inherit: false);
            return (attributes.Length > 0) ? (T)attributes[0] : default;
        }

        public static string GetAttributeOfTypeDescription(this Enum enumVal)
        {
            return enumVal.GetAttributeOfType<DescriptionAttribute>()?.Description;
        }

        public static byte[] Value(this Enum enumValue)
        {
            // "X" gives fixed-width hex for the underlying type, so an int-backed value 0x0102
            // becomes "00000102" and then the bytes 00 00 01 02, most significant first.
            string enumValuedString = enumValue.ToString("X");
            return Enumerable.Range(0, enumValuedString.Length).Where(x => x % 2 == 0).Select(x => Convert.ToByte(enumValuedString.Substring(x, 2), 16)).ToArray();
        }
    }
}
