/*
 * Maps one geozone collection element and keeps its five attributes as raw strings that stay null
 * when absent. XmlSerializer uses the public parameterless constructor to create each instance.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.GeozoneItems
{
    #region class GeoCollection

    public class GeoCollection
    {
        [XmlAttribute]
        public String Collection { get; set; }

        [XmlAttribute]
        public String Default { get; set; }

        [XmlAttribute]
        public String Label { get; set; }

        [XmlAttribute]
        public String VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public String InvisibilityDependOnValues { get; set; }

        public GeoCollection()
        {
        }
    }
    #endregion
}
