/*
 * Maps a bool to Visibility and back, and the parameter string "Reverse" inverts both directions.
 * Input that is not a bool yields Collapsed, and a value that is not a Visibility converts back to
 * false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ralvinia.Resources.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // true -> Visible
            var visibility = value as bool?;
            // Null or non-bool input, such as a null binding source, hides the element.
            if (!visibility.HasValue) return Visibility.Collapsed;

            var controlParam = parameter as string;
            // The match is exact and case-sensitive, so "reverse" is treated the same as no
            // parameter.
            if (controlParam != null && controlParam.Equals("Reverse"))
            {
                if (visibility.Value) return Visibility.Collapsed;
                return Visibility.Visible;
            }

            if (visibility.Value) return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visible -> true
            var visibility = value as Visibility?;
            if (!visibility.HasValue) return false;

            var controlParam = parameter as string;
            if (controlParam != null && controlParam.Equals("Reverse"))
            {
                if (visibility.Value == Visibility.Collapsed) return true;
                return false;
            }
            
            // Only Collapsed maps to false, so Hidden converts back as visible: it gives true, or
            // false with "Reverse".
            if (visibility.Value == Visibility.Collapsed) return false;
            return true;
        }

        #endregion
    }
}
