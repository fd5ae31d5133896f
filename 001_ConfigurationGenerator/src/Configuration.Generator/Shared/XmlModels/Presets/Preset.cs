/*
 * A preset with an integer Id attribute, repeated Cell elements, an optional Changes element and a
 * Name element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.Presets
{
    [XmlRoot]
    public class Preset
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlElement("Cell")]
        public List<Cell> Cells { get; set; }

        [XmlElement("Changes")]
        public PresetChanges Changes { get; set; }

        public string Name { get; set; }
    }
}
