using System.Globalization;
using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.KeywordCommands
{
    /// <summary>
    /// Keyword change request
    /// </summary>
    internal sealed class ChangeKeywordCommand : ICommand
    {
        private readonly byte[] _bytes;
        private readonly string _oldKeyword;
        private readonly string _keyword;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeKeywordCommand"/> class.
        /// </summary>
        /// <param name="oldKeyword">Old keyword</param>
        /// <param name="keyword">New keyword</param>
        public ChangeKeywordCommand(string oldKeyword, string keyword)
        {
            _oldKeyword = oldKeyword;
            _keyword = keyword;
            // The new keyword is written before the old one, the reverse of the parameter order.
            // For example, old "a" and new "b" give ":sec_changekey:b,a\r".
            _bytes = Encoding.ASCII.GetBytes(string.Format(
                CultureInfo.InvariantCulture, ":sec_changekey:{0},{1}\r", _keyword, _oldKeyword));
        }

        public string OldKeyword => _oldKeyword;

        public string Keyword => _keyword;

        public byte[] Bytes => _bytes;
    }
}
