/*
 * Decodes records reading progress from a reply of the records count type.
 */
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Records reading progress: [records read: int16][records total: int16]
    /// </summary>
    public static class RecordsCountResponse
    {
        public static bool TryParse(AdvancedResponse response, out short recordsRead, out short recordsTotal)
        {
            recordsRead = 0;
            recordsTotal = 0;
            // A wrong reply id or a payload that is not exactly 4 bytes returns false, with both
            // outputs left at 0.
            if (response.ResponseId != ResponseId.RecordsCount || response.PayloadLength != 4)
            {
                return false;
            }

            // Each count is two bytes decoded by the shared converter: bytes 0 and 1 give the
            // records read, and bytes 2 and 3 give the total.
            recordsRead = (short)ByteToValueConverterFactory.Default.Get<short>().Convert(new[] { response.Payload[0], response.Payload[1] });
            recordsTotal = (short)ByteToValueConverterFactory.Default.Get<short>().Convert(new[] { response.Payload[2], response.Payload[3] });
            return true;
        }
    }
}
