using System;
using System.Globalization;
using System.Windows.Data;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is a base-2 exponent: 1 shows as "x2.00", 0 as "x1.00" and -1 as "x0.50".
            var scale = System.Convert.ToDouble(value);
            scale = Math.Pow(2, scale);
            return scale.ToString("x#0.00");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The leading 'x' from Convert is dropped. Text that does not parse becomes 0, and
            // log2 of 0 is negative infinity.
            var scaleValue = double.TryParse(value.ToString().TrimStart('x'), out var tempValue) ? tempValue : 0;
            return Math.Log(scaleValue, 2);
        }
    }
}
