using System;
using System.Collections.Generic;

namespace UI.Core.Communication.Responses.AdvancedResponses
{
    /// <summary>
    /// Parameter type codes of the file management parameters: [parameter id: int16][type: byte][length: byte, strings only][value]
    /// </summary>
    public static class ParameterTypeMap
    {
        /// <summary>
        /// These are also the types that ValueToBytesDataConverter&lt;T&gt;.CanConvert accepts.
        /// </summary>
        internal static readonly Dictionary<Type, ParameterType> Types = new Dictionary<Type, ParameterType>
        {
            { typeof(byte), new ParameterType(0) },
            { typeof(ushort), new ParameterType(2) },
            { typeof(short), new ParameterType(3) },
            { typeof(uint), new ParameterType(4) },
            { typeof(int), new ParameterType(5) },
            { typeof(ulong), new ParameterType(6) },
            { typeof(long), new ParameterType(7) },
            { typeof(string), new ParameterType(8) }
        };

        public static ParameterType GetParameterType<T>()
        {
            // Any type not listed throws KeyNotFoundException. For example,
            // GetParameterType<int>().Byte is 5.
            return Types[typeof(T)];
        }
    }

    public sealed class ParameterType
    {
        public ParameterType(byte value)
        {
            Byte = value;
        }

        public byte Byte { get; }
    }
}
