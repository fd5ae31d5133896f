/*
 * Attribute-only item carrying Guid and Feature strings, accepted wherever an item list maps
 * Placeholder.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Placeholder : MasterItem
    {
        [XmlAttribute]
        public string Guid { get; set; }

        [XmlAttribute]
        public string Feature { get; set; }
    }
}
