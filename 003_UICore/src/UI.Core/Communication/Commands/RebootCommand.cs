using SerialPortWrapper;
using System.Text;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command for reboot controller
    /// </summary>
    public sealed class RebootCommand : ICommand
    {
        /// <summary>
        /// Default instance
        /// </summary>
        public static readonly RebootCommand Default = new RebootCommand();

        private RebootCommand()
        {
            // Built once by the static field initializer rather than lazily on first access.
            Bytes = Encoding.ASCII.GetBytes(".reset\r");
        }

        public byte[] Bytes { get; }
    }
}
