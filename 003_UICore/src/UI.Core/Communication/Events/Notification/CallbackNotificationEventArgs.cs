/*
 * Notification that asks the user for a decision and carries the actions to run for each answer.
 * The public constructor fills the inherited type, message, header and details and up to three
 * callbacks; the static factories fix the NotificationType and pass null for the parts each dialog
 * kind does not use. The positive callback takes a string, and the negative and cancel callbacks
 * take none.
 */
#region Using Directives

using System;
using Teltonika.Wpf.Localization;
using UI.Core.Helpers.Enums;

#endregion

namespace UI.Core.Communication.Events.Notification
{
    public class CallbackNotificationEventArgs : NotificationEventArgs
    {
        /// <summary>
        /// Receives a string from the handler, such as text the user entered for keyword, PIN or
        /// activation code prompts.
        /// </summary>
        public Action<string> PositiveCallback { get; }

        public Action NegativeCallback { get; }

        /// <summary>
        /// Null unless a caller supplies it; among the factories only SaveConfiguration passes one.
        /// </summary>
        public Action CancelCallBack { get; }

        public CallbackNotificationEventArgs(NotificationType statusType, string message, string header, string details, Action<string> positiveCallback, Action negativeCallback, Action cancelCallback = null)
        {
            NotificationType = statusType;
            Message = message;
            Header = header;
            Details = details;
            PositiveCallback = positiveCallback;
            NegativeCallback = negativeCallback;
            CancelCallBack = cancelCallback;
        }

        /// <summary>
        /// Only factory using all three callbacks: save, don't save and cancel. Details stay null.
        /// </summary>
        public static CallbackNotificationEventArgs SaveConfiguration(string message, string header, Action<string> saveCallback, Action notSaveCallBack, Action cancelCallBack)
        {
            return new CallbackNotificationEventArgs(NotificationType.SaveConfiguration, message, header, null, saveCallback, notSaveCallBack, cancelCallBack);
        }

        /// <summary>
        /// Carries only the failure message and positive callback; header, details, negative and
        /// cancel callbacks are null.
        /// </summary>
        public static CallbackNotificationEventArgs Failure(string failureMessage, Action<string> callback)
        {
            var fixMessage = LanguageDictionary.Current.Translate("status.fix", null, "Fix");
            return new CallbackNotificationEventArgs(NotificationType.Failure, failureMessage, null, null, callback, null);
        }

        /// <summary>
        /// Only factory besides the constructor that passes details through.
        /// </summary>
        public static CallbackNotificationEventArgs YesNo(string message, string header, string details, Action<string> yesCallback, Action noCallback)
        {
            return new CallbackNotificationEventArgs(NotificationType.YesNo, message, header, details, yesCallback, noCallback);
        }

        /// <summary>
        /// Input prompt: okCallback gets the entered string and cancelCallback runs on dismissal;
        /// header and details are null. Pin, Unlock, Disconnect and IccidActivationCode follow the
        /// same shape with their own NotificationType.
        /// </summary>
        public static CallbackNotificationEventArgs Keyword(string message, Action<string> okCallback, Action cancelCallback)
        {
            return new CallbackNotificationEventArgs(NotificationType.KeywordInput, message, null, null, okCallback, cancelCallback);
        }

        public static CallbackNotificationEventArgs Pin(string message, Action<string> okCallback, Action cancelCallback)
        {
            return new CallbackNotificationEventArgs(NotificationType.PinInput, message, null, null, okCallback, cancelCallback);
        }

        public static CallbackNotificationEventArgs Unlock(string message, Action<string> okCallback, Action cancelCallback)
        {
            return new CallbackNotificationEventArgs(NotificationType.Unlock, message, null, null, okCallback, cancelCallback);
        }

        public static CallbackNotificationEventArgs Disconnect(string message, Action<string> okCallback, Action cancelCallback)
        {
            return new CallbackNotificationEventArgs(NotificationType.Disconnect, message, null, null, okCallback, cancelCallback);
        }

        public static CallbackNotificationEventArgs IccidActivationCode(string message, Action<string> okCallback, Action cancelCallback)
        {
            return new CallbackNotificationEventArgs(NotificationType.IccidActivationCodeInput, message, null, null, okCallback, cancelCallback);
        }
    }
}
