/*
 * Holds the XML attributes that describe a list parameter: its name and type, id range, column
 * layout, text length limits, numeric bounds, validation, mask, default and image.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public sealed class ListConfiguration
    {
        private const int DefaultItemsInColumn = 10;
        
        private const int DefaultTextMaxLength = 160;
        /// <summary>
        /// These defaults match the DefaultValue attributes below. XmlSerializer leaves an absent
        /// attribute untouched on read and omits an attribute equal to its DefaultValue on write,
        /// so 10 items per column round-trips without ItemsInColumn ever being written.
        /// </summary>
        public ListConfiguration()
        {
            ItemsInColumn = DefaultItemsInColumn;
            TextMaxLength = DefaultTextMaxLength;
            Min = double.MinValue;
            Max = double.MaxValue;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ListType { get; set; }

        [XmlAttribute]
        public int StartId { get; set; }

        [XmlAttribute]
        public int NumberOfItems { get; set; }

        [DefaultValue(DefaultItemsInColumn)]
        [XmlAttribute]
        public int ItemsInColumn { get; set; }

        [XmlAttribute]
        [DefaultValue(DefaultTextMaxLength)]
        public int TextMaxLength { get; set; }

        [XmlAttribute]
        public int TextMinLength { get; set; }

        /// <summary>
        /// Min and Max default to the full double range, so the list has no bound unless the XML
        /// narrows it.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(double.MinValue)]
        public double Min { get; set; }

        [XmlAttribute]
        [DefaultValue(double.MaxValue)]
        public double Max { get; set; }

        [XmlAttribute]
        public string Validate { get; set; }

        [XmlAttribute]
        public string Mask { get; set; }
        
        [XmlAttribute]
        public string Default { get; set; }

        [XmlAttribute]
        public string Image { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsReadOnly { get; set; }
    }
}
