/*
 * No explicit values, so Arrived is 0 and Removed is 1.
 */
namespace UI.Core.DiscoveringServices.Events
{
    public enum PortState
    {
        Arrived,
        Removed
    }
}
