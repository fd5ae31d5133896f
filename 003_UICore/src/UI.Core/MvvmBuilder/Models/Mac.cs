/*
 * Editable MAC address parameter whose IDataErrorInfo indexer checks that Value is exactly 12
 * hexadecimal digits with no separators; an empty value counts as valid.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using UI.Core.MvvmBuilder.Interfaces;
using WPF.Base;

namespace UI.Core.MvvmBuilder.Models
{
    public class Mac : Model, IDataErrorInfo, IEquatable<Mac>, IParameter
    {
        private string _value;

        public Mac(object value)
        {
            Value = value;
        }

        public object Value
        {
            get { return _value; }
            // Any object is stored as its ToString text, so value must not be null.
            set { SetProperty(ref _value, value.ToString()); }
        }

        public string this[string columnName]
        {
            get
            {
                if (!string.Equals(columnName, nameof(Value), StringComparison.Ordinal))
                    return string.Empty;
                if (string.IsNullOrEmpty(_value))
                    return string.Empty;
                // E.g. "00:1A:2B:3C:4D:5E" fails on length (17), while "001A2B3C4D5G" fails on its
                // characters.
                if (_value.Length != 12)
                    return "Mac address must be 12 characters.";
                if (!Regex.IsMatch(_value, "^[0-9a-fA-F]+$"))
                    return "Mac address has some invalid characters.";

                return string.Empty;
            }
        }

        public string Error { get; private set; }

        public bool Equals(Mac other)
        {
            if (other == null)
                return false;

            // Ordinal comparison, so letter case matters: "aabbccddeeff" differs from
            // "AABBCCDDEEFF".
            return string.Equals(_value, other._value, StringComparison.Ordinal);
        }
    }
}
