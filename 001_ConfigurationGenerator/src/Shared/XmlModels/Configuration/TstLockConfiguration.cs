using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    /// <summary>
    /// Collection is read from an attribute and CollectionConfiguration from a child element.
    /// </summary>
    [XmlRoot]
    public class TstLockConfiguration
    {
        [XmlAttribute]
        public int LockCount { get; set; }

        [XmlAttribute]
        public int ParameterStartId { get; set; }

        [XmlAttribute]
        public string Collection { get; set; }

        [XmlElement]
        public CollectionConfiguration CollectionConfiguration { get; set; }
    }
}
