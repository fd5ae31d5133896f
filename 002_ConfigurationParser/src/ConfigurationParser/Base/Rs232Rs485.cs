/*
 * Reuses ViewConfiguration's shape so Rs232Rs485 elements get their own type.
 */
namespace ConfigurationParser.Base
{
    public class Rs232Rs485 : ViewConfiguration
    {
    }
}
