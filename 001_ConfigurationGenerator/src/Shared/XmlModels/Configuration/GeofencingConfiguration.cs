/*
 * XML model of a geofencing view: a Geozones element carrying a WikiUrl attribute, initialised to
 * an empty collection so it is not null by default.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    public sealed class GeofencingConfiguration : ViewConfigurationBase
    {
        [XmlElement("Geozones")]
        public GeozoneCollection GeozoneCollection { get; set; } = new GeozoneCollection();
    }

    public sealed class GeozoneCollection
    {
        [XmlAttribute]
        public string WikiUrl { get; set; }
    }
}
