/*
 * Power slider settings: the default value is read from the DefaultPower attribute, alongside the
 * minimum, maximum and step attributes.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator
{
    public class VehiclePowerParameter
    {
        [XmlAttribute("DefaultPower")]
        public int Power { get; set; }

        [XmlAttribute]
        public int MinPower { get; set; }

        [XmlAttribute]
        public int MaxPower { get; set; }

        [XmlAttribute]
        public int PowerIncrement { get; set; }
    }
}
