/*
 * Walks a file-upload ACK payload field by field with a running offset. Each field is a two-byte
 * id, one byte that is skipped, then a one-byte value. It expects, in order, the answer-type id 1
 * with value 1, then the return-code id with value 0, then id 3. The value of id 3, the number of
 * frames before ACK, is returned. Each check fails early, so a later field is only read when all
 * earlier ones matched.
 */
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
            // Null and invalid responses are turned into failed Results before any payload bytes
            // are read.
            if (_advancedResponse == null)
            {
                return Result.Fail<byte>(GetErrorMessage("Uploading response is null"));
            }

            if (!_advancedResponse.IsValid)
            {
                return Result.Fail<byte>(GetErrorMessage("Invalid uploading response"));
            }

            var int16ByteToValueConverter = ByteToValueConverterFactory.Default.Get<short>();

            // Offsets traced: answer-type id 0-1 with its value at 3, return-code id 4-5 with its
            // value at 7, frames-before-ACK id 8-9 with its value at 11. A successful payload
            // therefore needs at least 12 bytes.
            var offset = 0;

            var answerTypeIdBytes = new byte[2];
            Buffer.BlockCopy(_advancedResponse.Payload, 0, answerTypeIdBytes, 0, 2);
            var receivedAnswerTypeId = (short)int16ByteToValueConverter.Convert(answerTypeIdBytes);

            const short answerTypeId = 1;

            if (receivedAnswerTypeId != answerTypeId)
            {
                return Result.Fail<byte>(
                    GetErrorMessage($"Incorrect parameter received. Expected 'answer type', received (Id): {receivedAnswerTypeId}"));
            }

            // Steps over the two id bytes and the byte after them to land on the value.
            offset += 3;

            var answerTypeReceived = _advancedResponse.Payload[offset];

            const byte expectedAnswerTypeByteValue = 0x1;

            if (answerTypeReceived != expectedAnswerTypeByteValue)
            {
                return Result.Fail<byte>(
                    GetErrorMessage($"Incorrect answer type value. Expected: {expectedAnswerTypeByteValue}, received: {answerTypeReceived}"));
            }

            // Moves past the value to the next field's id.
            offset += 1;

            var returnCodeIdBytes = new byte[2];
            Buffer.BlockCopy(_advancedResponse.Payload, offset, returnCodeIdBytes, 0, 2);
            var receivedReturnCodeId = (short)int16ByteToValueConverter.Convert(returnCodeIdBytes);

            // The id comes from FileManagementResponse.ReturnCode rather than a literal.
            const short returnCodeId = FileManagementResponse.ReturnCode;

            if (receivedReturnCodeId != returnCodeId)
            {
                return Result.Fail<byte>(
                    GetErrorMessage($"Incorrect parameter received. Expected 'return code', received (Id): {receivedReturnCodeId}"));
            }

            offset += 3;

            var returnCode = _advancedResponse.Payload[offset];
            
            // Any nonzero return code fails with a readable reason, and later fields are not read.
            if (returnCode != 0)
            {
                return Result.Fail<byte>(
                    GetErrorMessage(GetReturnCodeValueIfError(returnCode)));
            }

            offset += 1;

            var packetsBeforeAckIdBytes = new byte[2];
            Buffer.BlockCopy(_advancedResponse.Payload, offset, packetsBeforeAckIdBytes, 0, 2);
            var receivedPacketsBeforeAckId = (short)int16ByteToValueConverter.Convert(packetsBeforeAckIdBytes);

            // Id 3 marks the frames-before-ACK field.
            const short packetsBeforeAckId = 3;

            if (receivedPacketsBeforeAckId != packetsBeforeAckId)
            {
                return Result.Fail<byte>(
                    $"Incorrect parameter received. Expected 'number of frames before ACK', received (Id): {receivedPacketsBeforeAckId}");
            }

            offset += 3;

            // The byte at offset 11 is returned as is.
            return Result.Ok(_advancedResponse.Payload[offset]);
        }

        /// <summary>
        /// Codes 1, 2, 5 and 6 have specific messages. Others, e.g. 3, report the raw code.
        /// </summary>
        private string GetReturnCodeValueIfError(short returnCode)
        {
            const short generalError = 0x1;
            const short fileAlreadyExists = 0x2;
            const short invalidParameters = 0x5;
            const short notEnoughSpace = 0x6;

            switch (returnCode)
            {
                case generalError:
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
