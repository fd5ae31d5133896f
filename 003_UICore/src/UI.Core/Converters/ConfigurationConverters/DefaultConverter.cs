namespace UI.Core.Converters.ConfigurationConverters
{
    /// <summary>
    /// Hands values between the device and the view unchanged.
    /// </summary>
    public class DefaultConverter : IConfigurationConverter
    {
        public object ConvertTo(object value) => value;

        public object ConvertBack(object value) => value;
    }
}
