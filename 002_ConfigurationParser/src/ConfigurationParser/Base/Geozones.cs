/*
 * Describes a block of geozone settings. Numeric StartId, Offset and Count attributes come first,
 * followed by child elements that are each named after their property. These cover priority,
 * events, shape, coordinates, speed, SMS, I/O dependency, polygon and delay.
 */
using ConfigurationParser.Base.GeozoneItems;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Geozones : MasterItem
    {
        [XmlAttribute]
        public string Guid { get; set; }

        /// <summary>
        /// Parsed as long, like Offset; Count is parsed as int. A missing attribute leaves 0, and
        /// non-numeric text fails the whole read.
        /// </summary>
        [XmlAttribute]
        public long StartId { get; set; }

        [XmlAttribute]
        public long Offset { get; set; }

        [XmlAttribute]
        public int Count { get; set; }

        [XmlAttribute]
        public string WikiUrl { get; set; }

        public GeoCollection Priority { get; set; }

        public GeoCollection GenerateEvent { get; set; }

        public GeoCollection EventualRecords { get; set; }

        public GeoParameter FrameBorder { get; set; }

        public GeoCollection ShapeType { get; set; }

        public GeoParameter Radius { get; set; }

        public GeoParameter LongitudeX1 { get; set; }

        public GeoParameter LatitudeY1 { get; set; }

        public GeoParameter LongitudeX2 { get; set; }

        public GeoParameter LatitudeY2 { get; set; }

        /// <summary>
        /// Repeated Overspeeding elements are read as siblings straight into this list, unlike the
        /// other children, which each hold a single value.
        /// </summary>
        [XmlElement("Overspeeding")]
        public List<GeoCollection> Overspeeding { get; set; }

        public GeoParameter MaxSpeed { get; set; }

        public GeoControl SendSmsTo { get; set; }

        public GeoParameter SmsText { get; set; }

        public GeoIoDependency IoDependency { get; set; }

        public GeoPolygon Polygon { get; set; }

        public GeoDelay Delay { get; set; }
    }
}
