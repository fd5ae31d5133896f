/*
 * Describes one option in a selectable list: a key, a value and the name of the collection it
 * belongs to. Its localization key is built from those three parts and translated, falling back to
 * the text given to the constructor. It also carries flags and settings for the option's
 * visibility and warning state.
 */
using System.Windows;
using UI.Core.Localization;
using WPF.Base;
using Teltonika.Wpf.Localization;

namespace UI.Core.Factory.DynamicProperties
{
    public class SelectableDynamicPropertyBase<T> : Model, ILocalizable
    {
        /// <summary>
        /// Options start out visible.
        /// </summary>
        private bool _isVisible = true;
        private bool _isWarning;
        private Visibility _optionVisibility;
        private readonly string _unlocalizedText;
        private string _key;
        private T _value;
        private string _collectionName;
        private int _visibilityFromId;
        private string _visibilityFromValues;

        public SelectableDynamicPropertyBase(string unlocalizedText)
        {
            _unlocalizedText = unlocalizedText;
        }

        /// <summary>
        /// Recomputed on every read. No change notification is raised for it when Key, Value or
        /// CollectionName changes.
        /// </summary>
        public string LocalizedKey =>
            LanguageDictionary.Current.Translate(LocalizationKey, null, UnlocalizedValue);

        public string Key
        {
            get => _key;
            set => SetProperty(ref _key, value);
        }

        public T Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public string CollectionName
        {
            get => _collectionName;
            set => SetProperty(ref _collectionName, value);
        }

        public string PropertyId => Key;

        /// <summary>
        /// For example, Key "a", Value 3 and CollectionName "list" give "a.3.list".
        /// </summary>
        public string LocalizationKey => $"{Key}.{Value}.{CollectionName}";

        public string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";

        public string UnlocalizedValue => _unlocalizedText;

        /// <summary>
        /// Never assigned inside this class, so it remains null.
        /// </summary>
        public object[] Params { get; private set; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsWarning
        {
            get => _isWarning;
            set => SetProperty(ref _isWarning, value);
        }

        public Visibility OptionVisibility
        {
            get => _optionVisibility;
            set => SetProperty(ref _optionVisibility, value);
        }

        public int VisibilityFromId
        {
            get => _visibilityFromId;
            set => SetProperty(ref _visibilityFromId, value);
        }

        public string VisibilityFromValues
        {
            get => _visibilityFromValues;
            set => SetProperty(ref _visibilityFromValues, value);
        }

        public string ParameterGroupName { get; set; }
    }
}
