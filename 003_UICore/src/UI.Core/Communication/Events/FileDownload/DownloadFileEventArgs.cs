/*
 * Progress data for downloading files, giving the current file position and the total count;
 * private setters keep both values as constructed.
 */
#region Using Directives

using System;

#endregion

namespace UI.Core.Communication.Events.FileDownload
{
    public class DownloadFileEventArgs : EventArgs
    {
        public int CurrentFile { get; private set; }
        public int TotalFiles { get; private set; }

        public DownloadFileEventArgs(int currentFile, int totalFiles)
        {
            CurrentFile = currentFile;
            TotalFiles = totalFiles;
        }
    }
}
