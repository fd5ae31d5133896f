/*
 * Notification that pairs a long-running operation type, such as log capture or file transfer,
 * with the AsyncCommand that performs it. The constructor is private, so instances come only from
 * the static factories, each fixing one NotificationType; header, message and details stay null.
 */
#region Using Directives

using WPF.Base;
using UI.Core.Helpers.Enums;

#endregion

namespace UI.Core.Communication.Events.Notification
{
    public class CommandExecutionNotificationEventArgs : NotificationEventArgs
    {
        /// <summary>
        /// Publicly settable, so a handler can replace the command after the notification is
        /// created.
        /// </summary>
        public AsyncCommand Command { get; set; }

        /// <summary>
        /// Private so the NotificationType and command pairing is only made through the named
        /// factories below.
        /// </summary>
        CommandExecutionNotificationEventArgs(NotificationType notificationType, AsyncCommand command)
        {
            Command = command;
            NotificationType = notificationType;
        }

        public static CommandExecutionNotificationEventArgs LogCapture(AsyncCommand asyncCommand)
        {
            return new CommandExecutionNotificationEventArgs(NotificationType.LogCapture, asyncCommand);
        }

        public static CommandExecutionNotificationEventArgs DumpCapture(AsyncCommand asyncCommand)
        {
            return new CommandExecutionNotificationEventArgs(NotificationType.DumpCapture, asyncCommand);
        }

        public static CommandExecutionNotificationEventArgs AccCapture(AsyncCommand asyncCommand)
        {
            return new CommandExecutionNotificationEventArgs(NotificationType.AccCapture, asyncCommand);
        }

        /// <summary>
        /// FilesUploading, FilesDownloading and FilesDeleting differ only in the NotificationType
        /// they set.
        /// </summary>
        public static CommandExecutionNotificationEventArgs FilesUploading(AsyncCommand asyncCommand)
        {
            return new CommandExecutionNotificationEventArgs(NotificationType.FilesUploading, asyncCommand);
        }

        public static CommandExecutionNotificationEventArgs FilesDownloading(AsyncCommand asyncCommand)
        {
            return new CommandExecutionNotificationEventArgs(NotificationType.FilesDownloading, asyncCommand);
        }

        public static CommandExecutionNotificationEventArgs FilesDeleting(AsyncCommand asyncCommand)
        {
            return new CommandExecutionNotificationEventArgs(NotificationType.FilesDeleting, asyncCommand);
        }
    }
}
