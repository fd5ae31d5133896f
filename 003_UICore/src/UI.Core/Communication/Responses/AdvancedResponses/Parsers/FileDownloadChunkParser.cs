/*
 * Turns one download chunk reply into a DownloadChunk for DownloadItem.AddChunk. The first 4 bytes
 * are the chunk number, and the rest of the payload is copied out as the chunk's data.
 */
using System;
using System.Linq;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// One file chunk: [chunk number: uint32][data]
    /// </summary>
    internal sealed class FileDownloadChunkParser
    {
        private readonly AdvancedResponse _response;

        public FileDownloadChunkParser(AdvancedResponse response)
        {
            _response = response;
        }

        public Result<DownloadChunk> GetValue()
        {
            // Four bytes is the minimum. A 4-byte payload yields a chunk with empty data, and a
            // 104-byte payload yields 100 data bytes.
            if (_response == null || !_response.IsValid || _response.PayloadLength < 4)
            {
                return Result.Fail<DownloadChunk>("Invalid file chunk");
            }

            var number = (uint)ByteToValueConverterFactory.Default.Get<uint>().Convert(_response.Payload.Take(4).ToArray());
            var data = new byte[_response.PayloadLength - 4];
            Array.Copy(_response.Payload, 4, data, 0, data.Length);

            return Result.Ok(new DownloadChunk(number, data));
        }
    }
}
