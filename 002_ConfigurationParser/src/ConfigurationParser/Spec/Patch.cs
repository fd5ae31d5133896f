/*
 * A patch with a No attribute plus optional Remove and Add child elements, each null when absent.
 */
using ConfigurationParser.BaseExtension;
using System.Xml.Serialization;

namespace ConfigurationParser.Spec
{
    public class Patch
    {
        [XmlAttribute]
        public string No { get; set; }
        public RemoveItems Remove { get; set; }
        public AddItems Add { get; set; }
    }
}
