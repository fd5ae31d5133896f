/*
 * Pairs a device file's timestamp with its size, and treats the file as empty only when both are
 * zero.
 */
namespace UI.Core.Communication
{
    public class DeviceFileInfo
    {
        public int TimeStamp { get; set; }

        public int FileSize { get; set; }

        public bool IsEmpty => TimeStamp == 0 && FileSize == 0;

        public DeviceFileInfo(int timeStamp, int fileSize)
        {
            TimeStamp = timeStamp;
            FileSize = fileSize;
        }
    }
}
