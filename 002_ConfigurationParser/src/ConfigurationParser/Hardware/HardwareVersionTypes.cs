/*
 * Root wrapper whose repeated HardwareVersionType children form one ordered list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Hardware
{
    public class HardwareVersionTypes
    {
        [XmlElement("HardwareVersionType")]
        public List<HardwareVersionType> HardwareVersions { get; set; }
    }
}
