/*
 * Attribute-only record of Type, ParameterId and Value strings, used for both DoAction and
 * NoAction.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class RuleAction
    {
        [XmlAttribute]
        public string Type { get; set; }
        [XmlAttribute]
        public string ParameterId { get; set; }
        [XmlAttribute]
        public string Value { get; set; }
    }
}
