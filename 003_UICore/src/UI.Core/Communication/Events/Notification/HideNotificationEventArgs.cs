/*
 * Notification with type Hide and no header, message or details.
 */
#region Using Directives

using UI.Core.Helpers.Enums;

#endregion

namespace UI.Core.Communication.Events.Notification
{
    public class HideNotificationEventArgs : NotificationEventArgs
    {
        public HideNotificationEventArgs()
        {
            NotificationType = NotificationType.Hide;
        }
    }
}
