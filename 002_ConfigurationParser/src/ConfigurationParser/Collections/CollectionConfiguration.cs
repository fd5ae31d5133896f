/*
 * Defines one named collection: type, mask, control type and ButtonsInRow attributes, all strings,
 * plus items read in order from repeated CollectionItem elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Collections
{
    public class CollectionConfiguration
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string CollectionType { get; set; }

        [XmlAttribute]
        public string Mask { get; set; }

        [XmlAttribute]
        public string CollectionControlType { get; set; }

        /// <summary>
        /// Kept as text, so no number parsing happens here.
        /// </summary>
        [XmlAttribute]
        public string ButtonsInRow { get; set; }

        [XmlElement("CollectionItem")]
        public List<CollectionItem> CollectionItems { get; set; }
    }
}
