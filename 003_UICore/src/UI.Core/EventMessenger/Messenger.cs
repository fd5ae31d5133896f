/*
 * Process-wide message hub tied to one WPF Dispatcher, with two channels. Typed actions are stored
 * per argument type and called by Send. Binding messages link a source property, registered under
 * an integer key, to target properties subscribed under the same key through WPF data bindings.
 * Each public entry point runs its work on the dispatcher thread, directly when already there and
 * otherwise by posting it, so the dictionaries and lists are only touched on that thread. Target
 * subscriptions made before their key is registered are queued and bound when a later Register
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace UI.Core.EventMessenger
{
    public sealed class Messenger
    {
        private readonly Dispatcher _dispatcher;

        private Messenger(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
        }

        private static Messenger _messenger;

        /// <summary>
        /// Throws until Initialize has run, so any Send or Subscribe made before that fails,
        /// including one from a discovery service constructor.
        /// </summary>
        public static Messenger Instance
        {
            get
            {
                Messenger instance = _messenger;
                if (instance != null)
                {
                    return instance;
                }

                throw new InvalidOperationException("The messenger has not been initialzied yet.");

            }
        }

        public static void Initialize(Dispatcher dispatcher)
        {
            var messenger = new Messenger(dispatcher);
            // Exactly one Initialize wins, even across threads; every later call throws and the
            // first dispatcher stays in use.
            if (Interlocked.CompareExchange(ref _messenger, messenger, null) != null)
            {
                throw new InvalidOperationException("The messenger has already been initialized");
            }
        }


        private readonly Dictionary<Type, List<RegisteredAction>> _registeredActions = new();

        /// <summary>
        /// Removes every action for argument type T that was registered under subscriberType, which
        /// covers all instances of that type at once.
        /// </summary>
        public void UnSubscribe<T>(Type subscriberType)
        {
            if (_dispatcher.CheckAccess())
            {
                DoUnSubscribe<T>(subscriberType);
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(() =>
                {
                    UnSubscribe<T>(subscriberType);
                }));
            }
        }

        private void DoUnSubscribe<T>(Type subscriberType)
        {
            if (!_registeredActions.TryGetValue(typeof(T), out var list))
            {
                return;
            }

            list?.RemoveAll(x => x.SubscriberType == subscriberType);
        }

        /// <summary>
        /// Off the dispatcher thread this only queues delivery and returns at once, so handlers run
        /// later and the caller does not wait for them.
        /// </summary>
        public void Send<T>(T args)
        {
            if (_dispatcher.CheckAccess())
            {
                DoSend<T>(args);
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(() => DoSend<T>(args)));
            }
        }

        private void DoSend<T>(T args)
        {
            // The lookup uses the compile-time T of the Send call, so a derived argument sent
            // through a base-typed variable reaches only that base type's subscribers.
            if (!_registeredActions.TryGetValue(typeof(T), out var list))
            {
                return;
            }

            // Looping over a copy lets a handler subscribe or unsubscribe during delivery; such
            // changes apply from the next Send.
            foreach (var item in list.ToArray())
            {
                item.Execute(args);
            }
        }


        /// <summary>
        ///     Binded messages.
        /// </summary>
        private readonly Dictionary<int, BindingMessage> _messages = new();

        /// <summary>
        /// Registers a source property as the value behind lookupKey. The expression must be a
        /// plain property access such as x =&gt; x.Name, or the casts in DoRegister throw.
        /// </summary>
        public void Register<T, TValue>(
            T target,
            Expression<Func<T, TValue>> expression,
            int lookupKey,
            IValueConverter valueConverter = null)
        {
            if (_dispatcher.CheckAccess())
            {
                DoRegister<T, TValue>(target, expression, lookupKey, valueConverter);
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(() => DoRegister<T, TValue>(target, expression, lookupKey, valueConverter)));
            }
        }

        private void DoRegister<T, TValue>(
            T target,
            Expression<Func<T, TValue>> propertyExpression,
            int lookupKey,
            IValueConverter? converter)
        {
            var message = new BindingMessage();

            string? name = ((PropertyInfo)((MemberExpression)propertyExpression.Body).Member).Name;
            var binding = new Binding(name)
            {
                Mode = BindingMode.OneWay,
                Source = target,
                Converter = converter,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true,
                NotifyOnValidationError = true
            };

            BindingOperations.SetBinding(message, Message.MessageObjectProperty, binding);
            _messages[lookupKey] = message;

            // Inside this loop only the flag changes; entries are removed afterwards, because
            // removing while enumerating the list would throw. SetBinding always returns true, so
            // every queued subscription whose key now exists gets bound.
            foreach (var subscription in _subscriptions)
            {
                if (Register(subscription))
                {
                    subscription.Subscribed = true;
                }
            }

            _subscriptions.RemoveAll(x => x.Subscribed);
        }

        /// <summary>
        /// Holds target subscriptions whose key had no message when they were made; each Register
        /// retries all of them.
        /// </summary>
        private readonly List<Subscription> _subscriptions = new();

        /// <summary>
        /// Stores the arguments of a deferred Subscribe until its key is registered; Subscribed
        /// marks the entry for removal.
        /// </summary>
        private sealed class Subscription
        {
            private readonly object _target;

            private readonly PropertyInfo _propertyInfo;

            private readonly int _lookupKey;

            private readonly IValueConverter? _valueConverter;

            private readonly object? _valueConverterParameter;

            public Subscription(object target, PropertyInfo propertyInfo, int lookupKey,
                IValueConverter? valueConverter, object? valueConverterParameter)
            {
                _target = target;
                _propertyInfo = propertyInfo;
                _lookupKey = lookupKey;
                _valueConverter = valueConverter;
                _valueConverterParameter = valueConverterParameter;
            }
            public bool Subscribed { get; set; }

            public object Target
            {
                get => _target;
            }

            public PropertyInfo PropertyInfo
            {
                get => _propertyInfo;
            }

            public int LookupKey
            {
                get => _lookupKey;
            }

            public IValueConverter? ValueConverter
            {
                get => _valueConverter;
            }

            public object? ValueConverterParameter
            {
                get => _valueConverterParameter;
            }
        }

        private bool Register(Subscription subscription)
        {
            // Returns false while the key has no message, which keeps the subscription queued.
            if (!_messages.TryGetValue(subscription.LookupKey, out var message))
            {
                return false;
            }


            return SetBinding(
                message,
                subscription.Target,
                subscription.PropertyInfo,
                subscription.ValueConverter,
                subscription.ValueConverterParameter);
        }


        private static bool SetBinding(
            BindingMessage message,
            object targetProperty,
            PropertyInfo propertyInfo,
            IValueConverter? valueConverter = null,
            object? valueConverterParameter = null)
        {
            // OneWayToSource makes the callback the binding target and writes its value into the
            // subscriber's property, never the reverse.
            var binding = new Binding(propertyInfo.Name)
            {
                Mode = BindingMode.OneWayToSource,
                Source = targetProperty,
                Converter = valueConverter,
                ConverterParameter = valueConverterParameter,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true,
                NotifyOnValidationError = true
            };

            var callback = new MessageBindingCallback();
            BindingOperations.SetBinding(callback,
                MessageBindingCallback.CallbackProperty, binding);
            // DoUnRegisterAll clears the entries in this Callbacks list, and DoUnRegisterUnbinded
            // counts them.
            message.Callbacks.Add(callback);
            BindingExpression bindingExpression =
                BindingOperations.GetBindingExpression(
                    callback,
                    MessageBindingCallback.CallbackProperty);

            bindingExpression?.UpdateTarget();

            callback.Callback = message.MessageObject;

            return true;
        }

        public void UnRegisterAll()
        {
            if (_dispatcher.CheckAccess())
            {
                DoUnRegisterAll();
            }
            else
            {
                // Unlike the other entry points, this uses Invoke and blocks the caller, so
                // teardown has finished on the dispatcher thread when the call returns.
                _dispatcher.Invoke(DoUnRegisterAll);
            }
        }

        private void DoUnRegisterAll()
        {
            // The values are copied before Clear so their callbacks can still be reached once the
            // dictionary is empty.
            var messages = _messages.Values.ToArray();
            _messages.Clear();

            foreach (var message in messages)
            {
                foreach (var callback in message.Callbacks)
                {
                    BindingOperations.ClearAllBindings(callback);
                }

                message.Callbacks.Clear();
            }

            // Pending subscriptions are dropped too, so a later Register will not bind them.
            _subscriptions.Clear();
        }


        /// <summary>
        /// Binds a target property to the message under lookupKey. If that key has no message yet,
        /// the request is queued until a Register adds one.
        /// </summary>
        public void Subscribe<T, K>(T targetProperty, Expression<Func<T, K>> propertyName,
            int lookupKey,
            IValueConverter? valueConverter = null,
            object? valueConverterParameter = null)
        {
            if (_dispatcher.CheckAccess())
            {
                DoSubscribe(targetProperty, propertyName, lookupKey,
                    valueConverter, valueConverterParameter);
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(() => DoSubscribe(targetProperty, propertyName, lookupKey, valueConverter, valueConverterParameter)));
            }
        }

        public void Subscribe<T>(Type subscriberType, Action<T> action)
        {
            if (_dispatcher.CheckAccess())
            {
                DoSubscribe(subscriberType, action);
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(() => DoSubscribe(subscriberType, action)));
            }
        }

        private void DoSubscribe<T>(Type subscriberType, Action<T> action)
        {
            if (!_registeredActions.TryGetValue(typeof(T), out var list))
            {
                // A list is created on first use for each argument type, not for each subscriber.
                _registeredActions[typeof(T)] = list = new List<RegisteredAction>(1);
            }

            // There is no duplicate check: subscribing the same action twice makes Send call it
            // twice.
            list.Add(new RegisteredAction<T>(subscriberType, action));
        }

        private void DoSubscribe<T, K>(T targetProperty, Expression<Func<T, K>> propertyName, int lookupKey,
            IValueConverter? valueConverter, object? valueConverterParameter)
        {
            PropertyInfo propertyInfo = (PropertyInfo)((MemberExpression)propertyName.Body).Member;

            if (_messages.TryGetValue(lookupKey, out BindingMessage message) && message != null)
            {
                SetBinding(message, targetProperty, propertyInfo, valueConverter, valueConverterParameter);
            }
            else
            {
                _subscriptions.Add(new Subscription(targetProperty, propertyInfo, lookupKey,
                    valueConverter, valueConverterParameter));
            }
        }

        /// <summary>
        /// Removes messages that no target has bound; messages with at least one callback stay.
        /// </summary>
        public void UnRegisterUnbinded()
        {
            if (_dispatcher.CheckAccess())
            {
                DoUnRegisterUnbinded();
            }
            else
            {
                _dispatcher.BeginInvoke(new Action(DoUnRegisterUnbinded));
            }
        }

        private void DoUnRegisterUnbinded()
        {
            // Keys are collected first because removing from a dictionary while enumerating it
            // throws. Example: if key 1 has 0 callbacks and key 2 has 3, only key 1 is removed,
            // after its source binding is cleared.
            var keys = new HashSet<int>();

            foreach (var pair in _messages)
            {
                var message = pair.Value;
                if (message.Callbacks.Count == 0)
                {
                    keys.Add(pair.Key);
                    BindingOperations.ClearAllBindings(message);
                }
            }

            foreach (var key in keys)
            {
                _messages.Remove(key);
            }

        }
    }
}
