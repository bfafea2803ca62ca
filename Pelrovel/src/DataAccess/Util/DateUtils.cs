/*
 * Turns the app's named task boxes and "start:end" day-offset strings into local date ranges, and
 * converts between DateTime and Unix milliseconds. Every range is built from StartOfToday, which
 * reads DateTime.Today, so results change when the local date changes. GetBoxStartAt always
 * returns midnight of a box's first day. GetBoxEndAt returns the last millisecond of a day for
 * some boxes and midnight of the last day for others. TotalMilliseconds and ConvertToDateTime both
 * count from the 1970 epoch field. DateTime.MinValue becomes 0 in one direction, and a count that
 * is out of range becomes MinValue in the other.
 */
using System;

namespace Pelrovel.DataAccess.Util
{
    public static class DateUtils
    {
        /// <summary>
        /// Box keys are matched with string.Equals, which is ordinal and case-sensitive, by
        /// GetBoxStartAt and GetBoxEndAt. Any other string is read as a "start:end" pair of day
        /// offsets.
        /// </summary>
        public static readonly string BOX_TODAY = "today";
        public static readonly string BOX_TOMORROW = "tomorrow";
        public static readonly string BOX_THIS_WEEK = "this_week";
        public static readonly string BOX_NEXT_WEEK = "next_week";
        public static readonly string BOX_THIS_WORKDAY = "this_workday";
        public static readonly string BOX_NEXT_WORKDAY = "next_workday";
        public static readonly string BOX_THIS_MONTH = "this_month";
        public static readonly string BOX_NEXT_MONTH = "next_month";
        /// <summary>
        /// The Unix epoch with Kind Unspecified. ToLocalTime treats it as UTC, and DateTime
        /// subtraction ignores Kind, so it works as the UTC origin in both conversions.
        /// </summary>
        private static DateTime UTC = new DateTime (1970, 1, 1, 0, 0, 0, 0);

        /// <summary>
        /// Current local time as milliseconds since the epoch, computed by TotalMilliseconds.
        /// </summary>
        public static long Now()
        {
            return TotalMilliseconds(DateTime.Now); 
        }

        /// <summary>
        /// Keeps year, month and day and drops the time of day. The new value always has Kind
        /// Unspecified, whatever the input's Kind was.
        /// </summary>
        public static DateTime GetYMD(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
        }

        /// <summary>
        /// 是否是今天
        /// </summary>
        public static bool IsToday(DateTime dt)
        {
            // Half-open range: midnight today is included and midnight tomorrow is not.
            return dt.CompareTo(StartOfToday()) >= 0
                && dt.CompareTo(StartOfTomorrow()) < 0;
        }
        /// <summary>
        /// 获取两个时间的天数差
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static int diffDay(DateTime x, DateTime y)
        {
            // Both values go through ToLocalTime before the time is dropped, so the result counts
            // calendar-day boundaries, not 24-hour spans. For example, x = 2 Mar 01:00 and y = 1
            // Mar 23:00 give 1, although they are only two hours apart. The result is negative
            // when x falls on an earlier day. Values of Kind Unspecified are treated as UTC by
            // ToLocalTime and shifted.
            TimeSpan ts = GetYMD(x.ToLocalTime()) - GetYMD(y.ToLocalTime());
            return ts.Days;
        }
        /// <summary>
        /// 是否是在之前
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="isAllday"></param>
        /// <returns></returns>
        public static bool Before(DateTime x ,DateTime y,bool isAllday)
        {
            // All-day items compare only calendar days, so two times on the same day are never
            // before each other. Timed items compare exact instants.
            if ((isAllday && diffDay(x, y) < 0) || (!isAllday && x.CompareTo(y) < 0) )
                return true;
            else
                return false;
        }

        public static bool IsTomorrow(DateTime dt)
        {
            return dt.CompareTo(StartOfTomorrow()) >= 0
                && dt.CompareTo(StartOfDayAfterTomorrow()) < 0;
        }

        public static bool AfterTomorrow(DateTime dt)
        {
            // True from midnight of the day after tomorrow onward, with no upper bound.
            return dt.CompareTo(StartOfDayAfterTomorrow()) >= 0;
        }

        public static bool AtSameWeek(DateTime dt)
        {
            // The week here is always Monday-based, whatever week start the box methods are given.
            DateTime startOfWeek = StartOfWeek(StartOfToday(), DayOfWeek.Monday);
            DateTime endOfWeek = EndOfWeek(StartOfToday(), DayOfWeek.Monday).AddDays(1);
            return dt.CompareTo(startOfWeek) >= 0
                 && dt.CompareTo(endOfWeek) < 0;
        }

        public static bool AtSameYear(DateTime dt)
        {
            if (StartOfToday().Year == dt.Year)
                return true;
            return false;
        }

        public static DateTime EndOfNextWeek(DateTime dt, DayOfWeek startOfWeek)
        {
            // Midnight of the last day of the following week, which is EndOfWeek plus seven days.
            return EndOfWeek(dt, startOfWeek).AddDays(7);
        }

