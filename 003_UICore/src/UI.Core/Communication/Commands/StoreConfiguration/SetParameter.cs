/*
 * Formats one parameter as "id:value" with the invariant culture, so new SetParameter(101, 2.5)
 * gives "101:2.5" in any locale, and a null value gives "101:".
 */
using System.Globalization;

namespace UI.Core.Communication.Commands.StoreConfiguration
{
    /// <summary>
    /// Helper structure for SET configuration command
    /// </summary>
    public sealed class SetParameter
    {
        private readonly string _text;

        public SetParameter(int id, object value)
        {
            _text = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", id, value);
        }

        public string CommandText => _text;
    }
}
