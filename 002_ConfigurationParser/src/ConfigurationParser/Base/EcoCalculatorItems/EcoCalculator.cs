/*
 * Maps a calculator element that is also a MasterItem. It carries identifier attributes and one
 * EcoDrivingParameters child, which in turn holds one WeightParameter child and one PowerParameter
 * child. Every value, including the numeric-looking defaults and ranges, is kept as raw text.
 * Deserialisation therefore never fails on that text, and absent attributes come back null, so
 * callers must null-check and parse them.
 */
using System;
using NLog;
using System.Xml.Serialization;
namespace ConfigurationParser.Base.EcoCalculatorItems
{
    #region class EcoCalculator

    public class EcoCalculator : MasterItem
    {
        [XmlAttribute]
        public String Guid { get; set; }        
        
        [XmlAttribute]
        public String AccelerationId { get; set; }
       
        [XmlAttribute]
        public String BrakingId { get; set; }
        
        [XmlAttribute]
        public String CorneringId { get; set; }
        
        [XmlElement]
        public EcoDrivingParameters EcoDrivingParameters { get; set; }
    }

    /// <summary>
    /// Uses the same attribute and child-element names as CalcEcoDrivingParameters, but every value
    /// is a string instead of an Int32.
    /// </summary>
    public class  EcoDrivingParameters
    {
        [XmlAttribute]
        public String DefaultTransmissionType { get; set; }
        [XmlAttribute]
        public String DefaultDrivingMode { get; set; }
        [XmlAttribute]
        public String DefaultDriveType { get; set; }
        [XmlElement]
        public WeightParameter WeightParameter { get; set; }
        [XmlElement]
        public PowerParameter PowerParameter { get; set; }
    }

    public class WeightParameter
    {
        [XmlAttribute]
        public String DefaultWeight { get; set; }
        [XmlAttribute]
        public String MinWeight { get; set; }
        [XmlAttribute]
        public String MaxWeight { get; set; }
        [XmlAttribute]
        public String WeightIncrement { get; set; }
    }

    public class PowerParameter
    {
        [XmlAttribute]
        public String DefaultPower { get; set; }
        [XmlAttribute]
        public String MinPower { get; set; }
        [XmlAttribute]
        public String MaxPower { get; set; }
        [XmlAttribute]
        public String PowerIncrement { get; set; }
    }
    #endregion
}
