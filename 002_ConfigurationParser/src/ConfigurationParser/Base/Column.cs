/*
 * Describes one table column: Name, GroupName and Guid attributes, its input controls and its
 * labels.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Column : MasterItem
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string GroupName { get; set; }

        [XmlAttribute]
        public string Guid { get; set; }

        /// <summary>
        /// Bare UiControl elements deserialize as the base type, and each other name here picks the
        /// matching subclass; all of them stay in one list in document order.
        /// </summary>
        [XmlElement("UiControl")]
        [XmlElement("DropDownList", typeof(DropDownList))]
        [XmlElement("Lls", typeof(Lls))]
        [XmlElement("NumberInput", typeof(NumberInput))]
        [XmlElement("TextBox", typeof(TextBox))]
        [XmlElement("TextBoxMasked", typeof(TextBoxMasked))]
        [XmlElement("Collection", typeof(Collection))]
        public List<UiControl> UiControl { get; set; }

        /// <summary>
        /// Each repeated TableLabel child is added straight to this list, with no wrapping element.
        /// </summary>
        [XmlElement("TableLabel", typeof(TableLabel))]
        public List<TableLabel> TableLabels { get; set; }
    }
}
