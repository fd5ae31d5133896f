/*
 * Interprets a program-number response by its payload length. Zero bytes means the CAN bus is not
 * connected, and a single byte of 1 or 2 reports auto-scan started or in progress. Any other
 * payload is read as 16-bit program numbers, where 0xFFFF marks a timeout entry.
 */
using Configuration.Generator.Extensions;
using System;
using System.Linq;
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    public static class ProgramNumberResponseParser
    {
        public static Result<ProgramNumberResponse> GetValue(AdvancedResponse response)
        {
            // Validity is checked first, so the length-based states are only reported for valid
            // responses.
            if (!response.IsValid)
            {
                return Result.Fail<ProgramNumberResponse>("Invalid response");
            }

            if (response.PayloadLength is 0)
            {
                return Result.Ok(new ProgramNumberResponse(ProgramNumberState.CanBusNotConnected, null));
            }

            if (response.PayloadLength is 1)
            {
                if (response.Payload[0] is 1)
                {
                    return Result.Ok(new ProgramNumberResponse(ProgramNumberState.AutoScanStarted, null));
                }
                if (response.Payload[0] is 2)
                {
                    return Result.Ok(new ProgramNumberResponse(ProgramNumberState.AutoScanInProgress, null));
                }
            }
            
            // A one-byte payload with any other value also falls through to here. Exceptions from
            // splitting or conversion come back as a failed Result with the exception message.
            try
            {
                var programNumbers = response.Payload.Split(2)
                    .Select(separateId => separateId.ToUInt16()).ToList();

                // If every entry is 0xFFFF, the whole scan timed out.
                if (programNumbers.All(x => x.Equals(0xFFFF)))
                {
                    return Result.Ok(new ProgramNumberResponse(ProgramNumberState.Timeout, null));
                }

                const int timeoutId = 0xFFFF;
                // Otherwise the timeout entries are dropped. Example: entries 0xFFFF and 18 give
                // Complete with just [18].
                programNumbers.RemoveAll(x => x == timeoutId);

                return Result.Ok(new ProgramNumberResponse(ProgramNumberState.Complete, programNumbers));
            }
            catch (Exception e)
            {
                return Result.Fail<ProgramNumberResponse>(e.Message);
            }
        }
    }
}
