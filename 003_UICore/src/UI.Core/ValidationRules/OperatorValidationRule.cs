/*
 * Operator codes: five or six decimal digits, or empty.
 */
namespace UI.Core.ValidationRules
{
    public class OperatorValidationRule : CharactersValidationRule
    {
        public OperatorValidationRule() : base("Operator code", "0-9", 5, 6)
        {
        }
    }
}
