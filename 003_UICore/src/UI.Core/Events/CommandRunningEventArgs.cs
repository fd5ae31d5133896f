/*
 * Event data reporting whether a command is running. The value is fixed at construction because
 * its setter is private.
 */
using System;

namespace UI.Core.Events
{
    public sealed class CommandRunningEventArgs : EventArgs
    {
        public bool IsCommandRunning { get; private set; }

        public CommandRunningEventArgs(bool isCommandRunning)
        {
            IsCommandRunning = isCommandRunning;
        }
    }
}
