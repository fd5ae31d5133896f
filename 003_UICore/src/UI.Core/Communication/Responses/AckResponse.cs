using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Acknowledgement: [count: int32], the number of frames or records that follow
    /// </summary>
    public static class AckResponse
    {
        /// <summary>
        /// Count is 0 when parsing fails, so callers must check the return value before using the
        /// count.
        /// </summary>
        public static bool TryParse(AdvancedResponse response, out int count)
        {
            var result = response.ToAdditionalResponsesCount(ResponseId.Ack);
            count = result.IsSuccess ? result.Value : 0;
            return result.IsSuccess;
        }
    }
}
