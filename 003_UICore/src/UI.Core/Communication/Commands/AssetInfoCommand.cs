/*
 * Provides one shared asset information request, built on first access to Default, whose ASCII
 * bytes are "@asset_send:asset info" ended by a carriage return.
 */
using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command tells a controller to return asset information
    /// </summary>
    public sealed class AssetInfoCommand : ICommand
    {
        private static AssetInfoCommand _default;
        private readonly byte[] _bytes;

        public static AssetInfoCommand Default => _default ?? (_default = new AssetInfoCommand());

        private AssetInfoCommand()
        {
            _bytes = Encoding.ASCII.GetBytes("@asset_send:asset info\r");
        }

        public byte[] Bytes => _bytes;
    }
}
