/*
 * Each Item child becomes a Base.Item stored in a list typed as UiControl, so Item has to derive
 * from UiControl.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ConfigurationParser.BaseExtension
{
    #region class RemoveItems

    public class RemoveItems
    {
        [XmlElement("Item", typeof(Base.Item))]
        public List<Base.UiControl> Items { get; set; }
    }
    #endregion
}
