/*
 * Empty GroupBox subclass, so Group elements reuse GroupBox's full content model.
 */
using System.Xml.Serialization;

namespace ConfigurationParser.Base
{
    public class Group : GroupBox
    {
    }
}
