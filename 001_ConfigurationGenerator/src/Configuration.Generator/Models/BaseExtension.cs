/*
 * XML root named BaseExtensions that holds a list of Software entries, each read from and written
 * as a repeated Software element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Models
{
    [XmlRoot(ElementName = "BaseExtensions")]
    public class BaseExtension
    {
        public BaseExtension()
        {
        }

        public BaseExtension(List<Software> softwares)
        {
            Softwares = softwares;
        }

        [XmlElement(ElementName = "Software")]
        public List<Software> Softwares { get; set; }
    }
}
