/*
 * Supplies one shared, lazily created command whose ASCII bytes are ".log:0" plus a carriage
 * return; the private constructor makes Default the only way to obtain it.
 */
using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command disables log
    /// </summary>
    public sealed class DisableLogCommand : ICommand
    {
        private readonly byte[] _bytes;
        private static DisableLogCommand _default;

        public static DisableLogCommand Default => _default ?? (_default = new DisableLogCommand());

        private DisableLogCommand()
        {
            _bytes = Encoding.ASCII.GetBytes(".log:0\r");
        }

        public byte[] Bytes => _bytes;
    }
}
