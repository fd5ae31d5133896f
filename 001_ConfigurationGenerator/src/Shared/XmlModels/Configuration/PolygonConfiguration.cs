/*
 * Holds the XML attributes of a polygon parameter block on top of the Model base class. These are
 * a start id, offset, point count, double step and version, plus decimal longitude and latitude
 * bounds.
 */
using System.Xml.Serialization;
using WPF.Base;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public class PolygonConfiguration : Model
    {
        [XmlAttribute]
        public int StartId { get; set; }

        [XmlAttribute]
        public int Offset { get; set; }

        [XmlAttribute]
        public int PointsCount { get; set; }

        [XmlAttribute]
        public double Increment { get; set; }

        [XmlAttribute]
        public decimal MinLong { get; set; }

        [XmlAttribute]
        public decimal MaxLong { get; set; }

        [XmlAttribute]
        public decimal MinLat { get; set; }

        [XmlAttribute]
        public decimal MaxLat { get; set; }

        [XmlAttribute]
        public int Version { get; set; }
    }
}
