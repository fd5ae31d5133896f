/*
 * XML model of a generated configuration. Lists are written as repeated ViewConfiguration, IO and
 * Geofencing elements, and FamilyName stays only in memory.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    /// <summary>
    /// The generated configuration document: its header, then the views, IO and geofencing configurations.
    /// </summary>
    [XmlRoot("Configuration")]
    public sealed class Configuration
    {
        [XmlElement]
        public string Version { get; set; }

        [XmlElement]
        public string HwVersion { get; set; }

        [XmlElement]
        public string Title { get; set; }

        [XmlElement]
        public string FmType { get; set; }

        /// <summary>
        /// Defaults to 1 when the element is absent, matching the specId default of
        /// IConfigurationProvider.GenerateConfiguration.
        /// </summary>
        [XmlElement]
        public int SpecId { get; set; } = 1;

        /// <summary>
        /// Neither written to nor read from the XML. It has to be set in code after deserializing.
        /// </summary>
        [XmlIgnore]
        public string FamilyName { get; set; }

        [XmlElement("Keyword")]
        public Keyword Keyword { get; set; }

        [XmlElement("ViewConfiguration")]
        public List<ViewConfiguration> ViewConfigurations { get; set; } = new List<ViewConfiguration>();

        [XmlElement("IO")]
        public List<IoConfiguration> IoConfigurations { get; set; } = new List<IoConfiguration>();

        [XmlElement("Geofencing")]
        public List<GeofencingConfiguration> GeofencingConfigurations { get; set; } = new List<GeofencingConfiguration>();
    }
}
