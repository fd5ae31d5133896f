/*
 * One condition: ParameterId, ValueIs and Message attributes plus optional DoAction and NoAction
 * child elements, each null when absent.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class RuleIf
    {
        [XmlAttribute]
        public string ParameterId { get; set; }
        [XmlAttribute]
        public string ValueIs { get; set; }
        [XmlAttribute]
        public string Message { get; set; }
        public RuleAction DoAction { get; set; }
        public RuleAction NoAction { get; set; }
    }
}
