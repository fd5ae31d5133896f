/*
 * State-switch control whose allowed byte values come from a mask string. Setting Mask runs
 * RefreshCollection, which allows value n when bit n of the mask is set. Create sets Mask first
 * and then adds an option for each visible item. In table mode it also widens the row to all items
 * and hides the label.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Configuration.Generator.Conventions;
using Configuration.Generator.Shared.XmlModels;
using UI.Core.Factory.DynamicProperties;
using UI.Core.Helpers;
using UI.Core.Helpers.Types;
using UI.Core.Localization;

namespace UI.Core.Factory.Controls
{
    public class StateSwitchMaskedControl : CollectionControlBase<byte>, ILocalizable
    {
        private int _buttonsInRow;
        private string _mask;

        public StateSwitchMaskedControl()
        {
            ButtonsInRow = 2;
        }

        public int ButtonsInRow { get => _buttonsInRow; set => SetProperty(ref _buttonsInRow, value); }
        /// <summary>
        /// RefreshCollection is passed to SetProperty. It only adds allowed values and never
        /// removes values added earlier.
        /// </summary>
        public string Mask { get => _mask; set => SetProperty(ref _mask, value, RefreshCollection); }
        public override ControlType ControlType => ControlType.StateSwitchMask;

        #region ILocalizable

        public string PropertyId => Property.Id.ToString(CultureInfo.InvariantCulture);
        public string LocalizationKey => PropertyId;
        public string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";
        public string UnlocalizedValue { get; private set; }

        public object[] Params => null;
        public string ParameterGroupName { get; set; }

        #endregion ILocalizable

        public static StateSwitchMaskedControl Create(UiControl uiControl, bool isTableControl = false)
        {
            var stateSwitch = new StateSwitchMaskedControl
            {
                Mask = uiControl.CollectionConfiguration.Mask,
                ValidationRule = uiControl.Validate,
                Disabled = uiControl.Disabled,
                ReadOnly = uiControl.ReadOnly,
                Property = PropertyVault.Default.GenerateProperty(uiControl),
                LabelControl = LabelControl.Create(uiControl)
            };

            // In table mode the row holds every item, including invisible ones, and the label is
            // hidden.
            if (isTableControl)
            {
                stateSwitch.ButtonsInRow = uiControl.CollectionConfiguration.CollectionItems.Count;
                stateSwitch.LabelControl.Visibility = System.Windows.Visibility.Collapsed;
            }

            foreach (CollectionItem collectionItem in uiControl.CollectionConfiguration.CollectionItems.Where(x => x.Visible))
            {
                stateSwitch.Collection.Add(new SelectableDynamicPropertyBase<byte>(collectionItem.Text)
                {
                    Key = uiControl.ParameterId.ToString(CultureInfo.InvariantCulture),
                    CollectionName = uiControl.CollectionConfiguration.Name,
                    Value = (byte)TypeConverter.Convert(typeof(byte), collectionItem.Value)
                });
            }

            return stateSwitch;
        }

        /// <summary>
        /// Pads an odd-length mask with a leading "0", returns early for "00", and converts the
        /// string with StringToByteArray. A null mask throws on Length.
        /// </summary>
        private void RefreshCollection()
        {
            var mask = _mask;
            if (mask.Length % 2 > 0)
            {
                mask = mask.Insert(0, "0");
            }

            if (string.Equals(mask, "00", StringComparison.Ordinal))
            {
                return;
            }

            byte[] bytes = Helpers.Converters.StringToByteArray(mask);

            // On little-endian machines the byte order is reversed, so the last converted byte
            // supplies values 0-7. Example: bytes {0x01, 0x04} become {0x04, 0x01}, which allows
            // values 2 and 8.
            if (BitConverter.IsLittleEndian)
            {
                bytes = bytes.Reverse().ToArray();
            }

            // BitArray lists bits from the least significant bit of each byte first, and b counts
            // the bit position as the bits are walked.
            var bits = new BitArray(bytes).Cast<bool>().Select(bit => bit == true ? 1 : 0).ToArray();

            byte b = 0;
            foreach (int bit in bits)
            {
                if (bit == 1)
                {
                    _ = AddAllowedValue(b);
                }

                b++;
            }
        }
    }
}
