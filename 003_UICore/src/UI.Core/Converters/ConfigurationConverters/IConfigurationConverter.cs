/*
 * Two-way value conversion between untyped objects, one method per direction.
 */
namespace UI.Core.Converters.ConfigurationConverters
{
    public interface IConfigurationConverter
    {
        object ConvertTo(object value);

        object ConvertBack(object value);
    }
}
