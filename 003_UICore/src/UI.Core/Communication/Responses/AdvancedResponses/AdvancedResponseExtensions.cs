/*
 * ToAdvancedResponse checks the frame length before AdvancedResponse decodes it, then accepts only
 * listed response ids. ToAdditionalResponsesCount reads a 4-byte payload as a big-endian int.
 * Neither method looks at IsValid, so the CRC result is left to callers.
 */
using System.Linq;
using SerialPortWrapper;
using Teltonika.Functional;
using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Responses.AdvancedResponses
{
    public static class AdvancedResponseExtensions
    {
        /// <summary>
        /// Parses a response frame that must carry one of the expected response ids
        /// </summary>
        public static Result<AdvancedResponse> ToAdvancedResponse(this Response response, ResponseId[] expected)
        {
            var bytes = response.Bytes;
            // The first test makes sure bytes 10 and 11 exist before they are read. The second
            // requires the exact length. For example, length bytes 0x00 0x04 demand 12 + 4 + 2 =
            // 18 bytes, and a longer or shorter frame fails.
            if (bytes.Length < AdvancedResponse.HeaderLength + AdvancedResponse.CrcLength
                || bytes.Length != AdvancedResponse.HeaderLength + (bytes[10] << 8 | bytes[11]) + AdvancedResponse.CrcLength)
            {
                return Result.Fail<AdvancedResponse>("Invalid response length");
            }

            var advancedResponse = new AdvancedResponse(bytes);
            // An empty expected array rejects every frame.
            if (!expected.Contains(advancedResponse.ResponseId))
            {
                return Result.Fail<AdvancedResponse>($"Unexpected response {advancedResponse.ResponseId}, expected {string.Join(",", expected)}");
            }

            return Result.Ok(advancedResponse);
        }

        /// <summary>
        /// Number of frames that follow an acknowledgement: int32 payload
        /// </summary>
        public static Result<int> ToAdditionalResponsesCount(this AdvancedResponse response, ResponseId expected)
        {
            if (response.ResponseId != expected || response.PayloadLength != 4)
            {
                return Result.Fail<int>($"Invalid {expected} response");
            }

            // The converter returns a boxed int, which the cast unboxes. Payload 00 00 00 05 gives
            // 5, and FF FF FF FF wraps to -1.
            return Result.Ok((int)ByteToValueConverterFactory.Default.Get<int>().Convert(response.Payload));
        }
    }
}
