/*
 * Update manifest: the root lists Package entries, each with a Path, an integer ErrorId, and Min
 * and Max strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.UpdateConfiguration
{
    public class Configuration
    {
        [XmlElement("Package")]
        public List<Package> Packages { get; set; }
    }

    public class Package
    {
        [XmlAttribute]
        public string Path { get; set; }
        /// <summary>
        /// Non-numeric text here fails deserialization; a missing ErrorId stays 0.
        /// </summary>
        [XmlAttribute]
        public int ErrorId { get; set; }
        [XmlAttribute]
        public string Min { get; set; }
        [XmlAttribute]
        public string Max { get; set; }
    }
}
