/*
 * Colors an item by its to-delete flag: true gives a gray brush and anything else gives white.
 * ConvertBack returns true only for a value equal to Brushes.Gray, and null for a null value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class IsToDeleteToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Brushes.Gray : Brushes.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.Equals(Brushes.Gray);
        }
    }
}
