/*
 * Formats dates and times for display in the user's settings: DateFormat is the date pattern made
 * from the account's date format by GetDateRightFormat, TimeFormat is 12 or 24 (hour clock).
 * Short forms leave the year out. Patterns are applied with the invariant culture, so the
 * separators shown are the ones in the pattern.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Pelrovel.im.Application.DateHelper
{
    public static class DateTimeFormater
    {
        public static readonly string DefaultDateFormat = "yyyy-MM-dd";

        public static string DateFormat { get; set; } = DefaultDateFormat;
        public static int TimeFormat { get; set; } = 24;

        /// <summary>
        /// Turns the account's date format (year and day letters may be upper case, as in
        /// "YYYY-MM-DD") into a .NET pattern; an empty value gives the default.
        /// </summary>
        public static string GetDateRightFormat(string format)
        {
            if (string.IsNullOrWhiteSpace(format))
            {
                return DefaultDateFormat;
            }
            return format.Trim().Replace('Y', 'y').Replace('D', 'd');
        }

        public static string ToDateString(DateTime dt)
        {
            return dt.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The date without the year: "yyyy-MM-dd" gives "MM-dd", "dd/MM/yyyy" gives "dd/MM".
        /// </summary>
        public static string ToShortDateString(DateTime dt)
        {
            return dt.ToString(ShortDateFormat(), CultureInfo.InvariantCulture);
        }

        public static string ToTimeString(DateTime dt)
        {
            return dt.ToString(TimeFormat == 12 ? "h:mm tt" : "HH:mm", CultureInfo.InvariantCulture);
        }

        public static string ToDateTimeString(DateTime dt)
        {
            return string.Format("{0} {1}", ToDateString(dt), ToTimeString(dt));
        }

        public static string ToShortDateTimeString(DateTime dt)
        {
            return string.Format("{0} {1}", ToShortDateString(dt), ToTimeString(dt));
        }

        private static string ShortDateFormat()
        {
            string format = Regex.Replace(DateFormat, @"^y+[^a-zA-Z]*|[^a-zA-Z]*y+$", string.Empty);
            return Regex.Replace(format, @"y+[^a-zA-Z]*", string.Empty);
        }
    }
}
