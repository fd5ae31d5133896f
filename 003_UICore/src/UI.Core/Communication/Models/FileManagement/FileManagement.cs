/*
 * Builds a file-management command payload: a one-byte command code, followed by the serialized
 * bytes of each parameter in the order they were passed. ToBytes serializes and sizes everything
 * in a first pass, then copies the pieces into one buffer in a second pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Models.FileManagement
{
    public class FileManagement
    {
        public FileManagementCommand FileManagementCommand { get; private set; }
        public List<FileManagementParameter> FileManagementParameters { get; private set; }

        public FileManagement(FileManagementCommand fileManagementCommand, params FileManagementParameter[] fileManagementParameter)
        {
            FileManagementCommand = fileManagementCommand;
            // ToList copies the params array into a new list. With no parameters the list is empty
            // and the payload is just the command byte.
            FileManagementParameters = fileManagementParameter.ToList();
        }

        public byte[] ToBytes()
        {
            var payloadLength = 0;
            var fileParameterByteValues = new List<byte[]>();
            // Each parameter is serialized only once. The lengths are summed here so the buffer
            // can be allocated at the exact size.
            foreach (var parameter in FileManagementParameters)
            {
                var parameterBytes = parameter.ToBytes();
                payloadLength += parameterBytes.Length;
                fileParameterByteValues.Add(parameterBytes);
            }
            //fileManagementCommand =  1 byte length.
            var payloadBytes = new byte[payloadLength + 1];
            payloadBytes[0] = Convert.ToByte(FileManagementCommand);
            var initialIndex = 1;
            // The running initialIndex keeps the parameters back to back, starting right after the
            // command byte, in list order.
            foreach (var parameterBytes in fileParameterByteValues)
            {
                Buffer.BlockCopy(parameterBytes,0, payloadBytes, initialIndex, parameterBytes.Length);
                initialIndex += parameterBytes.Length;
            }

            return payloadBytes;
        }
    }
}
