/*
 * Groups Rule and Placeholder children in one list, with element names choosing each item's type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Rules : MasterItem
    {
        [XmlElement("Placeholder", typeof(Placeholder))]
        [XmlElement("Rule", typeof(Rule))]
        public List<MasterItem> Items { get; set; }
    }
}
