/*
 * Immutable progress data for a certificate upload, giving the position of the current chunk among
 * all chunks; both values are set once in the constructor.
 */
#region Using Directives

using System;

#endregion

namespace UI.Core.Communication.Events.CertificateUpload
{
    public class CertificateUploadingChunkEventArgs : EventArgs
    {
        public int CurrentChunk { get; }

        public int TotalChunks { get; }

        public CertificateUploadingChunkEventArgs(int currentChunk, int totalChunks)
        {
            CurrentChunk = currentChunk;
            TotalChunks = totalChunks;
        }
    }
}
