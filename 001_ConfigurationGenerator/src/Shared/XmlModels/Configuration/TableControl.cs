/*
 * A UiControl that adds a PresetId and repeated Column elements, each read as a
 * TableControlColumn.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public sealed class TableControl : UiControl
    {
        [XmlAttribute]
        public int PresetId { get; set; }

        [XmlElement(ElementName = "Column")]
        public List<TableControlColumn> Columns { get; set; }
    }
}
