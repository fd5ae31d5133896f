/*
 * Empty UiControl subclass, so a List element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class List : UiControl
    {
    }
}
