/*
 * Checks whether a character is printable ASCII, codes 32 through 126.
 */
namespace UI.Core.Helpers
{
    public static class AsciiHelper
    {
        public static bool IsPrintableCharacter(char c) => c >= 32 && c < 127;
    }
}
