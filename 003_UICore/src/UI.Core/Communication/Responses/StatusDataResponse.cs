/*
 * Decodes status elements one after another, each as a big-endian id followed by a typed value
 * read by ParameterReader. Each value becomes invariant-culture text in a StatusData. A malformed
 * element stops the loop, and the elements decoded so far are still returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NLog;
using SerialPortWrapper;
using UI.Core.Communication.Responses.AdvancedResponses;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Status elements [id: uint16, uint32 in extended status][type: byte][value]: Key = the id (uint), Value = <see cref="StatusData"/>
    /// </summary>
    public static class StatusDataResponse
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static List<ResponseValue> GetValues(AdvancedResponse response, bool extended)
        {
            // Extended status uses 4-byte ids, and the normal status uses 2-byte ids.
            var idLength = extended ? 4 : 2;
            var payload = response.Payload;
            var values = new List<ResponseValue>();
            var index = 0;

            try
            {
                while (index < payload.Length)
                {
                    // At least one byte must follow the id for the type code.
                    if (index + idLength >= payload.Length)
                    {
                        throw new FormatException("Status element is cut short");
                    }

                    uint id = 0;
                    for (var i = 0; i < idLength; i++)
                    {
                        // For example, extended id bytes 00 00 01 02 give 258.
                        id = id << 8 | payload[index++];
                    }

                    var value = ParameterReader.ReadValue(payload, ref index);
                    // Invariant culture keeps numbers culture-neutral, so a double is written with
                    // a dot whatever the machine's locale.
                    values.Add(new ResponseValue(id, new StatusData(Convert.ToString(value, CultureInfo.InvariantCulture))));
                }
            }
            catch (FormatException e)
            {
                // The error is logged with the failing offset and not rethrown, so callers receive
                // a partial list.
                Log.Error(e, $"Invalid status data at byte {index}");
            }

            return values;
        }
    }
}
