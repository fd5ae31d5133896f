/*
 * Numeric dynamic property that keeps Value and DefaultValue inside [MinValue, MaxValue] through
 * two clamping validation rules. The limits of T are read by reflection from its public static
 * MaxValue and MinValue fields. Both constructors assign the bounds before the values, so the
 * initial values are clamped against them. A decimal.MinValue or decimal.MaxValue bound means the
 * type's own limit.
 */
using System;
using System.Globalization;
using System.Reflection;
using UI.Core.Helpers.Types;
using UI.Core.Localization;

namespace UI.Core.Factory.DynamicProperties
{
    public abstract class NumericDynamicPropertyBase<T> : DynamicPropertyBase<T>, ILocalizable
        where T : IComparable
    {
        /// <summary>
        /// Evaluated once per closed generic type. If T lacks these fields, ReadStaticField throws
        /// during type initialization.
        /// </summary>
        public static readonly T GenericMaxValue = ReadStaticField("MaxValue");
        public static readonly T GenericMinValue = ReadStaticField("MinValue");

        private T _increment;
        private T _minValue;
        private T _maxValue;
        private T _fontSize;

        private static T ReadStaticField(string name)
        {
            var field = typeof(T).GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null) throw new InvalidOperationException("Invalid type argument for NumericUpDown<T>: " + typeof(T).Name);
            return (T)field.GetValue(null);
        }

        protected NumericDynamicPropertyBase()
        {
            // The lambdas read _minValue and _maxValue at check time, so later bound changes take
            // effect. The min rule comes first, so a value below the minimum never reaches the max
            // check.
            ValidationRules.Add(new PropertyValidationRule<T>(v => v.CompareTo(_minValue) < 0, _ => _minValue));
            ValidationRules.Add(new PropertyValidationRule<T>(v => v.CompareTo(_maxValue) > 0, _ => _maxValue));
        }

        protected NumericDynamicPropertyBase(object value, object increament, object minValue, object maxValue,
            object fontSize) : this()
        {
            Increment = (T)TypeConverter.Convert(typeof(T), increament);
            // For example, passing decimal.MinValue as the minimum of a byte property gives
            // GenericMinValue, which is 0.
            MinValue = (T)TypeConverter.Convert(typeof(T), Equals(minValue, decimal.MinValue) ? GenericMinValue : minValue);
            MaxValue = (T)TypeConverter.Convert(typeof(T), Equals(maxValue, decimal.MaxValue) ? GenericMaxValue : maxValue);
            // Assigned after the bounds so the rules clamp it. OldValue is not set here and stays
            // default(T).
            Value = (T)TypeConverter.Convert(typeof(T), value);
            DefaultValue = (T)TypeConverter.Convert(typeof(T), value);
            // FontSize is held as T, so the "12" from the typed constructors becomes a numeric T.
            FontSize = (T)TypeConverter.Convert(typeof(T), fontSize);
        }

        protected NumericDynamicPropertyBase(T value, T increament, T minValue, T maxValue, T fontSize) : this()
        {
            Increment = increament;
            MinValue = minValue;
            MaxValue = maxValue;
            Value = value;
            DefaultValue = value;
            FontSize = fontSize;
        }

        public T Increment
        {
            get => _increment;
            set => SetProperty(ref _increment, value);
        }

        public T MinValue
        {
            get => _minValue;
            set => SetProperty(ref _minValue, value);
        }

        public T MaxValue
        {
            get => _maxValue;
            set => SetProperty(ref _maxValue, value);
        }

        public T FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }

        public virtual string PropertyId => Id.ToString(CultureInfo.InvariantCulture);

        public virtual string LocalizationKey => Id.ToString(CultureInfo.InvariantCulture);

        public virtual string TooltipLocalizationKey => $"{LocalizationKey}.tooltip";

        public virtual string UnlocalizedValue => null;

        /// <summary>
        /// Ordered as MinValue, MaxValue, DefaultValue.
        /// </summary>
        public virtual object[] Params => new object[] {MinValue, MaxValue, DefaultValue};
        public string ParameterGroupName { get; set; }
    }
}
