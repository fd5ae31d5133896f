/*
 * Base for models that carry Add, Remove and Modify item lists; XmlSerializer writes each list as
 * a wrapper element with that name.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Configuration.Generator.Models
{
    public abstract class ItemHolder : ConfigurationElement
    {
        protected ItemHolder(XElement element, List<XElement> addItems, List<XElement> removeItems,
            List<XElement> modifyItems) : base(element)
        {
            AddItems = addItems;
            RemoveItems = removeItems;
            ModifyItems = modifyItems;
        }

        /// <summary>
        /// Starts with three empty lists so the get-only properties are never null, whereas the
        /// element-taking constructor stores whatever lists it is given.
        /// </summary>
        protected ItemHolder() : base(null)
        {
            AddItems = new List<XElement>();
            RemoveItems = new List<XElement>();
            ModifyItems = new List<XElement>();
        }

        [XmlArray("Remove")]
        [XmlArrayItem]
        public List<XElement> RemoveItems { get; }

        [XmlArray("Add")]
        [XmlArrayItem]
        public List<XElement> AddItems { get; }

        [XmlArray("Modify")]
        [XmlArrayItem]
        public List<XElement> ModifyItems { get; }
    }
}
