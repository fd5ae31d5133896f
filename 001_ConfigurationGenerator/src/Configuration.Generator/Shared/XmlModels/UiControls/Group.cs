/*
 * Empty UiControl subclass, so a Group element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class Group : UiControl
    {
    }
}
