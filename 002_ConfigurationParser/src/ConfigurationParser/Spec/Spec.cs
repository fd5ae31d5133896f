/*
 * Holds an Id attribute and repeated Patch children, gathered in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Spec
{
    public class Spec
    {
        [XmlAttribute]
        public string Id { get; set; }
        [XmlElement("Patch")]
        public List<Patch> Patches { get; set; }
    }
}
