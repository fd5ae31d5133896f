/*
 * Empty UiControl subclass; a NumberInput element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class NumberInput : UiControl
    {
    }
}
