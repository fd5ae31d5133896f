/*
 * Turns a batch of accelerometer frames into one AccResult per frame, in the order they arrived.
 * The batch is checked as a whole first, so any bad frame fails the entire result and no partial
 * list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Accelerometer data, one second a frame: [time: int64 Unix seconds][samples X, Y, Z: int16 each]
    /// </summary>
    internal sealed class AccResultParser
    {
        private const int TimeLength = 8;
        private const int SampleLength = 6;

        private readonly List<AdvancedResponse> _responses;

        public AccResultParser(List<AdvancedResponse> responses)
        {
            _responses = responses;
        }

        public Result<List<AccResult>> GetValue()
        {
            // A frame needs the 8 time bytes plus whole 6-byte samples. For example, 68 bytes
            // gives 10 samples and 67 bytes fails. An empty batch passes and gives an empty list.
            if (_responses.Any(x => !x.IsValid || x.PayloadLength < TimeLength || (x.PayloadLength - TimeLength) % SampleLength != 0))
            {
                return Result.Fail<List<AccResult>>("Invalid accelerometer data");
            }

            return Result.Ok(_responses.Select(Parse).ToList());
        }

        private static AccResult Parse(AdvancedResponse response)
        {
            var payload = response.Payload;
            // The time is decoded by the shared converter and then read as Unix seconds in UTC.
            var seconds = (long)ByteToValueConverterFactory.Default.Get<long>().Convert(payload.Take(TimeLength).ToArray());

            var coordinates = new List<AccCoordinate>();
            for (var index = TimeLength; index < payload.Length; index += SampleLength)
            {
                coordinates.Add(new AccCoordinate(Int16(payload, index), Int16(payload, index + 2), Int16(payload, index + 4)));
            }

            return new AccResult(DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime, coordinates);
        }

        /// <summary>
        /// Big-endian: bytes FF 38 give -200.
        /// </summary>
        private static short Int16(byte[] bytes, int index)
        {
            return (short)(bytes[index] << 8 | bytes[index + 1]);
        }
    }
}
