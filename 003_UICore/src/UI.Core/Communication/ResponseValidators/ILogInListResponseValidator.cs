/*
 * Gives a single boolean verdict on whether an advanced response is acceptable.
 */
using UI.Core.Communication.Responses.AdvancedResponses;

namespace UI.Core.Communication.ResponseValidators
{
    public interface ILogInListResponseValidator
    {
        bool IsValid(IAdvancedResponse response);
    }
}
