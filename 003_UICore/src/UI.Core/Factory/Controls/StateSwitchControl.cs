/*
 * Builds and runs a state-switch control whose options are byte values taken from the visible
 * items of a UiControl's collection configuration. Each static factory generates the backing
 * property from PropertyVault, builds the option list with GetAvailableSelections and passes both
 * to the constructor. The constructor subscribes to changes of the property and of the option
 * collection. When the property takes a byte that matches no option, it is reset to its default.
 * Adding or removing options updates the base class's allowed values to match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Factory.DynamicProperties;
using UI.Core.Helpers.Types;
using UI.Core.Localization;
using TypeConverter = UI.Core.Helpers.Types.TypeConverter;

#nullable disable warnings
namespace UI.Core.Factory.Controls
{
    public class StateSwitchControl : CollectionControlBase<byte>, ILocalizable
    {
        private int _buttonsInRow;
        private Action<object> _onItemMouseUpPredicate;

        /// <summary>
        /// buttonsInRow defaults to 2. The passed list is copied into a new ObservableCollection,
        /// so later changes to the caller's list are not seen by the control.
        /// </summary>
        public StateSwitchControl(DynamicPropertyBase property, List<SelectableDynamicPropertyBase<byte>> collection, int buttonsInRow = 2)
        {
            ButtonsInRow = buttonsInRow;
            Property = property;
            // Every change of the backing property runs StateChanged. This class never removes the
            // subscription.
            Property.PropertyChanged += StateChanged;
            Collection = new ObservableCollection<SelectableDynamicPropertyBase<byte>>(collection);
            // The handler is attached after the initial items are copied in, so those starting
            // options do not pass through AddAllowedValue here.
            Collection.CollectionChanged += Collection_CollectionChanged;
        }

        public override ControlType ControlType => ControlType.StateSwitch;
        public int ButtonsInRow { get => _buttonsInRow; set => SetProperty(ref _buttonsInRow, value); }
        public Action<object> OnItemMouseUpPredicate { get => _onItemMouseUpPredicate; set => SetProperty(ref _onItemMouseUpPredicate, value); }

        #region ILocalizable

        public string PropertyId => Property.Id.ToString(CultureInfo.InvariantCulture);
        public string LocalizationKey => PropertyId;
        public string TooltipLocalizationKey => LocalizationKey + ".tooltip";
        public string UnlocalizedValue { get; private set; }

        public object[] Params => null;
        public string ParameterGroupName { get; set; }

        #endregion ILocalizable

        /// <summary>
        /// Keeps the property value inside the option set by resetting any value whose byte form
        /// matches no option's Value. Example: with options 0 and 1, setting the value to 2
        /// triggers ResetToDefault.
        /// </summary>
        private void StateChanged(object prop, PropertyChangedEventArgs e)
        {
            // A collapsed control skips the check entirely, so hidden controls keep values that
            // are not among the options.
            if (Visibility == System.Windows.Visibility.Collapsed)
            {
                return;
            }

            if (prop is not DynamicPropertyBase eventValue)
            {
                return;
            }

            // The value is converted to byte before the comparison. With an empty option
            // collection, All returns true, so every value is reset.
            var valueSet = (byte)TypeConverter.Convert(typeof(byte), eventValue.GetValue());

            if (Collection.All(x => x.Value != valueSet))
            {
                eventValue.ResetToDefault();
            }
        }

        /// <summary>
        /// Copies collection edits into the allowed-value set. Only Add and Remove are handled;
        /// Replace, Move and Reset change nothing. The results returned by AddAllowedValue and
        /// RemoveAllowedValue are discarded.
        /// </summary>
        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (SelectableDynamicPropertyBase<byte> newItem in e.NewItems)
                    {
                        _ = AddAllowedValue(newItem.Value);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (SelectableDynamicPropertyBase<byte> oldItem in e.OldItems)
                    {
                        _ = RemoveAllowedValue(oldItem.Value);
                    }
                    break;
            }
        }

        /// <summary>
        /// In table mode the row width equals the count of all collection items, hidden ones
        /// included; otherwise there are two buttons per row. Example: 4 items with 1 hidden give 3
        /// options and 4 buttons per row.
        /// </summary>
        public static StateSwitchControl Create(UiControl uiControl, bool isTableControl = false)
        {
            var property = PropertyVault.Default.GenerateProperty(uiControl);
            var availableSelections = GetAvailableSelections(uiControl);

            // The object initializer runs after the constructor, so the property subscription is
            // already active when these flags and the label are set.
            var stateSwitch = new StateSwitchControl(property, availableSelections, isTableControl ? uiControl.CollectionConfiguration.CollectionItems.Count : 2)
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                LabelControl = LabelControl.Create(uiControl)
            };

            return stateSwitch;
        }


        /// <summary>
        /// Works like Create, but the caller chooses the row width and may pass an action, which is
        /// stored in OnItemMouseUpPredicate.
        /// </summary>
        public static StateSwitchControl CreateIo(UiControl uiControl, int buttonsInRow, Action<object> onItemMouseUpPredicate = null)
        {
            var property = PropertyVault.Default.GenerateProperty(uiControl);
            var availableSelections = GetAvailableSelections(uiControl);

            var stateSwitch = new StateSwitchControl(property, availableSelections, buttonsInRow)
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                LabelControl = LabelControl.Create(uiControl),
                OnItemMouseUpPredicate = onItemMouseUpPredicate
            };

            return stateSwitch;
        }

        /// <summary>
        /// Variant that takes an explicit parameter id and default value. Its options are keyed by
        /// that id and carry no visibility dependencies.
        /// </summary>
        public static StateSwitchControl CreateIo(int parameterId, UiControl uiControl, object defaultValue, int buttonsInRow)
        {
            var property = PropertyVault.Default.GenerateProperty(parameterId, uiControl, defaultValue);
            var availableSelections = GetAvailableSelections(parameterId, uiControl);

            var stateSwitch = new StateSwitchControl(property, availableSelections, buttonsInRow)
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                LabelControl = LabelControl.Create(uiControl),
            };

            return stateSwitch;
        }

        /// <summary>
        /// Relies on the constructor's default of two buttons per row.
        /// </summary>
        public static StateSwitchControl CreateGeoFencing(int parameterId, UiControl uiControl, object defaultValue)
        {
            var property = PropertyVault.Default.GenerateProperty(parameterId, uiControl, defaultValue);
            var availableSelections = GetAvailableSelections(parameterId, uiControl);

            var stateSwitch = new StateSwitchControl(property, availableSelections)
            {
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                LabelControl = LabelControl.Create(uiControl),
            };

            return stateSwitch;
        }

        /// <summary>
        /// Turns each visible collection item into an option keyed by the control's ParameterId.
        /// Each option gets the item's text, the collection name, the item value converted to byte
        /// and the item's visibility dependency. Invisible items are dropped.
        /// </summary>
        private static List<SelectableDynamicPropertyBase<byte>> GetAvailableSelections(UiControl uiControl)
        {
            List<SelectableDynamicPropertyBase<byte>> availableSelections = new();

            foreach (CollectionItem collectionItem in uiControl.CollectionConfiguration.CollectionItems.Where(x => x.Visible))
            {
                availableSelections.Add(new SelectableDynamicPropertyBase<byte>(collectionItem.Text)
                {
                    Key = uiControl.ParameterId.ToString(CultureInfo.InvariantCulture),
                    CollectionName = uiControl.CollectionConfiguration.Name,
                    Value = (byte)TypeConverter.Convert(typeof(byte), collectionItem.Value),
                    VisibilityFromId = collectionItem.VisibilityDependOnId,
                    VisibilityFromValues = collectionItem.VisibilityDependOnValues,
                });
            }

            return availableSelections;
        }

        /// <summary>
        /// Filters and converts the same way as the other overload, but the key comes from
        /// parameterId and the visibility dependency fields stay unset.
        /// </summary>
        private static List<SelectableDynamicPropertyBase<byte>> GetAvailableSelections(int parameterId, UiControl uiControl)
        {
            List<SelectableDynamicPropertyBase<byte>> availableSelections = new();

            foreach (CollectionItem collectionItem in uiControl.CollectionConfiguration.CollectionItems.Where(x => x.Visible))
            {
                availableSelections.Add(new SelectableDynamicPropertyBase<byte>(collectionItem.Text)
                {
                    Key = parameterId.ToString(CultureInfo.InvariantCulture),
                    CollectionName = uiControl.CollectionConfiguration.Name,
                    Value = (byte)TypeConverter.Convert(typeof(byte), collectionItem.Value)
                });
            }

            return availableSelections;
        }
    }
}
