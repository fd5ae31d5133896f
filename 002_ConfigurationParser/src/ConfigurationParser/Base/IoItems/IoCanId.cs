/*
 * Maps an element with type, validation and maximum text length attributes. All three are kept as
 * strings, so TextMaxLength is not parsed as a number.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.IoItems
{
    #region class IoCanId

    public class IoCanId
    {
        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String Validate { get; set; }

        [XmlAttribute]
        public String TextMaxLength { get; set; }

        public IoCanId()
        {
        }
    }
    #endregion
}
