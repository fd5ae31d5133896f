using System;
using System.Text.RegularExpressions;

namespace ConfigurationParser
{
    /// <summary>
    /// A matching rule that pairs a file name pattern and an optional parent folder name with the
    /// type the file is validated as.
    /// </summary>
    public class FileType
    {
        /// <summary>
        /// Configuration file parent directory name condition.
        /// </summary>
        public string ParentDirectory { get; set; }
        /// <summary>
        /// Configuration file name regex condition.
        /// </summary>
        public Regex NamePattern { get; set; }
        /// <summary>
        /// Configuration file type.
        /// </summary>
        public Type ObjType { get; set; }

        /// <summary>
        /// Base type constructor.
        /// </summary>
        public FileType()
        {
        }

        /// <summary>
        /// Creates choice condition for base configuration.
        /// </summary>
        /// <param name="namePattern">File name regex.</param>
        /// <param name="objType">Configuration file type.</param>
        public FileType(Regex namePattern, Type objType)
        {
            // An empty ParentDirectory means the file may sit in any folder.
            ParentDirectory = "";
            NamePattern = namePattern;
            ObjType = objType;
        }
        
        /// <summary>
        /// Creates choice condition for specific configuration.
        /// </summary>
        /// <param name="parentDirectory">Parent directory name.</param>
        /// <param name="namePattern">File name regex.</param>
        /// <param name="objType">Configuration file type.</param>
        public FileType(string parentDirectory, Regex namePattern, Type objType)
        {
            // Compared only with the name of the immediate parent folder, using exact,
            // case-sensitive equality.
            ParentDirectory = parentDirectory;
            NamePattern = namePattern;
            ObjType = objType;
        }
    }
}
