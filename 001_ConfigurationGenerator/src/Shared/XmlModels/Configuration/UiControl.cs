/*
 * Holds one UI control read from XML and is the base that TableControl and the other listed
 * control types share. It carries the parameter id, label, numeric and text limits, layout,
 * visibility rules, action data and nested child controls. The constructor sets defaults before
 * XmlSerializer fills in attributes. Two getters replace zero values with defaults on both read
 * and write. The CollectionConfiguration and ListConfiguration setters copy their type into
 * ParameterType.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;
using Configuration.Generator.Conventions;
using Configuration.Generator.Enums;
using Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator;
using Configuration.Generator.Shared.XmlModels.RangeSlider;
using Configuration.Generator.Shared.XmlModels.UiControls;
using WPF.Base;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public class UiControl : Model, IVisibilityConfiguration
    {
        /// <summary>
        /// The full decimal range means no bound. Min and Max carry no DefaultValue attribute, so
        /// XmlSerializer writes both on every control, extreme values included.
        /// </summary>
        public const decimal DefaultMinValue = decimal.MinValue;

        public const decimal DefaultMaxValue = decimal.MaxValue;

        private const int DefaultTextMaxLength = 160;

        private const int DefaultTextMinLength = 0;

        private const string DefaultFontSize = "12";

        /// <summary>
        /// An attribute absent from the XML keeps the value set here. TextMinLength, TextMaxLength
        /// and FontSize match their DefaultValue attributes, so a control that still holds these
        /// values is written without them.
        /// </summary>
        public UiControl()
        {
            TextMinLength = DefaultTextMinLength;
            TextMaxLength = DefaultTextMaxLength;
            Orientation = Orientation.Vertical;
            Min = DefaultMinValue;
            Max = DefaultMaxValue;
            FontSize = DefaultFontSize;
        }

        /// <summary>
        /// A parent such as IoItem may overwrite this after the control is read, so the value from
        /// the XML is not always the one kept.
        /// </summary>
        [XmlAttribute]
        public int ParameterId { get; set; }

        [XmlAttribute]
        public string Label { get; set; }

        [XmlAttribute]
        public string List { get; set; }

        [XmlAttribute]
        public string ParameterType { get; set; }

        [XmlAttribute]
        public string Collection { get; set; }

        [XmlAttribute]
        public string SourceBindToList { get; set; }

        [XmlAttribute]
        public string Series { get; set; }

        [XmlAttribute]
        public string GroupName { get; set; }

        [XmlAttribute]
        public decimal Min { get; set; }

        [XmlAttribute]
        public decimal Max { get; set; }

        private double _increment;

        [XmlAttribute]
        public double Increment
        {
            get
            {
                // Any magnitude under 1e-12, including an unset 0, reads as 1, while 0.25 reads as
                // 0.25 and -0.5 as -0.5. XmlSerializer writes through this getter, so a stored 0
                // is written out as 1.
                if (Math.Abs(_increment) < 1e-12)
                    return 1;
                return _increment;
            }
            set
            {
                // Stores through the Model base class's SetProperty, unlike the plain
                // auto-properties around it.
                SetProperty(ref _increment, value);
            }
        }

        [XmlAttribute]
        public string Action { get; set; }

        [XmlAttribute]
        public string ActionParameter { get; set; }

        /// <summary>
        /// Ids of the parameters that bound this value; IoItem fills them for its high and low
        /// level controls.
        /// </summary>
        [XmlAttribute]
        public int MinId { get; set; }

        [XmlAttribute]
        public int MaxId { get; set; }

        [XmlAttribute]
        public string Default { get; set; }

        [XmlAttribute, DefaultValue(DefaultFontSize)]
        public string FontSize { get; set; }

        [XmlAttribute, DefaultValue(DefaultTextMaxLength)]
        public int TextMaxLength { get; set; }

        [XmlAttribute, DefaultValue(DefaultTextMinLength)]
        public int TextMinLength { get; set; }

        [XmlAttribute]
        public bool Optional { get; set; }

        private TextWrapping _textWrap;

        [XmlAttribute]
        public TextWrapping TextWrap
        {
            get
            {
                // An enum value of 0, including an unset field, reads as NoWrap. XmlSerializer
                // writes through this getter, so a stored 0 is written back as NoWrap.
                if (_textWrap == 0)
                    return TextWrapping.NoWrap;
                return _textWrap;
            }
            set
            {
                _textWrap = value;
            }
        }

        [XmlAttribute]
        public Orientation Orientation { get; set; }

        [XmlAttribute]
        public string Units { get; set; }

        [XmlElement]
        public CollectionConfiguration CollectionConfiguration
        {
            get => _collectionConfiguration;
            set
            {
                // Always overwrites ParameterType with the collection's CollectionType. This
                // includes a value already read from a ParameterType attribute, because
                // XmlSerializer reads attributes before child elements.
                _collectionConfiguration = value;
                if (value != null)
                {
                    ParameterType = value.CollectionType;
                }
            }
        }

        [XmlElement]
        public ListConfiguration ListConfiguration
        {
            get => _listConfiguration;
            set
            {
                _listConfiguration = value;
                // Fills ParameterType only while it is still empty. With both configurations
                // present, a non-empty CollectionType ends up in ParameterType in either element
                // order. If the list comes first, its type is later overwritten; if it comes
                // second, the type already set is kept.
                if (value != null && string.IsNullOrEmpty(ParameterType))
                {
                    ParameterType = value.ListType;
                }
            }
        }

        /// <summary>
        /// The element name selects the concrete subclass, so a NumberInput element becomes a
        /// NumberInput in this list. Children can nest further through their own NestedControls.
        /// AutoScan is mapped here but not in TableControlColumn.UiControls.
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
            XmlElement(ElementName = "Empty", Type = typeof(Empty)),
            XmlElement(ElementName = "AutoScan", Type = typeof(AutoScan)),
        ]
        public ObservableCollection<UiControl> NestedControls { get; set; }

        /// <summary>
        /// A single Table element, kept apart from NestedControls, where a TableControl appears
        /// under the element name TableControl instead.
        /// </summary>
        [XmlElement(ElementName = "Table")]
        public TableControl NestedTable { get; set; }

        [XmlAttribute]
        public ControlType ControlType { get; set; }

        [XmlAttribute]
        public string Validate { get; set; }

        [XmlAttribute]
        public bool Disabled { get; set; }

        [XmlAttribute]
        public bool ReadOnly { get; set; }

        [XmlAttribute]
        public string TextMask { get; set; }

        [XmlAttribute]
        public string Converter { get; set; }

        [XmlAttribute]
        public string Path { get; set; }

        [XmlAttribute]
        public bool AllowDelete { get; set; }

        [XmlAttribute]
        public TransferType TransferType { get; set; }

        [XmlAttribute]
        public int Connection { get; set; }

        [XmlAttribute]
        public string Service { get; set; }

        [XmlAttribute]
        public string Characteristic { get; set; }

        [XmlAttribute]
        public int VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string VisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string InvisibilityDependOnValues { get; set; }
        [XmlAttribute]
        public string EnableOnValues { get; set; }
        [XmlAttribute]
        public string DisableOnValues { get; set; }
        /// <summary>
        /// IoItem.OperandUiControl reads this as the first argument of its id calculation, with 0
        /// counted as 1.
        /// </summary>
        [XmlAttribute]
        public int Offset { get; set; }

        [XmlAttribute]
        public string CustomIoItemName { get; set; }


        [XmlAttribute]
        public string WikiUrl { get; set; }


        /// <summary>
        /// Calculator, Button and Slider are single child elements, separate from the
        /// EcoCalculator, CustomButton and RangeSlider entries in NestedControls.
        /// </summary>
        [XmlElement]
        public CalculatorModel Calculator { get; set; }

        [XmlElement]
        public ButtonModel Button { get; set; }

        [XmlAttribute]
        public string VisibilityDependOn { get; set; }

        [XmlElement]
        public RangeSliderModel Slider { get; set; }

        #region Backing Fields

        private ListConfiguration _listConfiguration;

        private CollectionConfiguration _collectionConfiguration;

        #endregion
    }
}
