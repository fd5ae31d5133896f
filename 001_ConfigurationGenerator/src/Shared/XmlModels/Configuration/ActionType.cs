/*
 * Kinds of action. None, which is zero, is the unset default.
 */
namespace Configuration.Generator.Shared.XmlModels
{
    public enum ActionType
    {
        None = 0,
        ResetOriginalValue,
        SetValue,
        SetOtherValue,
        ResetOtherValue
    }
}
