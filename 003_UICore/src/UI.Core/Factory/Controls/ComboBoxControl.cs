/*
 * Combo box whose options come from the element's collection configuration and whose selection
 * follows an integer-valued dynamic property. Create builds the property from the element, or from
 * an explicit parameter id and default value, and fills Collection with the visible items. It then
 * subscribes to the property and picks the initial option. After that, each change of the
 * property's Value moves SelectedItem and raises SelectionChanged with the removed and added
 * options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Factory.DynamicProperties;
using UI.Core.Localization;
using TypeConverter = UI.Core.Helpers.Types.TypeConverter;

namespace UI.Core.Factory.Controls
{
    public class ComboBoxControl : CollectionControlBase<int>, ILocalizable
    {
        private SelectableDynamicPropertyBase<int> _selectedItem;

        public event EventHandler<ComboBoxSelectionChangedEventArgs> SelectionChanged;

        public override ControlType ControlType => ControlType.ComboBox;

        /// <summary>
        /// Set only by Create and by the property's change handler, so the selection always mirrors
        /// the property's value.
        /// </summary>
        public SelectableDynamicPropertyBase<int> SelectedItem
        {
            get => _selectedItem;
            private set => SetProperty(ref _selectedItem, value);
        }

        #region ILocalizable

        /// <summary>
        /// Reads Property, so it works only once Property is set. Id 101 gives localization key
        /// "101" and tooltip key "101.tooltip".
        /// </summary>
        public string PropertyId => Property.Id.ToString(CultureInfo.InvariantCulture);
        public string LocalizationKey => PropertyId;
        public string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";
        public string UnlocalizedValue { get; private set; }
        public object[] Params => null;
        public string ParameterGroupName { get; set; }

        #endregion ILocalizable

        // The selected option follows the value of the property.
        private void OnPropertyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other notifications of the property are ignored, because only a change of Value can
            // move the selection.
            if (e.PropertyName != "Value")
            {
                return;
            }

            // The value is converted to int so it can be compared with the option values.
            // FirstOrDefault gives null when no option has that value, which clears the selection.
            var value = (int)TypeConverter.Convert(typeof(int), Property.GetValue());
            var selected = Collection.FirstOrDefault(x => x.Value == value);
            var unselected = SelectedItem;
            // No event is raised when the matching option is already the selected one, for example
            // when the property is set again to the same value.
            if (selected == unselected)
            {
                return;
            }

            SelectedItem = selected;
            // An empty array stands for "no item". Going from no selection to an option gives an
            // empty RemovedItems and an AddedItems that holds that option.
            SelectionChanged?.Invoke(this, new ComboBoxSelectionChangedEventArgs(
                unselected == null ? new object[0] : new object[] { unselected },
                selected == null ? new object[0] : new object[] { selected }));
        }

        public static ComboBoxControl Create(UiControl uiControl)
        {
            return Create(PropertyVault.Default.GenerateProperty(uiControl), uiControl.ParameterId, uiControl);
        }

        public static ComboBoxControl Create(int parameterId, UiControl uiControl, object defaultValue)
        {
            // The given parameter id, rather than the element's own, is used both for the property
            // and for each option's Key.
            return Create(PropertyVault.Default.GenerateProperty(parameterId, uiControl, defaultValue), parameterId, uiControl);
        }

        private static ComboBoxControl Create(DynamicPropertyBase property, int parameterId, UiControl uiControl)
        {
            var comboBox = new ComboBoxControl
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = property,
                LabelControl = LabelControl.Create(uiControl),
                Collection = new ObservableCollection<SelectableDynamicPropertyBase<int>>(GetAvailableSelections(parameterId, uiControl))
            };
            // The initial selection below is assigned directly and raises no SelectionChanged.
            // Only later changes of the property go through the handler subscribed here.
            comboBox.Property.PropertyChanged += comboBox.OnPropertyValueChanged;
            // Starts on the option whose value equals the property's current value, or on null
            // when none matches.
            comboBox.SelectedItem = comboBox.Collection.FirstOrDefault(x =>
                x.Value == (int)TypeConverter.Convert(typeof(int), property.GetValue()));

            return comboBox;
        }

        private static IEnumerable<SelectableDynamicPropertyBase<int>> GetAvailableSelections(int parameterId, UiControl uiControl)
        {
            // Without a collection configuration the combo box has no options and its selection
            // stays null.
            if (uiControl.CollectionConfiguration == null)
            {
                return Enumerable.Empty<SelectableDynamicPropertyBase<int>>();
            }

            // Hidden items are left out. Each option's Key is the parameter id as invariant text
            // (1234 gives "1234"), its value is the item value converted to int, and the item's
            // visibility dependency id and values are carried over.
            return uiControl.CollectionConfiguration.CollectionItems.Where(x => x.Visible)
                .Select(collectionItem => new SelectableDynamicPropertyBase<int>(collectionItem.Text)
                {
                    Key = parameterId.ToString(CultureInfo.InvariantCulture),
                    CollectionName = uiControl.CollectionConfiguration.Name,
                    Value = (int)TypeConverter.Convert(typeof(int), collectionItem.Value),
                    VisibilityFromId = collectionItem.VisibilityDependOnId,
                    VisibilityFromValues = collectionItem.VisibilityDependOnValues
                });
        }
    }

    /// <summary>
    /// Removed and added options of one selection change. As ComboBoxControl raises it, each list
    /// holds zero or one item.
    /// </summary>
    public class ComboBoxSelectionChangedEventArgs : EventArgs
    {
        public ComboBoxSelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList RemovedItems { get; }

        public IList AddedItems { get; }
    }
}
