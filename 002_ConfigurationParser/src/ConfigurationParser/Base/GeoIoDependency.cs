/*
 * Attribute-only record; ItemCount and StartId are parsed as numbers, so non-numeric text fails
 * deserialization and absent attributes leave 0.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class GeoIoDependency
    {
        [XmlAttribute]
        public int ItemCount { get; set; }

        [XmlAttribute]
        public string DependentIoViewName { get; set; }

        [XmlAttribute]
        public string Collection { get; set; }

        [XmlAttribute]
        public long StartId { get; set; }
    }
}
