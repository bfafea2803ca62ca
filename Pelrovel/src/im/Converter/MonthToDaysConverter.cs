/*
 * Builds the list of day numbers for a month given as year and month strings, for use in a
 * multi-binding. The result is always a new list, left empty whenever either input cannot be used.
 * Converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Pelrovel.im.Converter
{
    public class MonthToDaysConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<string> days = new List<string>();

            // Values are read by position, year first and month second; a value that is not a
            // string becomes null and yields the empty list.
            string y = values[0] as string;
            string m = values[1] as string;

            int month;
            int year;

            if (!string.IsNullOrEmpty(y) && !string.IsNullOrEmpty(m) && int.TryParse(m, out month) && int.TryParse(y, out year))
            {
                int n = DateTime.DaysInMonth(year, month);
                for (int i = 1; i <= n; i++)
                {
                    days.Add(string.Format("{0:D2}", i));
                }
            }
            return days;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
