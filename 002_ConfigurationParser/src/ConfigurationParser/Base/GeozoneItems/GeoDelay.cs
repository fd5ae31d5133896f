/*
 * Maps a geozone delay element with eight string attributes: start id, offset, type, increment,
 * range, default and units. Nothing here parses or range-checks them, so Min, Max and Default
 * arrive as unvalidated text.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.GeozoneItems
{
    #region class GeoDelay

    public class GeoDelay
    {
        [XmlAttribute]
        public String StartId { get; set; }

        [XmlAttribute]
        public String Offset { get; set; }

        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String Increment { get; set; }

        [XmlAttribute]
        public String Min { get; set; }

        [XmlAttribute]
        public String Max { get; set; }

        [XmlAttribute]
        public String Default { get; set; }

        [XmlAttribute]
        public String Units { get; set; }

        public GeoDelay()
        {
        }
    }
    #endregion
}
