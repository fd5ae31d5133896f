/*
 * Holds ForParameterId and WhenValue attributes and a list filled from repeated If child elements,
 * kept in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Rule : MasterItem
    {
        [XmlAttribute]
        public string ForParameterId { get; set; }
        [XmlAttribute]
        public string WhenValue { get; set; }
        [XmlElement("If")]
        public List<RuleIf> RuleIfs { get; set; }
    }
}
