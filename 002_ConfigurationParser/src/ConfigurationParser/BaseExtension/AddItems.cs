/*
 * Reuses the RemoveItems list of Item elements, read here under the Add element.
 */
namespace ConfigurationParser.BaseExtension
{
    #region class AddItems

    public class AddItems : RemoveItems
    {
    }
    #endregion
}
