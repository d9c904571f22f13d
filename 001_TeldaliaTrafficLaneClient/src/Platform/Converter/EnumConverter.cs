/*
 * Lets a boolean control, such as a radio button, select the enum member named by the converter
 * parameter. Convert is true when the bound value equals that member. ConvertBack returns the
 * member only for true and DependencyProperty.UnsetValue otherwise, so unchecking a control leaves
 * the source as it was.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Teldalia.TrafficLane.Checker.Model.Enum;
using Teldalia.TrafficLane.Client.Platform.Converter.Enum;

namespace Teldalia.TrafficLane.Client.Platform.Converter
{
    public class EnumConverter<T> : IValueConverter where T : struct
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = TryConvertParameter(parameter);
            return val.HasValue && val.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var bValue = value as bool?;
            var setValue = TryConvertParameter(parameter);
            return bValue == true && setValue != null ? setValue : DependencyProperty.UnsetValue;
        }

        private T? TryConvertParameter(object parameter)
        {
            // Parsing is case-sensitive. A null or non-string parameter, or one that names no
            // member, gives null, which makes Convert false and ConvertBack unset.
            if (!System.Enum.TryParse(parameter as string, out T member))
            {
                return null;
            }

            return member;
        }
    }
}
