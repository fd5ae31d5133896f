/*
 * Empty UiControl subclass, so a GroupBox element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class GroupBox : UiControl
    {
    }
}
