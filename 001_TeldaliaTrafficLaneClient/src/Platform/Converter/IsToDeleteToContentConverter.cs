/*
 * Chooses the button label from a to-delete flag: true gives one label and anything else gives the
 * other. ConvertBack is true only for the first label.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class IsToDeleteToContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? "復元" : "削除";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == "復元";
        }
    }
}
