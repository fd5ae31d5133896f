/*
 * Base for localized text: Hardware, Version and SpecId attributes, a Value attribute, the
 * element's inner text, and nested text children, so entries can nest to any depth.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Localization
{
    public class Text
    {
        [XmlAttribute]
        public string Hardware { get; set; }
    
        /// <summary>
        /// The XML attribute names Version, SpecId and Value differ from the property names.
        /// </summary>
        [XmlAttribute("Version")]
        public string VersionString { get; set; }
    
        [XmlAttribute("SpecId")]
        public string SpecDependant { get; set; }
    
        [XmlAttribute("Value")]
        public string AttributeValue { get; set; }

        [XmlText]
        public string TextValue { get; set; }

        [XmlElement("Label", typeof(Label))]
        [XmlElement("Tooltip", typeof(Tooltip))]
        [XmlElement("Description", typeof(Description))]
        [XmlElement("Option", typeof(Option))]
        public List<Text> Elements { get; set; }
    }
}
