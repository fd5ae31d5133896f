/*
 * Event data carrying one integer, TimeLeft, which is set at construction and cannot be changed
 * afterwards.
 */
using System;

namespace UI.Core.Events
{
    public sealed class CaptureLogEventArgs : EventArgs
    {
        public int TimeLeft { get; private set; }

        public CaptureLogEventArgs(int timeLeft)
        {
            TimeLeft = timeLeft;
        }
    }
}
