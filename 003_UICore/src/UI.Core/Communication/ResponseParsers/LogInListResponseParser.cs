/*
 * Converts each 8-byte piece to a UInt64 with the ToUInt64 extension and collects the results in
 * input order. An empty input gives an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SerialPortWrapper;

namespace UI.Core.Communication.ResponseParsers
{
    public class LogInListResponseParser : ILogInListResponseParser
    {
        public ICollection<UInt64> ParseIds(IEnumerable<Byte[]> ids)
        {
            ICollection<ulong> result = new Collection<ulong>();
            
            foreach (var separateId in ids)
            {
                var id = separateId.ToUInt64();
                result.Add(id);
            }

            return result;
        }
    }
}
