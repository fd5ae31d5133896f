/*
 * Current action codes; None is 0, so the default value means no action.
 */
namespace UI.Core.Communication.Models
{
    public enum TstCurrentAction
    {
        None = 0,
        Connecting = 1,
        Updating = 2,
        Unlocking = 3,
        SettingPassword = 4,
    }
}
