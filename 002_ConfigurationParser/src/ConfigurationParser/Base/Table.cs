/*
 * Table layout: PresetId, visibility and disable attributes kept as strings, plus an ordered list
 * of child items.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Table
    {
        [XmlAttribute]
        public string PresetId { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string DisableOnValues{ get; set; }

        /// <summary>
        /// Only Column and Placeholder elements are read into this list.
        /// </summary>
        [XmlElement("Column", typeof(Column))]
        [XmlElement("Placeholder", typeof(Placeholder))]
        public List<MasterItem> MasterItems { get; set; }
    }
}
