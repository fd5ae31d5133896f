/*
 * Base of IoCanSrc and IoCanType. It maps collection, control type, default and offset attributes
 * as strings, so Offset is not parsed as a number here.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.IoItems
{
    #region class IoOperand

    public class IoOperand
    {
        [XmlAttribute]
        public String Collection { get; set; }

        [XmlAttribute]
        public String ControlType { get; set; }

        [XmlAttribute]
        public String Default { get; set; }

        [XmlAttribute]
        public String Offset { get; set; }

        public IoOperand()
        {
        }
    }
    #endregion
}
