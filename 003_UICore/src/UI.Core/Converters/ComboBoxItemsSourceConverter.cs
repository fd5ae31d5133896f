using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using UI.Core.Factory.DynamicProperties;

namespace UI.Core.Converters
{
    /// <summary>
    /// Turns the values of a list (e.g. the predefined phone numbers) into combo box options:
    /// each filled entry becomes an option whose value is its 1-based position in the list.
    /// </summary>
    public class ComboBoxItemsSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<DynamicPropertyBase> values))
            {
                return Binding.DoNothing;
            }

            return new ObservableCollection<SelectableDynamicPropertyBase<int>>(values
                .Select((property, index) => new { Text = property.GetValue()?.ToString(), Property = property, Position = index + 1 })
                .Where(x => !string.IsNullOrEmpty(x.Text))
                .Select(x => new SelectableDynamicPropertyBase<int>(x.Text)
                {
                    Key = x.Property.Id.ToString(CultureInfo.InvariantCulture),
                    Value = x.Position
                }));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
