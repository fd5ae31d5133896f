/*
 * Serializes one file-management parameter as a two-byte id followed by its value's own encoding.
 * FileManagement concatenates these after its command byte.
 */
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Models.FileManagement
{
    public class FileManagementParameter
    {
        public FileManagementRequestParameter FileManagementRequestParameter { get; private set; }
        public FileManagementParameterValue ParameterValue { get; private set; }

        public FileManagementParameter(FileManagementRequestParameter fileManagementRequestParameter, FileManagementParameterValue parameterValue)
        {
            FileManagementRequestParameter = fileManagementRequestParameter;
            ParameterValue = parameterValue;
        }

        /// <summary>
        /// Layout: bytes 0-1 are the parameter id converted from a short, then the output of
        /// ParameterValue.ToBytes(). Example: a 3-byte value encoding gives a 5-byte result.
        /// </summary>
        public byte[] ToBytes()
        {
            var idConverter = new ValueToBytesDataConverter<short>();
            var idBytes = idConverter.Convert((short)FileManagementRequestParameter);
            var parameterBytes = ParameterValue.ToBytes();
            var fileManagementParameterBytes = new byte[parameterBytes.Length + 2];
            // Only the first two id bytes are copied. This matches the fixed two-byte id slot.
            System.Buffer.BlockCopy(idBytes, 0, fileManagementParameterBytes, 0, 2);
            System.Buffer.BlockCopy(parameterBytes, 0, fileManagementParameterBytes, 2, parameterBytes.Length);
            return fileManagementParameterBytes;
        }
    }
}
