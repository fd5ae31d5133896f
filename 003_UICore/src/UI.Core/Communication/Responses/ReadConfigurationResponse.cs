/*
 * Parses a configuration dump into key and value pairs. It only does so when the reply ends with
 * the fixed end marker, and otherwise returns no value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Reply to :cfg_getcfg - one line "{id}:{value}" a parameter, then the bytes 17 1C 14 00 0D
    /// </summary>
    public static class ReadConfigurationResponse
    {
        private static readonly byte[] End = { 0x17, 0x1C, 0x14, 0x00, 0x0D };

        public static Maybe<List<ResponseValue>> GetResponseValues(Response response)
        {
            var bytes = response.Bytes;
            // A reply that is shorter than the marker, or that ends differently, is treated as
            // incomplete.
            if (bytes.Length < End.Length || !bytes.Skip(bytes.Length - End.Length).SequenceEqual(End))
            {
                return null;
            }

            // The marker is stripped before the lines are split, so a 105-byte reply parses its
            // first 100 bytes.
            var parameters = new Response(bytes.Take(bytes.Length - End.Length).ToArray());
            return TextResponse.KeyValues(TextResponse.Lines(parameters));
        }
    }
}
