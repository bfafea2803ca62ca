/*
 * Turns a monthly-repeat ordinal into its localized word through App.Message, for display only,
 * since converting back is not supported.
 */
using System;
using System.Windows.Data;

namespace Pelrovel.im.Converter
{
    public class RepeatMonthlyString1Converter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;
            // This unboxing requires a boxed int; null or any other type throws here.
            int num = (int)value;
            switch (num)
            {
                case 1:
                    result = App.Message("First");
                    break;
                case 2:
                    result = App.Message("Second");
                    break;
                case 3:
                    result =  App.Message("Third");
                    break;
                case 4:
                    result = App.Message("Fourth");
                    break;
                // -1 selects the "The Last" message, while 4 selects "Fourth".
                case -1:
                    result = App.Message("The Last");
                    break;
                // Any other number, such as 0 or 5, falls back to the "First" message instead of
                // failing.
                default:
                    result = App.Message("First");
                    break;
            }
           
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
