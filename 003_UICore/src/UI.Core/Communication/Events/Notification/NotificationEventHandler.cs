/*
 * Handler signature receiving the sender and a NotificationEventArgs payload.
 */
namespace UI.Core.Communication.Events.Notification
{
    public delegate void NotificationEventHandler(object sender, NotificationEventArgs e);
}
