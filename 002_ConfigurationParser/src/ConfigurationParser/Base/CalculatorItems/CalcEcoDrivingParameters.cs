/*
 * XML mapping for eco-driving calculator defaults. The three mode values and the weight and power
 * ranges are Int32 attributes, so XmlSerializer parses them as integers and throws on non-numeric
 * text. An attribute that is missing leaves the property at 0.
 */
using System;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base.CalculatorItems
{
    public class CalcEcoDrivingParameters
    {
        [XmlAttribute]
        public Int32 DefaultTransmissionType { get; set; }

        [XmlAttribute]
        public Int32 DefaultDrivingMode { get; set; }

        [XmlAttribute]
        public Int32 DefaultDriveType { get; set; }

        /// <summary>
        /// This property has no XmlElement attribute, so by default it maps to a child element
        /// named after the property. If that element is absent, the property stays null.
        /// </summary>
        public CalcWeightParameter WeightParameter { get; set; }

        public CalcPowerParameter PowerParameter { get; set; }

    }
    #region class CalcWeightParameter

    public class CalcWeightParameter
    {
        [XmlAttribute]
        public Int32 DefaultWeight { get; set; }

        [XmlAttribute]
        public Int32 MinWeight { get; set; }

        [XmlAttribute]
        public Int32 MaxWeight { get; set; }

        [XmlAttribute]
        public Int32 WeightIncrement { get; set; }
    }
    #endregion

    #region class CalcPowerParameter

    public class CalcPowerParameter
    {
        [XmlAttribute]
        public Int32 DefaultPower { get; set; }

        [XmlAttribute]
        public Int32 MinPower { get; set; }

        [XmlAttribute]
        public Int32 MaxPower { get; set; }

        [XmlAttribute]
        public Int32 PowerIncrement { get; set; }
    }
    #endregion
}
