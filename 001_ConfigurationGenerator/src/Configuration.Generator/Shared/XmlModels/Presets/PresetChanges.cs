/*
 * Changes a preset applies: a Message attribute plus repeated Parameter elements, each naming an
 * id and a target value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.Presets
{
    public class PresetChanges
    {
        [XmlAttribute]
        public string Message { get; set; }

        [XmlElement("Parameter")]
        public List<PresetParameterToChange> Parameters { get; set; }
    }
}
