/*
 * A folder listing: a root directory plus its items. The caller's list is stored directly rather
 * than copied.
 */
using System.Collections.Generic;
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Models.FileManagement
{
    public class FolderStructure
    {
        public string RootDirectory { get; private set; }

        public List<FolderItem> Items { get; private set; }

        public FolderStructure(string rootDirectory, List<FolderItem> items)
        {
            Items = items;
            RootDirectory = rootDirectory;
        }
    }
}
