/*
 * Maps the general UI control element, which is also a MasterItem. It has many string attributes
 * for binding, ranges, text, visibility and enabling rules, an optional Table child and a mixed
 * list of nested items. Each nested item's type is picked from its element name, and UiControl is
 * one of those types, so controls can nest to any depth. All attributes stay raw strings: numeric
 * bounds, flags such as AllowDelete or Disabled, and value lists are neither parsed nor checked
 * here, and missing ones are null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using NLog;

namespace ConfigurationParser.Base
{
    #region class UiControl

    public class UiControl : MasterItem
    {
        [XmlAttribute]
        public String ParameterId { get; set; }

        [XmlAttribute]
        public String GroupName { get; set; }

        [XmlAttribute]
        public String ParameterType { get; set; }

        [XmlAttribute]
        public String Collection { get; set; }

        [XmlAttribute]
        public string ControlType { get; set; }

        [XmlAttribute]
        public String Path { get; set; }

        [XmlAttribute]
        public String AllowDelete { get; set; }

        [XmlAttribute]
        public String TransferType { get; set; }

        [XmlAttribute]
        public String Label { get; set; }

        [XmlAttribute]
        public String Min { get; set; }

        [XmlAttribute]
        public String Max { get; set; }

        [XmlAttribute]
        public String MinId { get; set; }

        [XmlAttribute]
        public String MaxId { get; set; }

        [XmlAttribute]
        public String Default { get; set; }

        [XmlAttribute]
        public String Increment { get; set; }

        [XmlAttribute]
        public String Units { get; set; }

        [XmlAttribute]
        public String TextWrap { get; set; }

        [XmlAttribute]
        public String TextMinLength { get; set; }

        [XmlAttribute]
        public String TextMaxLength { get; set; }

        [XmlAttribute]
        public String Validate { get; set; }

        [XmlAttribute]
        public String List { get; set; }

        [XmlAttribute]
        public String SourceBindToList { get; set; }

        [XmlAttribute]
        public String Feature { get; set; }

        [XmlAttribute]
        public String VisibilityDependOn { get; set; }

        [XmlAttribute]
        public String VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public String VisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public String InvisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public String Orientation { get; set; }

        [XmlAttribute]
        public String WikiUrl { get; set; }

        [XmlAttribute]
        public String EnableOnValues { get; set; }

        [XmlAttribute]
        public String Disabled { get; set; }

        [XmlAttribute]
        public String DisableOnValues { get; set; }

        [XmlAttribute]
        public String Guid { get; set; }

        [XmlAttribute]
        public String TextMask { get; set; }

        [XmlAttribute]
        public String Converter { get; set; }
        
        /// <summary>
        /// Read from a child element named Table rather than from the property name; if that
        /// element is absent, the property is null.
        /// </summary>
        [XmlElement("Table")]
        public Table Tbl { get; set; }
        
        /// <summary>
        /// There is no wrapper element. Each child whose name matches one of these entries is read
        /// as the paired type and appended in document order, so different kinds can interleave.
        /// Every paired type must derive from MasterItem, or building the serializer fails. Child
        /// elements with other names are treated as unknown and are not added to the list.
        /// </summary>
        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Collection", typeof(Collection))]
        [XmlElement("List", typeof(List))]
        [XmlElement("DropDownList", typeof(DropDownList))]
        [XmlElement("TextBox", typeof(TextBox))]
        [XmlElement("NumberInput", typeof(NumberInput))]
        [XmlElement("GroupBox", typeof(GroupBox))]
        [XmlElement("Group", typeof(Group))]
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
        [XmlElement("Bluetooth", typeof( Bluetooth))]
        [XmlElement("IO", typeof(IO))]
        [XmlElement("Calculator", typeof(Calculator))]
        [XmlElement("Column", typeof(Column))]
        [XmlElement("Rules", typeof(Rules))]
        public List<MasterItem> MasterItems { get; set; }
    }
    #endregion
}
