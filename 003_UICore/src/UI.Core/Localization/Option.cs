/*
 * One selectable value of a parameter, with its own Label, Tooltip and Description variants,
 * matched against a key's second segment.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace UI.Core.Localization
{
    [XmlRoot]
    public class Option
    {
        [XmlAttribute]
        public string Value { get; set; }

        [XmlElement("Label")]
        public List<Text> Labels { get; set; }

        [XmlElement("Tooltip")]
        public List<Text> Tooltips { get; set; }

        [XmlElement]
        public List<Text> Description { get; set; }
    }
}
