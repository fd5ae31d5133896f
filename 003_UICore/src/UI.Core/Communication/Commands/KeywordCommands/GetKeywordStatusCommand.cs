/*
 * Offers one shared status request, created on first use of Default, whose bytes are ":sec_status"
 * followed by a carriage return; the array is encoded once and reused by Bytes.
 */
using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.KeywordCommands
{
    /// <summary>
    /// Command for getting keyword status
    /// </summary>
    internal sealed class GetKeywordStatusCommand : ICommand
    {
        private static GetKeywordStatusCommand _default;
        private readonly byte[] _bytes;

        public static GetKeywordStatusCommand Default => _default ?? (_default = new GetKeywordStatusCommand());

        private GetKeywordStatusCommand()
        {
            _bytes = Encoding.ASCII.GetBytes(":sec_status\r");
        }

        public byte[] Bytes => _bytes;
    }
}
