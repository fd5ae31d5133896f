/*
 * iButton IDs: exactly 16 hex digits in either case, or empty.
 */
namespace UI.Core.ValidationRules
{
    public class IButtonValidationRule : CharactersValidationRule
    {
        public IButtonValidationRule() : base("iButton ID", "0-9a-fA-F", 16, 16)
        {
        }
    }
}
