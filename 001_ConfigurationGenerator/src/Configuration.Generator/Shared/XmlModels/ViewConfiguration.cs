/*
 * XML shape of a view: a named, visible, oriented container of UI controls, with rules that show,
 * hide, enable or disable it according to another control's values. The attribute list on
 * UiControls maps each element name to a UiControl subclass, and every instance gets a
 * process-wide Id.
 */
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;
using Configuration.Generator.Enums;
using Configuration.Generator.Shared.XmlModels.Calculators.EcoDrivingCalculator;
using Configuration.Generator.Shared.XmlModels.Presets;
using Configuration.Generator.Shared.XmlModels.RangeSlider;
using Configuration.Generator.Shared.XmlModels.UiControls;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public sealed class ViewConfiguration : ViewConfigurationBase
    {
    }

    public abstract class ViewConfigurationBase : IVisibilityConfiguration
    {
        /// <summary>
        /// Starts with an empty control list and vertical orientation, and these values hold when
        /// the XML omits them.
        /// </summary>
        protected ViewConfigurationBase()
        {
            UiControls = new List<UiControl>();
            // Interlocked keeps the counter correct across threads; since it starts at -1, the
            // first instance gets 0, the next 1, and so on.
            Id = Interlocked.Increment(ref _id);
            Orientation = Orientation.Vertical;
        }

        /// <summary>
        /// The Id is not serialised, so a new one is assigned on each deserialisation rather than
        /// read from XML.
        /// </summary>
        [XmlIgnore]
        public int Id { get; }

        [XmlAttribute]
        public string? Name { get; set; }

        [XmlAttribute]
        public bool Visible { get; set; } = true;

        [XmlAttribute]
        public Orientation Orientation { get; set; }

        /// <summary>
        /// The element name picks the concrete type: for example, an EcoCalculator element becomes
        /// a CalculatorModel and a RangeSlider element becomes a RangeSliderModel. A new control
        /// type needs its own entry here.
        /// </summary>
        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Collection", typeof(Collection))]
        [XmlElement("GroupBox", typeof(GroupBox))]
        [XmlElement("PrioritySwitch", typeof(PrioritySwitch))]
        [XmlElement("TableLabel", typeof(TableLabel))]
        [XmlElement("CustomIoTable", typeof(CustomIoTable))]
        [XmlElement("FileTransfer", typeof(FileTransfer))]
        [XmlElement("Group", typeof(Group))]
        [XmlElement("TextBoxMasked", typeof(TextBoxMasked))]
        [XmlElement("BitMask", typeof(BitMask))]
        [XmlElement("DropDownList", typeof(DropDownList))]
        [XmlElement("List", typeof(List))]
        [XmlElement("Lls", typeof(Lls))]
        [XmlElement("NumberInput", typeof(NumberInput))]
        [XmlElement("Mac", typeof(Mac))]
        [XmlElement("Pin", typeof(Pin))]
        [XmlElement("TextBox", typeof(TextBox))]
        [XmlElement("TabGroup", typeof(TabGroup))]
        [XmlElement("TableControl", typeof(TableControl))]
        [XmlElement("EcoCalculator", typeof(CalculatorModel))]
        [XmlElement("CustomButton", typeof(ButtonModel))]
        [XmlElement("RangeSlider", typeof(RangeSliderModel))]
        [XmlElement("Empty", typeof(Empty))]
        [XmlElement("AutoScan", typeof(AutoScan))]
        public List<UiControl>? UiControls { get; set; }

        [XmlAttribute]
        public int VisibilityDependOnId { get; set; }

        [XmlAttribute]
        public string? VisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string? InvisibilityDependOnValues { get; set; }

        [XmlAttribute]
        public string? EnableOnValues { get; set; }

        [XmlAttribute]
        public string? DisableOnValues { get; set; }

        [XmlAttribute]
        public string? VisibilityDependOn { get; set; }

        /// <summary>
        /// MemberwiseClone copies fields only, so the copy shares the same UiControls list and
        /// keeps the same Id.
        /// </summary>
        public object ShallowCopy()
        {
            return MemberwiseClone();
        }

        private static int _id = -1;
    }
}
