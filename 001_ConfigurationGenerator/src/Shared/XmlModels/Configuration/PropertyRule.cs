/*
 * Maps a rule element to objects. Its ForParameterId, WhenValue, Condition and Message attributes
 * sit beside YesAction and NoAction children, and repeated If elements are read as RuleDependence
 * items, each with its own actions.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public class PropertyRule
    {
        /// <summary>
        /// The XML names differ from the property names: ForParameterId fills ParameterId and
        /// WhenValue fills Value.
        /// </summary>
        [XmlAttribute(AttributeName = "ForParameterId")]
        public int ParameterId { get; set; }

        [XmlAttribute(AttributeName = "WhenValue")]
        public string Value { get; set; }

        [XmlAttribute(AttributeName = "Condition")]
        public string Condition { get; set; }

        [XmlAttribute(AttributeName = "Message")]
        public string Message { get; set; }

        [XmlElement(ElementName = "YesAction")]
        public Action YesAction { get; set; }

        [XmlElement(ElementName = "NoAction")]
        public Action NoAction { get; set; }

        [XmlElement(ElementName = "If")]
        public List<RuleDependence> Dependencies { get; set; }
    }

    public class RuleDependence
    {
        [XmlAttribute(AttributeName = "ParameterId")]
        public int ParameterId { get; set; }

        [XmlAttribute(AttributeName = "ValueIs")]
        public string Value { get; set; }

        [XmlAttribute(AttributeName = "Message")]
        public string Message { get; set; }

        /// <summary>
        /// Read from a DoAction element, not YesAction as in PropertyRule.
        /// </summary>
        [XmlElement(ElementName = "DoAction")]
        public Action YesAction { get; set; }

        [XmlElement(ElementName = "NoAction")]
        public Action NoAction { get; set; }
    }

    /// <summary>
    /// Within this namespace the name Action refers to this class, not System.Action.
    /// </summary>
    public class Action
    {
        [XmlAttribute]
        public ActionType Type { get; set; }

        [XmlAttribute]
        public int ParameterId { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
