/*
 * Keyword event for a set keyword; like KeywordChangedEventArgs it only adds a distinct type.
 */
namespace UI.Core.Communication.Events.Notification
{
    public sealed class KeywordSetEventArgs : KeywordEventArgs
    {
        public KeywordSetEventArgs(KeywordInfo info) : base(info)
        {
        }
    }
}
