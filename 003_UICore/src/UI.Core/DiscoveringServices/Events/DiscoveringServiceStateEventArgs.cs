/*
 * Run and Stop commands for the discovery services, each created once on first use and then
 * shared.
 */
using System;

namespace UI.Core.DiscoveringServices.Events
{
    public sealed class DiscoveringServiceStateEventArgs: EventArgs
    {
        private static DiscoveringServiceStateEventArgs? _run;
        public static DiscoveringServiceStateEventArgs Run => _run ??= new DiscoveringServiceStateEventArgs(DiscoveringServiceState.Run);

        private static DiscoveringServiceStateEventArgs? _stop;
        public static DiscoveringServiceStateEventArgs Stop => _stop ??= new DiscoveringServiceStateEventArgs(DiscoveringServiceState.Stop);

        /// <summary>
        /// The private constructor keeps the values to these two instances; DiscoveringServiceBase
        /// switches on State to start or cancel its loop.
        /// </summary>
        private DiscoveringServiceStateEventArgs(DiscoveringServiceState state)
        {
            State = state;
        }

        public DiscoveringServiceState State { get; }
    }
}
