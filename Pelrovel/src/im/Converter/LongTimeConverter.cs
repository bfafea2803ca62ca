/*
 * A WPF binding converter between a long time value and a DateTime, with DateUtils doing the
 * conversion in both directions.
 */
using System;
using System.Globalization;
using Pelrovel.DataAccess.Util;

namespace Pelrovel.im.Converter
{
    public class LongTimeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed long; an int or null throws.
            var time = (long)value;
            return DateUtils.ConvertToDateTime(time);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime dateTime;
            if (DateTime.TryParse(value.ToString(), out dateTime))
            {
                return DateUtils.TotalMilliseconds(dateTime);
            }
            // Unparseable text returns UnsetValue, so the binding leaves the source value
            // unchanged.
            return System.Windows.DependencyProperty.UnsetValue;
        } 
    }
}
