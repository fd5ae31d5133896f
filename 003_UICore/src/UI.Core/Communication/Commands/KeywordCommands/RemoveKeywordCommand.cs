/*
 * Provides the single lazily built request whose ASCII bytes are ":sec_removekey" followed by a
 * carriage return; with a private constructor, Default is the only source of instances.
 */
using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.KeywordCommands
{
    /// <summary>
    /// Remove keyword command
    /// </summary>
    internal sealed class RemoveKeywordCommand : ICommand
    {
        private static RemoveKeywordCommand _default;
        private readonly byte[] _bytes;

        public static RemoveKeywordCommand Default => _default ?? (_default = new RemoveKeywordCommand());

        private RemoveKeywordCommand()
        {
            _bytes = Encoding.ASCII.GetBytes(":sec_removekey\r");
        }

        public byte[] Bytes => _bytes;
    }
}
