/*
 * Abstract base for UI notifications: a NotificationType saying how to present it, plus header,
 * message and details text. All four have public setters; subclasses fill the ones they need in
 * their constructors and leave the rest null.
 */
#region Using Directives

using System;
using UI.Core.Helpers.Enums;

#endregion

namespace UI.Core.Communication.Events.Notification
{
    public abstract class NotificationEventArgs : EventArgs
    {
        public NotificationType NotificationType { get; set; }

        public string Header { get; set; }

        public string Message { get; set; }

        public string Details { get; set; }
    }
}
