using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command tells a controller return to the information in the module
    /// </summary>
    public sealed class InfoCommand : ICommand
    {
        private readonly byte[] _bytes;
        private static InfoCommand _default;

        public static InfoCommand Default => _default ?? (_default = new InfoCommand());

        private InfoCommand()
        {
            // The text is fixed, so the instance built on first access is shared by every caller
            // and send.
            _bytes = Encoding.ASCII.GetBytes(":cfg_info:?\r");
        }

        public byte[] Bytes => _bytes;
    }
}
