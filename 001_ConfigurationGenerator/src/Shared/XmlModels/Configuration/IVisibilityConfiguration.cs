/*
 * Declares visibility rules: the id of the parameter a control depends on, and the values that
 * show, hide, enable or disable it.
 */
namespace Configuration.Generator.Shared.XmlModels
{
    public interface IVisibilityConfiguration
    {
        int VisibilityDependOnId { get; }
        string VisibilityDependOnValues { get; }
        string InvisibilityDependOnValues { get; }
        string EnableOnValues { get; }
        string DisableOnValues { get; }
        string VisibilityDependOn { get; }
    }
}