        public static DateTime EndOfWeek(DateTime dt, DayOfWeek startOfWeek)
        {
            // Start of the week plus six days, at midnight. The value is the beginning of the
            // week's last day, not its final moment.
            return StartOfWeek(dt, startOfWeek).AddDays(6);
        }

        public static DateTime StartOfWeek(DateTime dt, DayOfWeek startOfWeek)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, and a negative difference wraps by
            // adding 7. With Monday as the start, Wednesday gives 3 - 1 = 2, so the result is two
            // days back. Sunday gives 0 - 1 = -1, which wraps to 6 and goes back to the previous
            // Monday.
            int diff = dt.DayOfWeek - startOfWeek;

            if (diff < 0)
                diff += 7;

            return dt.AddDays(-1 * diff).Date;
        }

        public static DateTime GetBoxStartAt(String date, DayOfWeek startOfWeek)
        {
            // Stays MinValue for an unknown key, or for an offset string that does not split into
            // exactly two parts.
            DateTime startAt = DateTime.MinValue;

            DateTime now = StartOfToday();
            if (BOX_TODAY.Equals(date))
            {
                startAt = StartOfToday();
            }
            else if (BOX_TOMORROW.Equals(date))
            {
                startAt = StartOfTomorrow();
            }
            else if (BOX_THIS_WEEK.Equals(date))
            {
                startAt = StartOfWeek(now, startOfWeek);
            }
            else if (BOX_NEXT_WEEK.Equals(date))
            {
                DateTime dt = StartOfWeek(now, startOfWeek);
                startAt = dt.AddDays(7);
            }
            else if (BOX_THIS_WORKDAY.Equals(date))
            {
                // Workday boxes always start on Monday, whatever startOfWeek is. The next workday
                // box starts on the following Monday.
                startAt = StartOfWeekday(now);
            }
            else if (BOX_NEXT_WORKDAY.Equals(date))
            {
                startAt = StartOfWeekday(now).AddDays(7);
            }
            else if (BOX_THIS_MONTH.Equals(date))
            {
                startAt = StartOfMonth(now);
            }
            else if (BOX_NEXT_MONTH.Equals(date))
            {
                startAt = StartOfNextMonth(now);
            }
            else
            {
                // 以 :隔离的数字，为距离当天多少天。
                string[] breaks = System.Text.RegularExpressions.Regex.Split(date, ":");
                // The part before the colon is a day offset from today. For example, "2:5" starts
                // at midnight two days from today and "-1:0" at midnight yesterday. "a:b:c" splits
                // into three parts and is ignored. int.Parse throws FormatException if the part is
                // not an integer.
                if (breaks.Length == 2)
                {
                    int days = int.Parse(breaks[0]);
                    startAt = StartOfToday();
                    startAt = startAt.AddDays(days);
                }
            }
            // Normalises the result to midnight. MinValue stays MinValue.
            return GetYMD(startAt);
        }

        private static DateTime StartOfWeekday(DateTime dt)
        {
            return StartOfWeek(dt, DayOfWeek.Monday);
        }

        public static DateTime StartOfNextMonth(DateTime dt)
        {
            return StartOfMonth(dt).AddMonths(1);
        }

        public static DateTime StartOfMonth(DateTime dt)
        {
            DateTime dtM = new DateTime(dt.Year, dt.Month, 1, 0, 0, 0, 0);
            return dtM.Date;
        }

        public static DateTime EndOfToday()
        {
            // One millisecond before tomorrow's midnight, which is 23:59:59.999 today.
            return StartOfTomorrow().AddMilliseconds(-1);
        }

        public static DateTime EndOfTomorrow()
        {
            return EndOfToday().AddDays(1);
        }

        public static DateTime EndOfWeekday(DateTime dt)
        {
            // Monday plus four days, which is midnight at the start of Friday.
            DateTime dtr = StartOfWeekday(dt).AddDays(4);
            return dtr;
        }

        public static DateTime EndOfMonth(DateTime dt)
        {
            // Last day of the month at midnight. For example, any day in February of a leap year
            // gives 29 Feb 00:00.
            DateTime ret= StartOfNextMonth(dt).AddDays(-1);
            return ret;
        }

