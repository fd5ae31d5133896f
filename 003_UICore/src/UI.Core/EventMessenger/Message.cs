/*
 * Base for messages that carry their payload in one dependency property, MessageObject. That
 * property binds two-way by default and updates its source on every property change. The static
 * change handler forwards each change to the subclass's MessageObjectChanged override, so derived
 * types only implement that hook.
 */
using System.Windows;

#nullable disable

namespace UI.Core.EventMessenger
{
    public abstract class Message : DependencyObject
    {
        protected abstract void MessageObjectChanged(DependencyPropertyChangedEventArgs e);

        private static void OnMessageObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The pattern check skips any object that is not a Message, so the handler does
            // nothing for it.
            if (d is Message message)
            {
                message.MessageObjectChanged(e);
            }
        }

        public static readonly DependencyProperty MessageObjectProperty = DependencyProperty.Register(nameof(MessageObject), typeof(object), typeof(BindingMessage), new FrameworkPropertyMetadata(null, OnMessageObjectChanged)
        {
            BindsTwoWayByDefault = true,
            DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
        });

        public object MessageObject
        {
            get { return GetValue(MessageObjectProperty); }
            set { SetValue(MessageObjectProperty, value); }
        }
    }
}
