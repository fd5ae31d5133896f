/*
 * Requires text whose length equals the number in Range, while null passes. Range is trimmed and
 * parsed as an int, so a missing or non-numeric Range such as "3-5" rejects every non-null value,
 * empty text included. Range "8" accepts "12345678" only.
 */
using System.Globalization;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class LengthValidationRule : ValidationRule
    {
        public string Range { private get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }
            var val = value.ToString();
            if (!int.TryParse(Range?.Trim(), out var length) || val.Length != length)
            {
                return new ValidationResult(false, string.Format("{0} Length must be {1} characters. Current {2} characters", val, Range, val.Length));
            }

            return ValidationResult.ValidResult;
        }
    }
}
