/*
 * Base of the validation rules that accept text made only of one regex character class, within a
 * length range. Derived rules fix the subject name, the class and the lengths. Null and empty
 * values pass. Length and character errors are gathered into one message, one line each, so a
 * value can report both at once.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    /// <summary>
    /// An optional value made of the given characters (a regex character class), within the given length.
    /// </summary>
    public abstract class CharactersValidationRule : ValidationRule
    {
        private readonly string _subject;
        private readonly Regex _regex;
        private readonly Regex _characterRegex;
        private readonly int _minLength;
        private readonly int _maxLength;

        protected CharactersValidationRule(string subject, string characters, int minLength = 0, int maxLength = int.MaxValue)
        {
            _subject = subject;
            // The class text goes inside brackets, so it must be valid there. _regex checks the
            // whole value, and _characterRegex checks one character at a time to list the
            // offenders.
            _regex = new Regex("^[" + characters + "]+$");
            _characterRegex = new Regex("^[" + characters + "]$");
            _minLength = minLength;
            _maxLength = maxLength;
        }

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

            if (val.Length < _minLength || val.Length > _maxLength)
            {
                // Lengths 16 and 16 give "must be 16 characters", while 5 and 6 give "must be 5 to
                // 6 characters".
                var length = _minLength == _maxLength ? $"{_minLength}" : $"{_minLength} to {_maxLength}";
                errors.AppendLine(string.Format("{0} {1} must be {2} characters. Current {3} characters", val, _subject, length, val.Length));
            }

            if (!_regex.IsMatch(val))
            {
                // With class 0-9, "12a4b" lists "a,b". A bad character that appears twice is
                // listed twice.
                var invalidCharacters = val.Where(c => !_characterRegex.IsMatch(c.ToString())).ToArray();
                var invalid = string.Join(",", invalidCharacters);
                errors.AppendLine(string.Format("{0} {1} has some invalid characters: {2}.", val, _subject, invalid));
            }

            var error = errors.ToString();
            return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new ValidationResult(false, error);
        }
    }
}
