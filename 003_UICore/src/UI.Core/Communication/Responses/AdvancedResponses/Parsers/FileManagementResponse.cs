/*
 * Shared decoding for file management replies. GetParameters validates the reply, reads its
 * parameters through ParameterReader, and turns the return code into success or an error message.
 * The parsers then read single typed values with Get, using the id constants here. Every failure,
 * including a malformed payload, comes back as a failed Result rather than an exception.
 */
using System;
using System.Collections.Generic;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    /// <summary>
    /// Reply to a file management request: parameters [id: int16][type: byte][value]
    /// </summary>
    internal static class FileManagementResponse
    {
        /// <summary>
        /// Parameter ids as they appear in the payload's big-endian id field.
        /// </summary>
        public const short ReturnCode = 2;
        public const short FileSize = 4;
        public const short ChunkCount = 5;
        public const short FileCrc = 6;
        public const short Path = 7;
        public const short Time = 8;

        /// <summary>
        /// The reply's parameters when its return code is 0 (ok)
        /// </summary>
        public static Result<Dictionary<short, object>> GetParameters(AdvancedResponse response)
        {
            if (response == null || !response.IsValid)
            {
                return Result.Fail<Dictionary<short, object>>("Invalid file management response");
            }

            Dictionary<short, object> parameters;
            try
            {
                parameters = ParameterReader.ReadParameters(response.Payload);
            }
            catch (FormatException e)
            {
                // Format errors are folded into the Result, so a cut-short or unknown-type payload
                // does not throw to the caller.
                return Result.Fail<Dictionary<short, object>>($"Invalid file management response. {e.Message}");
            }

            if (!parameters.TryGetValue(ReturnCode, out var returnCode))
            {
                return Result.Fail<Dictionary<short, object>>("File management response has no return code");
            }

            // Convert is used because the return code comes back as a boxed value of whatever type
            // its type byte named.
            switch (Convert.ToByte(returnCode))
            {
                case 0:
                    return Result.Ok(parameters);
                case 2:
                    return Result.Fail<Dictionary<short, object>>("File already exists");
                case 3:
                    return Result.Fail<Dictionary<short, object>>("File not found");
                case 5:
                    return Result.Fail<Dictionary<short, object>>("Wrong parameters were passed to request");
                case 6:
                    return Result.Fail<Dictionary<short, object>>("There is not enough space on the device");
                default:
                    // Unlisted codes, such as 1 or 4, are reported with their number.
                    return Result.Fail<Dictionary<short, object>>($"File management failed, return code {returnCode}");
            }
        }

        public static Result<T> Get<T>(this Dictionary<short, object> parameters, short id)
        {
            // The boxed value must be exactly T. For example, a size stored as a byte fails when
            // read with Get<uint>.
            return parameters.TryGetValue(id, out var value) && value is T typed
                ? Result.Ok(typed)
                : Result.Fail<T>($"File management response has no parameter {id} of type {typeof(T).Name}");
        }
    }
}
