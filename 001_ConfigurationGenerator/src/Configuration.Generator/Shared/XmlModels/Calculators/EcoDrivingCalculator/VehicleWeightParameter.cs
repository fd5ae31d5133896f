/*
 * Weight slider settings: the default value is read from the DefaultWeight attribute, alongside
 * the minimum, maximum and step attributes as integers.
 */
using System.Xml.Serialization;
using WPF.Base;

namespace Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator
{
    public class VehicleWeightParameter: Model
    {
        [XmlAttribute("DefaultWeight")]
        public int Weight { get; set; }

        [XmlAttribute]
        public int MinWeight { get; set; }

        [XmlAttribute]
        public int MaxWeight { get; set; }

        [XmlAttribute]
        public int WeightIncrement { get; set; }
    }
}
