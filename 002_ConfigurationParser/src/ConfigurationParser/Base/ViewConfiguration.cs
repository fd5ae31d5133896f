/*
 * Maps a view element, itself a MasterItem, with name, feature, id, visibility and orientation
 * attributes and a mixed child list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    #region class ViewConfiguration

    public class ViewConfiguration : MasterItem
    {
        [XmlAttribute]
        public String Name { get; set; }

        [XmlAttribute]
        public String Feature { get; set; }

        [XmlAttribute]
        public String Guid { get; set; }

        [XmlAttribute]
        public String VisibilityDependOn { get; set; }

        [XmlAttribute]
        public String Orientation { get; set; }
        
        /// <summary>
        /// Only UiControl, Placeholder and GroupBox child elements go into this list, and they keep
        /// their document order.
        /// </summary>
        [XmlElement("UiControl", typeof(UiControl))]
        [XmlElement("Placeholder", typeof(Placeholder))]
        [XmlElement("GroupBox", typeof(GroupBox))]
        public List<MasterItem> MasterItems { get; set; }
    }
    #endregion
}
