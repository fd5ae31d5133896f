/*
 * Has the same attribute set as IoOperand, inherited with nothing added.
 */
namespace ConfigurationParser.Base.IoItems
{
    #region class IoCanType

    public class IoCanType : IoOperand
    {
        public IoCanType()
        {
        }
    }
    #endregion
}
