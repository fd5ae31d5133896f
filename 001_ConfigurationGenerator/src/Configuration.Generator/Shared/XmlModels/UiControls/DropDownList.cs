/*
 * Empty UiControl subclass; a DropDownList element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class DropDownList : UiControl
    {
    }
}
