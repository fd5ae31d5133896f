/*
 * Declares no members of its own and reuses IoHighLevel's type, Min, Max and Default attributes.
 */
namespace ConfigurationParser.Base.IoItems
{
    #region class IoAveragingConstant

    public class IoAveragingConstant : IoHighLevel
    {
        public IoAveragingConstant()
        {
        }
    }
    #endregion
}
