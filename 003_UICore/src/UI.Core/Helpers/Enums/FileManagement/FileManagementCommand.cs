/*
 * One-byte codes of file management commands: download, upload, remove, file info.
 */
namespace UI.Core.Helpers.Enums.FileManagement
{
    public enum FileManagementCommand : byte
    {
        DownloadFile = 0x01,
        UploadFile = 0x02,
        RemoveFile = 0x03,
        FileInfo = 0x04
    }
}