        public static DateTime GetBoxEndAt(String date, DayOfWeek weekStart)
        {
            DateTime endAt = DateTime.MinValue;
            // Most boxes start from the last millisecond of today. The week, workday and month
            // helpers strip this back to midnight through StartOfWeek and StartOfMonth. So only
            // the today, tomorrow and offset boxes end at 23:59:59.999.
            DateTime end = EndOfToday();

            if (BOX_TODAY.Equals(date))
            {
                endAt = EndOfToday();
            }
            else if (BOX_TOMORROW.Equals(date))
            {
                endAt = EndOfTomorrow();
            }
            else if (BOX_THIS_WEEK.Equals(date))
            {
                endAt = EndOfWeek(end, weekStart);
            }
            else if (BOX_NEXT_WEEK.Equals(date))
            {
                DateTime dt = EndOfWeek(end, weekStart);
                endAt = dt.AddDays(7);
            }
            else if (BOX_THIS_WORKDAY.Equals(date))
            {
                endAt = EndOfWeekday(end);
            }
            else if (BOX_NEXT_WORKDAY.Equals(date))
            {
                DateTime dt = EndOfWeekday(end);
                endAt=dt.AddDays(7);
            }
            else if (BOX_THIS_MONTH.Equals(date))
            {
                endAt = EndOfMonth(end);
            }
            else if (BOX_NEXT_MONTH.Equals(date))
            {
                // StartOfNextMonth moves to the 1st of next month, and EndOfMonth of that date
                // gives the last day of next month at midnight.
                endAt = EndOfMonth(StartOfNextMonth(end));
            }
            else if (!string.IsNullOrWhiteSpace(date))
            {
                // 以 :隔离的数字，为距离当天多少天。
                string[] breaks = System.Text.RegularExpressions.Regex.Split(date, ":");
                if (breaks.Length == 2)
                {
                    // The part after the colon is added to the end of today, so "2:5" ends at
                    // 23:59:59.999 five days from now. A null or blank string skips this branch
                    // and returns MinValue.
                    int days = int.Parse(breaks[1]);
                    endAt = end.AddDays(days);
                }
            }
            return endAt;
        }

        public static DateTime StartOfDate(DateTime dt)
        {
            return dt.Date;
        }

        public static DateTime EndOfDate(DateTime dt)
        {
            DateTime dte = dt.Date;
            // The last millisecond of dt's calendar day.
            return dte.AddDays(1).AddMilliseconds(-1);
        }
        /// <summary>
        ///  将时间戳转为 DateTime
        /// </summary>
        /// <param name="milliseconds">Unix时间戳,毫秒</param>
        /// <returns></returns>
        public static DateTime ConvertToDateTime(long milliseconds)
        {
            DateTime time;
            try
            {
                // The epoch plus the offset is read as UTC and shifted to local time, so 0 gives 1
                // Jan 1970 00:00 UTC shown in local time. An offset that falls outside DateTime's
                // range throws ArgumentOutOfRangeException, and MinValue is returned instead.
                time = UTC.AddMilliseconds(milliseconds).ToLocalTime();
            }
            catch (ArgumentOutOfRangeException) 
            {
                time = DateTime.MinValue;
            }
            return time;
        }
        /// <summary>
        ///  将时间转为 毫秒级别 的Unix时间戳
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static long TotalMilliseconds(this DateTime dt)
        {
            // MinValue is returned as 0 rather than as a large negative count, so an unset date is
            // stored as 0.
            if (dt.CompareTo(DateTime.MinValue) == 0)
            {
                return 0;
            }
            else
            {
                // ToUniversalTime treats Local and Unspecified values as local time. The cast
                // truncates fractional milliseconds. For example, 1 Jan 1970 00:00:01 UTC gives
                // 1000.
                return (long)((dt.ToUniversalTime() - UTC)
                    .TotalMilliseconds);
            }
        }
        /// <summary>
        ///  返回明天0时0分0秒的总毫秒数
        /// </summary>
        /// <returns></returns>
        public static long StartOfTomorrowMills() {
            return TotalMilliseconds(StartOfTomorrow());
        }
        /// <summary>
        ///  返回今天0时0分0秒的总毫秒数
        /// </summary>
        /// <returns></returns>
        public static long StartOfTodayMills()
        {
            return TotalMilliseconds(StartOfToday());
        }
        /// <summary>
        ///  返回后天0时0分0秒的总毫秒数
        /// </summary>
        /// <returns></returns>
        public static long StartOfDayAfterTomorrowMills()
        {
            return TotalMilliseconds(StartOfDayAfterTomorrow());
        }
        /// <summary>
        ///  返回后天0时0分0秒的时间
        /// </summary>
        /// <returns></returns>
        public static DateTime StartOfDayAfterTomorrow()
        {
            DateTime startOfToday = StartOfToday();

            DateTime startOfDayAfterTomorrow = startOfToday.AddDays(2);

            return startOfDayAfterTomorrow;
        }
        /// <summary>
        ///  返回明天0时0分0秒的时间
        /// </summary>
        /// <returns></returns>
        public static DateTime StartOfTomorrow()
        {
            DateTime startOfToday = StartOfToday();

            DateTime startOfTomorrow = startOfToday.AddDays(1);

            return startOfTomorrow;
        }
        /// <summary>
        ///  返回今天0时0分0秒的时间
        /// </summary>
        /// <returns></returns>
        public static DateTime StartOfToday()
        {
            // Local midnight of the current date, with Kind Local. Every helper that is relative
            // to today reads the clock here.
            DateTime today = DateTime.Today;

            return today;
        }
    }
}
