/*
 * Reads Guid and Name attributes plus an ordered mix of child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Bluetooth : MasterItem
    {
        [XmlAttribute]
        public string Guid { get; set; }

        /// <summary>
        /// The element name picks the concrete type, so UiControl, Placeholder and GroupBox
        /// children share one list in document order.
        /// </summary>
        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Placeholder", typeof(Placeholder))]
        [XmlElement("GroupBox", typeof(GroupBox))]
        public List<MasterItem> MasterItems { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
