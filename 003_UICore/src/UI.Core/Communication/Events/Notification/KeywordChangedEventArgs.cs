/*
 * Keyword event for a changed keyword; it adds nothing to the base and differs only by type.
 */
namespace UI.Core.Communication.Events.Notification
{
    public sealed class KeywordChangedEventArgs : KeywordEventArgs
    {

        public KeywordChangedEventArgs(KeywordInfo info) : base(info)
        {
        }
    }
}
