/*
 * Localization document root: repeated Control and Parameter children, each gathered into its own
 * list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Localization
{
    public class LocalizationRoot
    {
        [XmlElement("Control")]
        public List<Control> Controls { get; set; }

        [XmlElement("Parameter")]
        public List<Parameter> Parameters { get; set; }
    }
}
