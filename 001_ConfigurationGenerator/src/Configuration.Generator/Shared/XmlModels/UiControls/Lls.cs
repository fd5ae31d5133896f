/*
 * Empty UiControl subclass, so an Lls element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class Lls : UiControl
    {
    }
}
