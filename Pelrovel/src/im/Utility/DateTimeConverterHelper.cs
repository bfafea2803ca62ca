/*
 * Formats stored long timestamps for display, returning "/" when the value is 0 (unset).
 */
using System;
using Pelrovel.DataAccess.Util;

namespace Pelrovel.im.Utility
{
    internal static class DateTimeConverterHelper
    {
        public static string ConvertLongTimeToString(long time)
        {
            if (time == 0L)
            {
                return "/";
            }
            DateTime date = DateUtils.ConvertToDateTime(time);
            // Dates in the current year use the shorter date format and drop the time of day;
            // dates in other years use the full date format.
            if (date.Year == DateTime.Now.Year)
            {
                return Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(date.Date);
            }
            return Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(date.Date);
        }

        public static string ConvertLongTimeToLongString(long time)
        {
            if (time == 0L)
            {
                return "/";
            }
            DateTime date = DateUtils.ConvertToDateTime(time);
            // Keeps the time of day, unlike ConvertLongTimeToString.
            return Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(date);
        }
    }
}
