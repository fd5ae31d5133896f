/*
 * Holds a root directory plus a mutable list of file names. The list starts empty, so callers can
 * add names without checking for null.
 */
using System.Collections.Generic;
using UI.Core.Helpers.Enums.FileManagement;

namespace UI.Core.Communication.Models.FileManagement
{
    public class FileDumpStructure
    {
        public string RootDirectory { get; private set; }

        public List<string> FileNames { get; set; }

        public FileDumpStructure(string rootDirectory)
        {
            RootDirectory = rootDirectory;
            FileNames = new List<string>();
        }
    }
}
