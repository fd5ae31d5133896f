/*
 * Describes an I/O section: identifying and display attributes, a command mask kept as text, and
 * an ordered list of UiControl, Placeholder, GroupBox and IOItem children.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class IO : MasterItem
    {
        [XmlAttribute]
        public string Guid { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ExternalData { get; set; }

        [XmlAttribute]
        public string WikiUrl { get; set; }

        [XmlAttribute]
        public string CommandMask { get; set; }

        [XmlAttribute]
        public string VisibilityDependOn { get; set; }

        /// <summary>
        /// IOItem children sit beside layout items in one list, so consumers have to check each
        /// item's runtime type.
        /// </summary>
        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Placeholder", typeof(Placeholder))]
        [XmlElement("GroupBox", typeof(GroupBox))]
        [XmlElement("IOItem", typeof(IOItem))]
        public List<MasterItem> MasterItems { get; set; }
    }
}
