/*
 * Reads one discovered BLE device from a reply. It returns an empty list, not an error, when the
 * length does not match.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SerialPortWrapper;
using UI.Core.Communication.Responses.AdvancedResponses;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// One discovered BLE device: [address: 6 bytes][rssi: sbyte][name length: byte][name ASCII]; Key = the address, Value = the name
    /// </summary>
    public static class BleDiscoverResponse
    {
        private const int AddressLength = 6;

        public static List<ResponseValue> GetValues(AdvancedResponse response)
        {
            var payload = response.Payload;
            // The payload must be exactly the 6 address bytes, the rssi byte and the length byte,
            // plus the name. A 5-character name needs 13 bytes.
            if (payload.Length < AddressLength + 2 || payload.Length != AddressLength + 2 + payload[AddressLength + 1])
            {
                return new List<ResponseValue>();
            }

            var address = payload.Take(AddressLength).ToArray();
            // The rssi byte at index 6 is read past and not returned.
            var name = Encoding.ASCII.GetString(payload, AddressLength + 2, payload[AddressLength + 1]);

            return new List<ResponseValue> { new ResponseValue(address, name) };
        }
    }
}
