namespace UI.Core.Localization
{
    public enum ContentType
    {
        Label,
        Tooltip
    }
}
