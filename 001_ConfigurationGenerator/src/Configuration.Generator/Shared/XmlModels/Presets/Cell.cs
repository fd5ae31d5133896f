/*
 * One preset grid cell, given by integer Row and Column attributes with a string Value.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels.Presets
{
    public class Cell
    {
        [XmlAttribute]
        public int Row { get; set; }

        [XmlAttribute]
        public int Column { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
