/*
 * Event arguments for record-reading progress: a state, an integer value and an optional error,
 * all fixed at construction. The shorter constructors fill in the defaults.
 */
using System;

namespace UI.Core.Communication.Events
{
    public class ReadRecordsEventArgs : EventArgs
    {
        public int Value { get; private set; }

        public string Error { get; private set; }

        public ReadRecordsState ReadRecordsState { get; private set; }

        public ReadRecordsEventArgs(ReadRecordsState readRecordsState, int value, string error)
        {
            ReadRecordsState = readRecordsState;
            Value = value;
            Error = error;
        }

        /// <summary>
        /// State-only form: Value is 0 and Error is null.
        /// </summary>
        public ReadRecordsEventArgs(ReadRecordsState readRecordsState)
            : this(readRecordsState, 0, null)
        {
        }

        /// <summary>
        /// Value form: Error stays null, so it reports progress without a failure.
        /// </summary>
        public ReadRecordsEventArgs(ReadRecordsState readRecordsState, int value)
            : this(readRecordsState, value, null)
        {
        }
    }
}
