/*
 * Reads a two-byte lock command reply whose second byte is a status code. 0x10 is success and is
 * returned as the value. Codes 1, 2 and 3 map to lock-not-discovered, no-response and
 * invalid-password messages.
 */
using System.Linq;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    public static class TstLockCommandsResponseParser
    {
        public static Result<int> GetValue(AdvancedResponse response)
        {
            if (!response.IsValid)
            {
                return Result.Fail<int>("Invalid response");
            }

            if (response.PayloadLength != 2)
            {
                return Result.Fail<int>("Invalid payload length");
            }

            // Only the second byte is inspected; the first is not.
            var errorCode = response.Payload[1];

            const int success = 0x10;

            if (errorCode is success)
            {
                // On success the value is always 0x10.
                return Result.Ok<int>(errorCode);
            }

            string error;

            const int lockNotDiscovered = 0x1;
            const int noResponseFromLock = 0x2;
            const int invalidPassword = 0x3;

            switch ((int)errorCode)
            {
                case lockNotDiscovered:
                    error = "Lock not discovered";
                    break;
                case noResponseFromLock:
                    error = "No response from lock";
                    break;
                case invalidPassword:
                    error = "Invalid password";
                    break;
                // Any other code, including 0, becomes "Unknown error".
                default:
                    error = "Unknown error";
                    break;
            }

            return Result.Fail<int>(error);
        }
    }
}
