/*
 * Converts between four fixed English result strings and their display symbols or labels, matching
 * the value's ToString text exactly. Any other text maps to an empty string in either direction.
 * So ConvertBack of an unknown label yields an empty string rather than leaving the source
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class CommentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value.ToString())
            {
                case "Good": return "○";
                case "Warning": return "△";
                case "NG": return "×";
                case "Line detection failed": return "測定不能";
                default: return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value.ToString())
            {
                case "○": return "Good";
                case "△": return "Warning";
                case "×": return "NG";
                case "測定不能": return "Line detection failed";
                default: return string.Empty;
            }
        }
    }
}
