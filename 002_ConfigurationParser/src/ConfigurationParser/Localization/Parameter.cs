/*
 * Localized strings for one parameter Id. Label, Tooltip, Description and Option children share
 * one list in document order, and the element name picks each subtype.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Localization
{
    public class Parameter
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("Label", typeof(Label))]
        [XmlElement("Tooltip", typeof(Tooltip))]
        [XmlElement("Description", typeof(Description))]
        [XmlElement("Option", typeof(Option))]
        public List<Text> Elements { get; set; }
    }
}
