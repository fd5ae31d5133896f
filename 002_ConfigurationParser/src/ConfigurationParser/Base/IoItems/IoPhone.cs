/*
 * Maps an element with control type, parameter type and list-binding attributes. These are the
 * same three string attributes as GeoControl, and each is null when absent.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.IoItems
{
    #region class IoPhone

    public class IoPhone
    {
        [XmlAttribute]
        public String ControlType { get; set; }

        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String SourceBindToList { get; set; }

        public IoPhone()
        {
        }
    }
    #endregion
}
