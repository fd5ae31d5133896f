/*
 * Preset notification kinds; Save is 0 and Load is 1.
 */
namespace UI.Core.Helpers.Enums
{
    public enum PresetNotification
    {
        Save = 0,
        Load = 1
    }
}
