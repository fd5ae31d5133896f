/*
 * Handler signature receiving the sender and a PresetsEventArgs payload.
 */
namespace UI.Core.Communication.Events.Presets
{
    public delegate void PresetsEventHandler(object sender, PresetsEventArgs e);
}
