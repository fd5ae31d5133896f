/*
 * Event arguments that carry the path of one file to delete. The path is set once by the
 * constructor and is read-only after that.
 */
using System;

namespace UI.Core.Communication.Events
{
    public class DeleteFileEventArgs : EventArgs
    {
        public string CurrentFilePath { get; private set; }
        
        public DeleteFileEventArgs(string currentFilePath)
        {
            CurrentFilePath = currentFilePath;
        }
    }
}
