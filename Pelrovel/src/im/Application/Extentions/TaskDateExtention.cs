/*
 * Builds short start-date and due-date labels for a task from millisecond timestamps. It compares
 * them with today, tomorrow, this week and next week, all worked out from DateTime.Now with Monday
 * as the first weekday. Each method is a chain of checks that returns at the first match, so the
 * order of the checks decides which label wins, and moving a check changes the output. Text comes
 * from App.Message keys and DateTimeFormater, and an empty string means no label is shown.
 */
using System;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.DateHelper;

namespace Pelrovel.im.Application.Extentions
{
    public class TaskDateExtention
    {
        /// <summary>
        /// Checks run in this order: no dates, repeating, assigned, completed, other year, earlier
        /// this week, before this week, today, tomorrow, rest of this week, next week, later this
        /// year; anything left gives an empty string.
        /// </summary>
        public string GetStartTimeShowString(Task task)
        {
            if (task.StartAt == 0 && task.CompletedAt == 0)
                return string.Empty;

            if (!string.IsNullOrWhiteSpace(task.RepeatMode))
                return string.Empty;

            // An uncompleted task with assignments shows nothing unless it is shown in the Today
            // box.
            if (task.AssignmentCount != 0
                && task.AssignmentItems != null
                && task.CompletedAt == 0
                && task.CurrBox != Pelrovel.DataAccess.Common.BoxTypes.Today)
                return string.Empty;

            // Once a completion time is set, it takes precedence over the start time.
            if (task.CompletedAt != 0)
            {
                // In the Completed box grouped by completion time only the time is shown;
                // otherwise the result is date and time for a completion in the current year, or
                // just the year for an earlier one.
                if (task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.Completed && task.CurrGroupBy == "completetime")
                {
                    return DateTimeFormater.ToTimeString(DateUtils.ConvertToDateTime(task.CompletedAt));
                }
                else if (DateUtils.ConvertToDateTime(task.CompletedAt).Year == DateTime.Now.Year)
                {
                    return DateTimeFormater.ToShortDateTimeString(DateUtils.ConvertToDateTime(task.CompletedAt));
                }
                else
                    return DateUtils.ConvertToDateTime(task.CompletedAt).Year.ToString();
            }     

            
            // A start in any other year, earlier or later, shows only the year, so every check
            // after this one deals with dates in the current year.
            if (DateUtils.ConvertToDateTime(task.StartAt).Year != DateTime.Now.Year)
            {
                return DateUtils.ConvertToDateTime(task.StartAt).Year.ToString();
            }

            //昨天以前的
            if (task.StartAt < DateUtils.StartOfTodayMills()
                && task.StartAtDateTime >= DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday)
                )
            {
                // Each bound adds one more day to this week's Monday, and the first bound the
                // start falls below names its weekday. E.g. a Wednesday start is at or after
                // Monday+2 and below Monday+3, giving 'MM/dd' plus the Wed text. Sunday is never
                // needed here because today is Sunday at the latest.
                if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(1)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Mon"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(2)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Tue"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(3)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Wed"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(4)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Thu"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(5)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Fri"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(6)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Sat"));
                }
            }

            //昨天以前的
            if (task.StartAt < DateUtils.StartOfTodayMills()
                && task.StartAtDateTime.Year < DateTime.Now.Year
                )
            {
                return task.StartAtDateTime.Year.ToString();
            }
            if (task.StartAt < DateUtils.StartOfTodayMills()
                && task.StartAtDateTime < DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday)
                )
            {
                // Past dates before this week's Monday show a short date.
                return DateTimeFormater.ToShortDateString(task.StartAtDateTime);
            }

            //今天
            //全天
            if (task.StartAt >= DateUtils.StartOfTodayMills()
                && task.StartAt < DateUtils.StartOfTomorrowMills()
                && task.AllDay)
            {
                // In the Today or ProjectDetail box an all-day task for today shows nothing;
                // anywhere else it shows the Today text.
                if (task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.Today || 
                    task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.ProjectDetail)
                {
                    return string.Empty;
                }
                else
                    return App.Message("Today");
            }
            //非全天
            if (task.StartAt >= DateUtils.StartOfTodayMills()
                && task.StartAt < DateUtils.StartOfTomorrowMills()
                && !task.AllDay)
            {
                // A timed task today shows the time alone in those boxes, and 'Today' plus the
                // time anywhere else.
                if (task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.Today ||
                    task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.ProjectDetail)
                {
                    return DateTimeFormater.ToTimeString(task.StartAtDateTime);
                }
                else
                    return App.Message("Today") + " " + DateTimeFormater.ToTimeString(task.StartAtDateTime);
            }

            //明天         
            //全天     
            if (task.StartAt >= DateUtils.StartOfTomorrowMills()
                && task.StartAt < DateUtils.StartOfDayAfterTomorrowMills()
                && task.AllDay)
            {
                // Same rule as for today, with the Tomorrow box in place of Today.
                if (task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.Tomorrow
                    || task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.ProjectDetail)
                    return string.Empty;
                else
                    return App.Message("Tomorrow");
            }
            //非全天
            if (task.StartAt >= DateUtils.StartOfTomorrowMills()
                && task.StartAt < DateUtils.StartOfDayAfterTomorrowMills()
                && !task.AllDay)
            {
                if (task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.Tomorrow
                    || task.CurrBox == Pelrovel.DataAccess.Common.BoxTypes.ProjectDetail)
                    return DateTimeFormater.ToTimeString(task.StartAtDateTime);
                else
                    return App.Message("Tomorrow") + " " + DateTimeFormater.ToTimeString(task.StartAtDateTime);
            }

            //today 到本周日
            if (task.StartAt >= DateUtils.StartOfTomorrowMills()
                && task.StartAtDateTime < DateUtils.EndOfWeek(DateTime.Now, DayOfWeek.Monday).AddHours(24)
                )
            {
                // Covers the day after tomorrow through this Sunday. The bounds start at Monday,
                // but only those past tomorrow can match here; e.g. on a Tuesday a Friday start is
                // at or after Monday+4 and below Monday+5, giving 'MM/dd' plus the Fri text.
                if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(1)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Mon"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(2)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Tue"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(3)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Wed"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(4)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Thu"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(5)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Fri"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(6)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Sat"));
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(7)))
                {
                    return string.Format("{0} {1}", task.StartAtDateTime.ToString("MM/dd"), App.Message("Sun"));
                }
            }

            //今天 到下个周日
            if(task.StartAtDateTime<= DateUtils.EndOfNextWeek(DateTime.Now, DayOfWeek.Monday))
            {
                // Next week uses Monday+8 through Monday+14 as upper bounds and shows no date;
                // e.g. a start next Wednesday lies between Monday+9 and Monday+10 and gives
                // NextWed.
                if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(8)))
                {
                    return App.Message("NextMon");
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(9)))
                {
                    return App.Message("NextTue");
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(10)))
                {
                    return App.Message("NextWed");
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(11)))
                {
                    return App.Message("NextThu");
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(12)))
                {
                    return App.Message("NextFri");
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(13)))
                {
                    return App.Message("NextSat");
                }
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now, DayOfWeek.Monday).AddDays(14)))
                {
                    return App.Message("NextSun");
                }
            }

            // A start beyond next week but still in this year shows a short date; everything else
            // falls through to the empty string below.
            if(task.StartAtDateTime>DateUtils.EndOfNextWeek(DateTime.Now, DayOfWeek.Monday))
            {
                if(task.StartAtDateTime.Year==DateTime.Now.Year)
                {
                    return DateTimeFormater.ToShortDateString(task.StartAtDateTime);
                }
            }

            return string.Empty;
           
        }

        /// <summary>
        /// Uses the repeat end date for repeating tasks and the task's own end date otherwise; 0
        /// means there is no due date, and nothing is shown.
        /// </summary>
        public string GetEndTimeShowString(Task task)
        {
            long endAt = 0;

            //repeat task
            if (string.IsNullOrWhiteSpace(task.RepeatMode))
                endAt = task.EndAt;
            else
                endAt = task.RepeatEndsOn;


            if (endAt == 0)
                return string.Empty;

            //昨天之前
            if (endAt < DateUtils.StartOfTodayMills())
            {
                // Counts whole calendar days between the due date and today; e.g. a due date of
                // yesterday gives 1 and the singular EndTimeOverdue text, and one three days ago
                // gives 3 with EndTimeOverdue_s.
                int days = (int)(DateTime.Now.Date - DateUtils.ConvertToDateTime(endAt).Date).TotalDays;
                if (days == 1)
                    return string.Format(App.Message("EndTimeOverdue"), 1);
                else
                    return string.Format(App.Message("EndTimeOverdue_s"), days);
            }

            //今天结束
            if (endAt <= DateUtils.TotalMilliseconds(DateUtils.EndOfToday())
                && task.AllDay)
                return App.Message("date_due_today");
            // A timed due date today shows the time in brackets, except for repeating tasks, which
            // show only the due-today text.
            if (endAt <= DateUtils.TotalMilliseconds(DateUtils.EndOfToday())
                && !task.AllDay)
            {
                if (!string.IsNullOrWhiteSpace(task.RepeatMode))
                    return App.Message("date_due_today");
                else
                    return string.Format(App.Message("date_due_today") + " ({0})", DateTimeFormater.ToTimeString(DateUtils.ConvertToDateTime(endAt)));
            }
            

            //所有自定义显示的策略相加，都达不到明年
            if (endAt > DateUtils.TotalMilliseconds(DateUtils.EndOfToday())
                && DateUtils.ConvertToDateTime(endAt).Year == DateTime.Now.Year)
            {
                // Days left by calendar date; e.g. due tomorrow gives 1 and due in two weeks gives
                // 14, both shown through GroupTitleDayLeft, while 15 or more shows a short date.
                int days = (int)(DateUtils.ConvertToDateTime(endAt).Date - DateTime.Now.Date).TotalDays;
                if (days <= 14)
                    return string.Format(App.Message("GroupTitleDayLeft"), days);
                else
                    return DateTimeFormater.ToShortDateString(DateUtils.ConvertToDateTime(endAt));
            }

            // A due date in a later year shows only that year.
            if (DateUtils.ConvertToDateTime(endAt).Year > DateTime.Now.Year)
            {
                return DateUtils.ConvertToDateTime(endAt).Year.ToString();
            }





            return string.Empty;
        }

    }
}
