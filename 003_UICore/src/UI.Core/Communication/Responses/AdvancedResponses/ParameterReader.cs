/*
 * Decodes the typed value layout shared by file management replies and status data. ReadParameters
 * walks a whole payload and calls ReadValue for each value. ReadValue moves a caller-owned index,
 * so the index always points just past the last value read. Any malformed input ends in a
 * FormatException that callers catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace UI.Core.Communication.Responses.AdvancedResponses
{
    /// <summary>
    /// Reads typed values [type: byte][value] (strings [type][length: byte][ASCII]) and parameters [id: int16][type][value]
    /// </summary>
    internal static class ParameterReader
    {
        public static object ReadValue(byte[] bytes, ref int index)
        {
            var typeCode = bytes[index];
            // When no map entry has this code, the default pair's Key is null and the ?? throws.
            var type = ParameterTypeMap.Types.FirstOrDefault(x => x.Value.Byte == typeCode).Key
                       ?? throw new FormatException($"Unknown value type {typeCode}");
            index++;

            if (type == typeof(string) && index >= bytes.Length)
            {
                throw new FormatException("Value is cut short");
            }

            // Only strings carry their own length byte. Other types take their marshalled size, so
            // an int value reads 4 bytes.
            int length = type == typeof(string) ? bytes[index++] : Marshal.SizeOf(type);
            if (index + length > bytes.Length)
            {
                throw new FormatException("Value is cut short");
            }

            var valueBytes = new byte[length];
            Array.Copy(bytes, index, valueBytes, 0, length);
            index += length;

            return ByteToValueConverterFactory.Convert(type, valueBytes);
        }

        public static Dictionary<short, object> ReadParameters(byte[] bytes)
        {
            var parameters = new Dictionary<short, object>();
            var index = 0;
            while (index < bytes.Length)
            {
                // There must be 2 id bytes plus a type byte. For example, 2 bytes left at index 10
                // of 12 fails here.
                if (index + 3 > bytes.Length)
                {
                    throw new FormatException("Parameter is cut short");
                }

                // The id is big-endian, so bytes 00 07 give 7.
                var id = (short)(bytes[index] << 8 | bytes[index + 1]);
                index += 2;
                // A repeated id overwrites the earlier value. An empty payload yields an empty
                // dictionary.
                parameters[id] = ReadValue(bytes, ref index);
            }

            return parameters;
        }
    }
}
