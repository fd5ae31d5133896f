/*
 * Range slider control with integer bounds and the ids of its three sliders. Invert stays true
 * when the attribute is absent, because the initializer runs before deserialisation.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.RangeSlider
{
    public class RangeSliderModel : UiControl
    {
        [XmlAttribute]
        public int MinValue { get; set; }

        [XmlAttribute]
        public int MaxValue { get; set; }

        [XmlAttribute]
        public int FirstSliderId { get; set; }

        [XmlAttribute]
        public int SecondSliderId { get; set; }

        [XmlAttribute]
        public int ThirdSliderId { get; set; }

        [XmlAttribute]
        public bool Invert { get; set; } = true;
    }
}
