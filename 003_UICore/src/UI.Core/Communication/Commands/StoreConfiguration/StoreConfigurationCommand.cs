/*
 * Sends ":cfg_save" with a carriage return as ASCII; Default lazily caches one instance, but the
 * constructor is public, so separate instances with identical bytes can also be created.
 */
using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.StoreConfiguration
{
    /// <summary>
    /// Command tells a controller to save its configuration
    /// </summary>
    public sealed class StoreConfigurationCommand : ICommand
    {
        private static StoreConfigurationCommand _default;
        private readonly byte[] _bytes;

        public static StoreConfigurationCommand Default => _default ?? (_default = new StoreConfigurationCommand());

        public StoreConfigurationCommand()
        {
            _bytes = Encoding.ASCII.GetBytes(":cfg_save\r");
        }

        public byte[] Bytes => _bytes;
    }
}
