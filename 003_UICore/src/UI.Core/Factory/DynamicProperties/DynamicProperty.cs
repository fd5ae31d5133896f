/*
 * Holds a typed current value, a default value and a committed (old) value, and runs validation
 * rules and dependency callbacks as they are set. Each value setter applies only the first rule
 * whose predicate matches, replacing the value with that rule's callback result. Values entering
 * through UpdateValue, CommitValue and ResetToDefault pass through TypeConverter and then
 * Converter.ConvertTo, and GetValue applies ConvertBack. WasModified compares Value with OldValue,
 * so Commit and CommitValue clear it.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using UI.Core.Converters.ConfigurationConverters;
using UI.Core.Helpers.Types;
using UI.Core.Localization;

namespace UI.Core.Factory.DynamicProperties
{
    public class BooleanDynamicProperty : DynamicPropertyBase<bool> {}
    
    public abstract class DynamicPropertyBase<T> : DynamicPropertyBase
    {
        private T _value;
        private T _defaultValue;
        private T _oldValue;

        /// <summary>
        /// Each instance gets its own DefaultConverter, which serves as Converter until another
        /// converter is assigned.
        /// </summary>
        private readonly DefaultConverter _defaultConverter = new DefaultConverter();

        protected DynamicPropertyBase()
        {
            ValidationRules = new ObservableCollection<PropertyValidationRule<T>>();
            Dependencies = new ObservableCollection<Action<object>>();
            Converter = _defaultConverter;
        }

        public ObservableCollection<PropertyValidationRule<T>> ValidationRules { get; }
        public ObservableCollection<Action<object>> Dependencies { get; }

        public T Value
        {
            get => _value;
            set
            {
                // Rules are checked in insertion order and the loop stops at the first match. For
                // example, with min 10 and max 20, setting 5 yields 10 and the max rule is never
                // checked.
                foreach (var rule in ValidationRules)
                {
                    if (!rule.Predicate(value))
                    {
                        continue;
                    }

                    value = rule.ValidValueCallback(value);
                    break;
                }

                // Dependencies receive the validated value and run on every assignment, including
                // one that leaves the value unchanged. They run before SetProperty stores the
                // value.
                foreach (var dependency in Dependencies)
                {
                    dependency(value);
                }

                SetProperty(ref _value, value);
            }
        }

        public T DefaultValue
        {
            get => _defaultValue;
            set
            {
                // Clamped like Value, but dependencies are not called.
                foreach (var rule in ValidationRules)
                {
                    if (!rule.Predicate(value))
                    {
                        continue;
                    }

                    SetProperty(ref _defaultValue, rule.ValidValueCallback(value), nameof(DefaultValue));
                    return;
                }

                SetProperty(ref _defaultValue, value, nameof(DefaultValue));
            }
        }

        public override void AddDependency(Action<object> dependency)
        {
            Dependencies.Add(dependency);
        }

        public T OldValue
        {
            get => _oldValue;
            set
            {
                // When a rule matches, the method returns early, so dependencies run only for an
                // old value that no rule changed.
                foreach (var rule in ValidationRules)
                {
                    if (!rule.Predicate(value))
                    {
                        continue;
                    }

                    SetProperty(ref _oldValue, rule.ValidValueCallback(value), nameof(OldValue));
                    return;
                }

                foreach (var dependency in Dependencies)
                {
                    dependency(value);
                }

                SetProperty(ref _oldValue, value, nameof(OldValue));
            }
        }

        /// <summary>
        /// Uses object.Equals, so value types are compared by value after boxing.
        /// </summary>
        public override bool WasModified => !Equals(Value, OldValue);

        public override void ResetToDefault()
        {
            // Assigning through the Value setter applies the rules and dependencies. The extra
            // notification named ResetToDefault lets listeners tell a reset apart from an ordinary
            // change.
            Value = (T)Converter.ConvertTo(DefaultValue);
            OnPropertyChanged(nameof(ResetToDefault));
        }

        public override void ResetToDefault(object defaultValue)
        {
            // Converts the raw default to T first, so, for example, a string "5" becomes 5 for an
            // int property before the reset.
            DefaultValue = (T)TypeConverter.Convert(typeof(T), defaultValue);
            ResetToDefault();
        }

        public override object GetValue()
        {
            return Converter.ConvertBack(Value);
        }

        public override void UpdateValue(object value)
        {
            // Two steps: TypeConverter produces a T, then Converter.ConvertTo maps it, the reverse
            // of GetValue's ConvertBack.
            var convertedValue = (T)TypeConverter.Convert(typeof(T), value);
            Value = (T)Converter.ConvertTo(convertedValue);
        }

        public override void Commit() => OldValue = Value;

        /// <summary>
        /// Value and OldValue get the same converted value and pass through the same rules, so a
        /// loaded value starts out unmodified.
        /// </summary>
        public override void CommitValue(object value)
        {
            var convertedValue = (T)TypeConverter.Convert(typeof(T), value);
            var convertedWithConverter = (T)Converter.ConvertTo(convertedValue);
            Value = convertedWithConverter;
            OldValue = convertedWithConverter;
        }
    }
}
