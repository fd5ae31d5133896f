/*
 * Upload settings: expected data packet count, the payload chunk size, and how many packets are
 * sent before an acknowledgement. All are fixed by the constructor.
 */
namespace UI.Core.Communication.Models.FileManagement
{
    public class FileUploadInfo
    {
        public FileUploadInfo(uint expectedDataPackets, ushort payloadChunkSize, byte numberOfPacketsBeforeAck)
        {
            NumberOfPacketsBeforeAck = numberOfPacketsBeforeAck;
            PayloadChunkSize = payloadChunkSize;
            ExpectedDataPackets = expectedDataPackets;
        }
        
        public uint ExpectedDataPackets { get; private set; }
        
        public ushort PayloadChunkSize { get; private set; }
        
        public byte NumberOfPacketsBeforeAck { get; private set; }
    }
}
