/*
 * One collection entry: display Text, an integer Value, and hardware and visibility attributes. A
 * non-numeric Value fails deserialization, and a missing one leaves 0.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Collections
{
    public class CollectionItem
    {
        [XmlAttribute]
        public string Text { get; set; }

        [XmlAttribute]
        public int Value { get; set; }

        [XmlAttribute]
        public string HWAttribute { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnValues { get; set; }
    }
}
