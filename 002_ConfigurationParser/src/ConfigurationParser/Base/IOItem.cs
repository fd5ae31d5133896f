/*
 * Describes one I/O element with string attributes for ids, naming, units and visibility. It also
 * has optional child elements, mostly of Io-prefixed types, each named after its property. Every
 * attribute stays text, so ids are not checked as numbers at load.
 */
using ConfigurationParser.Base.IoItems;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class IOItem : MasterItem
    {
        [XmlAttribute]
        public string IoId { get; set; }

        [XmlAttribute]
        public string SmsEventId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Feature { get; set; }

        [XmlAttribute]
        public string Units { get; set; }

        [XmlAttribute]
        public string Guid { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string InvisibilityDependOnValues { get; set; }

        /// <summary>
        /// The XML attribute is named IOTemplate; the property spelling differs only in case.
        /// </summary>
        [XmlAttribute("IOTemplate")]
        public string IoTemplate { get; set; }

        [XmlAttribute]
        public string DefaultText { get; set; }

        /// <summary>
        /// This child and the unannotated ones below are each read from an element that carries the
        /// property's name, and each stays null when that element is absent.
        /// </summary>
        public IoPriority Priority { get; set; }

        public IoEventOnly EventOnly { get; set; }

        public IoOperand Operand { get; set; }

        public IoHighLevel HighLevel { get; set; }

        public IoLowLevel LowLevel { get; set; }

        /// <summary>
        /// The Placeholder child element fills IoPlaceholder.
        /// </summary>
        [XmlElement("Placeholder")]
        public Placeholder IoPlaceholder { get; set; }

        public IoAveragingConstant AveragingConstant { get; set; }

        public IoText Text { get; set; }

        public IoPhone Phone { get; set; }

        public IoTimeInterval TimeInterval { get; set; }

        public IoCanType CanType { get; set; }

        public IoDataMask DataMask { get; set; }

        public IoCanId CanId { get; set; }

        public IoCanSrc CanSrc { get; set; }
    }
}
