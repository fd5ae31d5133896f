using System;
using System.Globalization;
using System.Windows.Data;

namespace UI.Core.Converters
{
    /// <summary>
    /// Disables the target unless the parameter's value is one of the listed values (the converter parameter).
    /// </summary>
    public class EnableControlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            !ValueList.Contains(parameter, value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value, targetType, parameter, culture);
    }
}
