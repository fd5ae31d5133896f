/*
 * Reuses ViewConfiguration's shape so Bluetooth40 elements get their own type.
 */
namespace ConfigurationParser.Base
{
    public class Bluetooth40 : ViewConfiguration
    {
    }
}
