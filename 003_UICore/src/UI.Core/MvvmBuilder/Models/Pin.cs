/*
 * Editable PIN parameter validated through IDataErrorInfo: an optional empty value is accepted, a
 * required empty one must be filled, and any other value needs at least the minimum length and
 * digits only.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using UI.Core.MvvmBuilder.Interfaces;
using WPF.Base;

namespace UI.Core.MvvmBuilder.Models
{
    public class Pin : Model, IDataErrorInfo, IEquatable<Pin>, IParameter
    {
        private readonly int _minLength;
        private readonly bool _optional;
        private string _value;

        /// <summary>
        /// Leaves the value null, the minimum length 0 and the PIN required.
        /// </summary>
        public Pin()
        {
        }

        public Pin(int minLength, string value, bool optional)
        {
            _minLength = minLength;
            _optional = optional;
            Value = value;
        }

        public object Value
        {
            get { return _value; }
            // Stores the ToString text of any object; value must not be null.
            set { SetProperty(ref _value, value.ToString()); }
        }

        public string this[string columnName]
        {
            get
            {
                var result = string.Empty;

                if (!string.Equals(columnName, nameof(Value), StringComparison.Ordinal) ||
                    string.IsNullOrEmpty(_value) && _optional)
                    return result;

                if (_optional && _value.Length == 0)
                    return result;
                if (!_optional && string.IsNullOrEmpty(_value))
                    return "Pin must be filled.";
                // Length is checked before content, so with a minimum of 4, "12a" reports too
                // short while "12ab" reports non-digits.
                if (_value.Length < _minLength)
                    return "Pin is too short.";
                if (!Regex.IsMatch(_value, "^[0-9]+$"))
                    return "Pin must be only numbers.";

                return result;
            }
        }

        public string Error { get; private set; }

        public bool Equals(Pin other)
        {
            if (other == null)
                return false;

            return string.Equals(_value, other._value, StringComparison.Ordinal);
        }
    }
}
