/*
 * Adds no members and inherits IoOperand's four string attributes unchanged.
 */
namespace ConfigurationParser.Base.IoItems
{
    #region class IoCanSrc

    public class IoCanSrc : IoOperand
    {
        public IoCanSrc()
        {
        }
    }
    #endregion
}
