/*
 * Describes a text label that is looked up by a localization key built from one or two parts, with
 * Text exposed as the unlocalized value. The static Create overloads fill the keys from a UI
 * control's parameter id, from a parameter group name, or from keys the caller supplies.
 */
using System.Globalization;
using UI.Core.Localization;

namespace UI.Core.Factory.Controls
{
    using Configuration.Generator.Conventions;
    using Configuration.Generator.Shared.XmlModels;
    using System.Windows;
    using System.Windows.Controls;
    using UI.Core.ValidationRules;

    public class LabelControl : ControlBase, ILocalizable
    {
        private string _text;
        private string _units;
        private object _localizationPrimaryKey;
        private object _localizationSecondaryKey;

        public override ControlType ControlType => ControlType.Label;

        public string PropertyId => LocalizationKey;

        /// <summary>
        /// The key is the primary key alone when the secondary is null or prints as empty,
        /// otherwise both joined by a dot: primary "1001" with secondary "2" gives "1001.2". The
        /// primary key must be set, because ToString is called on it.
        /// </summary>
        public string LocalizationKey
        {
            get
            {
                if (LocalizationSecondaryKey == null || string.IsNullOrEmpty(LocalizationSecondaryKey.ToString()))
                {
                    return LocalizationPrimaryKey.ToString();
                }

                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", LocalizationPrimaryKey, LocalizationSecondaryKey);
            }
        }

        /// <summary>
        /// Appends ".tooltip" to the key, so the example above gives "1001.2.tooltip".
        /// </summary>
        public string TooltipLocalizationKey => string.Format(CultureInfo.InvariantCulture, "{0}.tooltip", LocalizationKey);

        public string UnlocalizedValue => Text;

        /// <summary>
        /// Never assigned in this class, so it stays null.
        /// </summary>
        public object[] Params { get; private set; }


        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public string Units
        {
            get => _units;
            set => SetProperty(ref _units, value);
        }
        public object LocalizationPrimaryKey
        {
            get => _localizationPrimaryKey;
            set => SetProperty(ref _localizationPrimaryKey, value);
        }
        public object LocalizationSecondaryKey
        {
            get => _localizationSecondaryKey;
            set => SetProperty(ref _localizationSecondaryKey, value);
        }
        public string ParameterGroupName { get; set; }

        #region Static Methods

        /// <summary>
        /// The primary key is the parameter id in the invariant culture, or "ParameterGroup." plus
        /// the group name when one is given, so group "Gps" gives "ParameterGroup.Gps". Units are
        /// translated with the key "units." plus the raw units, and the raw units are also passed
        /// as the third argument. Text is not set here, so UnlocalizedValue is null.
        /// </summary>
        public static LabelControl Create(UiControl uiControl, string parameterGroupName = "")
        {
            return new LabelControl
            {
                LocalizationPrimaryKey = string.IsNullOrEmpty(parameterGroupName)
                    ? uiControl.ParameterId.ToString(CultureInfo.InvariantCulture)
                    : $"ParameterGroup.{parameterGroupName}",
                Units = Teltonika.Wpf.Localization.LanguageDictionary.Current.Translate("units." + uiControl.Units, null, uiControl.Units)
            };
        }

        /// <summary>
        /// The key object is formatted in the invariant culture, so a number such as 5 becomes "5".
        /// </summary>
        public static LabelControl Create(object primaryLocalizationKey, string defaultValue)
        {
            return new LabelControl
            {
                LocalizationPrimaryKey = string.Format(CultureInfo.InvariantCulture, "{0}", primaryLocalizationKey),
                Text = defaultValue
            };
        }

        public static LabelControl Create(string primaryLocalizationKey, string secondaryLocalizationKey, string defaultValue)
        {
            return new LabelControl
            {
                LocalizationPrimaryKey = primaryLocalizationKey,
                LocalizationSecondaryKey = secondaryLocalizationKey,
                Text = defaultValue
            };
        }

        #endregion
    }
}
