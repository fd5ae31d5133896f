/*
 * Root wrapper whose repeated CollectionConfiguration children fill one list in document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Collections
{
    public class CollectionConfigurations
    {
        [XmlElement("CollectionConfiguration")]
        public List<CollectionConfiguration> Configurations { get; set; }
    }
}
