/*
 * Holds one ParameterId attribute, parsed as long; when it is absent the value stays 0.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Keyword
    {
        [XmlAttribute]
        public long ParameterId { get; set; }
    }
}
