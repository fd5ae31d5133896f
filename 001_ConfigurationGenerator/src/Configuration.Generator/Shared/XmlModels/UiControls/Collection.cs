/*
 * Empty UiControl subclass, so a Collection element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class Collection : UiControl
    {
    }
}
