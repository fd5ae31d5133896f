using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace UI.Core.ValidationRules
{
    /// <summary>
    /// The mask lists the characters a value may hold (compared without regard to case).
    /// </summary>
    public class MaskValidationRule : ValidationRule
    {
        public string Mask { private get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // An unset or empty mask turns the rule off, and a null value always passes.
            if (value == null || string.IsNullOrEmpty(Mask))
            {
                return ValidationResult.ValidResult;
            }
            var val = value.ToString();
            // Case is ignored on both sides, and every offending character is listed, repeats
            // included. With the mask "abc", the value "AxBx" reports "x,x". An empty value has no
            // characters, so it passes.
            var invalidCharacters = val.Where(c => Mask.ToLowerInvariant().IndexOf(char.ToLowerInvariant(c)) < 0).ToArray();
            if (invalidCharacters.Length > 0)
            {
                return new ValidationResult(false, string.Format("{0} There are some invalid characters: {1}.", val, string.Join(",", invalidCharacters)));
            }

            return ValidationResult.ValidResult;
        }
    }
}
