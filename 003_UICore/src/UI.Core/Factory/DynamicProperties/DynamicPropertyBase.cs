/*
 * Non-generic contract that lets callers handle dynamic properties of any type through object
 * values. It covers the Id, the Converter, dependency registration, and the operations that load,
 * reset and commit a value and report whether it was modified.
 */
using System;
using UI.Core.Converters.ConfigurationConverters;
using WPF.Base;

namespace UI.Core.Factory.DynamicProperties
{
    public abstract class DynamicPropertyBase : Model
    {
        private int _id;
        private IConfigurationConverter _converter;

        public int Id
        {
            get => _id;
            set => SetProperty(ref _id, value, nameof(Id));
        }

        public IConfigurationConverter Converter
        {
            get => _converter;
            set => SetProperty(ref _converter, value, nameof(Converter));
        }

        public abstract void AddDependency(Action<object> dependency);

        public abstract object GetValue();

        public abstract void ResetToDefault();

        public abstract void ResetToDefault(object defaultValue);

        /// <summary>
        /// Commit marks the current value as committed, whereas CommitValue loads a new value as
        /// both current and committed.
        /// </summary>
        public abstract void Commit();

        public abstract void CommitValue(object value);

        public abstract void UpdateValue(object value);

        public abstract bool WasModified { get; }
    }
}
