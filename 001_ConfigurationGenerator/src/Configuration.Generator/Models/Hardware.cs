/*
 * Model of one hardware entry under a software version, serializable with XmlSerializer.
 * FullVersion keeps the raw pattern as the Version attribute, while the serializer ignores the
 * expanded Versions list and the parent link.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Configuration.Generator.Models
{
    public class Hardware : ItemHolder, IHardware
    {
        public Hardware(XElement element, List<XElement> addItems, List<XElement> removeItems,
            List<XElement> modifyItems) : base(element, addItems, removeItems, modifyItems)
        {
        }

        public Hardware()
        {
        }

        [XmlAttribute(AttributeName = "Version")]
        public string FullVersion { get; set; }

        [XmlIgnore]
        public IEnumerable<string> Versions { get; set; }

        [XmlElement(ElementName = "Spec")]
        public List<Spec> Specs { get; set; }

        [XmlElement(ElementName = "Exp")]
        public List<Spec> Exp { get; set; }

        [XmlAttribute]
        public string Extends { get; set; }

        [XmlIgnore]
        public bool HasExtends => Extends != null;

        [XmlIgnore]
        public Software ParentSoftware { get; set; }

        public bool TryGetSpec(int id, out Spec spec)
        {
            // Returns the first spec with the given id; Specs must be set, because FirstOrDefault
            // throws on a null list.
            spec = Specs.FirstOrDefault(s => s.Id == id);
            return spec != null;
        }
    }
}
