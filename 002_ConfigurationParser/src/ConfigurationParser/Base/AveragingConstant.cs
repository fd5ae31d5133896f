/*
 * Maps an element's ParameterType, Min, Max and Default attributes onto a MasterItem, each kept as
 * an unparsed string.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class AveragingConstant : MasterItem
    {
        [XmlAttribute]
        public string ParameterType { get; set; }
        [XmlAttribute]
        public string Min { get; set; }
        [XmlAttribute]
        public string Max { get; set; }
        [XmlAttribute]
        public string Default { get; set; }
    }
}
