using SerialPortWrapper;
using System.Text;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command tells controller to exit from transparent mode
    /// </summary>
    public sealed class ExitTranspModeCommand : ICommand
    {
        private readonly byte[] _bytes;
        private static ExitTranspModeCommand _default;

        /// <summary>
        /// Gets Default instance
        /// </summary>
        public static ExitTranspModeCommand Default => _default ?? (_default = new ExitTranspModeCommand());

        /// <summary>
        /// Initializes a new instance of the <see cref="ExitTranspModeCommand"/> class.
        /// </summary>
        private ExitTranspModeCommand()
        {
            // This command uses the "@" prefix, like AssetInfoCommand, not ":cfg_". Response holds
            // the reply text as a string, not as bytes.
            _bytes = Encoding.ASCII.GetBytes("@asset_transp_off\r");
        }

        /// <summary>
        /// Gets expected response
        /// </summary>
        public static string Response => "ASSET TRANSPARENT MODE OFF";

        /// <summary>
        /// Gets command serialized into byte array
        /// </summary>
        public byte[] Bytes => _bytes;
    }
}
