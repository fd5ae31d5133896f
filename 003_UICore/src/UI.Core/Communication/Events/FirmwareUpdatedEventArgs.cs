/*
 * Immutable event arguments that report firmware-update progress for one port: a state, a
 * transmitted count and an optional error message. The two short constructors fix the state, so
 * callers only need to pass the count or the message.
 */
using System;
using UI.Core.Conventions;

namespace UI.Core.Communication.Events
{
    public sealed class FirmwareUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Error form: State is Error and Transmited is 0, so a failure never reports partial
        /// progress.
        /// </summary>
        public FirmwareUpdatedEventArgs(string portName, string error)
            : this(portName, FirmwareUpdateState.Error, 0, error)
        {
        }

        /// <summary>
        /// Progress form: State is Transmiting with the given count, and Error stays null.
        /// </summary>
        public FirmwareUpdatedEventArgs(string portName, int transmited)
            : this(portName, FirmwareUpdateState.Transmiting, transmited)
        {
        }

        public FirmwareUpdatedEventArgs(string portName, FirmwareUpdateState state, int transmited = 0, string error = null)
        {
            PortName = portName;
            State = state;
            Transmited = transmited;
            Error = error;
        }

        public string PortName { get; }

        public FirmwareUpdateState State { get; }

        public int Transmited { get; }

        public string Error { get; }
    }
}
