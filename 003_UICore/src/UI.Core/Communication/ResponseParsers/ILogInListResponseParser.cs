/*
 * Converts a sequence of raw byte arrays into unsigned 64-bit ids.
 */
using System.Collections.Generic;

namespace UI.Core.Communication.ResponseParsers
{
    public interface ILogInListResponseParser
    {
        ICollection<ulong> ParseIds(IEnumerable<byte[]> ids);
    }
}
