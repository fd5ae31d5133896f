/*
 * Holds the title, header and body text of a ToolTipObject's help description.
 */
namespace UI.Core.Localization
{
    public class HelpObject
    {
        public string Title { get; set; }
        
        public string DescriptionHeader { get; set; }
        
        public string DescriptionBody { get; set; }
    }
}
