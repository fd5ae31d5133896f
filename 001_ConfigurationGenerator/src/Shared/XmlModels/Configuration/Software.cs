/*
 * Models a Software element with Version, Title and DiffFor attributes plus repeated Spec and
 * Hardware children. Hardwares starts as an empty list, while Specs stays null until a Spec
 * element is read.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot(ElementName = "Software")]
    public sealed class Software
    {
        public Software()
        {
            Hardwares = new List<Hardware>();
        }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute(AttributeName = "Title")]
        public string Title { get; set; }
        
        [XmlAttribute]
        public string DiffFor { get; set; }

        [XmlElement(ElementName = "Spec")]
        public List<Spec> Specs { get; set; }

        [XmlElement(ElementName = "Hardware")]
        public List<Hardware> Hardwares { get; set; }
    }
}
