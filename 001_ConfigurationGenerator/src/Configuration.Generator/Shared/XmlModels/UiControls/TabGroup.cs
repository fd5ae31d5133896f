/*
 * Empty UiControl subclass, so a TabGroup element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class TabGroup : UiControl
    {
    }
}
