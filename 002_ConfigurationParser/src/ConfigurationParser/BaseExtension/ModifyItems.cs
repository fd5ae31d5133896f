/*
 * Uses the same Item list as RemoveItems, read here from the Modify element.
 */
namespace ConfigurationParser.BaseExtension
{
    #region class ModifyItems

    public class ModifyItems : RemoveItems
    {
    }
    #endregion
}
