/*
 * Groups a FileManagement command with the expected number of data packets and the payload chunk
 * size. All three are read-only after construction.
 */
namespace UI.Core.Communication.Models.FileManagement
{
    public class CommandParametersInfo
    {
        public uint ExpectedDataPackets { get; private set; }
        
        
        public ushort PayloadChunkSize { get; private set; }
        
        /// <summary>
        /// Its ToBytes gives the command byte followed by each parameter's bytes.
        /// </summary>
        public FileManagement CommandParameters { get; private set; }
        
        public CommandParametersInfo(uint expectedDataPackets, ushort payloadChunkSize, FileManagement commandParameters)
        {
            CommandParameters = commandParameters;
            PayloadChunkSize = payloadChunkSize;
            ExpectedDataPackets = expectedDataPackets;
        }
    }
}
