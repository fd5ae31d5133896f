/*
 * Program-number query outcomes 0 to 5; InvalidResponse is 0, the default value.
 */
namespace UI.Core.Communication.Responses.AdvancedResponses.Parsers
{
    public enum ProgramNumberState
    {
        InvalidResponse = 0,
        CanBusNotConnected = 1,
        AutoScanStarted = 2,
        AutoScanInProgress = 3,
        Complete = 4,
        Timeout = 5,
    }
}
