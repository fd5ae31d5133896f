/*
 * Maps a geozone control element with three string attributes. Nothing here parses or checks them,
 * and missing ones remain null.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.GeozoneItems
{
    #region class GeoControl

    public class GeoControl
    {
        [XmlAttribute]
        public String ControlType { get; set; }

        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String SourceBindToList { get; set; }

        public GeoControl()
        {
        }
    }
    #endregion
}
