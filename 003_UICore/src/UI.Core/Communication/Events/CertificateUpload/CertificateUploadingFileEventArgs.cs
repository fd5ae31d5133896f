/*
 * Immutable progress data for a certificate upload at file level, holding the current file
 * position and the total file count, both fixed at construction.
 */
#region Using Directives

using System;

#endregion

namespace UI.Core.Communication.Events.CertificateUpload
{
    public class CertificateUploadingFileEventArgs : EventArgs
    {
        public int CurrentFile { get; }

        public int TotalFiles { get; }

        public CertificateUploadingFileEventArgs(int currentFile, int totalFiles)
        {
            TotalFiles = totalFiles;
            CurrentFile = currentFile;
        }
    }
}
