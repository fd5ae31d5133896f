/*
 * Sizing record identified by Uid, with Width, MinWidth and MaxWidth kept as strings, so no format
 * is checked here.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Localization
{
    public class Control
    {
        [XmlAttribute]
        public string Uid { get; set; }
    
        [XmlAttribute]
        public string Width { get; set; }
    
        [XmlAttribute]
        public string MinWidth { get; set; }
    
        [XmlAttribute]
        public string MaxWidth { get; set; }
    }
}
