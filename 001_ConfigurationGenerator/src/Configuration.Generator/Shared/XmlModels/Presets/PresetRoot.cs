/*
 * XML root that wraps exactly one Preset element.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.Presets
{
    [XmlRoot]
    public class PresetRoot
    {
        [XmlElement("Preset")]
        public Preset Preset { get; set; }
    }
}
