/*
 * Each numeric value is turned into BitConverter's machine-order bytes and then reversed on
 * little-endian machines, giving network order. Strings become raw ASCII bytes with no length
 * prefix. CanConvert should be checked before Convert.
 */
using System;
using System.Linq;
using System.Text;

namespace UI.Core.Communication.Responses.AdvancedResponses
{
    /// <summary>
    /// Converts a value to its big-endian bytes (strings to ASCII)
    /// </summary>
    public sealed class ValueToBytesDataConverter<T>
    {
        public bool CanConvert => ParameterTypeMap.Types.ContainsKey(typeof(T));

        public byte[] Convert(T value)
        {
            // The switch works on the runtime value. A null string matches no case and reaches the
            // default branch, which throws.
            switch (value)
            {
                case string text:
                    // Characters outside ASCII are encoded as '?'.
                    return Encoding.ASCII.GetBytes(text);
                case byte number:
                    return new[] { number };
                case short number:
                    return BigEndian(BitConverter.GetBytes(number));
                case ushort number:
                    return BigEndian(BitConverter.GetBytes(number));
                case int number:
                    // For example, 258 gives 02 01 00 00 on a little-endian machine, which becomes
                    // 00 00 01 02.
                    return BigEndian(BitConverter.GetBytes(number));
                case uint number:
                    return BigEndian(BitConverter.GetBytes(number));
                case long number:
                    return BigEndian(BitConverter.GetBytes(number));
                case ulong number:
                    return BigEndian(BitConverter.GetBytes(number));
                default:
                    throw new NotSupportedException($"{typeof(T).Name} can not be converted to bytes");
            }
        }

        private static byte[] BigEndian(byte[] bytes)
        {
            // On a big-endian machine the bytes are already in order and are returned as they are.
            return BitConverter.IsLittleEndian ? bytes.Reverse().ToArray() : bytes;
        }
    }
}
