/*
 * Keeps a bindable collection of dynamic properties and raises a change of Values whenever any
 * item's own property changes. The Values setter moves the collection-change handler from the old
 * collection to the new one. That handler attaches one shared property-changed delegate to each
 * item added afterwards.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using UI.Core.Factory.DynamicProperties;
using WPF.Base;

namespace UI.Core.Factory.Controls
{
    public abstract class ListControlBase<T> : LabeledControlBase where T : DynamicPropertyBase
    {
        /// <summary>
        /// Stored once, so that the same delegate instance can be both detached and attached.
        /// </summary>
        private readonly PropertyChangedEventHandler _notifyValuesPropertyChanged;
        private ObservableCollection<T> _values;

        protected ListControlBase()
        {
            // Created before Values is assigned, because the collection handler needs it.
            _notifyValuesPropertyChanged = (a, b) => Update();
            Values = new ObservableCollection<T>();
            _values.CollectionChanged += Values_CollectionChanged;
        }

        public ObservableCollection<T> Values
        {
            get => _values;
            set
            {
                var values = _values;
                if (values != null)
                {
                    values.CollectionChanged -= Values_CollectionChanged;
                }

                SetProperty(ref _values, value);

                // Items already in a newly assigned collection are not hooked; only later Add
                // events attach the delegate.
                if (value != null)
                {
                    value.CollectionChanged += Values_CollectionChanged;
                }
            }
        }

        // Handle new values added to collection
        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only Add is handled: removed items keep their subscription, and other actions
                // attach nothing.
                case NotifyCollectionChangedAction.Add:
                    {
                        if (e.NewItems != null)
                        {
                            foreach (T newItem in e.NewItems)
                            {
                                if (newItem != null)
                                {
                                    // Detach before adding to avoid multiple calls on same property value
                                    newItem.PropertyChanged -= _notifyValuesPropertyChanged;
                                    newItem.PropertyChanged += _notifyValuesPropertyChanged;
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Raises a change for Values itself rather than for the item, so listeners re-read the
        /// whole collection.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged(nameof(Values));
        }
    }
}
