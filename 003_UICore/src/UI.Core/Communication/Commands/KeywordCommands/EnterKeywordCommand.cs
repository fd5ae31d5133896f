using System.Globalization;
using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.KeywordCommands
{
    /// <summary>
    /// Enter keyword command
    /// </summary>
    internal sealed class EnterKeywordCommand : ICommand
    {
        private readonly byte[] _bytes;
        private readonly string _keyword;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnterKeywordCommand"/> class.
        /// </summary>
        /// <param name="keyword">Keyword</param>
        public EnterKeywordCommand(string keyword)
        {
            _keyword = keyword;
            // Non-ASCII characters become "?" under Encoding.ASCII. A null keyword formats as an
            // empty field, giving ":sec_login:\r".
            _bytes = Encoding.ASCII.GetBytes(string.Format(
                CultureInfo.InvariantCulture, ":sec_login:{0}\r", keyword));
        }

        public string Keyword => _keyword;

        public byte[] Bytes => _bytes;
    }
}
