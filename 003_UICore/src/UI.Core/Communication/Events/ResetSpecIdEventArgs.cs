/*
 * Carries no data; receivers act on the argument type alone.
 */
using System;

namespace UI.Core.Communication.Events
{
    public sealed class ResetSpecIdEventArgs : EventArgs
    {
    }
}
