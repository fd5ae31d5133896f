using System;
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    public static class SingleParameterDataResponseParser
    {
        public static Result<long> GetValue(AdvancedResponse response)
        {
            if (response == null)
            {
                return Result.Fail<long>(GetErrorMessage("Response is null"));
            }

            if (!response.IsValid)
            {
                return Result.Fail<long>(GetErrorMessage("Invalid response"));
            }

            var int16ByteToValueConverter = ByteToValueConverterFactory.Default.Get<short>();

            var shortBytes = new byte[2];
            Buffer.BlockCopy(response.Payload, 0, shortBytes, 0, 2);
            var receivedShort = (short)int16ByteToValueConverter.Convert(shortBytes);

            const short expectedShort = 784;

            if (receivedShort != expectedShort)
            {
                return Result.Fail<long>(
                    GetErrorMessage($"Incorrect parameter received. Expected 'Status Transfer Protocol Features', received (Id): {receivedShort}"));
            }

            var dataType = response.Payload[2];

            var expectedDataType = 7;

            if (dataType != expectedDataType)
            {
                return Result.Fail<long>(
                    GetErrorMessage($"Incorrect data type. Expected {expectedDataType}, received (Id): {dataType}"));
            }

            var data = response.Payload.ToInt64(3);

            return Result.Ok(data);
        }

        private static string GetErrorMessage(string error)
        {
            return $"An error occured while parsing single parameter data ACK. {error}";
        }
    }
}
