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

        /// <summary>
        /// Option values that may be chosen (the options of the collection or the bits of the mask).
        /// </summary>
        public IEnumerable<T> AllowedValues => _allowedValues;

        protected bool AddAllowedValue(T value)
        {
            if (!_allowedValues.Add(value))
            {
                return false;
            }

            OnPropertyChanged(nameof(AllowedValues));
            return true;
        }

        protected bool RemoveAllowedValue(T value)
        {
            if (!_allowedValues.Remove(value))
            {
                return false;
            }

            OnPropertyChanged(nameof(AllowedValues));
            return true;
        }
    }
}
