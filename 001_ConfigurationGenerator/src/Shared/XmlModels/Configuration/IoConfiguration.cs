/*
 * XML model of an IO configuration. It adds a wiki link, a command mask, an external data flag and
 * its IOItem elements to the view configuration base.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    public sealed class IoConfiguration : ViewConfigurationBase
    {
        [XmlAttribute]
        public string WikiUrl { get; set; }

        [XmlAttribute]
        public string CommandMask { get; set; }

        [XmlAttribute]
        public bool ExternalData { get; set; }

        [XmlElement("IOItem")]
        public List<IoItem> IoItems { get; set; } = new List<IoItem>();
    }
}
