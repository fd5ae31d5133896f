/*
 * Sensor IDs: exactly 16 hex digits in either case, or empty.
 */
namespace UI.Core.ValidationRules
{
    public class DallasLlsValidationRule : CharactersValidationRule
    {
        public DallasLlsValidationRule() : base("Sensor ID", "0-9a-fA-F", 16, 16)
        {
        }
    }
}
