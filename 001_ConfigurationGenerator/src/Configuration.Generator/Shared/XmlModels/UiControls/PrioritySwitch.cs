/*
 * Empty UiControl subclass; a PrioritySwitch element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class PrioritySwitch : UiControl
    {
    }
}
