/*
 * Fans one bound value out to a list of callback objects. Whenever the inherited MessageObject
 * changes, each entry in Callbacks receives the new value through its two-way Callback property.
 */
using System.Collections.Generic;
using System.Windows;

#nullable disable

namespace UI.Core.EventMessenger
{
    public sealed class BindingMessage : Message
    {
        private readonly List<MessageBindingCallback> _callbacks;

        public BindingMessage()
        {
            _callbacks = new List<MessageBindingCallback>();
        }

        public List<MessageBindingCallback> Callbacks => _callbacks;

        /// <summary>
        /// Runs after every MessageObject change. With an empty Callbacks list it does nothing.
        /// </summary>
        protected override void MessageObjectChanged(DependencyPropertyChangedEventArgs e)
        {
            foreach (MessageBindingCallback callback in Callbacks)
            {
                callback.Callback = e.NewValue;
            }
        }
    }
}
