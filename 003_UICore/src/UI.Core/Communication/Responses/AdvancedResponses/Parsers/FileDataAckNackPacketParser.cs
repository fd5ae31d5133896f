/*
 * Turns a data packet acknowledgement into a FileDataAckNackInfo. The reply must be valid and
 * exactly 5 bytes: the code byte is passed on as it is, and bytes 1 to 4 are decoded as the packet
 * number by the shared converter.
 */
using System.Linq;
using Teltonika.Functional;
using UI.Core.Communication.Models.FileManagement;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Acknowledgement of uploaded data packets: [code: byte][packet number: int32]
    /// </summary>
    internal sealed class FileDataAckNackPacketParser
    {
        private readonly AdvancedResponse _response;

        public FileDataAckNackPacketParser(AdvancedResponse response)
        {
            _response = response;
        }

        public Result<FileDataAckNackInfo> GetValue()
        {
            if (_response == null || !_response.IsValid || _response.PayloadLength != 5)
            {
                return Result.Fail<FileDataAckNackInfo>("Invalid file data ACK/NACK");
            }

            var packetNumber = (int)ByteToValueConverterFactory.Default.Get<int>().Convert(_response.Payload.Skip(1).ToArray());

            return Result.Ok(new FileDataAckNackInfo(_response.Payload[0], packetNumber));
        }
    }
}
