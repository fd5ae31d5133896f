/*
 * Accepts only login-list responses whose payload length is a nonzero multiple of 8: 16 passes,
 * while 0 and 12 fail.
 */
using UI.Core.Communication.Responses.AdvancedResponses;

namespace UI.Core.Communication.ResponseValidators
{
    public class LogInListResponseValidator : ILogInListResponseValidator
    {
        public bool IsValid(IAdvancedResponse response)
        {
            return response.ResponseId == Helpers.Enums.AdvancedCommand.ResponseId.LoginListIds && response.PayloadLength != 0 &&
                   response.PayloadLength % 8 == 0;
        }
    }

}
