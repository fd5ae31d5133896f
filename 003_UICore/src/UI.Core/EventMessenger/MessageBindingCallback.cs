/*
 * Holds a single value in the dependency property Callback. Callback binds two-way by default and
 * updates its source on each change, so a value that BindingMessage assigns here flows back to
 * whatever Callback is bound to.
 */
using System.Windows;

#nullable disable

namespace UI.Core.EventMessenger
{
    public sealed class MessageBindingCallback : DependencyObject
    {
        public MessageBindingCallback()
        {
        }

        public static readonly DependencyProperty CallbackProperty = DependencyProperty.Register(
                nameof(Callback),
                typeof(object),
                typeof(MessageBindingCallback),
                new FrameworkPropertyMetadata(null)
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged
                }
            );

        public object Callback
        {
            get { return GetValue(CallbackProperty); }
            set { SetValue(CallbackProperty, value); }
        }
    }
}
