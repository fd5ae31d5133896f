/*
 * Turns a download request reply into an empty DownloadItem that later chunks fill and validate.
 * It needs the return-code check to pass and three parameters of exact types.
 */
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Reply to a download request: the file's size, chunk count and CRC
    /// </summary>
    internal sealed class FileDownloadAckParser
    {
        private readonly AdvancedResponse _response;

        public FileDownloadAckParser(AdvancedResponse response)
        {
            _response = response;
        }

        public Result<DownloadItem> GetValue()
        {
            var parameters = FileManagementResponse.GetParameters(_response);
            if (parameters.IsFailure)
            {
                return Result.Fail<DownloadItem>(parameters.Error);
            }

            // Get only succeeds when the stored value's type is exactly the one asked for, so the
            // size must be a uint, the chunk count a uint and the CRC a ushort.
            var fileSize = parameters.Value.Get<uint>(FileManagementResponse.FileSize);
            var chunkCount = parameters.Value.Get<uint>(FileManagementResponse.ChunkCount);
            var fileCrc = parameters.Value.Get<ushort>(FileManagementResponse.FileCrc);

            // Errors are checked in order: size, then chunk count, then CRC. Only the first
            // missing value is reported. The cast gives the conditional one common type.
            var failure = fileSize.IsFailure ? fileSize : chunkCount.IsFailure ? chunkCount : (Result)fileCrc;
            return failure.IsFailure
                ? Result.Fail<DownloadItem>(failure.Error)
                : Result.Ok(new DownloadItem(fileSize.Value, chunkCount.Value, fileCrc.Value));
        }
    }
}
