/*
 * Stop is 0 and Run is 1, the reverse of DiscoveringState's numbering.
 */
namespace UI.Core.DiscoveringServices.Events
{
    public enum DiscoveringServiceState
    {
        Stop = 0,
        Run = 1,
    }
}
