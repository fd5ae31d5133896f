/*
 * Builds a device upload-file command from a local file. The command carries the file size, the
 * number of 512-byte packets, the chunk size, a CRC16 of the whole contents and the target path on
 * the device. The packet count and chunk size are also returned beside the command, so the caller
 * can split the payload to match.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UI.Core.Communication;
using UI.Core.Communication.Models.FileManagement;
using UI.Core.Helpers.Enums.FileManagement;
using Teltonika.Functional;

namespace UI.Core.Helpers
{
    public static class UploadFileUtils
    {
        private const int UploadChunkSize = 512;

        public static async Task<Result<CommandParametersInfo>> GenerateUploadNotificationParameters(string filePath, string filePathInDevice, CancellationToken cancellationToken)
        {
            var fileBytesLen = new FileInfo(filePath).Length;

            // The size parameter is 32-bit, so a file of 4 GiB or more makes uint.Parse throw
            // OverflowException.
            var fileSizeParameter = new FileManagementParameter(FileManagementRequestParameter.FileSize, FileManagementParameterValue<uint>.Create(uint.Parse(fileBytesLen.ToString(CultureInfo.InvariantCulture))));
            var payloadChunckSizeParameter = new FileManagementParameter(FileManagementRequestParameter.PayloadChunckSize, FileManagementParameterValue<ushort>.Create((ushort)UploadChunkSize));
            // Uses ceiling division: 1300 bytes gives 2.54 and so 3 packets, and files up to 512
            // bytes, including empty ones, count as 1.
            uint noOfPackets = fileBytesLen > UploadChunkSize ? uint.Parse(Math.Ceiling(fileBytesLen / (decimal)UploadChunkSize).ToString(CultureInfo.InvariantCulture)) : 1;
            var noOfPacketsParameter = new FileManagementParameter(FileManagementRequestParameter.NumberOfExpectedPackets, FileManagementParameterValue<uint>.Create(noOfPackets));

            // Reads the whole file into memory to compute the checksum.
            var fileCrcParameter = new FileManagementParameter(FileManagementRequestParameter.FileCrc, FileManagementParameterValue<ushort>.Create(Crc16.ComputeChecksum(File.ReadAllBytes(filePath))));
            var requestingPathParameter = new FileManagementParameter(FileManagementRequestParameter.RequestingPath, FileManagementParameterValue<string>.Create(filePathInDevice));

            var fileManagementParameters = new[] { fileSizeParameter, noOfPacketsParameter, payloadChunckSizeParameter, fileCrcParameter, requestingPathParameter };

            return Result.Ok(new CommandParametersInfo(noOfPackets, UploadChunkSize, new FileManagement(FileManagementCommand.UploadFile, fileManagementParameters)));
        }
    }
}
