/*
 * NotSet is 0, so an unassigned value reads as NotSet, not Online.
 */
namespace UI.Core.Conventions
{
    public enum ConfigurationType
    {
        NotSet = 0,
        Online = 1,
        Offline = 2,
    }
}
