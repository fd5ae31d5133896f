/*
 * Base of IoLowLevel, IoTimeInterval and IoAveragingConstant. It maps a parameter type and Min,
 * Max and Default attributes, kept as strings, so any range check needs parsing first.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.IoItems
{
    #region class IoHighLevel

    public class IoHighLevel
    {
        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String Min { get; set; }

        [XmlAttribute]
        public String Max { get; set; }

        [XmlAttribute]
        public String Default { get; set; }

        public IoHighLevel()
        {
        }

    }
    #endregion
}
