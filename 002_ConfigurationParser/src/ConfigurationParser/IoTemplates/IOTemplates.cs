/*
 * Root wrapper that collects repeated IOTemplate elements into one list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.IoTemplates
{
    public class IOTemplates
    {
        [XmlElement("IOTemplate")]
        public List<IoTemplate> Templates { get; set; }
    }
}
