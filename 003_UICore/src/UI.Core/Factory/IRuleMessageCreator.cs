/*
 * Turns two localization keys into a named pair of action and error messages.
 */
namespace UI.Core.Factory
{
    public interface IRuleMessageCreator
    {
        (string actionMessage, string errorMessage) Create(string messageLocalizationKey, string rulePropertyLocalizationKey);
    }
}
