/*
 * Running is 0 and Stopped is 1; do not cast to DiscoveringServiceState.
 */
namespace UI.Core.DiscoveringServices.Events
{
    public enum DiscoveringState
    {
        Running = 0,
        Stopped = 1,
    }
}
