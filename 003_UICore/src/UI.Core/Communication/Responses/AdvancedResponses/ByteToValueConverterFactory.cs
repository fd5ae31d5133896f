/*
 * Each call to Get returns a new, stateless converter, which hands its type to the shared static
 * Convert. Strings decode as ASCII. Integer types are folded big-endian into a ulong and then
 * narrowed to the requested type.
 */
using System;
using System.Linq;
using System.Text;

namespace UI.Core.Communication.Responses.AdvancedResponses
{
    /// <summary>
    /// Gives converters of big-endian bytes (ASCII for strings) to values
    /// </summary>
    public sealed class ByteToValueConverterFactory
    {
        public static readonly ByteToValueConverterFactory Default = new ByteToValueConverterFactory();

        public ByteToValueConverter<T> Get<T>()
        {
            return new ByteToValueConverter<T>();
        }

        internal static object Convert(Type type, byte[] bytes)
        {
            if (type == typeof(string))
            {
                return Encoding.ASCII.GetString(bytes);
            }

            // Each byte shifts the running value left by 8. For example, 01 02 03 gives 0x010203,
            // which is 66051. An empty array gives 0. With more than 8 bytes, only the last 8
            // survive.
            ulong value = bytes.Aggregate(0UL, (result, next) => result << 8 | next);

            // Casts are unchecked and keep the low bytes. For example, FF FE read as Int16 gives
            // 0xFFFE, which is -2.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                    return (byte)value;
                case TypeCode.Int16:
                    return (short)value;
                case TypeCode.UInt16:
                    return (ushort)value;
                case TypeCode.Int32:
                    return (int)value;
                case TypeCode.UInt32:
                    return (uint)value;
                case TypeCode.Int64:
                    return (long)value;
                case TypeCode.UInt64:
                    return value;
                default:
                    // Types outside the cases, such as bool, sbyte, double or a nullable, end
                    // here.
                    throw new NotSupportedException($"Bytes can not be converted to {type.Name}");
            }
        }
    }

    public sealed class ByteToValueConverter<T>
    {
        public object Convert(byte[] bytes)
        {
            return ByteToValueConverterFactory.Convert(typeof(T), bytes);
        }
    }
}
