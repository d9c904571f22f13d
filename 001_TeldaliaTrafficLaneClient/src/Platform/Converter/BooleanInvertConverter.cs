/*
 * Negates booleans in both directions. Anything that is not a boolean true, including null or a
 * value of another type, converts to true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class BooleanInvertConverter : IValueConverter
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
