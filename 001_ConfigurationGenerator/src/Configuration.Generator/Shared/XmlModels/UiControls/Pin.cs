/*
 * Empty UiControl subclass, so a Pin element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class Pin : UiControl
    {
    }
}
