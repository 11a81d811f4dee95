/*
 * Value converter for bindings whose conversion back to the source always throws
 * NotSupportedException, so it suits one-way bindings only.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace CountDownWP7.Converters
{
    public partial class ClockTypeConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
