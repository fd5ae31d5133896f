/*
 * Accepts null, empty, or a 64-character hexadecimal unlock code in either letter case. The
 * character check runs before the length check and only the first failure is reported, so a short
 * string containing "g" reports invalid characters, not its length.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class SimUnlockValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }
            var val = value.ToString();
            if (string.IsNullOrEmpty(val))
            {
                return ValidationResult.ValidResult;
            }

            if (val.Length == 0)
            {
                return ValidationResult.ValidResult;
            }

            var regex = new Regex("^[0-9a-fA-F]+$");
            if (!regex.IsMatch(val))
            {
                return new ValidationResult(false, "There are some invalid characters");
            }

            if(val.Length != 64)
            {
                // A 32-character hex string passes the character check and fails here.
                return new ValidationResult(false, "Unlock code must be 64 characters long");
            }

            return ValidationResult.ValidResult;
        }
    }
}
