using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;

namespace UI.Core.Utils
{
    [SuppressMessage("Security", "CA5351:Do Not Use Broken Cryptographic Algorithms")]
    internal class FileCompare
    {
        /// <summary>
        /// True when any file directly in folderPath has the same MD5 content hash as targetFile.
        /// File names are ignored and subfolders are not searched. An empty folder gives false.
        /// </summary>
        public static bool CheckIfFileAvailable(string folderPath, string targetFile)
        {
            
            // Creates an array of all the files in the directory passed in
            string[] fileArray = Directory.GetFiles(folderPath);

            // Calculates the md5 of the target file
            string targetMd5 = CalculateMd5(targetFile);
            int len = fileArray.Length;

            // Loop through the files, calculating their md5 checksums and comparing them
            // to the target file
            for (int i = 0; i < len; i++)
                if (CalculateMd5(fileArray[i]) == targetMd5)
                {
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Returns the hash as uppercase hex byte pairs joined by dashes. Both sides use the same
        /// format, so string equality works.
        /// </summary>
        private static string CalculateMd5(string filename)
        {
            using var md5 = MD5.Create();
            using var stream = File.OpenRead(filename);
            var hash = md5.ComputeHash(stream);
            return BitConverter.ToString(hash);
        }
    }
}
