namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// One chunk of a downloaded file: [chunk number: uint32, from 1][data]
    /// </summary>
    public sealed class DownloadChunk
    {
        public DownloadChunk(uint number, byte[] data)
        {
            Number = number;
            Data = data;
        }

        /// <summary>
        /// DownloadItem sorts by this number, so chunk arrival order does not matter.
        /// </summary>
        public uint Number { get; }

        public byte[] Data { get; }
    }
}
