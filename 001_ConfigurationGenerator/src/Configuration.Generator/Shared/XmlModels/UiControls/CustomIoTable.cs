/*
 * Empty UiControl subclass; a CustomIoTable element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class CustomIoTable : UiControl
    {
    }
}
