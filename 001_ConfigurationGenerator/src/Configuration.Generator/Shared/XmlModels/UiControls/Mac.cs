/*
 * Empty UiControl subclass, so a Mac element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class Mac : UiControl
    {
    }
}
