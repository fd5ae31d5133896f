/*
 * Keeps an observable list of AssignableSensor entries and turns any change in it into a single
 * AssignableSensors property-changed notification, so bindings on that property refresh when
 * entries are added or removed or when any entry's property changes. The constructor seeds the
 * list and subscribes to it and to each seeded entry. After that, the CollectionChanged handler
 * subscribes each added entry and unsubscribes each removed one. An entry whose Id is "0" is never
 * unsubscribed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using WPF.Base;

namespace UI.Core.AssignableSensors
{
    public class AssignableSensorsCollection : ViewModel
    {
        private ObservableCollection<AssignableSensor> _assignableSensors;

        public AssignableSensorsCollection()
        {
            // The list starts with two entries: a non-selectable but visible placeholder with Id
            // "-1", then a selectable entry whose name and Id are both "0".
            AssignableSensors = new ObservableCollection<AssignableSensor> { new AssignableSensor("Select ID", "-1", false, true), new AssignableSensor("0", "0", true, true) };
            AssignableSensors.CollectionChanged += AssignableSensors_CollectionChanged;
            foreach (var item in AssignableSensors)
            {
                item.PropertyChanged += AssignableSensor_PropertyChanged;
            }
        }


        private void AssignableSensors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only Add and Remove are handled, so Replace, Move and Reset change no
                // subscriptions and raise nothing here.
                case NotifyCollectionChangedAction.Add:
                    foreach (AssignableSensor item in e.NewItems)
                    {
                        item.PropertyChanged += AssignableSensor_PropertyChanged;
                    }
                    OnPropertyChanged(nameof(AssignableSensors));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Ids are compared ordinally, so only the exact string "0" is treated
                    // specially. Such an entry keeps its handler after removal and still raises
                    // AssignableSensors notifications when its properties change.
                    foreach (AssignableSensor item in e.OldItems)
                    {
                        // Element with id = 0 have to be kept always
                        if (!item.Id.Equals("0", StringComparison.Ordinal))
                        {
                            item.PropertyChanged -= AssignableSensor_PropertyChanged;
                        }
                    }
                    OnPropertyChanged(nameof(AssignableSensors));
                    break;
            }
        }

        /// <summary>
        /// Every item-level property change is reported under the collection property's name, not
        /// the item's property name.
        /// </summary>
        private void AssignableSensor_PropertyChanged(object sender, PropertyChangedEventArgs e) => OnPropertyChanged(nameof(AssignableSensors));

        public ObservableCollection<AssignableSensor> AssignableSensors
        {
            get => _assignableSensors;
            set => SetProperty(ref _assignableSensors, value);
        }
    }
}
