/*
 * Progress data for a capture transfer, giving the current chunk and the total chunk count; the
 * setters are private, so values stay as constructed.
 */
using System;

namespace UI.Core.Communication.Events.FileDownload
{
    public class CaptureChunkEventArgs : EventArgs
    {
        public int CurrentChunk { get; private set; }
        public int TotalChunks { get; private set; }

        public CaptureChunkEventArgs(int currentChunk, int totalChunks)
        {
            CurrentChunk = currentChunk;
            TotalChunks = totalChunks;
        }
    }
}
