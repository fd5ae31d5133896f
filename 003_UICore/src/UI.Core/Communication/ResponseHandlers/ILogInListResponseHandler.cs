/*
 * Turns an advanced response into a collection of unsigned 64-bit ids wrapped in a Result.
 */
using System.Collections.Generic;
using Teltonika.Functional;
using UI.Core.Communication.Responses.AdvancedResponses;

namespace UI.Core.Communication.ResponseHandlers
{
    public interface ILogInListResponseHandler
    {
        Result<ICollection<ulong>> HandleResponse(IAdvancedResponse response);
    }
}
