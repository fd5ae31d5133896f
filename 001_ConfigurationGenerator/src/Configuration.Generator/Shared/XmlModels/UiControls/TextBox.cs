/*
 * Empty UiControl subclass, so a TextBox element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class TextBox : UiControl
    {
    }
}
