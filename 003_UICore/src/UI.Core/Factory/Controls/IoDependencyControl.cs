/*
 * Builds up to three rows of paired combo boxes, each pairing a choice of IO item with a
 * dependency mode, and keeps rows from picking the same IO item. The constructor first creates
 * every row, giving each row its own copy of the IO list so that hiding an entry in one row leaves
 * the others untouched. Only after that does it wire each row's selection handler against the
 * finished Items list. When a row changes selection, the newly picked IO is hidden in every other
 * row and the entry it replaced is shown again.
 */
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UI.Core.Factory.DynamicProperties;

namespace UI.Core.Factory.Controls
{
    public class IoDependencyControl : ControlBase
    {
        public ObservableCollection<IoDependencyItem> Items { get; set; }

        public static IoDependencyControl Create(int itemCount, IEnumerable<IoItem> ioItems, CollectionConfiguration ioDependencyModeCollection, int startId)
        {
            return new IoDependencyControl(itemCount, ioItems, ioDependencyModeCollection, startId);
        }

        public override ControlType ControlType => ControlType.IoDependency;

        public IoDependencyControl(
            int itemCount,
            IEnumerable<IoItem> ioItems,
            CollectionConfiguration ioDependencyModeCollectionConfiguration,
            int startId)
        {
            // Both arguments are checked before Items is created, so a null throws and no control
            // is built; itemCount and startId are not checked.
            if (ioItems == null) throw new ArgumentNullException(nameof(ioItems));
            if (ioDependencyModeCollectionConfiguration == null) throw new ArgumentNullException(nameof(ioDependencyModeCollectionConfiguration));


            Items = new ObservableCollection<IoDependencyItem>();
            // A zero or negative count leaves Items empty with no handlers attached.
            if (itemCount <= 0)
            {
                return;
            }

            // Counts above three are cut to three, so 5 gives three rows.
            itemCount = Math.Min(itemCount, 3);

            for (var i = 0; i < itemCount; i++)
            {
                var itemCollection = new ObservableCollection<SelectableDynamicPropertyBase<int>>(ioItems.Select(i => new SelectableDynamicPropertyBase<int>(i.Name) { Value = i.IoId}));


                // Each row takes two consecutive parameter ids: with startId 100, row 0 uses 100
                // and 101, row 1 uses 102 and 103, and row 2 uses 104 and 105.
                var ioId = new UiControl
                {
                    ControlType = ControlType.ComboBox,
                    ParameterId = startId + i * 2,
                    ParameterType = "Int32",
                };

                var ioPropertyControl = ComboBoxControl.Create(ioId);
                ioPropertyControl.Collection = itemCollection;

                var ioDependencyMode = new UiControl
                {
                    ControlType = ControlType.ComboBox,
                    ParameterId = ioId.ParameterId + 1,
                    CollectionConfiguration = ioDependencyModeCollectionConfiguration
                };

                var dependencyModeControl = ComboBoxControl.Create(ioDependencyMode);

                var ioItem = new IoDependencyItem
                {
                    IoProperty = ioPropertyControl,
                    IoDependencyMode = dependencyModeControl
                };

                Items.Add(ioItem);
            }

            // Handlers are attached only after the loop, so each row's set of other rows covers
            // all rows.
            foreach (var ioDependencyItem in Items)
            {
                ioDependencyItem.IoProperty.SelectionChanged += (s,a) =>
                {
                    var unselectedItem = a.RemovedItems.Cast<SelectableDynamicPropertyBase<int>>().FirstOrDefault();
                    var selectedItem = a.AddedItems.Cast<SelectableDynamicPropertyBase<int>>().FirstOrDefault();
                    // A lazy query over Items, evaluated anew each time the handler runs.
                    var otherItems = Items.Where(i => i != ioDependencyItem);

                    foreach (var otherItem in otherItems)
                    {
                        // remove selected item
                        if(selectedItem != null && selectedItem.Value != 0)
                        {
                            // Single needs the IO value to appear exactly once in the other row's
                            // list, so repeated IoId values in ioItems make it throw. Value 0 is
                            // skipped, so 0 can be chosen in several rows at once.
                            var item = otherItem.IoProperty.Collection.Single(i => i.Value == selectedItem.Value);
                            item.IsVisible = false;
                        }

                        // addd unselected item
                        if(unselectedItem != null && unselectedItem.Value != 0)
                        {
                            var item = otherItem.IoProperty.Collection.Single(i => i.Value == unselectedItem.Value);
                            item.IsVisible = true;
                        }
                    }
                };
            }
        }
    }

    /// <summary>
    /// One row: the combo box for the IO item and the combo box for its dependency mode.
    /// </summary>
    public class IoDependencyItem
    {
        public ComboBoxControl IoProperty { get; set; }

        public ComboBoxControl IoDependencyMode { get; set; }
    }
}
