/*
 * WPF binding rule accepting a null value or a string of four to eight decimal digits, bounds
 * inclusive. Too short and too long share the same message. The digit check runs regardless and
 * appends its own line, so "1a" reports both the length and the invalid "a".
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class Pin4to8ValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
            {
                return ValidationResult.ValidResult;
            }
            var val = value.ToString();
            var errors = new StringBuilder();
            if (val.Length < 4)
            {
                errors.AppendLine(string.Format("{0} Pin must be 4 to 8 characters. Current {1} characters", val, val.Length));
            }

            if (val.Length > 8)
            {
                errors.AppendLine(string.Format("{0} Pin must be 4 to 8 characters. Current {1} characters", val, val.Length));
            }

            // The pattern requires at least one character, so an empty string fails here as well
            // as on length.
            var regex = new Regex("^[0-9]+$");
            if (!regex.IsMatch(val))
            {
                var invalidCharacters = val.Where(c => !regex.IsMatch(c.ToString())).ToArray();
                var invalid = string.Join(",", invalidCharacters);
                errors.AppendLine(string.Format("{0} Pin has some invalid characters: {1}.", val, invalid));
            }

            var error = errors.ToString();
            return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new ValidationResult(false, error);
        }
    }
}
