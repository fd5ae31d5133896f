/*
 * Lock state with Unlocked as 0, so default-initialized values read as Unlocked.
 */
namespace UI.Core.Communication.Models
{
    public enum TstStatus
    {
        Unlocked = 0,
        Locked = 1,
    }
}
