/*
 * Handler signature receiving the sender and a PortChangedEventArgs payload.
 */
namespace UI.Core.DiscoveringServices.Events
{
    public delegate void PortChangedEventHandler(object sender, PortChangedEventArgs args);
}
