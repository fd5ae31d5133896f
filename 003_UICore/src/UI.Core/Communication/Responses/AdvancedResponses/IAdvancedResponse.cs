/*
 * Read-only view of a device response: raw bytes, payload with its 16-bit length, 16-bit checksum,
 * validity flag and response id.
 */
using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Responses.AdvancedResponses
{
    public interface IAdvancedResponse
    {
        byte[] Binary { get; }

        ushort Crc { get; }

        bool IsValid { get; }

        byte[] Payload { get; }

        ushort PayloadLength { get; }

        ResponseId ResponseId { get; }
    }
}
