/*
 * Shows a notification of a given type and lets the caller await its Result; details may be
 * omitted.
 */
using System.Threading.Tasks;
using Teltonika.Functional;
using UI.Core.Helpers.Enums;

namespace UI.Core.Communication.Events.Notification
{
    public interface IAwaitableCallBackNotification
    {
        Task<Result> Start(NotificationType notificationType, string message, string header, string details = null);
    }
}
