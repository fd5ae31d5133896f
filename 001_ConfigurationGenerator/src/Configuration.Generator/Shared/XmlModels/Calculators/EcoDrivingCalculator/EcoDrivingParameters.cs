/*
 * Default settings for the eco-driving calculator. Transmission, driving mode and drive type are
 * read from attributes whose names carry a Default prefix, while weight and power come as child
 * elements.
 */
using System.Xml.Serialization;
using WPF.Base;

namespace Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator
{
    public class EcoDrivingParameters: Model
    {
        [XmlAttribute("DefaultTransmissionType")]
        public int TransmissionType { get; set; }

        [XmlAttribute("DefaultDrivingMode")]
        public int DrivingMode { get; set; }

        [XmlAttribute("DefaultDriveType")]
        public int DriveType { get; set; }

        public VehicleWeightParameter WeightParameter { get; set; }

        public VehiclePowerParameter PowerParameter { get; set; }
    }
}
