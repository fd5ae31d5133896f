/*
 * XML root model of a base extensions file, holding its Software elements in a list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot("BaseExtensions")]
    public sealed class BaseExtensions
    {
        [XmlElement("Software")]
        public List<Software> Softwares { get; set; } = new List<Software>();
    }
}
