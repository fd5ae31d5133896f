namespace Configuration.Generator.Enums
{
    /// <summary>
    /// Text wrapping of a control, numbered as WPF numbers it.
    /// </summary>
    public enum TextWrapping
    {
        WrapWithOverflow = 0,
        NoWrap = 1,
        Wrap = 2
    }
}
