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
            if (!response.IsValid)
            {
                return Result.Fail<ProgramNumberResponse>("Invalid response");
            }

            if (response.PayloadLength is 0)
            {
                var noProgramNumberResponse = new ProgramNumberResponse(ProgramNumberState.CanBusNotConnected, null);
                return Result.Ok(noProgramNumberResponse);
            }

            if (response.PayloadLength is 1)
            {
                if (response.Payload[0] is 1)
                {
                    var autoScanStarted = new ProgramNumberResponse(ProgramNumberState.AutoScanStarted, null);
                    return Result.Ok(autoScanStarted);
                }
                if (response.Payload[0] is 2)
                {
                    var autoScanInProgress = new ProgramNumberResponse(ProgramNumberState.AutoScanInProgress, null);
                    return Result.Ok(autoScanInProgress);
                }
            }
            
            try
            {
                var programNumbers = response.Payload.Split(2)
                    .Select(separateId => separateId.ToUInt16()).ToList();

                if (programNumbers.All(x => x.Equals(0xFFFF)))
                {
                    var timeout = new ProgramNumberResponse(ProgramNumberState.Timeout, null);
                    return Result.Ok(timeout);
                }

                const int timeoutId = 0xFFFF;
                programNumbers.RemoveAll(x => x == timeoutId);

                var response1 = new ProgramNumberResponse(ProgramNumberState.Complete, programNumbers);
                return Result.Ok(response1);
            }
            catch (Exception e)
            {
                return Result.Fail<ProgramNumberResponse>(e.Message);
            }
        }
    }
}
