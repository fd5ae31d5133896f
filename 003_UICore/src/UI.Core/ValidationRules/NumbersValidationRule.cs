/*
 * Decimal digits only, of any length, or empty.
 */
namespace UI.Core.ValidationRules
{
    public class NumbersValidationRule : CharactersValidationRule
    {
        public NumbersValidationRule() : base("Value", "0-9")
        {
        }
    }
}
