using System.Collections.Generic;
using System.Linq;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// A file downloaded from the device chunk by chunk; valid when every chunk came and the file has the announced size and CRC
    /// </summary>
    public sealed class DownloadItem
    {
        /// <summary>
        /// Chunks are keyed by number so FileBytes joins them in order regardless of arrival.
        /// </summary>
        private readonly SortedDictionary<uint, byte[]> _chunks = new SortedDictionary<uint, byte[]>();
        private readonly uint _fileSize;
        private readonly ushort _fileCrc;

        public DownloadItem(uint fileSize, uint expectedChunkCount, ushort fileCrc)
        {
            _fileSize = fileSize;
            _fileCrc = fileCrc;
            ExpectedChunkCount = expectedChunkCount;
        }

        public uint ExpectedChunkCount { get; }

        /// <summary>
        /// The byte array is rebuilt on every call.
        /// </summary>
        public byte[] FileBytes => _chunks.Values.SelectMany(x => x).ToArray();

        public bool IsValid
        {
            get
            {
                var fileBytes = FileBytes;
                // All three must hold: chunk count, total length and the CRC16 of the joined
                // bytes.
                return _chunks.Count == ExpectedChunkCount && fileBytes.Length == _fileSize && Crc16.ComputeChecksum(fileBytes) == _fileCrc;
            }
        }

        public void AddChunk(DownloadChunk chunk)
        {
            // A repeated chunk number replaces the earlier data, so a resent chunk is not counted
            // twice.
            _chunks[chunk.Number] = chunk.Data;
        }
    }
}
