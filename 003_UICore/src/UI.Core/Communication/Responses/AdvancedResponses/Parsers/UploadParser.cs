using System;
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    internal sealed class UploadParser
    {
        private readonly AdvancedResponse _advancedResponse;

        public UploadParser(AdvancedResponse advancedResponse)
        {
            _advancedResponse = advancedResponse;
        }

        public Result<byte> GetValue()
        {
            if (_advancedResponse == null)
            {
                return Result.Fail<byte>(GetErrorMessage("Uploading response is null"));
            }

            if (!_advancedResponse.IsValid)
            {
                return Result.Fail<byte>(GetErrorMessage("Invalid uploading response"));
            }

            var int16ByteToValueConverter = ByteToValueConverterFactory.Default.Get<short>();

            var k = 0;

            var shortBytes = new byte[2];
            Buffer.BlockCopy(_advancedResponse.Payload, 0, shortBytes, 0, 2);
            var receivedShort = (short)int16ByteToValueConverter.Convert(shortBytes);

            const short expectedShort = 1;

            if (receivedShort != expectedShort)
            {
                return Result.Fail<byte>(
                    GetErrorMessage($"Incorrect parameter received. Expected 'answer type', received (Id): {receivedShort}"));
            }

            k += 3;

            var anwswerTypeReceived = _advancedResponse.Payload[k];

            const byte expectedAnswerTypeByteValue = 0x1;

            if (anwswerTypeReceived != expectedAnswerTypeByteValue)
            {
                return Result.Fail<byte>(
                    GetErrorMessage($"Incorrect answer type value. Expected: {expectedAnswerTypeByteValue}, received: {anwswerTypeReceived}"));
            }

            k += 1;

            var shortBytes2 = new byte[2];
            Buffer.BlockCopy(_advancedResponse.Payload, k, shortBytes2, 0, 2);
            var receivedShort2 = (short)int16ByteToValueConverter.Convert(shortBytes2);

            const short expectedShort2 = 2;

            if (receivedShort2 != expectedShort2)
            {
                return Result.Fail<byte>(
                    GetErrorMessage($"Incorrect parameter received. Expected 'return code', received (Id): {receivedShort2}"));
            }

            k += 3;

            var returnCode = _advancedResponse.Payload[k];
            
            if (returnCode != 0)
            {
                return Result.Fail<byte>(
                    GetErrorMessage(GetReturnCodeValueIfError(returnCode)));
            }

            k += 1;

            var shortBytes3 = new byte[2];
            Buffer.BlockCopy(_advancedResponse.Payload, k, shortBytes3, 0, 2);
            var receivedShort3 = (short)int16ByteToValueConverter.Convert(shortBytes3);

            const short expectedShort3 = 3;

            if (receivedShort3 != expectedShort3)
            {
                return Result.Fail<byte>(
                    $"Incorrect parameter received. Expected 'number of frames before ACK', received (Id): {receivedShort3}");
            }

            k += 3;

            var result = _advancedResponse.Payload[k];

            return Result.Ok(result);
        }

        private string GetReturnCodeValueIfError(short returnCode)
        {
            const short any = 0x1;
            const short fileAlreadyExists = 0x2;
            const short invalidParameters = 0x5;
            const short notEnoughSpace = 0x6;

            switch (returnCode)
            {
                case any:
                    return "General error. Sent if there is not enough information to describe error.";
                case fileAlreadyExists:
                    return "File already exists. Delete old file before sending new one";
                case invalidParameters:
                    return "Wrong parameters were passed to request";
                case notEnoughSpace:
                    return "There is not enough space to upload file";
                default:
                    return $"Unexpected return code: {returnCode}";
            }
        }

        private static string GetErrorMessage(string error)
        {
            return $"An error occured while parsing file upload ACK. {error}";
        }
    }
}
