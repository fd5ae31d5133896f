/*
 * Inherits IoHighLevel's type and range attributes and has no members of its own.
 */
namespace ConfigurationParser.Base.IoItems
{
    #region class IoLowLevel

    public class IoLowLevel : IoHighLevel
    {
        public IoLowLevel()
        {
        }
    }
    #endregion
}
