using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UI.Core.Converters
{
    /// <summary>
    /// Hides the target while the parameter's value is one of the listed values (the converter parameter).
    /// </summary>
    public class ControlInvisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            ValueList.Contains(parameter, value) ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value, targetType, parameter, culture);
    }
}
