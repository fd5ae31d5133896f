/*
 * Reports whether a remove request succeeded. It uses only the return-code check in
 * FileManagementResponse.GetParameters and passes on that success or error message without the
 * parameters themselves.
 */
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Reply to a remove request
    /// </summary>
    internal sealed class FileDeleteAckParser
    {
        private readonly AdvancedResponse _response;

        public FileDeleteAckParser(AdvancedResponse response)
        {
            _response = response;
        }

        public Result GetValue()
        {
            return FileManagementResponse.GetParameters(_response);
        }
    }
}
