/*
 * Turns a callback-style Yes/No notification into an awaitable Result. A TaskCompletionSource is
 * completed from the messenger's confirm or cancel callback, so the caller's await resumes only
 * after the user answers.
 */
using System;
using System.Threading.Tasks;
using Teltonika.Functional;
using UI.Core.EventMessenger;
using UI.Core.Helpers.Enums;

namespace UI.Core.Communication.Events.Notification
{
    public class AwaitableCallBackNotification : IAwaitableCallBackNotification
    {
        public async Task<Result> Start(NotificationType notificationType, string message, string header, string details =null)
        {
            var task = new TaskCompletionSource<Result>();
            // Only YesNo wires both callbacks. Any other type fails at once, because nothing else
            // would ever complete the task.
            if (notificationType == NotificationType.YesNo)
            {
                Messenger.Instance.Send(CallbackNotificationEventArgs.YesNo(message, header,details  , args =>
                {
                    // The confirm callback's args are ignored, and confirming maps to Ok.
                    task.SetResult(Result.Ok());
                }, () =>
                {
                    task.SetResult(Result.Fail("Request was cancelled"));
                }));
            }
            else
            {
                task.SetResult(Result.Fail($"Notification type {notificationType} cannot be awaited"));
            }
            
            return await task.Task;
        }
    }
}
