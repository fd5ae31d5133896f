/*
 * One entry in a folder listing: a name, an item type and an integer size. All three are set once
 * by the constructor.
 */
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Models.FileManagement
{
    public class FolderItem
    {
        public string ItemName { get; private set; }

        public FolderItemType Type { get; private set; }

        public int Size { get; private set; }

        public FolderItem(string itemName, FolderItemType type, int size)
        {
            Size = size;
            Type = type;
            ItemName = itemName;
        }
    }
}
