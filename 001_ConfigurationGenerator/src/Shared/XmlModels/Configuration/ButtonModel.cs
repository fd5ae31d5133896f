namespace Configuration.Generator.Shared.XmlModels
{
    /// <summary>
    /// A custom button of a view (element CustomButton).
    /// </summary>
    public class ButtonModel : UiControl
    {
    }
}
