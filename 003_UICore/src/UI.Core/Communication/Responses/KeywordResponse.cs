/*
 * Turns the security status reply into a KeywordInfo.
 */
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Reply to the keyword commands - "&lt;SECSTAT&gt;{result},{secured},{authorized},{locked},{retries left}"
    /// </summary>
    public static class KeywordResponse
    {
        public static Maybe<KeywordInfo> GetResponseValues(Response response)
        {
            var values = TextResponse.TaggedValues(response, "<SECSTAT>");

            // A missing tag gives a null array, so the comparison with 5 fails and no value is
            // returned. Any other count also returns no value.
            return values?.Length == 5 ? new KeywordInfo(values) : null;
        }
    }
}
