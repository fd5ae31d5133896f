/*
 * Type-erased wrapper that lets actions for different argument types share one list in the
 * Messenger, each remembering the subscriber type it was registered under.
 */
using System;

namespace UI.Core.EventMessenger
{
    public abstract class RegisteredAction
    {
        private readonly Type _subscriberType;

        public abstract void Execute(object args);

        protected RegisteredAction(Type subscriberType)
        {
            _subscriberType = subscriberType;
        }

        public Type SubscriberType
        {
            get => _subscriberType;
        }
    }

    public sealed class RegisteredAction<T> : RegisteredAction
    {
        private readonly Action<T> _action;

        public RegisteredAction(Type subscriberType, Action<T> action) :base(subscriberType)
        {
            _action = action;
        }

        public override void Execute(object args)
        {
            // The cast holds because Messenger files each action under the same T it was created
            // with.
            _action((T)args);
        }
    }
}
