/*
 * Wraps an XElement so it can be carried around as one object; ToString returns the element's XML
 * text, and XmlSerializer skips it.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Configuration.Generator.Models
{
    public class ConfigurationElement
    {
        public ConfigurationElement(XElement element)
        {
            Element = element;
        }

        [XmlIgnore]
        public XElement Element { get; }

        public override string ToString() => Element.ToString();
    }
}
