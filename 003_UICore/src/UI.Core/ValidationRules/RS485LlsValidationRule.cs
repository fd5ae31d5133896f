/*
 * Accepts a whole number from 0 to 254 inclusive; null passes but an empty string fails. Checks
 * stop at the first failure, so "abc" reports only the number error and "255" only the range
 * error.
 */
using System.Globalization;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class RS485LlsValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
                return ValidationResult.ValidResult;

            var val = value.ToString();
            if (string.IsNullOrEmpty(val))
                return new ValidationResult(false, "Value can't be empty");

            int llsId;
            if (!int.TryParse(val, out llsId))
                return new ValidationResult(false, "Value must be a number");
            if (llsId < 0 || llsId > 254)
                return new ValidationResult(false, "Value must be between 0 and 254");

            return ValidationResult.ValidResult;
        }
    }
}
