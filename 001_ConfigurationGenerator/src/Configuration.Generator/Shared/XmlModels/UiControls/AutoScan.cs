/*
 * Empty UiControl subclass, so an AutoScan element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class AutoScan : UiControl
    {
    }
}
