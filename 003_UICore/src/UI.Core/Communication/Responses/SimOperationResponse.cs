/*
 * Turns the SIM PIN operation reply into a SimOperationInfo.
 */
using SerialPortWrapper;
using Teltonika.Functional;

namespace UI.Core.Communication.Responses
{
    /// <summary>
    /// Reply to :cfg_pin_op - "&lt;SIMPINOP&gt;{operation},{result}"
    /// </summary>
    public static class SimOperationResponse
    {
        public static Maybe<SimOperationInfo> GetResponseValues(Response response)
        {
            var values = TextResponse.TaggedValues(response, "<SIMPINOP>");

            // The reply needs exactly two values, the operation and then the result. Anything
            // else, or a missing tag, gives no value.
            return values?.Length == 2 ? new SimOperationInfo(values[0], values[1]) : null;
        }
    }
}
