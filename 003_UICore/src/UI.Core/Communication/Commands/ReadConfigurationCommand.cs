/*
 * Supplies one shared configuration read request, built on first access to Default, whose bytes
 * are ":cfg_getcfg" with a trailing carriage return, encoded once and returned unchanged by Bytes.
 */
using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command tells a controller to return its configuration
    /// </summary>
    public sealed class ReadConfigurationCommand : ICommand
    {
        private static ReadConfigurationCommand _default;
        private readonly byte[] _bytes;

        public static ReadConfigurationCommand Default => _default ?? (_default = new ReadConfigurationCommand());

        private ReadConfigurationCommand()
        {
            _bytes = Encoding.ASCII.GetBytes(":cfg_getcfg\r");
        }

        public byte[] Bytes => _bytes;
    }
}
