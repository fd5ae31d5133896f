/*
 * Localization entry for one parameter Id: Label, Tooltip and Description hold alternative Text
 * variants, and Options holds the per-value texts. The constructor creates all four lists so
 * lookups such as Labels.Count work when an element is absent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace UI.Core.Localization
{
    [XmlRoot]
    public class Parameter
    {
        public Parameter()
        {
            Labels = new List<Text>();
            Tooltips = new List<Text>();
            Description = new List<Text>();
            Options = new List<Option>();
        }

        [XmlAttribute]
        public string Id { get; set; }

        [XmlElement("Label")]
        public List<Text> Labels { get; set; }

        [XmlElement("Tooltip")]
        public List<Text> Tooltips { get; set; }

        [XmlElement]
        public List<Text> Description { get; set; }

        [XmlElement(ElementName = "Option")]
        public List<Option> Options { get; set; }
    }
}
