/*
 * String dynamic property whose values are cut to MaxLength by a validation rule. MinLength is
 * only stored and exposed through Params. The object constructor sets the limits before assigning
 * the default to Value, DefaultValue and OldValue.
 */
using System.Globalization;
using UI.Core.Helpers.Types;
using UI.Core.Localization;

namespace UI.Core.Factory.DynamicProperties
{
    public class StringDynamicProperty : StringDynamicPropertyBase
    {
        /// <summary>
        /// The first parameter is maxLength, and the two are passed on to the base in min, max
        /// order.
        /// </summary>
        public StringDynamicProperty(int maxLength = 160, int minLength = 0) : base(string.Empty, minLength, maxLength) {}

        public StringDynamicProperty(object defaultValue, object minLength, object maxLength) : base(defaultValue,
            minLength, maxLength) {}
    }

    public abstract class StringDynamicPropertyBase : DynamicPropertyBase<string>, ILocalizable
    {
        private int _minLength;
        private int _maxLength;

        /// <summary>
        /// Private, so it runs only through the chaining constructor. The rule reads MaxLength at
        /// check time, so with MaxLength 5, "abcdefg" becomes "abcde", while null and empty strings
        /// skip the rule.
        /// </summary>
        private StringDynamicPropertyBase()
        {
            ValidationRules.Add(new PropertyValidationRule<string>(v => !string.IsNullOrEmpty(v) && v.Length > MaxLength,
                v => v.Substring(0, MaxLength)));
        }

        /// <summary>
        /// Value and OldValue get the same converted default, so a new property reports WasModified
        /// false.
        /// </summary>
        protected StringDynamicPropertyBase(object defaultValue, object minLength, object maxLength) : this()
        {
            MinLength = (int)TypeConverter.Convert(typeof(int), minLength);
            MaxLength = (int)TypeConverter.Convert(typeof(int), maxLength);
            Value = (string)TypeConverter.Convert(typeof(string), defaultValue);
            DefaultValue = (string)TypeConverter.Convert(typeof(string), defaultValue);
            OldValue = (string)TypeConverter.Convert(typeof(string), defaultValue);
        }

        public int MinLength
        {
            get => _minLength;
            set => SetProperty(ref _minLength, value);
        }

        public int MaxLength
        {
            get => _maxLength;
            set => SetProperty(ref _maxLength, value);
        }

        public string ParameterGroupName { get; set; }
        public virtual string PropertyId => Id.ToString(CultureInfo.InvariantCulture);
        public virtual string LocalizationKey => Id.ToString(CultureInfo.InvariantCulture);
        public virtual string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";
        public virtual string UnlocalizedValue => null;
        public virtual object[] Params => new object[] {MinLength, MaxLength, DefaultValue};
    }
}
