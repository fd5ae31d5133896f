/*
 * The constructor decodes the whole frame at once. It takes the response id and payload length
 * from the header, copies the payload, reads the trailing CRC and compares it with a CRC16 of
 * everything after the protocol id.
 */
using System;
using UI.Core.Helpers.Enums.AdvancedCommand;

namespace UI.Core.Communication.Responses.AdvancedResponses
{
    /// <summary>
    /// Advanced response frame: protocolId (4), requestId (4), responseId (2), payloadLength (2), payload, CRC16 of requestId..payload (2), big-endian
    /// </summary>
    public sealed class AdvancedResponse : IAdvancedResponse
    {
        /// <summary>
        /// 4 + 4 + 2 + 2: protocol id, request id, response id and payload length.
        /// </summary>
        public const int HeaderLength = 12;
        public const int CrcLength = 2;

        public AdvancedResponse(byte[] binary)
        {
            Binary = binary;
            ResponseId = (ResponseId)ReadUInt16(binary, 8);
            PayloadLength = ReadUInt16(binary, 10);
            Payload = new byte[PayloadLength];
            // The array must already hold at least HeaderLength + PayloadLength + CrcLength bytes,
            // or Array.Copy and ReadUInt16 throw. ToAdvancedResponse checks this first.
            Array.Copy(binary, HeaderLength, Payload, 0, PayloadLength);
            Crc = ReadUInt16(binary, HeaderLength + PayloadLength);

            // Skips the 4 protocol id bytes. For a 4-byte payload, bytes 4 to 15 are checked and
            // the CRC sits at 16 and 17, giving an 18-byte frame.
            var checkedBytes = new byte[HeaderLength - 4 + PayloadLength];
            Array.Copy(binary, 4, checkedBytes, 0, checkedBytes.Length);
            // A mismatch only sets IsValid to false. Nothing throws, so callers must test it.
            IsValid = Crc16.ComputeChecksum(checkedBytes) == Crc;
        }

        public byte[] Binary { get; }

        public ushort Crc { get; }

        public bool IsValid { get; }

        public byte[] Payload { get; }

        public ushort PayloadLength { get; }

        public ResponseId ResponseId { get; }

        private static ushort ReadUInt16(byte[] bytes, int index)
        {
            // High byte first. For example, 0x01 0x02 gives 0x0102, which is 258.
            return (ushort)(bytes[index] << 8 | bytes[index + 1]);
        }
    }
}
