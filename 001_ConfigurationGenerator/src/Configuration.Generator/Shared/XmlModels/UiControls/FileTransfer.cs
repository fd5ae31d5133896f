/*
 * Empty UiControl subclass; a FileTransfer element deserialises as this type.
 */
namespace Configuration.Generator.Shared.XmlModels.UiControls
{
    public class FileTransfer : UiControl
    {
    }
}
