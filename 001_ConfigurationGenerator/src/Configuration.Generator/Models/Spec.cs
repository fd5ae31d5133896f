/*
 * One spec entry with its item lists, written to XML with Id and PatchNo attributes; PatchNo stays
 * 0 when the builder does not set it.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Configuration.Generator.Models
{
    public class Spec : ItemHolder
    {
        public Spec(XElement element, List<XElement> addItems, List<XElement> removeItems, List<XElement> modifyItems)
            : base(element, addItems, removeItems, modifyItems)
        {
        }

        public Spec()
        {
        }

        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public int PatchNo { get; set; }
    }
}
