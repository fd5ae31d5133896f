using System.Globalization;
using System.Text;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    /// <summary>
    /// Expects a time written as HHMM digits. A null or empty value counts as valid.
    /// </summary>
    public class HhMmValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }
            var val = value.ToString();
            var errors = new StringBuilder();
            if (val.Length == 0)
            {
                return ValidationResult.ValidResult;
            }

            if (int.TryParse(val, out var time))
            {
                // For example, "1745" gives hour 17 and minute 45, while "975" gives 9 and 75 and
                // fails on the minute. "-130" gives -1 and -30 and fails on both.
                var hourInt = time / 100;
                var minuteInt = time % 100;

                if (hourInt < 0 || hourInt > 23)
                {
                    // Hour and minute errors are collected together, one per line, and any
                    // collected text makes the result invalid.
                    errors.AppendLine($"Invalid hour - {hourInt}");
                }

                if (minuteInt < 0 || minuteInt > 59)
                {
                    errors.AppendLine($"Invalid minute - {minuteInt}");
                }
            }
            else
            {
                errors.AppendLine($"Invalid time - {val}");
            }

            string error = errors.ToString();
            return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new ValidationResult(false, error);
        }
    }
}
