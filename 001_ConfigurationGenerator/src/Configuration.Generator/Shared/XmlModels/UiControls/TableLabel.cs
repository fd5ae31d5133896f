/*
 * Empty UiControl subclass; a TableLabel element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class TableLabel : UiControl
    {
    }
}
