using SerialPortWrapper;
using System.Text;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command tells a controller to connect to a configured server
    /// </summary>
    public sealed class ConnectCommand : ICommand
    {
        private static ConnectCommand _default;
        private readonly byte[] _bytes;

        /// <summary>
        /// Gets Default instance
        /// </summary>
        public static ConnectCommand Default => _default ?? (_default = new ConnectCommand());

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectCommand"/> class.
        /// </summary>
        private ConnectCommand()
        {
            // Every send uses this same array from the shared Default instance, so writing into
            // Bytes would change all later connect requests.
            _bytes = Encoding.ASCII.GetBytes(":cfg_connect\r");
        }

        /// <summary>
        /// Gets command serialized into byte array
        /// </summary>
        public byte[] Bytes => _bytes;
    }
}
