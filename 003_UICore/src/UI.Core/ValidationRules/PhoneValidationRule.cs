/*
 * Digits and plus signs anywhere, of any length, or empty.
 */
namespace UI.Core.ValidationRules
{
    public class PhoneValidationRule : CharactersValidationRule
    {
        public PhoneValidationRule() : base("Phone number", "+0-9")
        {
        }
    }
}
