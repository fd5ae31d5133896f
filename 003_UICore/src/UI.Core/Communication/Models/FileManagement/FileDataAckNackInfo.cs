/*
 * Holds a return code and a packet number for file-data acknowledgement. Both are set once by the
 * constructor.
 */
namespace UI.Core.Communication.Models.FileManagement
{
    public class FileDataAckNackInfo
    {
        /// <summary>
        /// This is the raw byte as received; interpreting it is left to callers.
        /// </summary>
        public byte ReturnCode { get; private set; }
        
        /// <summary>
        /// Sequence number of packet to be resent.
        /// </summary>
        public int PacketNumberToResend { get; private set; }

        public FileDataAckNackInfo(byte returnCode, int packetNumberToResend)
        {
            PacketNumberToResend = packetNumberToResend;
            ReturnCode = returnCode;
        }
    }
}
