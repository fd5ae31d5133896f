/*
 * Pairs a Name attribute with one IOItem child element, which is read with the full IOItem model.
 */
using ConfigurationParser.Base;
using System.Xml.Serialization;

namespace ConfigurationParser.IoTemplates
{
    public class IoTemplate
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("IOItem")]
        public IOItem IoItem { get; set; }
    }
}
