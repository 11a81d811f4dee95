using System;
using System.Linq;

namespace CountDownWP7.Converters
{
    /// <summary>
    /// Names a clock type number for the clock picker: 0 CubicFlip, 1 RotateFlip, 2 DigitFlip, 3 the
    /// live tile face.
    /// </summary>
    public partial class ClockTypeConverter
    {
        private static readonly string[] Names = { "cubic flip", "rotate flip", "digit flip", "live tile" };

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return Names.ElementAtOrDefault(System.Convert.ToInt32(value));
        }
    }
}
