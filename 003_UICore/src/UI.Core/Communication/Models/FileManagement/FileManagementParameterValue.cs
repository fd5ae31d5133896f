/*
 * Encodes a typed parameter value as a type byte, then a length byte for strings only, then the
 * raw value bytes. Create looks up the type byte and converts the value once and stores both.
 * ToBytes therefore only assembles the stored fields.
 */
using System;
using UI.Core.Communication.Responses.AdvancedResponses;

namespace UI.Core.Communication.Models.FileManagement
{
    public abstract class FileManagementParameterValue
    {
        public byte ParameterType { get; set; }
        public byte[] ParameterBytes { get; set; }
        public abstract byte[] ToBytes();
    }
    
    public class FileManagementParameterValue <T> : FileManagementParameterValue
    {
        public T ParameterValue { get; private set; }

        public override byte[] ToBytes()
        {
            // if parameter is string - size parameter is needed.
            var isStringValue = typeof(T) == typeof(string);
            
            // Example: string bytes of length 4 give 6 bytes (type, length 4, data), and a
            // non-string of 4 bytes gives 5.
            var valueBytes = new byte[ParameterBytes.Length + (isStringValue ? 2 : 1)];
            
            // Set parameter type.
            valueBytes[0] = ParameterType;
            

            if (isStringValue)
            {
                // Set parameter length.
                valueBytes[1] = (byte) ParameterBytes.Length;
            }
            
            // Set actual bytes.
            System.Buffer.BlockCopy(ParameterBytes, 0, valueBytes, isStringValue ? 2 : 1, ParameterBytes.Length);
            
            return valueBytes;
        }

        /// <summary>
        /// Create is the only path that sets ParameterValue, because its setter is private. Both
        /// ParameterBytes and ParameterType are filled here.
        /// </summary>
        public static FileManagementParameterValue Create(T value)
        {
            var parameterType =
               ParameterTypeMap.GetParameterType<T>();
            var converter = new ValueToBytesDataConverter<T>();
            // If the converter cannot handle T, the data is empty. ToBytes then emits only the
            // type byte, or for a string the type and a zero length.
            var data =  converter.CanConvert ?
                    converter.Convert(value) : new byte[]{};
            
            return new FileManagementParameterValue<T>()
            {
                ParameterBytes = data,
                ParameterType =  parameterType.Byte,
                ParameterValue = value
            };
        }
    }
}
