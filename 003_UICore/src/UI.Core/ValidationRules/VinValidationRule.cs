/*
 * Accepts null, empty, or a 17-character VIN of digits and capital letters without I, O or Q. The
 * length and character checks both run and append lines to one message.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class VinValidationRule : ValidationRule
    {
        /// <summary>
        /// The lookahead rejects the whole string if I, Q or O appears anywhere, and lowercase
        /// letters fail the character class. The regex is compiled once and shared by all
        /// instances.
        /// </summary>
        private static readonly Regex EldRegex = new Regex("^(?!.*[IQO])[0-9A-Z]+$", RegexOptions.Compiled | RegexOptions.Singleline);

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

            if (val.Length != 17)
            {
                errors.AppendLine(string.Format("{0} ELD VIN must be 17 characters. Current {1} characters", val,
                    val.Length));
            }

            if (!EldRegex.IsMatch(val))
            {
                // Each character is tested alone against the same pattern, so "ab1" lists "a,b".
                var invalidCharacters = val.Where(c => !EldRegex.IsMatch(c.ToString())).ToArray();
                var invalid = string.Join(",", invalidCharacters);
                errors.AppendLine(string.Format("{0} ELD VIN has some invalid characters: {1}.", val, invalid));
            }

            var error = errors.ToString();
            return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new ValidationResult(false, error);
        }
    }
}
