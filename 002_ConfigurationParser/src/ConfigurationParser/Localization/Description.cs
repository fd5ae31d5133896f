/*
 * Empty Text subclass selected by the Description element name.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Localization
{
    public class Description : Text
    {
    }
}
