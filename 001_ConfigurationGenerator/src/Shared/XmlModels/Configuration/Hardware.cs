/*
 * XML model of a hardware entry, with version and extends attributes and repeated Spec and Exp
 * elements. Alias, FM type and attributes are ignored by the serializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    public sealed class Hardware
    {
        /// <summary>
        /// Can hold a version pattern until ConfigurationVariationInheritor.DenormalizeHardwares
        /// replaces the hardware with one per version.
        /// </summary>
        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public string Extends { get; set; }

        [XmlElement("Spec")]
        public List<Spec> Specs { get; set; } = new List<Spec>();

        [XmlElement("Exp")]
        public List<Spec> Exp { get; set; } = new List<Spec>();

        [XmlIgnore]
        public string Alias { get; set; }

        [XmlIgnore]
        public string FmType { get; set; }

        [XmlIgnore]
        public string Attributes { get; set; }
    }
}
