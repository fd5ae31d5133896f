/*
 * Adds one ParameterId attribute to the view settings inherited from ViewConfigurationBase.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public sealed class Keyword : ViewConfigurationBase
    {
        [XmlAttribute]
        public int ParameterId { get; set; }
    }
}
