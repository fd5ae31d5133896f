/*
 * Lets a null or empty PIN pass and hands any other value to Pin4ValidationRule, returning its
 * result unchanged.
 */
using System.Globalization;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class Pin4OptionalValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null || value.ToString().Length == 0)
            {
                return ValidationResult.ValidResult;
            }

            return new Pin4ValidationRule().Validate(value, cultureInfo);
        }
    }
}
