/*
 * Holds Guid and Name attributes plus an ordered list of UiControl and Placeholder children;
 * unlike Bluetooth and Dallas, GroupBox children are not mapped.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Geofencing : MasterItem
    {
        [XmlAttribute]
        public string Guid { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Placeholder", typeof(Placeholder))]
        public List<MasterItem> MasterItems { get; set; }
    }
}
