/*
 * Checks a start acknowledgement that holds exactly one byte. A 0 means memory allocation failed
 * and is reported with a localized message. Any other byte is success.
 */
using System;
using SerialPortWrapper;
using Teltonika.Functional;
using Teltonika.Wpf.Localization;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    internal sealed class StartAccResponseParser
    {
        private readonly AdvancedResponse _response;

        public StartAccResponseParser(AdvancedResponse response)
        {
            _response = response;
        }

        public Result GetValue()
        {
            // Both the declared length and the actual payload array must be 1.
            var invalidLength = _response.PayloadLength != 1 || _response.Payload.Length != 1;
            if (invalidLength)
            {
                return Result.Fail("Acc start invalid length");
            }

            try
            {
                var result =  _response.Payload.ToByte();
                // Only 0 is treated as failure, so any nonzero byte, e.g. 5, gives Ok.
                return result == 0 ? 
                    Result.Fail(LanguageDictionary.Current.Translate("notification.memory_allocate_fail", null, "Failed to allocate memory")) : Result.Ok();
            }
            catch (Exception)
            {
                // ignored
            }

            return Result.Fail("Invalid acc start response");
        }
    }
}
