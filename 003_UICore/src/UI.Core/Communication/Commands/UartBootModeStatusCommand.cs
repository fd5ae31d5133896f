/*
 * Queries UART boot mode status with ".run_uart_boot_mode?" ended by carriage return and line
 * feed, and beside the request exposes the reply prefix "<UPDATEFWST>:" and a value length of 1
 * for code parsing the answer.
 */
using System.Text;
using SerialPortWrapper;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command queries UART boot mode status
    /// </summary>
    public sealed class UartBootModeStatusCommand : ICommand
    {
        /// <summary>
        /// Default instance
        /// </summary>
        public static readonly UartBootModeStatusCommand Default = new UartBootModeStatusCommand();

        private UartBootModeStatusCommand()
        {
            Bytes = Encoding.ASCII.GetBytes(".run_uart_boot_mode?\r\n");
            ResponseBase = "<UPDATEFWST>:";
            ValueLength = 1;
        }

        public string ResponseBase { get; }

        public int ValueLength { get; }

        public byte[] Bytes { get; }
    }
}
