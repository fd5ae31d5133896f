/*
 * Root of a localization XML file; repeated Control and Parameter elements sit directly under it,
 * and the constructor creates both lists so a file lacking either yields an empty list.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace UI.Core.Localization
{
    [XmlRoot]
    public class LocalizationRoot
    {
        public LocalizationRoot()
        {
            Parameters = new ObservableCollection<Parameter>();
            Controls = new ObservableCollection<Control>();
        }

        [XmlElement(ElementName = "Control")]
        public ObservableCollection<Control> Controls { get; set; }

        [XmlElement(ElementName = "Parameter")]
        public ObservableCollection<Parameter> Parameters { get; set; }
    }
}
