/*
 * Width values for one control Uid, read from localization XML and returned by
 * XmlLanguageDictionary for width, minwidth or maxwidth requests.
 */
using System.Xml.Serialization;

namespace UI.Core.Localization
{
    [XmlRoot]
    public class Control
    {
        [XmlAttribute]
        public string Uid { get; set; }

        [XmlAttribute]
        public string Width { get; set; }

        [XmlAttribute]
        public int MinWidth { get; set; }

        [XmlAttribute]
        public int MaxWidth { get; set; }
    }
}
