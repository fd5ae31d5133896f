/*
 * Notification carrying a type and one message string, with header and details left null. Success,
 * Failure, Info and Processing each have a plain overload taking the text as is and a localized
 * overload that looks up "notification." plus the id, passing defaultMessage alongside; one
 * Failure overload also appends a shortened error text.
 */
#region Using Directives

using Teltonika.Wpf.Localization;
using UI.Core.Helpers.Enums;

#endregion

namespace UI.Core.Communication.Events.Notification
{
    public class MessageNotificationEventArgs : NotificationEventArgs
    {
        public MessageNotificationEventArgs(NotificationType statusType, string message)
        {
            NotificationType = statusType;
            Message = message;
        }

        public static MessageNotificationEventArgs Success(string successMessage)
        {
            return new MessageNotificationEventArgs(NotificationType.Success, successMessage);
        }

        public static MessageNotificationEventArgs Success(string localizationId, string defaultMessage)
        {
            // Key is prefixed, e.g. localizationId "saved" is looked up as "notification.saved".
            var translatedMessage = LanguageDictionary.Current.Translate("notification." + localizationId, null, defaultMessage);
            return new MessageNotificationEventArgs(NotificationType.Success, translatedMessage);
        }

        public static MessageNotificationEventArgs Failure(string failureMessage)
        {
            return new MessageNotificationEventArgs(NotificationType.Failure, failureMessage);
        }

        public static MessageNotificationEventArgs Failure(string localizationId, string defaultMessage)
        {
            var translatedMessage = LanguageDictionary.Current.Translate("notification." + localizationId, null, defaultMessage);
            return new MessageNotificationEventArgs(NotificationType.Failure, translatedMessage);
        }
        
        /// <summary>
        /// errorMessage must be non-null since its Length is read. The result is "translated:
        /// error", with the error cut to 100 characters.
        /// </summary>
        public static MessageNotificationEventArgs Failure(string localizationId, string defaultMessage, string errorMessage)
        {
            var translatedMessage = LanguageDictionary.Current.Translate("notification." + localizationId, null, defaultMessage);

            // Texts of 100 characters or fewer pass unchanged; a 150-character error keeps its
            // first 100 characters plus "...", giving 103.
            if (errorMessage.Length > 100)
            {
                errorMessage = errorMessage.Substring(0, 100) + "...";
            }
            
            return new MessageNotificationEventArgs(NotificationType.Failure, $"{translatedMessage}: {errorMessage}");
        }

        public static MessageNotificationEventArgs Info(string infoMessage)
        {
            return new MessageNotificationEventArgs(NotificationType.Info, infoMessage);
        }        
        
        public static MessageNotificationEventArgs Info(string localizationId, string defaultMessage)
        {
            var translatedMessage = LanguageDictionary.Current.Translate("notification." + localizationId, null, defaultMessage);
            return new MessageNotificationEventArgs(NotificationType.Info, translatedMessage);
        }

        /// <summary>
        /// Coordinates text goes in Message unchanged under the Coordinates type.
        /// </summary>
        public static MessageNotificationEventArgs Coordinates(string coordinates)
        {
            return new MessageNotificationEventArgs(NotificationType.Coordinates, coordinates);
        }
        
        public static MessageNotificationEventArgs Processing(string message)
        {
            return new MessageNotificationEventArgs(NotificationType.Processing, message);
        }

        public static MessageNotificationEventArgs Processing(string localizationId, string defaultMessage)
        {
            var translatedMessage = LanguageDictionary.Current.Translate("notification." + localizationId, null, defaultMessage);
            return new MessageNotificationEventArgs(NotificationType.Processing, translatedMessage);
        }
    }
}
