/*
 * Accepts null, empty, or a yyyymmdd number whose year, month and day parts are each in range,
 * reporting every bad part on its own line.
 */
using System.Globalization;
using System.Text;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    public class YyyyMmDdValidationRule : ValidationRule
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

            // Parts are split arithmetically, not by length: 19991340 gives year 1999, month 13
            // and day 40, all three invalid. Input that is not an integer gets a single "Invalid
            // date" line.
            if (int.TryParse(val, out var date))
            {
                var yearInt = date / 10000;
                var monthInt = date % 10000 / 100;
                var dayInt = date % 100;

                if (!YearIsValid(yearInt))
                {
                    errors.AppendLine($"Invalid year - {yearInt}");
                }

                if (!MonthIsValid(monthInt))
                {
                    errors.AppendLine($"Invalid month - {monthInt}");
                }

                if (!DayIsValid(dayInt))
                {
                    errors.AppendLine($"Invalid day - {dayInt}");
                }
            }
            else
            {
                errors.AppendLine($"Invalid date - {val}");
            }

            string error = errors.ToString();
            return string.IsNullOrEmpty(error) ? ValidationResult.ValidResult : new ValidationResult(false, error);
        }

        /// <summary>
        /// Months 1 to 12 inclusive are accepted.
        /// </summary>
        public bool MonthIsValid(int month)
        {
            return month <= 12 && month > 0;
        }
        /// <summary>
        /// Days are checked against 1 to 31 only, independent of month or year.
        /// </summary>
        public bool DayIsValid(int date)
        {
            return date > 0 && date <= 31;
        }

        /// <summary>
        /// Years 2000 to 2900 inclusive are accepted, so a seven-digit input such as 1231507 yields
        /// year 123 and fails here.
        /// </summary>
        public bool YearIsValid(int year)
        {
            return year <= 2900 && year >= 2000;
        }
    }
}
