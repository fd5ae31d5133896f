/*
 * Wraps the set parameters result in a one-item list.
 */
using System.Collections.Generic;
using SerialPortWrapper;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Reply to :cfg_setparam - "&lt;SETPARAM_RESULT&gt;{number of parameters set}"
    /// </summary>
    public static class SetParametersResponse
    {
        private const string Tag = "<SETPARAM_RESULT>";

        public static List<ResponseValue> GetResponseValues(Response response)
        {
            var values = TextResponse.TaggedValues(response, Tag);

            // Only the first tagged value is kept, keyed by the tag text. A reply without the tag
            // gives an empty list.
            return values == null ? new List<ResponseValue>() : new List<ResponseValue> { new ResponseValue(Tag, values[0]) };
        }
    }
}
