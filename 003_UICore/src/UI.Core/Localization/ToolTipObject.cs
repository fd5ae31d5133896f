/*
 * Tooltip content returned by XmlLanguageDictionary for tooltip keys: a header, a body, and a
 * HelpObject when a description exists. Parameterless is set when the id begins with one of a
 * fixed set of prefixes; that list is repeated in both constructors, so a new prefix must be added
 * to both. InfoAvailable is always true.
 */
namespace UI.Core.Localization
{
    public class ToolTipObject
    {
        public ToolTipObject(string id, string label, string tooltip, string description)
        {
            Id = id;
            ToolTipHeader = label;
            ToolTipBody = tooltip;

            InfoAvailable = true;
            // Id must not be null, since StartsWith is called on it; e.g. "menuFile" is
            // parameterless while "105" is not.
            Parameterless = id.StartsWith("label") ||
                            id.StartsWith("group") ||
                            id.StartsWith("menu") ||
                            id.StartsWith("command") ||
                            id.StartsWith("dalabel") ||
                            id.StartsWith("daheader") ||
                            id.StartsWith("status") ||
                            id.StartsWith("icons") ||
                            id.StartsWith("tableLabel") ||
                            id.StartsWith("tableColumn") ||
                            id.StartsWith("fileTransfer") ||
                            id.StartsWith("ioheader") ||
                            id.StartsWith("calculator") ||
                            id.StartsWith("button");

            // Without a description, HaveDescription stays false and HelpObject stays null.
            if (!string.IsNullOrEmpty(description))
            {
                HaveDescription = true;
                HelpObject = new HelpObject
                {
                    Title = label,
                    DescriptionHeader = tooltip,
                    DescriptionBody = description
                };
            }
        }

        /// <summary>
        /// Used when no tooltip text was found: the label serves as both header and body, and no
        /// help is attached.
        /// </summary>
        public ToolTipObject(string id, string label)
        {
            Id = id;
            ToolTipHeader = label;
            ToolTipBody = label;


            InfoAvailable = true;
            Parameterless = id.StartsWith("label") ||
                            id.StartsWith("group") ||
                            id.StartsWith("menu") ||
                            id.StartsWith("command") || 
                            id.StartsWith("dalabel") ||
                            id.StartsWith("daheader") ||
                            id.StartsWith("status") ||
                            id.StartsWith("icons") ||
                            id.StartsWith("tableLabel") ||
                            id.StartsWith("tableColumn") ||
                            id.StartsWith("fileTransfer") ||
                            id.StartsWith("ioheader") ||
                            id.StartsWith("calculator") ||
                            id.StartsWith("button");
        }

        public bool InfoAvailable { get; }

        public bool Parameterless { get; }

        public string Id { get; set; }

        public string ToolTipHeader { get; }

        public string ToolTipBody { get; }

        public bool HaveDescription { get; }

        public HelpObject HelpObject { get; }
    }
}
