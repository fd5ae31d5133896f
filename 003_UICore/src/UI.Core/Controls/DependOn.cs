/*
 * Dependency source: Configuration is 0, so it is the default value.
 */
namespace UI.Core.Controls
{
    public enum DependOn
    {
        Configuration = 0,
        Device = 1
    }
}
