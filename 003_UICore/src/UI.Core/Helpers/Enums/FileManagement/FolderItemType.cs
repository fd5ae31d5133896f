/*
 * One-byte tag telling whether a folder entry is a file or a folder.
 */
namespace UI.Core.Helpers.Enums.FileManagement
{
    public enum FolderItemType : byte
    {
        File = 0x00,
        Folder = 0x01
    }
}
