/*
 * Same shape as Spec: an Id attribute and Patch children, kept in order.
 */
using ConfigurationParser.Spec;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Exp
{
    public class Exp
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("Patch")]
        public List<Patch> Patches { get; set; }
    }
}
