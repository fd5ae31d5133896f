/*
 * Reads a single-parameter ACK whose payload is a two-byte parameter id, a one-byte data type, and
 * the value from offset 3. Only the Status Transfer Protocol Features id with data type 7 is
 * accepted. The value is returned as a 64-bit integer. Every failure message is prefixed by
 * GetErrorMessage so callers can tell which parser failed.
 */
using System;
using SerialPortWrapper;
using Teltonika.Functional;
using UI.Core.Helpers.Enums;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    public static class SingleParameterDataResponseParser
    {
        public static Result<long> GetValue(AdvancedResponse response)
        {
            // Null is checked before IsValid so it becomes a failed Result instead of an
            // exception.
            if (response == null)
            {
                return Result.Fail<long>(GetErrorMessage("Response is null"));
            }

            if (!response.IsValid)
            {
                return Result.Fail<long>(GetErrorMessage("Invalid response"));
            }

            var int16ByteToValueConverter = ByteToValueConverterFactory.Default.Get<short>();

            var parameterIdBytes = new byte[2];
            // The payload must hold at least two bytes here; otherwise Buffer.BlockCopy throws.
            Buffer.BlockCopy(response.Payload, 0, parameterIdBytes, 0, 2);
            var receivedParameterId = (short)int16ByteToValueConverter.Convert(parameterIdBytes);

            const short expectedParameterId = (short)DeviceStatusParameterId.StatusTransferProtocolFeatures;

            if (receivedParameterId != expectedParameterId)
            {
                return Result.Fail<long>(
                    GetErrorMessage($"Incorrect parameter received. Expected 'Status Transfer Protocol Features', received (Id): {receivedParameterId}"));
            }

            // Byte 2 is the data type tag that follows the id.
            var dataType = response.Payload[2];

            var expectedDataType = 7;

            // Any tag other than 7 is rejected before the value is read.
            if (dataType != expectedDataType)
            {
                return Result.Fail<long>(
                    GetErrorMessage($"Incorrect data type. Expected {expectedDataType}, received (Id): {dataType}"));
            }

            // The value starts at offset 3, after the 2 id bytes and the type byte.
            return Result.Ok(response.Payload.ToInt64(3));
        }

        private static string GetErrorMessage(string error)
        {
            return $"An error occured while parsing single parameter data ACK. {error}";
        }
    }
}
