/*
 * Chooses between two settable brushes by a bool: true gives EnabledColor, while false, null or
 * any non-bool value gives DisabledColor. Conversion runs one way only, because ConvertBack
 * throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Ralvinia.Resources.Converters
{
    public class BoolToColorBrush : IValueConverter
    {
        /// <summary>
        /// Both brushes start as new SolidColorBrush objects, so Convert has a brush to return even
        /// when XAML sets neither property.
        /// </summary>
        public BoolToColorBrush()
        {
            EnabledColor = new System.Windows.Media.SolidColorBrush();
            DisabledColor = new System.Windows.Media.SolidColorBrush();
        }
        public System.Windows.Media.SolidColorBrush EnabledColor { get; set; }
        public System.Windows.Media.SolidColorBrush DisabledColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isEnable = value as bool?;
            if (!isEnable.HasValue) return DisabledColor;
            if (isEnable.Value)
            {
                return EnabledColor;
            }

            return DisabledColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
