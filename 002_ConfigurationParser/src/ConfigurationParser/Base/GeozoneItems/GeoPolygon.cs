/*
 * Maps a geozone polygon element: start id, offset, point count, increment and latitude and
 * longitude bounds, all held as raw strings. Because nothing is parsed here, malformed PointsCount
 * or bound text still deserialises, and absent values stay null.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.GeozoneItems
{
    #region class GeoPolygon

    public class GeoPolygon
    {
        [XmlAttribute]
        public String StartId { get; set; }

        [XmlAttribute]
        public String Offset { get; set; }

        [XmlAttribute]
        public String PointsCount { get; set; }

        [XmlAttribute]
        public String Increment { get; set; }

        [XmlAttribute]
        public String MinLat { get; set; }

        [XmlAttribute]
        public String MaxLat { get; set; }

        [XmlAttribute]
        public String MinLong { get; set; }

        [XmlAttribute]
        public String MaxLong { get; set; }

        public GeoPolygon()
        {
        }
    }
    #endregion
}
