/*
 * Common base with optional Remove, Add and Modify child elements, each null when absent.
 */
namespace ConfigurationParser.BaseExtension
{
    #region class BaseItems

    public class BaseItems
    {
        public RemoveItems Remove { get; set; }

        public AddItems Add { get; set; }

        public ModifyItems Modify { get; set; }
    }
    #endregion
}
