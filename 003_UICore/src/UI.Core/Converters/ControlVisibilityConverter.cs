using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UI.Core.Converters
{
    /// <summary>
    /// Shows the target while the parameter's value is one of the listed values (the converter parameter).
    /// </summary>
    public class ControlVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            ValueList.Contains(parameter, value) ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value, targetType, parameter, culture);
    }
}
