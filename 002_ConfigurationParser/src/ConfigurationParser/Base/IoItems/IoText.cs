/*
 * Base of IoDataMask. It maps type, default and maximum length as strings, so TextMaxLength
 * reaches callers unparsed.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.IoItems
{
    #region class IoText

    public class IoText
    {
        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String Default { get; set; }

        [XmlAttribute]
        public String TextMaxLength { get; set; }

        public IoText()
        {
        }
    }
    #endregion
}
