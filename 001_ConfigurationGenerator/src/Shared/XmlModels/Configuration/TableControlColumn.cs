/*
 * Describes one named table column whose cells are UiControl objects read from XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator;
using Configuration.Generator.Shared.XmlModels.RangeSlider;
using Configuration.Generator.Shared.XmlModels.UiControls;

namespace Configuration.Generator.Shared.XmlModels
{
    public sealed class TableControlColumn
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// XmlSerializer picks the concrete type from the element name, so a Pin element becomes a
        /// Pin and a CustomButton element becomes a ButtonModel, all in one UiControl list. This
        /// map has 23 names. Unlike UiControl.NestedControls it has no AutoScan entry, so
        /// XmlSerializer skips an AutoScan element inside a column instead of adding it to the
        /// list. A new control type has to be listed both here and on NestedControls to be read in
        /// both places.
        /// </summary>
        [
            XmlElement(ElementName = "UiControl", Type = typeof(UiControl)),
            XmlElement(ElementName = "Collection", Type = typeof(Collection)),
            XmlElement(ElementName = "GroupBox", Type = typeof(GroupBox)),
            XmlElement(ElementName = "PrioritySwitch", Type = typeof(PrioritySwitch)),
            XmlElement(ElementName = "TableLabel", Type = typeof(TableLabel)),
            XmlElement(ElementName = "CustomIoTable", Type = typeof(CustomIoTable)),
            XmlElement(ElementName = "FileTransfer", Type = typeof(FileTransfer)),
            XmlElement(ElementName = "Group", Type = typeof(Group)),
            XmlElement(ElementName = "TextBoxMasked", Type = typeof(TextBoxMasked)),
            XmlElement(ElementName = "BitMask", Type = typeof(BitMask)),
            XmlElement(ElementName = "DropDownList", Type = typeof(DropDownList)),
            XmlElement(ElementName = "List", Type = typeof(List)),
            XmlElement(ElementName = "Lls", Type = typeof(Lls)),
            XmlElement(ElementName = "NumberInput", Type = typeof(NumberInput)),
            XmlElement(ElementName = "Mac", Type = typeof(Mac)),
            XmlElement(ElementName = "Pin", Type = typeof(Pin)),
            XmlElement(ElementName = "TextBox", Type = typeof(TextBox)),
            XmlElement(ElementName = "TabGroup", Type = typeof(TabGroup)),
            XmlElement(ElementName = "TableControl", Type = typeof(TableControl)),
            XmlElement(ElementName = "EcoCalculator", Type = typeof(CalculatorModel)),
            XmlElement(ElementName = "CustomButton", Type = typeof(ButtonModel)),
            XmlElement(ElementName = "RangeSlider", Type = typeof(RangeSliderModel)),
            XmlElement(ElementName = "Empty", Type = typeof(Empty))
        ]
        public List<UiControl> UiControls { get; set; }
    }
}
