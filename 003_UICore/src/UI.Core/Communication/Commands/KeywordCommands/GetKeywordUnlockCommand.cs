/*
 * Holds one shared request, created when Default is first read, encoding ":sec_getunlock" and a
 * carriage return as ASCII; the private constructor keeps Default as the only instance.
 */
using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.KeywordCommands
{
    /// <summary>
    /// Forgot password
    /// </summary>
    internal sealed class GetKeywordUnlockCommand : ICommand
    {
        private static GetKeywordUnlockCommand _default;
        private readonly byte[] _bytes;

        public static GetKeywordUnlockCommand Default => _default ?? (_default = new GetKeywordUnlockCommand());

        private GetKeywordUnlockCommand()
        {
            _bytes = Encoding.ASCII.GetBytes(":sec_getunlock\r");
        }

        public byte[] Bytes => _bytes;
    }
}
