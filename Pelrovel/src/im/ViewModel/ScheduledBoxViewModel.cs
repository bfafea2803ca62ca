/*
 * Builds the scheduled-box task view by gathering active planned tasks and projects from the
 * shared cache and bucketing them under localized headers. Single-run tasks are grouped by how far
 * off their start time is, and repeating tasks by their repeat mode. LoadData fills _tasks, and
 * Group and Search both pass a task list through GroupByStartTime. Group flattens the resulting
 * dictionary into AllTaskList as a header item followed by that group's tasks. A saved edit dialog
 * triggers a reload only while this view is the opened one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvinia.Resources.Controls;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Model;
using GalaSoft.MvvmLight.Command;
using Pelrovel.im.Utility;
using Pelrovel.im.Messages;
using GalaSoft.MvvmLight.Messaging;


namespace Pelrovel.im.ViewModel
{
    public class ScheduledBoxViewModel : PelrovelViewModelBase
    {

        /// <summary>
        /// These labels are resolved once, when the type initializes, and serve as both header text
        /// and dictionary keys. If two messages resolved to the same text, Dictionary.Add would
        /// throw.
        /// </summary>
        private static string _tommorrow = App.Message("GroupTitleSchedule_Tomorrow");
        private static string _thisWeek = App.Message("GroupTitleSchedule_ThisWeek");
        private static string _nextWeek = App.Message("GroupTitleSchedule_NextWeek");
        private static string _thisMonth = App.Message("GroupTitleSchedule_ThisMonth");
        private static string _nextMonthAndFuture = App.Message("GroupTitleSchedule_NextMonthAndFuture");
        private static string _noStartTime = App.Message("GroupTitleSchedule_NoStartTime");
        private static string _yearly = App.Message("GroupTitleSchedule_Yearly");
        private static string _monthly = App.Message("GroupTitleSchedule_Monthly");
        private static string _weekly = App.Message("GroupTitleSchedule_Weekly");
        private static string _daily = App.Message("GroupTitleSchedule_Daily");
        private static ScheduledBoxViewModel _instance = null;
        /// <summary>
        /// Shared across instances and replaced by every Search call.
        /// </summary>
        private static Dictionary<string, List<Task>> _oriDic;


        /// <summary>
        /// Later calls return the same instance, but the constructor is public, so other instances
        /// can exist, each with its own messenger registration.
        /// </summary>
        public static ScheduledBoxViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new ScheduledBoxViewModel();
            }
            return _instance;
        }


        public ScheduledBoxViewModel()
        {
            // The OpenedView check keeps a save made elsewhere from reloading this list while
            // another view is shown.
            Messenger.Default.Register<TaskEditDialogMessage>(this, (m) =>
            {
                if (m.param == "save" && ViewModelLocator.MainStatic.OpenedView == this)
                {
                    RefreshView();
                }
            });
           
        }
        

        private void LoadData()
        {
            TasksGroups.Clear();
            
            // A planned task is kept when it is active and is either in the scheduled box or has
            // any repeat mode.
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(t => t.Attribute == "plan" && t.Actived && (t.IsInScheduledBox || t.RepeatMode != null)).ToList();
            // Projects join only if they start on or after the day after tomorrow, so nearer
            // projects never reach the tomorrow group.
            _tasks.AddRange(MainViewModel.PelrovelCache.AllProjects.Where(p => p.StartAt >= DateUtils.StartOfDayAfterTomorrowMills()).ToList());
            Sort();
        }

       

        /// <summary>
        /// groupName is not used, because grouping is always by start time.
        /// </summary>
        public override void Group(string groupName)
        {
            AllTaskList.Clear();
            _currentGroupByFunc = GroupByStartTime;
            _groupCacheDic = GroupByStartTime(_tasks);
            foreach (var kv in _groupCacheDic)
            {
                // A collapsed group adds only its header, and GroupNumber still reports the hidden
                // task count.
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = kv.Key, IsCollapse = true, GroupNumber = kv.Value.Count() });
                }
                else
                {
                    AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() });
                    kv.Value.ForEach(
                        (t) =>
                        {
                            AllTaskList.Add(t);
                        }
                    );
                }
            }
           
           
        }


        public override void SaveGroupBy(string groupBy)
        {
            
        }

        protected override PopupCommand GetGroupByCommand()
        {
            return new PopupCommand();
        }


        public override Dictionary<string, List<Task>> Search(string key)
        {
            // The match ignores case and checks the title and, when present, the note. Grouping
            // uses the function that Group assigns.
            var searchTask = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
            _oriDic = _currentGroupByFunc(searchTask);
            return _oriDic;
        }

        public override void RefreshView()
        {
            // _tasks has to be reloaded before the base refresh so that the refresh works on
            // current data.
            LoadData();
            base.RefreshView();
        }



        /// <summary>
        /// Buckets that end up empty are left out, so the result can have between zero and nine
        /// groups, and each group is sorted by TaskScheduledComparer.
        /// </summary>
        private static Dictionary<string, List<Task>> GroupByStartTime(List<Task> tasks)
        {
            List<Task> tommorrowTasks = new List<Task>();
            List<Task> thisWeekTasks = new List<Task>();
            List<Task> nextWeekTasks = new List<Task>();
            List<Task> lastDayOfThisMonthTasks = new List<Task>();
            List<Task> monthLaterTasks = new List<Task>();
            List<Task> yearlyTasks = new List<Task>();
            List<Task> monthlyTasks = new List<Task>();
            List<Task> weeklyTasks = new List<Task>();
            List<Task> dailyTasks = new List<Task>();
            var groupedDictionary = new Dictionary<string, List<Task>>();
            // The date bounds are recomputed from DateTime.Now for each task, and in the if/else
            // chain the first test that matches wins.
            foreach (var task in tasks)
            {
                // tomorrow tasks
                if (task.StartAt < DateUtils.StartOfDayAfterTomorrowMills() && task.RepeatMode == null)
                {
                    tommorrowTasks.Add(task);
                }
                //this week tasks
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7),
                                                                                          DayOfWeek.Monday)) && task.RepeatMode == null)
                {
                    thisWeekTasks.Add(task);
                }
                //this next week tasks
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14),
                                                                                          DayOfWeek.Monday)) && task.RepeatMode == null)
                {
                    nextWeekTasks.Add(task);
                }
                //rest of this month
                else if (task.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now))
                             && task.RepeatMode == null)
                {
                    lastDayOfThisMonthTasks.Add(task);
                }
                //next month and later tasks
                else if (task.RepeatMode == null)
                {
                    monthLaterTasks.Add(task);
                }
                //repeat year tasks
                else if (task.RepeatMode == "yearly")
                {
                    yearlyTasks.Add(task);
                }
                //repeat month tasks
                else if (task.RepeatMode == "monthly")
                {
                    monthlyTasks.Add(task);
                }
                //repeat week tasks
                else if (task.RepeatMode == "weekly")
                {
                    weeklyTasks.Add(task);
                }
                //repeat day tasks
                else if (task.RepeatMode == "daily")
                {
                    dailyTasks.Add(task);
                }
            }
            if (tommorrowTasks.Count > 0)
            {
                tommorrowTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_tommorrow, tommorrowTasks);
            }
            if (thisWeekTasks.Count > 0)
            {
                thisWeekTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_thisWeek, thisWeekTasks);
            }
            if (nextWeekTasks.Count > 0)
            {
                nextWeekTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_nextWeek, nextWeekTasks);
            }
            if (lastDayOfThisMonthTasks.Count > 0)
            {
                lastDayOfThisMonthTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_thisMonth, lastDayOfThisMonthTasks);
            }
            if (monthLaterTasks.Count > 0)
            {
                monthLaterTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_nextMonthAndFuture, monthLaterTasks);
            }

            // Repeating groups come after the dated ones, in the order daily, weekly, monthly and
            // yearly, which is the reverse of the order they are tested in above.
            if (dailyTasks.Count > 0)
            {
                dailyTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_daily, dailyTasks);
            }
            if (weeklyTasks.Count > 0)
            {
                weeklyTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_weekly, weeklyTasks);
            }
            if (monthlyTasks.Count > 0)
            {
                monthlyTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_monthly, monthlyTasks);
            }
            if (yearlyTasks.Count > 0)
            {
                yearlyTasks.Sort(TaskScheduledComparer.GetInstance());
                groupedDictionary.Add(_yearly, yearlyTasks);
            }

           
            return groupedDictionary;
        }

    }
}
