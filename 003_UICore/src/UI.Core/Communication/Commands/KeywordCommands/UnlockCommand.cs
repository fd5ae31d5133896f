using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.KeywordCommands
{
    /// <summary>
    /// Unlock command
    /// </summary>
    internal class UnlockCommand : ICommand
    {
        private readonly byte[] _bytes;
        private readonly string _unlockCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="UnlockCommand"/> class.
        /// </summary>
        /// <param name="unlockCode">Unlock code</param>
        public UnlockCommand(string unlockCode)
        {
            _unlockCode = unlockCode;
            // The code is inserted as given. A null code gives ":sec_unlock:\r", and non-ASCII
            // characters become "?".
            _bytes = Encoding.ASCII.GetBytes($":sec_unlock:{_unlockCode}\r");
        }

        public string UnlockCode => _unlockCode;

        public byte[] Bytes => _bytes;
    }
}
