/*
 * Attribute-only label used by Column, holding the Label text and a Feature string.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class TableLabel
    {
        [XmlAttribute]
        public string Label { get; set; }

        [XmlAttribute]
        public string Feature { get; set; }
    }
}
