/*
 * Maps the HardwareVersionTypes root element; its HardwareVersionType children, repeated directly
 * without a wrapper element, fill Types.
 */
using System.Xml.Serialization;

namespace Configuration.Generator
{
    [XmlRoot("HardwareVersionTypes")]
    public class HardwareVersionTypes
    {
        [XmlElement("HardwareVersionType")]
        public HardwareVersionType[] Types { get; set; }
    }
}
