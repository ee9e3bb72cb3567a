using System;
using System.Globalization;
using System.Windows.Data;

namespace GarteMex.Converters
{
    /// <summary>
    /// Turns a bool into its negation, so that the record view models' *ReadOnly flags can drive
    /// IsEnabled.
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
