/*
 * Event data carrying a transmission state and a progress number, both fixed at construction.
 */
using System;

namespace UI.Core.Communication
{
    public class TransmissionEventArgs : EventArgs
    {
        public TransmissionState State { get; private set; }

        public int Progress { get; private set; }

        public TransmissionEventArgs(TransmissionState state, int progress)
        {
            State = state;
            Progress = progress;
        }
    }
}
