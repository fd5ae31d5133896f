/*
 * Abstract base for keyword events, holding a KeywordInfo set once in the constructor and exposed
 * read-only.
 */
#region Using Directives

using System;

#endregion

namespace UI.Core.Communication.Events.Notification
{
    public abstract class KeywordEventArgs : EventArgs
    {
        protected KeywordEventArgs(KeywordInfo keywordInfo)
        {
            KeywordInfo = keywordInfo;
        }

        public KeywordInfo KeywordInfo { get; }
    }
}
