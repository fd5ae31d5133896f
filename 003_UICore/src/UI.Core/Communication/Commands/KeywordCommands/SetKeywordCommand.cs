using System.Text;

using SerialPortWrapper;

namespace UI.Core.Communication.Commands.KeywordCommands
{
    /// <summary>
    /// Command for setting keyword
    /// </summary>
    internal class SetKeywordCommand : ICommand
    {
        private readonly byte[] _bytes;
        private readonly string _keyword;
        private readonly string _keywordRepeat;

        /// <summary>
        /// Initializes a new instance of the <see cref="SetKeywordCommand"/> class.
        /// </summary>
        /// <param name="keyword">New keyword</param>
        /// <param name="keywordRepeat">Repeated keyword</param>
        public SetKeywordCommand(string keyword, string keywordRepeat)
        {
            _keyword = keyword;
            _keywordRepeat = keywordRepeat;
            // Both values are sent as given, keyword first. Nothing here compares them. For
            // example, "a" and "a" give ":sec_setkey:a,a\r".
            _bytes = Encoding.ASCII.GetBytes($":sec_setkey:{keyword},{keywordRepeat}\r");
        }

        public string Keyword => _keyword;

        public string KeywordRepeat => _keywordRepeat;

        public byte[] Bytes => _bytes;
    }
}
