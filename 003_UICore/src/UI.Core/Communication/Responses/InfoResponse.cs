/*
 * Extracts device information from text replies. GetResponseValues keeps only the cfg_info lines,
 * strips that prefix, and passes the rest to TextResponse.KeyValues. GetBlueNrgInfo returns the
 * first value after the asset info tag.
 */
using System.Linq;
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Reply to :cfg_info:? - one line "cfg_info:{n}:{value}" a field; reply to the asset info command - "&lt;ASSET_INFO&gt;{version}"
    /// </summary>
    public static class InfoResponse
    {
        private const string InfoLine = "cfg_info:";
        private const string AssetInfo = "<ASSET_INFO>";

        public static Maybe<DeviceInfo> GetResponseValues(Response response)
        {
            var values = TextResponse.KeyValues(TextResponse.Lines(response)
                .Where(x => x.StartsWith(InfoLine))
                .Select(x => x.Substring(InfoLine.Length)));

            // No matching lines gives no value rather than an empty DeviceInfo.
            return values == null || values.Count == 0 ? null : new DeviceInfo(values);
        }

        public static Maybe<string> GetBlueNrgInfo(Response response)
        {
            return TextResponse.TaggedValues(response, AssetInfo)?.FirstOrDefault();
        }
    }
}
