/*
 * Collects repeated Rule elements into a list of PropertyRule objects.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public class RulesConfiguration
    {
        [XmlElement(ElementName = "Rule")]
        public List<PropertyRule> Rules { get; set; }
    }
}
