/*
 * Empty UiControl subclass, so an Empty element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class Empty : UiControl
    {
    }
}
