using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command tells a controller to reset configuration to factory defaults
    /// </summary>
    public sealed class ResetToDefaultCommand : ICommand
    {
        private readonly byte[] _bytes;
        private static ResetToDefaultCommand _default;

        public static ResetToDefaultCommand Default => _default ?? (_default = new ResetToDefaultCommand());

        private ResetToDefaultCommand()
        {
            // Fixed text, so one instance is created on first use and shared by all callers.
            _bytes = Encoding.ASCII.GetBytes(":cfg_default\r");
        }

        public byte[] Bytes => _bytes;
    }
}
