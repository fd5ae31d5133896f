/*
 * Empty UiControl subclass, so a BitMask element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class BitMask : UiControl
    {
    }
}
