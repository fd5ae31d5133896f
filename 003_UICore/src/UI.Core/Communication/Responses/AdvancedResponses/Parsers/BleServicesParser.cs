/*
 * Splits a BLE services reply into 16-byte UUIDs. Each UUID is kept as raw bytes and also as
 * lowercase hex in the 8-4-4-4-12 grouping, in the byte order received. Values are produced
 * lazily, so the payload is read only when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using SerialPortWrapper;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Services of a BLE device, a 16-byte UUID each: Key = the UUID's bytes, Value = the UUID as text
    /// </summary>
    internal sealed class BleServicesParser
    {
        private const int UuidLength = 16;

        private readonly AdvancedResponse _response;

        public BleServicesParser(AdvancedResponse response)
        {
            _response = response;
        }

        public IEnumerable<ResponseValue> GetValue()
        {
            var payload = _response.Payload;
            // Only whole 16-byte blocks are used. A 40-byte payload yields 2 UUIDs, and its last 8
            // bytes are ignored.
            for (var index = 0; index + UuidLength <= payload.Length; index += UuidLength)
            {
                var uuid = payload.Skip(index).Take(UuidLength).ToArray();
                var hex = string.Concat(uuid.Select(x => x.ToString("x2")));
                yield return new ResponseValue(uuid, $"{hex.Substring(0, 8)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}-{hex.Substring(16, 4)}-{hex.Substring(20)}");
            }
        }
    }
}
