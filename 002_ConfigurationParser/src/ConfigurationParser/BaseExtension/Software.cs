/*
 * Maps a software element with version, diff, minimum-configurator and title attributes and its
 * inherited Remove, Add and Modify children. It also has one list in which Hardware and Spec
 * children stay interleaved in document order.
 */
using System;
using System.Collections.Generic;
using NLog;
using System.Xml.Serialization;
namespace ConfigurationParser.BaseExtension
{
    #region class Software

    public class Software : BaseItems
    {          
        [XmlAttribute]
        public String Version { get; set; }

        [XmlAttribute]
        public String DiffFor { get; set; }

        [XmlAttribute]
        public String MinimumConfigurator { get; set; }

        [XmlAttribute]
        public String Title { get; set; }
        
        [XmlElement("Hardware", typeof(Hardware))]
        [XmlElement("Spec", typeof(Spec))]
        public List<BaseItems> BaseItems { get; set; }
    }
    #endregion
}
