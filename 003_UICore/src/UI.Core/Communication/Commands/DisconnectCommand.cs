using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command tells a controller to disconnect from a configured server
    /// </summary>
    public sealed class DisconnectCommand : ICommand
    {
        private readonly byte[] _bytes;
        private static DisconnectCommand _default;

        public static DisconnectCommand Default => _default ?? (_default = new DisconnectCommand());

        private DisconnectCommand()
        {
            // This is the counterpart of ConnectCommand. One instance is built on first access and
            // its byte array is reused.
            _bytes = Encoding.ASCII.GetBytes(":cfg_disconnect\r");
        }

        public byte[] Bytes => _bytes;
    }
}
