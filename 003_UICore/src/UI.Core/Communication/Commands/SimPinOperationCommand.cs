using System.Text;
using SerialPortWrapper;
using UI.Core.Conventions;

namespace UI.Core.Communication.Commands
{
    /// <summary>
    /// Command for SIM pin operation
    /// </summary>
    public sealed class SimPinOperationCommand : ICommand
    {
        private readonly byte[] _bytes;
        private readonly SimPinOperationCode _operationCode;
        private readonly string _currentPin;
        private readonly string _newPin;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimPinOperationCommand"/> class.
        /// </summary>
        /// <param name="operationCode">Opreration code</param>
        /// <param name="currentPin">Current SIM pin</param>
        /// <param name="newPin">New SIM pin</param>
        public SimPinOperationCommand(SimPinOperationCode operationCode, string currentPin, string newPin)
        {
            _operationCode = operationCode;
            _currentPin = currentPin;
            _newPin = newPin;
            // This reads through the properties, so the fields must be assigned first. For
            // example, code 2 with "1111" and "2222" gives ":cfg_pin_op:2,1111,2222\r". A null pin
            // leaves its field empty.
            _bytes = Encoding.ASCII.GetBytes($":cfg_pin_op:{(int)OperationCode},{CurrentPin},{NewPin}\r");
        }

        public SimPinOperationCode OperationCode => _operationCode;

        public string CurrentPin => _currentPin;

        public string NewPin => _newPin;

        public byte[] Bytes => _bytes;
    }
}
