/*
 * Result types for accelerometer data. Each AccResult pairs a UTC time with its samples, and each
 * AccCoordinate holds one sample's three signed 16-bit axes exactly as they were read, with no
 * scaling.
 */
using System;
using System.Collections.Generic;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Accelerometer samples of one second, 40 ms apart
    /// </summary>
    public sealed class AccResult
    {
        public AccResult(DateTime dateTime, List<AccCoordinate> accCoordinates)
        {
            DateTime = dateTime;
            AccCoordinates = accCoordinates;
        }

        public DateTime DateTime { get; }

        public List<AccCoordinate> AccCoordinates { get; }
    }

    /// <summary>
    /// One sample. The values come straight from the frame bytes.
    /// </summary>
    public sealed class AccCoordinate
    {
        public AccCoordinate(short x, short y, short z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public short X { get; }

        public short Y { get; }

        public short Z { get; }
    }
}
