/*
 * One parameter change: the parameter's integer Id and the string value to set.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.Presets
{
    public class PresetParameterToChange
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string ToValue { get; set; }
    }
}
