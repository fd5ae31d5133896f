/*
 * XML record of one extension: an integer Id with Name and Description, each stored as a child
 * element.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.Services
{
    [XmlRoot]
    public class Extension
    {
        [XmlElement]
        public int Id { get; set; }

        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public string Description { get; set; }
    }
}
