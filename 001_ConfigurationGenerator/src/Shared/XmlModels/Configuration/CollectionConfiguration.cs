/*
 * XML models of a named collection, with type and mask attributes and repeated CollectionItem
 * elements. Each item has text, a value and visibility settings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    public sealed class CollectionConfiguration
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string CollectionType { get; set; }

        [XmlAttribute]
        public string Mask { get; set; }

        [XmlElement("CollectionItem")]
        public List<CollectionItem> CollectionItems { get; set; } = new List<CollectionItem>();
    }

    public sealed class CollectionItem
    {
        [XmlAttribute]
        public string Text { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        /// <summary>
        /// The item stays visible when the attribute is absent, because the serializer keeps the
        /// initializer's true.
        /// </summary>
        [XmlAttribute]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// When the attribute is absent this stays zero.
        /// </summary>
        [XmlAttribute]
        public int VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnValues { get; set; }
    }
}
