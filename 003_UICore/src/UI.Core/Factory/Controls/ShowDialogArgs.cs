using System;

namespace UI.Core.Factory.Controls
{
    /// <summary>
    /// Request for a dialog that a control hands to the window's callback.
    /// </summary>
    public class ShowDialogArgs : EventArgs
    {
    }
}
