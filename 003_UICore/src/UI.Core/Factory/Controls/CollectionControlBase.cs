/*
 * Base for labeled controls that offer a list of selectable options of type T. Derived classes
 * keep a private set of allowed values: adding a duplicate returns false, and so does removing a
 * value that is not in the set.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UI.Core.Factory.DynamicProperties;

namespace UI.Core.Factory.Controls
{
    public abstract class CollectionControlBase<T> : LabeledControlBase
    {
        private readonly HashSet<T> _allowedValues = new HashSet<T>();
        private ObservableCollection<SelectableDynamicPropertyBase<T>> _collection = new ObservableCollection<SelectableDynamicPropertyBase<T>>();

        public ObservableCollection<SelectableDynamicPropertyBase<T>> Collection
        {
            get => _collection;
            set => SetProperty(ref _collection, value);
        }

        protected bool AddAllowedValue(T value)
        {
            return _allowedValues.Add(value);
        }

        protected bool RemoveAllowedValue(T value)
        {
            return _allowedValues.Remove(value);
        }
    }
}
