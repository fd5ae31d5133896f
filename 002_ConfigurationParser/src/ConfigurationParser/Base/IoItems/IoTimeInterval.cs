/*
 * Inherits IoHighLevel's type, Min, Max and Default attributes without change.
 */
namespace ConfigurationParser.Base.IoItems
{
    #region class IoTimeInterval

    public class IoTimeInterval : IoHighLevel
    {
        public IoTimeInterval()
        {
        }
    }
    #endregion
}
