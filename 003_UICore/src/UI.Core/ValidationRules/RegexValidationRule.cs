/*
 * Matches non-empty input against a pattern supplied through RegexString, which
 * ValidationRuleSelector fills from a "regex..." rule name; null and empty input pass.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class RegexValidationRule : ValidationRule
    {
        public string RegexString { private get; set; }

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
            var errors = new StringBuilder();
            // The pattern is not anchored automatically, so "[0-9]" accepts "a1". RegexString must
            // be set, because Regex.IsMatch throws on a null pattern.
            if (!Regex.IsMatch(val, RegexString))
            {
                errors.AppendLine(string.Format("{0} There are some invalid characters.", val));
            }

            var error = errors.ToString();
            return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new ValidationResult(false, error);
        }
    }
}
