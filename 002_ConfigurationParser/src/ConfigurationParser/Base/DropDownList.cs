/*
 * Empty UiControl subclass; DropDownList elements deserialize to this type.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class DropDownList : UiControl
    {
    }
}
