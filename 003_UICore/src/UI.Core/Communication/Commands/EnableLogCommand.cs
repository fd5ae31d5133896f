/*
 * Exposes one lazily created instance whose bytes are the ASCII text ".log:1" with a carriage
 * return; the constructor is private, so callers go through Default.
 */
using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command enables log
    /// </summary>
    public sealed class EnableLogCommand : ICommand
    {
        private readonly byte[] _bytes;
        private static EnableLogCommand _default;

        public static EnableLogCommand Default => _default ?? (_default = new EnableLogCommand());

        private EnableLogCommand()
        {
            _bytes = Encoding.ASCII.GetBytes(".log:1\r");
        }

        public byte[] Bytes => _bytes;
    }
}
