/*
 * Central container of the configuration tree. It holds attributes for grouping, visibility and
 * layout, one ordered list of child items, and an optional table. The list accepts GroupBox,
 * Group, IO, Bluetooth and other containers, so groups nest recursively to whatever depth the XML
 * has.
 */
using ConfigurationParser.Base.EcoCalculatorItems;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class GroupBox : MasterItem
    {
        [XmlAttribute]
        public string GroupName { get; set; }

        [XmlAttribute]
        public string Guid { get; set; }

        [XmlAttribute]
        public string WikiUrl { get; set; }

        /// <summary>
        /// The visibility attributes are kept as raw strings; nothing in this class parses or
        /// evaluates them.
        /// </summary>
        [XmlAttribute]
        public string VisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string InvisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string VisibilityDependOn { get; set; }

        [XmlAttribute]
        public string Feature { get; set; }

        [XmlAttribute]
        public string Orientation { get; set; }

        /// <summary>
        /// Each element name maps to one MasterItem subtype, and children of all kinds share this
        /// list in document order. A new item type needs its own attribute line here, and in every
        /// other container that should accept it.
        /// </summary>
        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Collection", typeof(Collection))]
        [XmlElement("List", typeof(List))]
        [XmlElement("DropDownList", typeof(DropDownList))]
        [XmlElement("TextBox", typeof(TextBox))]
        [XmlElement("NumberInput", typeof(NumberInput))]
        [XmlElement("Placeholder", typeof(Placeholder))]
        [XmlElement("IOItem", typeof(IOItem))]
        [XmlElement("Geozones", typeof(Geozones))]
        [XmlElement("Dallas", typeof(Dallas))]
        [XmlElement("Rule", typeof(Rule))]
        [XmlElement("AveragingConstant", typeof(AveragingConstant))]
        [XmlElement("Bluetooth40", typeof(Bluetooth40))]
        [XmlElement("Rs232Rs485", typeof(Rs232Rs485))]
        [XmlElement("ViewConfiguration", typeof(ViewConfiguration))]
        [XmlElement("Item", typeof(Item))]
        [XmlElement("Bluetooth", typeof(Bluetooth))]
        [XmlElement("IO", typeof(IO))]
        [XmlElement("Calculator", typeof(Calculator))]
        [XmlElement("Column", typeof(Column))]
        [XmlElement("Group", typeof(Group))]
        [XmlElement("GroupBox", typeof(GroupBox))]
        [XmlElement("Lls", typeof(Lls))]
        [XmlElement("FileTransfer", typeof(FileTransfer))]
        [XmlElement("EcoCalculator", typeof(EcoCalculator))]
        public List<MasterItem> MasterItems { get; set; }

        /// <summary>
        /// Read from a TableControl child element, not from one named Tbl.
        /// </summary>
        [XmlElement("TableControl")]
        public Table Tbl { get; set; }
    }
}
