using System.Globalization;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class MmDdValidationRule : ValidationRule
    {
        // Month and day are checked as those of a date in a valid year.
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null || value.ToString().Length == 0)
            {
                return ValidationResult.ValidResult;
            }

            return new YyyyMmDdValidationRule().Validate("2000" + value.ToString().PadLeft(4, '0'), cultureInfo);
        }
    }
}
