/*
 * Eco-driving calculator control: three integer attributes hold the acceleration, braking and
 * cornering ids, and a nested element carries its default parameters.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator
{
    public class CalculatorModel : UiControl
    {
        [XmlAttribute]
        public int AccelerationId { get; set; }

        [XmlAttribute]
        public int BrakingId { get; set; }

        [XmlAttribute]
        public int CorneringId { get; set; }

        public EcoDrivingParameters EcoDrivingParameters { get; set; }
    }
}
