/*
 * Hex digits in either case and of any length, or empty.
 */
namespace UI.Core.ValidationRules
{
    public class HexValidationRule : CharactersValidationRule
    {
        public HexValidationRule() : base("Value", "0-9a-fA-F")
        {
        }
    }
}
