/*
 * Empty common base that lets the mixed item lists hold each element type.
 */
namespace ConfigurationParser.Base
{
    public class MasterItem
    {
    }
}
