namespace UI.Core.Localization
{
    public enum ParameterType
    {
        Parameter,
        Control,
        Collection,
        Other
    }
}
