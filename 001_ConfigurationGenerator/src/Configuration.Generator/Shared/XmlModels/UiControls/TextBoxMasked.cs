/*
 * Empty UiControl subclass; a TextBoxMasked element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class TextBoxMasked : UiControl
    {
    }
}
