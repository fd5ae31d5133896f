/*
 * Reads three integer id attributes and a nested EcoDrivingParameters element; a missing id
 * attribute leaves 0.
 */
using ConfigurationParser.Base.CalculatorItems;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Calculator : MasterItem
    {
        [XmlAttribute]
        public int AccelerationId { get; set; }

        [XmlAttribute]
        public int BrakingId { get; set; }

        [XmlAttribute]
        public int CorneringId { get; set; }

        /// <summary>
        /// Has no XmlElement attribute, so it is read from a child element named
        /// EcoDrivingParameters and stays null when absent.
        /// </summary>
        public CalcEcoDrivingParameters EcoDrivingParameters { get; set; }
    }
}
