/*
 * MAC addresses: exactly 12 hex digits without separators, or empty.
 */
namespace UI.Core.ValidationRules
{
    public class MacValidationRule : CharactersValidationRule
    {
        public MacValidationRule() : base("Mac address", "0-9a-fA-F", 12, 12)
        {
        }
    }
}
