/*
 * Inherits IoText's type, default and maximum-length attributes and adds nothing.
 */
namespace ConfigurationParser.Base.IoItems
{
    #region class IoDataMask

    public class IoDataMask : IoText
    {
        public IoDataMask()
        {
        }
    }
    #endregion
}
