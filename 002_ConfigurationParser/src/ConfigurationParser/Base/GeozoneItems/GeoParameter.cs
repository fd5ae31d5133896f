/*
 * Maps a geozone parameter element with type, increment, range, label, units and default, all as
 * strings. The serializer does no numeric conversion, so comparing Min with Max first needs
 * parsing.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.GeozoneItems
{
    #region class GeoParameter

    public class GeoParameter
    {
        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String Increment { get; set; }

        [XmlAttribute]
        public String Min { get; set; }

        [XmlAttribute]
        public String Max { get; set; }

        [XmlAttribute]
        public String Label { get; set; }

        [XmlAttribute]
        public String Units { get; set; }

        [XmlAttribute]
        public String Default { get; set; }

        public GeoParameter()
        {
        }
    }
    #endregion
}
