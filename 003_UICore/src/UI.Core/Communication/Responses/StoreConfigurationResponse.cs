using System.Collections.Generic;
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Reply to :cfg_save - "&lt;CFG_SAVE_RESULT&gt;{1 saved}"
    /// </summary>
    public static class StoreConfigurationResponse
    {
        private const string Tag = "<CFG_SAVE_RESULT>";

        public static Maybe<List<ResponseValue>> GetResponseValues(Response response)
        {
            var values = TextResponse.TaggedValues(response, Tag);

            // Only the first field is kept, keyed by the tag. No tagged line gives null rather
            // than an empty list.
            return values == null ? null : new List<ResponseValue> { new ResponseValue(Tag, values[0]) };
        }
    }
}
