/*
 * Sorts the tasks waiting in tempTaskList into titled sections appended to sortedTasks, by
 * deadline, priority, start time, completion day or assignee. Every section is a TaskGroupItem
 * header followed by the tasks it holds. Each GroupBy method reads and shrinks the shared
 * tempTaskList, removing a task once it has been placed. Except when the completion grouping hits
 * an exception, they all finish with tempTaskList empty, so the list must be filled before one of
 * them is called. The static predicates after them test one task against a list, schedule or
 * filter rule and touch no shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Data.Entity;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Pelrovel.im.Model;
using Pelrovel.DataAccess;
using Pelrovel.im.Utility;
using Pelrovel.DataAccess.Util;
using Pelrovel.Business;
using Pelrovel.Business.Model;
using Pelrovel.Business.Util;
using NLog;

namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
            #region 现有 Deadline Group

        /// <summary>
        /// Places each task in the first matching bucket: overdue, due today, tomorrow, this week,
        /// next week, this month, later, repeated, then no deadline. Each pass sees only the tasks
        /// that earlier passes left behind. So its test can be a single upper cutoff, and the
        /// bucket still covers only the span after the previous one.
        /// </summary>
        private void GroupByDeadline()
        {
            // Matches are gathered here and removed from tempTaskList only after the foreach ends,
            // because removing items from a List while enumerating it throws
            // InvalidOperationException.
            List<Task> tempTaskList2 = new List<Task>();
            // Deadline Group
            foreach (var each in tempTaskList)
            {
                // EndAt 0 means the task has no deadline, and RepeatMode set means it repeats.
                // Both kinds are held back for the last two sections.
                if (each.EndAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.EndAt);
                        // Anything before the start of today is overdue. A task due at any hour
                        // earlier today fails this test and is left for the next pass.
                        if (eachDate.CompareTo(DateUtils.StartOfToday()) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }
            // A header is added only when the bucket has tasks, so empty sections never appear in
            // sortedTasks.
            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineOverdue");

                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    // The task is removed here so that no later, wider cutoff can place it a
                    // second time.
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            // The buffer is reused. It must be cleared, or tasks from the previous bucket would be
            // placed again.
            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.EndAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.EndAt);
                        // Overdue tasks are already gone, so this cutoff at the start of tomorrow
                        // catches only deadlines that fall today. For example, a deadline at 15:00
                        // today is not before StartOfToday, but it is before StartOfTomorrow, so
                        // it lands in "due today".
                        if (eachDate.CompareTo(DateUtils.StartOfTomorrow()) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineDueToday");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }


            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.EndAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.EndAt);
                        // With today's and earlier deadlines removed, the start of the day after
                        // tomorrow as cutoff leaves just tomorrow's deadlines.
                        if (eachDate.CompareTo(DateUtils.StartOfDayAfterTomorrow()) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineTomorrow");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.EndAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        // Unlike the other buckets, this one asks DateUtils.AtSameWeek instead of
                        // comparing with a cutoff. Any remaining deadline that method accepts goes
                        // here, wherever the week boundary falls.
                        if (DateUtils.AtSameWeek(DateUtils.ConvertToDateTime(each.EndAt)))
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineThisWeek");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.EndAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.EndAt);
                        // The cutoff is the end of next week, computed from today with Monday as
                        // the week start. Deadlines later than that fall through to the month
                        // test.
                        if (eachDate.CompareTo(DateUtils.EndOfNextWeek(DateUtils.StartOfToday(), DayOfWeek.Monday)) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineNextWeek");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.EndAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        // This test runs after the next-week bucket. If the end of the month comes
                        // before the end of next week, nothing is left to satisfy it and the
                        // section is simply not shown.
                        if (DateUtils.ConvertToDateTime(each.EndAt).CompareTo(DateUtils.EndOfMonth(DateUtils.StartOfToday())) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineThisMonth");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            // Every remaining non-repeating task with a deadline is past all the cutoffs above, so
            // it goes into "next month and later" without any date test.
            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.EndAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        tempTaskList2.Add(each);
                    }
                }
            }

            if (tempTaskList2.Count>0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineNextMonthAndLater");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            // Repeating tasks are gathered whatever their EndAt. The test is the reverse of the
            // IsNullOrWhiteSpace check above, so a RepeatMode of only whitespace counts as
            // non-repeating.
            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (!string.IsNullOrWhiteSpace(each.RepeatMode))
                {
                    tempTaskList2.Add(each);
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineRepeated");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            // What is left now has EndAt 0 and no RepeatMode. The list is cleared only inside this
            // block, but when Count is 0 it is already empty.
            if (tempTaskList.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleDeadlineNoDeadline");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList)
                {
                    // The Contains check skips a task that sortedTasks already reports holding, so
                    // it is not listed twice.
                    if (!sortedTasks.Contains(each))
                    {
                        sortedTasks.Add(each);
                    }
                }
                tempTaskList.Clear();
            }
        }
            #endregion

            #region 现有 Priority Group
        /// <summary>
        /// Places tasks under High, Medium and Low in that order, then puts every other priority
        /// value in a "none" section.
        /// </summary>
        private void GroupByPriority()
        {
            // These values are checked in order, so the sections run from highest to lowest
            // priority.
            List<int> priorityDef = new List<int>() { 3, 2, 1 };
            foreach (var eachPriority in priorityDef)
            {
                List<Task> highTasks = new List<Task>();
                foreach (var each in tempTaskList)
                {
                    if (each.Priority == eachPriority)
                    {
                        highTasks.Add(each);
                    }
                }
                if (highTasks.Count() > 0)
                {
                    TaskGroupItem item = new TaskGroupItem();
                    // The value is mapped to its label: 3 gives High, 2 gives Medium, and anything
                    // else reaching here gives Low, which can only be 1.
                    item.GroupName = (eachPriority == 3) ? ResourceHandler.GetMessage("High") : (eachPriority == 2) ? ResourceHandler.GetMessage("Medium") : ResourceHandler.GetMessage("Low");
                    sortedTasks.Add(item);
                    foreach (var each in highTasks)
                    {
                        sortedTasks.Add(each);
                        tempTaskList.Remove(each);
                    }
                }
            }
            // Any priority outside 3, 2 and 1, such as 0 or 5, stays in tempTaskList and ends up
            // under the "none" header.
            if (tempTaskList.Count>0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitlePriorityNone");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList)
                {
                    if (!sortedTasks.Contains(each))
                    {
                        sortedTasks.Add(each);
                    }
                }
                tempTaskList.Clear();
            }
        }
            #endregion

            #region 现有 Start at Group
        /// <summary>
        /// Uses the same cumulative cutoff scheme as GroupByDeadline, applied to StartAt. Tasks
        /// whose start is before today, today, tomorrow, this week, next week, this month or later
        /// come first, then repeating tasks, then those with no start.
        /// </summary>
        private void GroupByStartTime()
        {
            List<Task> tempTaskList2 = new List<Task>();
            foreach (var each in tempTaskList)
            {
                // StartAt 0 means no start time. Such tasks skip every dated bucket and reach the
                // "no start time" section.
                if (each.StartAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.StartAt);
                        if (eachDate.CompareTo(DateUtils.StartOfToday()) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }
            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleBeforeToday");

                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.StartAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.StartAt);
                        // Earlier starts were removed in the first pass, so this cutoff catches
                        // only tasks that start today.
                        if (eachDate.CompareTo(DateUtils.StartOfTomorrow()) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleToday");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.StartAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.StartAt);
                        if (eachDate.CompareTo(DateUtils.StartOfDayAfterTomorrow()) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleTomorrow");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.StartAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        // As in GroupByDeadline, DateUtils.AtSameWeek decides this bucket instead
                        // of a cutoff.
                        if (DateUtils.AtSameWeek(DateUtils.ConvertToDateTime(each.StartAt)))
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleThisWeek");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.StartAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        DateTime eachDate = DateUtils.ConvertToDateTime(each.StartAt);
                        // The end of next week with Monday as the week start is the cutoff, just
                        // as for deadlines.
                        if (eachDate.CompareTo(DateUtils.EndOfNextWeek(DateUtils.StartOfToday(), DayOfWeek.Monday)) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleNextWeek");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.StartAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        // This bucket can come out empty when the month ends before next week
                        // does, because the next-week pass has already taken those tasks.
                        if (DateUtils.ConvertToDateTime(each.StartAt).CompareTo(
                            DateUtils.EndOfMonth(DateUtils.StartOfToday())) < 0)
                        {
                            tempTaskList2.Add(each);
                        }
                    }
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleThisMonth");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            // Every remaining dated, non-repeating task starts after the end of this month.
            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (each.StartAt != 0)
                {
                    if (string.IsNullOrWhiteSpace(each.RepeatMode))
                    {
                        tempTaskList2.Add(each);
                    }
                }
            }

            if (tempTaskList2.Count>0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleNextMonthAndLater");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }

            // Repeating tasks are taken here whatever their StartAt, once every dated
            // non-repeating task has been placed.
            tempTaskList2.Clear();
            foreach (var each in tempTaskList)
            {
                if (!string.IsNullOrWhiteSpace(each.RepeatMode))
                {
                    tempTaskList2.Add(each);
                }
            }

            if (tempTaskList2.Count >0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleRepeated");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList2)
                {
                    tempTaskList.Remove(each);
                    sortedTasks.Add(each);
                }
            }


            // What remains has StartAt 0 and no RepeatMode. The Contains guard keeps any task that
            // sortedTasks already reports holding from being added again.
            if (tempTaskList.Count>0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleNoStartTime");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList)
                {
                    if (!sortedTasks.Contains(each))
                    {
                        sortedTasks.Add(each);
                    }
                }
                tempTaskList.Clear();
            }
        }
            #endregion

            #region 现有 Completetion Group
        /// <summary>
        /// Makes one section per completion day, newest first, with a header built from that day's
        /// localized weekday, month, day number and year. Any exception is logged and stops the
        /// grouping, which leaves the unplaced tasks in tempTaskList.
        /// </summary>
        private void GroupByCompletetion()
        {
            try
            {
                // queryList holds the tasks of the day being built. The list is sorted newest
                // first, so one day's tasks sit next to each other at its head.
                List<Task> queryList = new List<Task>();
                // Order by complete time Descending
                tempTaskList = tempTaskList.OrderByDescending(da => da.CompletedAt).ToList();
                long tempComplete = 0;

                // Each pass takes its date from the head task, places that day's run of tasks and
                // removes them, so the loop ends when the list is empty.
                while (true && tempTaskList.Count > 0)
                {

                    tempComplete = tempTaskList[0].CompletedAt;

                    TaskGroupItem item = new TaskGroupItem();

                    DateTime gpDate = DateUtils.ConvertToDateTime(tempComplete);
                    // ConvertToDateTime returning DateTime.MinValue is treated as a bad completion
                    // time. The head task is logged and dropped: it is removed without being
                    // placed, and no header is added for it.
                    if (gpDate == DateTime.MinValue)
                    {
                        // Error add to log
                        logger.Error(string.Format("Task's Complete time error: {0}", JsonParser.ToString(Pelrovel.Business.Model.JsonTask.Build(tempTaskList[0]))));
                        tempTaskList.RemoveAt(0);
                        continue;
                    }

                    string gpTitel = string.Empty;
                    // The DayOfWeek value converts to 0 for Sunday through 6 for Saturday, and
                    // that number indexes GroupTitleDayKeys.
                    gpTitel += string.Format("{0}, ", GetGroupTitleDay(Convert.ToInt16(gpDate.DayOfWeek)));
                    // DateTime.Month runs from 1 to 12, so subtracting 1 gives a zero-based index
                    // into GroupTitleMonthKeys.
                    gpTitel += string.Format("{0}", GetGroupTitleMonth(gpDate.Month - 1));
                    // The month name and day number are joined with no space between them. The
                    // title reads "<weekday>, <month><day><suffix>, <year>".
                    gpTitel += string.Format("{0}{1}, ", gpDate.Day, GetGroupTitleDaye(gpDate.Day));
                    gpTitel += gpDate.Year;

                    item.GroupName = gpTitel;
                    sortedTasks.Add(item);

                    // The walk starts from the head and stops at the first task that
                    // DateUtils.Before, called with true, places before the group's timestamp. The
                    // descending order means every task after that point is earlier as well.
                    foreach (var task in tempTaskList)
                    {
                        // The ordering is checked by converting both CompletedAt values to
                        // DateTime, so the third argument decides how precisely the two are
                        // compared.
                        if (DateUtils.Before(DateUtils.ConvertToDateTime(task.CompletedAt), DateUtils.ConvertToDateTime(tempComplete), true))
                        {
                            break;
                        }
                        else
                        {
                            queryList.Add(task);
                        }
                    }

                    // Removal waits until the foreach over tempTaskList has finished, because the
                    // list must not change while it is being enumerated.
                    if (queryList.Count > 0)
                    {
                        foreach (var each in queryList)
                        {
                            sortedTasks.Add(each);
                            tempTaskList.Remove(each);
                        }
                    }
                    // The buffer is cleared so that the next day's section starts empty.
                    queryList.Clear();
                }


            }
            catch (Exception e)
            {
                // Only the message is logged. The tasks already placed stay in sortedTasks, and
                // the rest stay in tempTaskList.
                logger.Error(e.Message);
            }
        }
        #endregion

            #region 现有 Contact Group
        /// <summary>
        /// Groups tasks by assignee in four stages. First come tasks assigned to exactly one known
        /// contact, under that contact's name. Next come tasks with several assignees. Then come
        /// single-assignee tasks whose email matched no contact, grouped by email. Whatever has no
        /// assignment ends up under "my task".
        /// </summary>
        private void GroupByContact()
        {
            List<Task> queryList = new List<Task>();
            // Contacts are taken in the order the service returns them, and that order sets the
            // order of the named sections.
            List<Contact> contactList = Service.GetAllPassedContacts();
            foreach (var each in contactList)
            {
                foreach(var task in tempTaskList){
                    // Only tasks with exactly one assignment can match a contact. Tasks with
                    // several assignments are left for the "waiting sent to others" stage.
                    if (task.AssignmentItems != null && task.AssignmentItems.Count == 1)
                    {
                        if (task.AssignmentItems[0].ContactEmail == each.Email)
                            queryList.Add(task);
                    }
                }
                if (queryList.Count > 0)
                {
                    TaskGroupItem item = new TaskGroupItem();
                    // The language is read from the registry when it is set, and otherwise from
                    // the current thread's culture name.
                    string language = RegistryUtils.GetLanguage()!=null?RegistryUtils.GetLanguage():System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                    // For ja-JP the name comes before the "send to" label. Every other language
                    // puts the label first.
                    if (language == "ja-JP")
                    {
                        item.GroupName = string.Format("{1} {0}", App.Message("GroupTitleSendTo"), each.Name);
                    }
                    else
                    {
                        item.GroupName = string.Format("{0} {1}", App.Message("GroupTitleSendTo"), each.Name);
                    }
                    sortedTasks.Add(item);
                    foreach (var eachTask in queryList)
                    {
                        sortedTasks.Add(eachTask);
                        tempTaskList.Remove(eachTask);
                    }
                }
                // The buffer is cleared for each contact, so tasks matched for one contact are not
                // carried into the next header.
                queryList.Clear();
            }
            if (tempTaskList.Count > 0)
            {
                foreach (var each in tempTaskList)
                {
                    // A task with more than one assignment goes into a single shared section,
                    // whoever its assignees are.
                    if (each.AssignmentItems != null && each.AssignmentItems.Count > 1)
                        queryList.Add(each);
                }
                if (queryList.Count > 0)
                {
                    TaskGroupItem item = new TaskGroupItem();
                    item.GroupName = ResourceHandler.GetMessage("GroupTitleWaitingSentToOthers");
                    sortedTasks.Add(item);
                    foreach (var eachTask in queryList)
                    {
                        sortedTasks.Add(eachTask);
                        tempTaskList.Remove(eachTask);
                    }
                }
                queryList.Clear();
            }
            // By this point the tasks with several assignments are gone. Any task here with at
            // least one assignment therefore has exactly one, with an email that matched no
            // contact.
            if (tempTaskList.Count > 0)
            {
                foreach (var each in tempTaskList)
                {
                    if (each.AssignmentItems != null && each.AssignmentItems.Count > 0)
                        queryList.Add(each);
                }
                // Distinct keeps the order in which each email first appears in queryList, so the
                // sections follow that order.
                var emails = queryList.Select(each => each.AssignmentItems[0].ContactEmail).Distinct();
                foreach (var email in emails)
                {
                    // query is a lazy filter over queryList, not over tempTaskList, so removing
                    // tasks from tempTaskList while it is being enumerated is allowed. The email
                    // was taken from queryList, so at least one task matches.
                    IEnumerable<Task> query = queryList.Where(p => p.AssignmentItems[0].ContactEmail == email);
                    if (query.Count() >= 1)
                    {
                        TaskGroupItem item = new TaskGroupItem();
                        string language = RegistryUtils.GetLanguage() != null ? RegistryUtils.GetLanguage() : System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                        if (language == "ja-JP")
                        {
                            item.GroupName = string.Format("{1} {0}", App.Message("GroupTitleSendTo"), email);
                        }
                        else
                        {
                            item.GroupName = string.Format("{0} {1}", App.Message("GroupTitleSendTo"), email);
                        }
                        sortedTasks.Add(item);
                        // Here the header shows the raw email, because there is no contact name to
                        // use.
                        foreach (var eachTask in query)
                        {
                            sortedTasks.Add(eachTask);
                            tempTaskList.Remove(eachTask);
                        }
                    }
                }
            }
            // The tasks left have null or empty AssignmentItems and are shown as the user's own.
            if (tempTaskList.Count > 0)
            {
                TaskGroupItem item = new TaskGroupItem();
                item.GroupName = ResourceHandler.GetMessage("GroupTitleMyTask");
                sortedTasks.Add(item);
                foreach (var each in tempTaskList)
                {
                    sortedTasks.Add(each);
                }
                tempTaskList.Clear();
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// day is 0 to 6, Sunday first, as produced by the DayOfWeek conversion in
        /// GroupByCompletetion. It selects the resource key for the weekday's name.
        /// </summary>
        private string GetGroupTitleDay(int day)
        {
            return ResourceHandler.GetMessage(GroupTitleDayKeys[day]);
        }
        /// <summary>
        /// month is zero-based, 0 to 11, matching the Month - 1 passed in by the caller.
        /// </summary>
        private string GetGroupTitleMonth(int month)
        {
            return ResourceHandler.GetMessage(GroupTitleMonthKeys[month]);
        }
        /// <summary>
        /// The suffix is read from the single "GroupTitleDaye" resource. The day argument plays no
        /// part in choosing it.
        /// </summary>
        private string GetGroupTitleDaye(int day)
        {
            string daye = ResourceHandler.GetMessage("GroupTitleDaye");
            return daye;
        }
        #endregion
        /// <summary>
        /// Returns the enum member's name, which the predicates below compare with Task.DataType.
        /// </summary>
        private static string TaskType()
        {
            return DataType.task.ToString();
        }

        private static string ProjectType()
        {
            return DataType.project.ToString();
        }

        #region 现有 filter Group

        /// <summary>
        /// Each predicate here puts the literal first, so a null Attribute or Status gives false
        /// rather than an exception. The ForGroup variants leave out the Actived test that their
        /// plain counterparts include.
        /// </summary>
        static bool IsAtWaitingForGroup(Task each)
        {
            return "waiting".Equals(each.Attribute);
        }

        static bool IsAtWaiting(Task each)
        {
            return each.Actived && "waiting".Equals(each.Attribute);
        }

        static bool IsAtTodayForGroup(String type, long startOfTomorrowMills, Task each)
        {
            // RepeatMode must be exactly null here. An empty string counts as repeating, unlike
            // the IsNullOrWhiteSpace checks in the grouping methods. DataType is dereferenced, so
            // it must not be null.
            return "plan".Equals(each.Attribute) && each.DataType.Equals(type) && null == each.RepeatMode && each.StartAt < startOfTomorrowMills;
        }

        static bool IsAtToday(String type, long startOfTomorrowMills, Task each)
        {
            return "plan".Equals(each.Attribute) && each.Actived && each.DataType.Equals(type) && null == each.RepeatMode && each.StartAt < startOfTomorrowMills;
        }

        static bool IsAtTomorrowForGroup(String type, long startOfTomorrowMills, long endOfTomorrowMills, Task each)
        {
            // The window is half-open, [startOfTomorrowMills, endOfTomorrowMills): a task starting
            // exactly at endOfTomorrowMills belongs to the schedule test instead.
            return "plan".Equals(each.Attribute) && each.DataType.Equals(type) && null == each.RepeatMode && each.StartAt >= startOfTomorrowMills && each.StartAt < endOfTomorrowMills;
        }

        static bool IsAtTomorrow(String type, long startOfTomorrowMills, long endOfTomorrowMills, Task each)
        {
            // A project matches when it is inactive and starts within tomorrow's window. The type
            // argument, Attribute, Actived and RepeatMode play no part for it.
            if (each.DataType == "project")
            {
                return each.Status == "inactive" && each.StartAt >= startOfTomorrowMills && each.StartAt < endOfTomorrowMills;
            }
            return "plan".Equals(each.Attribute) && each.Actived && each.DataType.Equals(type) && null == each.RepeatMode && each.StartAt >= startOfTomorrowMills && each.StartAt < endOfTomorrowMills;
        }

        static bool IsAtScheduleForGroup(String taskType, long endOfTomorrowMills, Task each)
        {
            // A task matches when it starts at or after the end of tomorrow without repeating, or
            // when it is a planned repeater, whatever its start.
            return ScheduleNormalForGroup(taskType, endOfTomorrowMills, each) || ActivedRepeaterForGroup(taskType, each);
        }

        static bool IsAtSchedule(String taskType, String projectType, long endOfTomorrowMills, Task each)
        {
            // This is the same as the group version, but it also requires Actived and adds
            // inactive projects that start at or after the end of tomorrow.
            return ScheduleNormal(taskType, endOfTomorrowMills, each) || ScheduleProject(projectType, each, endOfTomorrowMills) || ActivedRepeater(taskType, each);
        }

        static bool ScheduleProject(string type, Task each, long endOfTomorrowMills)
        {
            // Writing !(StartAt < end) is the same as StartAt >= end, so a project starting
            // exactly at endOfTomorrowMills matches.
            return each.DataType.Equals(type) && "inactive".Equals(each.Status) && !(each.StartAt < endOfTomorrowMills);
        }

        static bool ActivedRepeaterForGroup(String type, Task each)
        {
            return each.DataType.Equals(type) && "plan".Equals(each.Attribute) && null != each.RepeatMode;
        }

        static bool ActivedRepeater(String type, Task each)
        {
            return each.DataType.Equals(type) && each.Actived && "plan".Equals(each.Attribute) && null != each.RepeatMode;
        }

        static bool ScheduleNormalForGroup(String type, long endOfTomorrowMills, Task each)
        {
            // This is the complement of the today and tomorrow tests: it starts at
            // endOfTomorrowMills, where IsAtTomorrowForGroup's window stops.
            return "plan".Equals(each.Attribute) && each.DataType.Equals(type) && each.StartAt >= endOfTomorrowMills && null == each.RepeatMode;
        }

        static bool ScheduleNormal(String type, long endOfTomorrowMills, Task each)
        {
            return each.Actived && "plan".Equals(each.Attribute) && each.DataType.Equals(type) && each.StartAt >= endOfTomorrowMills && null == each.RepeatMode;
        }

        static bool IsAtInbox(Task each)
        {
            return "inbox".Equals(each.Attribute);
        }

        static bool InActiveProject(Task each)
        {
            return "inactive".Equals(each.Status) && DataType.project.ToString().Equals(each.DataType);
        }

        static bool SomeDayProject(Task each)
        {
            // StartAt 0 means no start date is set, so this matches inactive projects with no
            // start at all.
            return "inactive".Equals(each.Status) && DataType.project.ToString().Equals(each.DataType) && 0 == each.StartAt;
        }

        static bool SomeDayTaskForGroup(Task each)
        {
            return "noplan".Equals(each.Attribute);
        }

        static bool SomedayTask(Task each)
        {
            return each.Actived && "noplan".Equals(each.Attribute);
        }

        static bool IsThisProject(Task each, Task project)
        {
            // project.UUID is dereferenced, so it must not be null. A null ProjectId on the task
            // gives false.
            return project.UUID.Equals(each.ProjectId);
        }
        static bool IsThisContext(Task each, TContext context)
        {
            return context.UUID.Equals(each.ContextId);
        }

        /// <summary>
        /// The cutoff is the start of tomorrow, so a deadline any time today counts as overdue
        /// here, while EndAt 0, meaning no deadline, never does. For example, EndAt equal to
        /// startOfTomorrowMills - 1 is overdue, and startOfTomorrowMills itself is not.
        /// </summary>
        static bool Overdue(Task each, long startOfTomorrowMills)
        {
            return each.EndAt > 0 && each.EndAt < startOfTomorrowMills;
        }
        /// <summary>
        /// Projects and inactive items are rejected first. After that, each field check must pass
        /// in turn, and the first one that fails ends the test with false.
        /// </summary>
        public static bool IsFitThisFilter(Task each, FilterQuery q)
        {
            if (each.DataType.Equals("project"))
            {
                return false;
            }

            if (!each.Actived)
            {
                return false;
            }

            if (!FilterStatus(each, q))
            {
                return false;
            }

            if (!FilterStart(each, q))
            {
                return false;
            }

            if (!FilterEnd(each, q))
            {
                return false;
            }

            if (!FilterPriority(each, q))
            {
                return false;
            }

            if (!FilterProjects(each, q))
            {
                return false;
            }

            if (!FilterContexts(each, q))
            {
                return false;
            }

            if (!FilterForWordedByEmails(each, q))
            {
                return false;
            }

            if (!FilterTags(each, q))
            {
                return false;
            }

            if (!FilterAssignToEmails(each, q))
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
