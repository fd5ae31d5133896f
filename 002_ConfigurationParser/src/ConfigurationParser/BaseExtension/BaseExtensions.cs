/*
 * Holds all Software child elements in document order as one flat list, with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.BaseExtension
{
    #region class BaseExtensions

    public class BaseExtensions
    {
        [XmlElement("Software")]
        public List<Software> Softwares { get; set; }
    }
    #endregion
}
