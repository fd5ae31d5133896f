namespace UI.Core.Communication.Responses.AdvancedResponses
{
    /// <summary>
    /// Value of one status element, as text
    /// </summary>
    public sealed class StatusData
    {
        public StatusData(string convertedValue)
        {
            ConvertedValue = convertedValue;
        }

        /// <summary>
        /// Text form of the value; StatusDataResponse fills it using the invariant culture.
        /// </summary>
        public string ConvertedValue { get; }
    }
}
