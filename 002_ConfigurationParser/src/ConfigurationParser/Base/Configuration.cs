/*
 * Root shape of a configuration document: a Keyword element plus top-level items of many kinds in
 * one ordered list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Configuration
    {
        /// <summary>
        /// Read from the Keyword child element, not from an element named Key.
        /// </summary>
        [XmlElement("Keyword")]
        public Keyword Key { get; set; }

        /// <summary>
        /// The element name picks the MasterItem subtype, and child elements whose names are not
        /// listed here are not read into this list.
        /// </summary>
        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Placeholder", typeof(Placeholder))]
        [XmlElement("ViewConfiguration", typeof(ViewConfiguration))]
        [XmlElement("Bluetooth", typeof(Bluetooth))]
        [XmlElement("Geofencing", typeof(Geofencing))]
        [XmlElement("IO", typeof(IO))]
        [XmlElement("Rules", typeof(Rules))]
        [XmlElement("Rs232Rs485", typeof(Rs232Rs485))]
        public List<MasterItem> MasterItems { get; set; }
    }
}
