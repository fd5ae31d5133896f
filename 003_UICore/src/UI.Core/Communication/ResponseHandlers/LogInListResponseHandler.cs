/*
 * Validates a login-list response and turns its payload into a collection of 64-bit ids. The
 * payload is cut into 8-byte pieces, and the injected parser converts each piece. Both the
 * validator and the parser are required.
 */
using System;
using System.Collections.Generic;
using Teltonika.Functional;
using UI.Core.Communication.Responses.AdvancedResponses;
using UI.Core.Communication.ResponseParsers;
using UI.Core.Communication.ResponseValidators;
using Configuration.Generator.Extensions;

namespace UI.Core.Communication.ResponseHandlers
{
    public class LogInListResponseHandler : ILogInListResponseHandler
    {
        private readonly ILogInListResponseValidator _validator;
        private readonly ILogInListResponseParser _responseParser;
        
        public LogInListResponseHandler(ILogInListResponseValidator validator, ILogInListResponseParser responseParser)
        {
            // Null dependencies fail at construction instead of on the first response.
            _validator = validator ?? throw new ArgumentNullException(nameof(validator), "Validator must be specified.");
            _responseParser = responseParser ?? throw new ArgumentNullException(nameof(responseParser), "Response parser must be specified");
        }
        
        public Result<ICollection<UInt64>> HandleResponse(IAdvancedResponse response)
        {
            // Invalid responses fail before the payload is read.
            if (! _validator.IsValid(response))
            {
                return Result.Fail<ICollection<UInt64>>("Error. LoginListIds response not valid.");
            }

            // Each id takes 8 bytes, the size of a UInt64. E.g. a 24-byte payload gives three ids.
            const int idLength = 8;
            
            var ids = response.Payload.Split(idLength);
            var loginIds = _responseParser.ParseIds(ids);
            return Result.Ok(loginIds); ;
        }
    }
}
