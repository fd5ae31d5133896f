/*
 * Layout direction of a control. Horizontal, which is zero, is the default.
 */
namespace Configuration.Generator.Enums
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }
}
