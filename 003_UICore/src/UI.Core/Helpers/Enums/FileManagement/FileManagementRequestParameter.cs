/*
 * 16-bit identifiers of file management request parameters: path, size, packet count, chunk size,
 * CRC.
 */
namespace UI.Core.Helpers.Enums.FileManagement
{
    public enum FileManagementRequestParameter : short
    {
        Download = 0x0001,
        RequestingPath = 0x0002,
        FileSize = 0x0003,
        NumberOfExpectedPackets = 0x0004,
        PayloadChunckSize = 0x0005,
        FileCrc = 0x0006,
        Upload = 0x0007
    }
}
