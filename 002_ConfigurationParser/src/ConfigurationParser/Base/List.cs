/*
 * Attribute-only item with visibility, Guid and Disabled strings; Disabled is not parsed as a
 * boolean.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class List : MasterItem
    {
        /// <summary>
        /// Read from an attribute named List, not ListName.
        /// </summary>
        [XmlAttribute("List")]
        public string ListName { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string Guid { get; set; }

        [XmlAttribute]
        public string Disabled { get; set; }
    }
}
