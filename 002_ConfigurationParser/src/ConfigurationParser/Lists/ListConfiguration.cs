/*
 * Attribute-only definition of a list, with a Name and numeric sizing attributes. The type,
 * layout, mask, validation, default and image settings are all kept as strings.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Lists
{
    public class ListConfiguration
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// StartId, NumberOfItems and TextMaxLength are parsed as numbers. Absent ones stay 0, and
        /// non-numeric text fails the read.
        /// </summary>
        [XmlAttribute]
        public long StartId { get; set; }

        [XmlAttribute]
        public int NumberOfItems { get; set; }

        [XmlAttribute]
        public string ListType { get; set; }

        [XmlAttribute]
        public string ItemsInColumn { get; set; }

        [XmlAttribute]
        public string Mask { get; set; }

        [XmlAttribute]
        public int TextMaxLength { get; set; }

        [XmlAttribute]
        public string Validate { get; set; }

        [XmlAttribute]
        public string Default { get; set; }

        [XmlAttribute]
        public string Image { get; set; }
    }
}
