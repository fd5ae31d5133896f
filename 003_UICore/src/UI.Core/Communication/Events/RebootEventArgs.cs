/*
 * Event arguments that carry a single device reboot state, fixed at construction.
 */
using System;
using UI.Core.Conventions;

namespace UI.Core.Communication.Events
{
    public sealed class RebootEventArgs : EventArgs
    {
        public RebootEventArgs(DeviceRebootState state)
        {
            State = state;
        }
    
        public DeviceRebootState State { get; }
    }
}
