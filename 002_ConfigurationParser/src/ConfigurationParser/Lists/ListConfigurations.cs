/*
 * Root wrapper that collects repeated ListConfiguration elements into one ordered list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Lists
{
    public class ListConfigurations
    {
        [XmlElement("ListConfiguration")]
        public List<ListConfiguration> Configurations { get; set; }
    }
}
