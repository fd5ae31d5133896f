using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using UI.Core.Factory;

namespace UI.Core.Converters
{
    /// <summary>
    /// Shows the target while the expression (the converter parameter) holds, e.g. "100:1,2 AND 101:0 OR 102:3-5":
    /// each term is a parameter id and its listed values, read from the property vault; AND binds before OR.
    /// </summary>
    public class ValueControlVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var expression = string.Format(CultureInfo.InvariantCulture, "{0}", parameter).Replace(" ", "");
            var visible = expression.Split(new[] { "OR" }, StringSplitOptions.None)
                .Any(group => group.Split(new[] { "AND" }, StringSplitOptions.None).All(TermHolds));

            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            Convert(value, targetType, parameter, culture);

        private static bool TermHolds(string term)
        {
            var parts = term.Split(new[] { ':' }, 2);
            if (parts.Length < 2 || !int.TryParse(parts[0], out var id))
            {
                return false;
            }

            var property = PropertyVault.Default.GetProperty(id);
            return property.IsSuccess && ValueList.Contains(parts[1], property.Value.GetValue());
        }
    }
}
