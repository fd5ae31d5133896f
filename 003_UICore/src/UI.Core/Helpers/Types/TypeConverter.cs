/*
 * Converts loosely typed values, such as strings, to a target type chosen either by Type or by
 * type name. A lazily created singleton holds one converter object per supported type in a
 * dictionary keyed by Type. It also holds a case-insensitive view keyed by the type's short name.
 * The static Convert methods look up the converter and delegate to it. Unsupported types give null
 * rather than an error, and parse failures give the target's default value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UI.Core.MvvmBuilder.Models;

#nullable enable

namespace UI.Core.Helpers.Types
{
    public sealed class TypeConverter
    {
        private static TypeConverter? _default;
        /// <summary>
        /// Created on the first use of any static Convert method.
        /// </summary>
        public static TypeConverter Default => _default ??= new TypeConverter();

        #region converters
        private abstract class TypeConverterBase
        {
            public abstract object? Convert(object? value);
        }

        /// <summary>
        /// Shared rules for the custom converters: null becomes default(T), a value already of type
        /// T passes through unchanged, and only other values reach ConvertCore.
        /// </summary>
        private abstract class TypeConverterBase<T> : TypeConverterBase
        {
            public sealed override object? Convert(object? value)
            {
                if (value is null)
                    return default(T);
                if (value is T)
                    return value;
                return ConvertCore(value);
            }

            protected abstract T ConvertCore(object value);

            /// <summary>
            /// Non-string values are formatted with the invariant culture, so 1.5 becomes "1.5"
            /// under any locale.
            /// </summary>
            protected string Text(object value) => (value as string) ?? string.Format(CultureInfo.InvariantCulture, "{0}", value);
        }

        /// <summary>
        /// Numeric converters parse invariant-culture text and return default(T) on failure, so
        /// "abc", or "300" for byte, gives a boxed 0. Failures are never reported.
        /// </summary>
        private abstract class TryParseConverter<T> : TypeConverterBase
        {
            public sealed override object? Convert(object? value)
            {
                if (value is null)
                    return default(T);
                if (value is T)
                    return value;

                var text = (value as string) ?? string.Format(CultureInfo.InvariantCulture, "{0}", value);
                // The conditional's type is T, so a failed parse returns a boxed zero, not null.
                return TryParse(text, out var result) ? result : default;
            }

            protected abstract bool TryParse(string text, out T value);
        }
        #endregion

        #region custom converters
        private sealed class ObjectTypeConverter : TypeConverterBase
        {
            // should be invoked only for null values/reference types
            public override object? Convert(object? value) => value;
        }

        private sealed class PinTypeConverter : TypeConverterBase<Pin>
        {
            protected override Pin ConvertCore(object value) => new Pin { Value = value };
        }

        private sealed class MacTypeConverter : TypeConverterBase<Mac>
        {
            protected override Mac ConvertCore(object value) => new Mac(value);
        }

        private sealed class BooleanTypeConverter : TypeConverterBase<bool>
        {
            /// <summary>
            /// The set is case-insensitive. "ON", or the integer 1 formatted as "1", converts to
            /// true, while any other text, including "yes" or "0", converts to false.
            /// </summary>
            private readonly HashSet<string> _trueish = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            {
                "true",
                "on",
                "1",
            };

            protected override bool ConvertCore(object value) => _trueish.Contains(Text(value));
        }
        #endregion

        #region predefined converters
        private sealed class DoubleTypeConverter : TryParseConverter<double>
        {
            /// <summary>
            /// NumberStyles.Float accepts a sign, a decimal point and an exponent but no thousands
            /// separator, so "1e3" parses and "1,000" does not.
            /// </summary>
            protected override bool TryParse(string text, out double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private sealed class FloatTypeConverter : TryParseConverter<float>
        {
            protected override bool TryParse(string text, out float value) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        private sealed class ByteTypeConverter : TryParseConverter<byte>
        {
            /// <summary>
            /// NumberStyles.Integer allows only surrounding whitespace and a leading sign, and
            /// out-of-range text such as "256" fails and yields 0.
            /// </summary>
            protected override bool TryParse(string text, out byte value) => byte.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class UInt16TypeConverter : TryParseConverter<ushort>
        {
            protected override bool TryParse(string text, out ushort value) => ushort.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class UInt32TypeConverter : TryParseConverter<uint>
        {
            protected override bool TryParse(string text, out uint value) => uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class Int16TypeConverter : TryParseConverter<short>
        {
            protected override bool TryParse(string text, out short value) => short.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class Int32TypeConverter : TryParseConverter<int>
        {
            protected override bool TryParse(string text, out int value) => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class Int64TypeConverter : TryParseConverter<long>
        {
            protected override bool TryParse(string text, out long value) => long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class UInt64TypeConverter : TryParseConverter<ulong>
        {
            protected override bool TryParse(string text, out ulong value) => ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private sealed class StringTypeConverter : TypeConverterBase<string>
        {
            protected override string ConvertCore(object value) => Text(value);
        }
        #endregion

        /// <summary>
        /// Both maps are filled once in the constructor and only read afterwards.
        /// </summary>
        private readonly Dictionary<Type, TypeConverterBase> _convertersByType;
        /// <summary>
        /// Keys are Type.Name values such as "Int32", "Double", "Boolean" or "String", matched
        /// case-insensitively, so C# keywords like "int" find nothing. Grouping keeps one converter
        /// where names repeat, as they do for the two Nullable entries.
        /// </summary>
        private readonly Dictionary<string, TypeConverterBase> _convertersByName;

        /// <summary>
        /// int? and double? share the converters of int and double, so null or unparsable input for
        /// them yields 0, not null.
        /// </summary>
        private TypeConverter()
        {
            // type converters
            _convertersByType = new Dictionary<Type, TypeConverterBase>
            {
                { typeof(object), new ObjectTypeConverter() },

                { typeof(bool), new BooleanTypeConverter() },

                { typeof(string), new StringTypeConverter() },

                { typeof(byte), new ByteTypeConverter() },
                { typeof(ushort), new UInt16TypeConverter() },
                { typeof(short), new Int16TypeConverter() },
                { typeof(int?), new Int32TypeConverter() },
                { typeof(int), new Int32TypeConverter() },
                { typeof(uint), new UInt32TypeConverter() },
                { typeof(long), new Int64TypeConverter() },
                { typeof(ulong), new UInt64TypeConverter() },

                { typeof(float), new FloatTypeConverter() },
                { typeof(double?), new DoubleTypeConverter() },
                { typeof(double), new DoubleTypeConverter() },

                { typeof(Mac), new MacTypeConverter() },
                { typeof(Pin), new PinTypeConverter() },
            };

            // type name under speaking name
            _convertersByName = _convertersByType
                .GroupBy(x => x.Key.Name, x => x.Value, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(x => x.Key, x => x.First(), StringComparer.OrdinalIgnoreCase)
            ;
        }

        /// <summary>
        /// For an unsupported value type T, the null result cannot be unboxed and the cast throws
        /// NullReferenceException.
        /// </summary>
        public static T Convert<T>(object? value) => (T)Convert(typeof(T), value);

        public static object? Convert(Type targetType, object? value)
        {
            return Default.Get(targetType) is { } converter
                ? converter.Convert(value)
                : null
            ;
        }

        public static object? Convert(string targetType, object? value)
        {
            return Default.Get(targetType) is { } converter
                ? converter.Convert(value)
                : null
            ;
        }

        private TypeConverterBase? Get(Type type)
        {
            if (_convertersByType.TryGetValue(type, out var converter))
                return converter;

            // for nullable types select underlay type
            if (type.IsGenericType)
            {
                // Any generic type falls back to its first type argument, so Nullable<float> uses
                // the float converter and List<string> would use the string converter.
                type = type.GetGenericArguments().First();
                _convertersByType.TryGetValue(type, out converter);
            }

            return converter;
        }

        /// <summary>
        /// Unknown names return null, which Convert passes back as its result.
        /// </summary>
        private TypeConverterBase? Get(string name)
        {
            if (_convertersByName.TryGetValue(name, out var converter))
                return converter;

            return null;
        }
    }
}
