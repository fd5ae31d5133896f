/*
 * Turns a file info reply into a DeviceFileInfo. After the return-code check, it reads the time
 * and size parameters, which must both be stored as uint.
 */
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Reply to a file info request: the file's time (Unix seconds) and size
    /// </summary>
    internal sealed class FileInfoParser
    {
        private readonly AdvancedResponse _response;

        public FileInfoParser(AdvancedResponse response)
        {
            _response = response;
        }

        public Result<DeviceFileInfo> GetValue()
        {
            var parameters = FileManagementResponse.GetParameters(_response);
            if (parameters.IsFailure)
            {
                return Result.Fail<DeviceFileInfo>(parameters.Error);
            }

            var time = parameters.Value.Get<uint>(FileManagementResponse.Time);
            var fileSize = parameters.Value.Get<uint>(FileManagementResponse.FileSize);

            // The time is checked first, so when both parameters are missing, the time error is
            // the one reported.
            var failure = time.IsFailure ? time : (Result)fileSize;
            return failure.IsFailure
                ? Result.Fail<DeviceFileInfo>(failure.Error)
                : Result.Ok(new DeviceFileInfo((int)time.Value, (int)fileSize.Value));
        }
    }
}
