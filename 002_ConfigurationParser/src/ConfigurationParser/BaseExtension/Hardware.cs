/*
 * Maps a hardware element: Version and Extends attributes, the inherited Remove, Add and Modify
 * children, and two separate lists whose items are read as Spec objects, one from Spec elements
 * and one from Exp elements.
 */
using System;
using System.Collections.Generic;
using NLog;
using System.Xml.Serialization;
namespace ConfigurationParser.BaseExtension
{
    #region class Hardware

    public class Hardware : BaseItems
    {
        [XmlAttribute]
        public String Version { get; set; }

        [XmlAttribute]
        public String Extends { get; set; }
        
        [XmlElement("Spec")]
        public List<Spec> Specs { get; set; }

        [XmlElement("Exp")]
        public List<Spec> Exp { get; set; }
    }
    #endregion
}
