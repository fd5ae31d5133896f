/*
 * Attribute-only record with Version, FmType, WikiUrl and Attributes, each kept as an unparsed
 * string.
 */
using System;
using System.Xml.Serialization;

namespace ConfigurationParser.Hardware
{
    public class HardwareVersionType
    {
        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string FmType { get; set; }

        [XmlAttribute]
        public string WikiUrl { get; set; }

        [XmlAttribute]
        public string Attributes { get; set; }
    }
}
