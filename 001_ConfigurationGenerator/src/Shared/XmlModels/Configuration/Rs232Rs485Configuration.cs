/*
 * Gives its own XML root type while adding nothing to ViewConfigurationBase.
 */
using System.Xml.Serialization;

namespace Configuration.Generator.Shared.XmlModels
{
    [XmlRoot]
    public class Rs232Rs485Configuration : ViewConfigurationBase
    {
    }
}
