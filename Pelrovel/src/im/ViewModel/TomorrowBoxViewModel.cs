/*
 * Builds the list for the "tomorrow" box: it takes the planned, active, non-repeating tasks and
 * the inactive projects from the shared cache whose start falls tomorrow, then arranges them under
 * localized group titles for display. RefreshView reloads the items through LoadData and then
 * hands over to the base refresh. Group picks one of five static grouping functions, keeps it in
 * _currentGroupByFunc, builds _groupCacheDic from _tasks and flattens it into AllTaskList as
 * header items, each followed by its tasks. Search filters _tasks by title or note and regroups
 * the matches with the function Group stored.
 */
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using Ralvinia.Resources.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelrovel.im.ViewModel
{
    public class TomorrowBoxViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// Group titles are read once, when the type is initialized, through App.Message, and then
        /// serve as dictionary keys and header names in every grouping method.
        /// </summary>
        private static string _beforeToday = App.Message("GroupTitleBeforeToday");

        private static string _today = App.Message("GroupTitleToday");

        private static string _tommorrow = App.Message("GroupTitleTomorrow");

        private static string _thisWeek = App.Message("GroupTitleThisWeek");

        private static string _nextWeek = App.Message("GroupTitleNextWeek");

        private static string _thisMonth = App.Message("GroupTitleThisMonth");

        private static string _nextMonthandLater = App.Message("GroupTitleNextMonthAndLater");

        private static string _noStartTime = App.Message("GroupTitleNoStartTime");

        private static string _noEndTime = App.Message("GroupTitleDeadlineNoDeadline");

        private static string _overdue = App.Message("GroupTitleDeadlineOverdue");

        private static string _high = App.Message("High");

        private static string _medium = App.Message("Medium");

        private static string _low = App.Message("Low");

        private static string _nopriority = App.Message("GroupTitlePriorityNone");

        private static string _noProject = App.Message("GroupTitleNoProject");

        private static string _noContext = App.Message("GroupTitleNoContext");

        private static string _allday = App.Message("GroupTitleAllday");

        private static string _am = App.Message("GroupTitleAM");

        private static string _pm = App.Message("GroupTitlePM");

        private static string _inactivePrj = App.Message("AllProjects_InactiveProjects");

        /// <summary>
        /// Shared instance returned by CreateInstance; the public constructor can still create
        /// further, separate instances.
        /// </summary>
        private static TomorrowBoxViewModel _instance;

        /// <summary>
        /// Last search result; being static, it is shared by every instance and is written only by
        /// Search.
        /// </summary>
        private static Dictionary<string, List<Task>> _oriDic;
        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static TomorrowBoxViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new TomorrowBoxViewModel();
            }
            return _instance;
        }

        public TomorrowBoxViewModel()
            : base()
        { 
        
        }

        //搜索时须要显示的待办
        public override Dictionary<string, List<Task>> Search(string key) {
            List<Task> _searchList = null;

            // Matching ignores case because both sides are lowered. A task with a null Note is
            // matched on its title alone. An empty key matches every task, since Contains("") is
            // true for any string.
            _searchList = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) ||
                (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
            // The matches are grouped with the function stored by the last Group call, so search
            // results appear under the same kind of headers as the normal view.
            _oriDic = _currentGroupByFunc(_searchList);

            return _oriDic;
        }

        public override void RefreshView() {
            // LoadData runs first, so the base refresh works on the reloaded and sorted task list.
            LoadData();
            base.RefreshView();
        }

        public override void SaveGroupBy(string groupBy)
        {
            // Saves under the box key "tomorrow", the same type GetGroupByCommand looks up in the
            // cached boxes.
            this.ActualSaveGroupBy("tomorrow", groupBy);
        }

        protected override PopupCommand GetGroupByCommand() {
            // The saved grouping comes from the cached box of type "tomorrow"; if there is no such
            // box, an empty command is returned.
            DataAccess.Box box = MainViewModel.PelrovelCache.Boxes.FirstOrDefault(b => b.Type == "tomorrow");

            if (box == null)
            {
                return new PopupCommand();
            }

            string groupBy = box.GroupBy;
            PopupCommand cmd = this.ConvertToGroupByCommand(groupBy);

            return cmd;
        }

        public override void Group(string groupName)
        {
            // CurrentGroupby keeps the name exactly as given, even when the final else branch
            // below falls back to start-time grouping.
            this.CurrentGroupby = groupName;

            if (groupName == "starttime")
            {
                // The function is stored as well as applied, so a later Search groups its matches
                // the same way.
                _currentGroupByFunc = GroupByStartTime;
                _groupCacheDic = GroupByStartTime(_tasks);

            }
            else if (groupName == "endtime")
            {
                _currentGroupByFunc = GroupByEndTime;
                _groupCacheDic = GroupByEndTime(_tasks);

            }
            else if (groupName == "context")
            {
                _currentGroupByFunc = GroupByContext;
                _groupCacheDic = GroupByContext(_tasks);

            }
            else if (groupName == "project")
            {
                _currentGroupByFunc = GroupByProject;
                _groupCacheDic = GroupByProject(_tasks);
            }
            else if (groupName == "priority")
            {
                _currentGroupByFunc = GroupByPriority;
                _groupCacheDic = GroupByPriority(_tasks);
            }
            else 
            {
                // Any other name, including null, is grouped by start time, the same option
                // GetGroups marks as checked.
                _currentGroupByFunc = GroupByStartTime;
                _groupCacheDic = GroupByStartTime(_tasks);
            }

            // The flat list is rebuilt from scratch: each group adds one header item carrying the
            // group's count, followed by its tasks.
            AllTaskList.Clear();

            foreach (var kv in _groupCacheDic)
            {
                // A group is shown collapsed only when collapsing is on and its title is in
                // _collapsedHeaders; the header still reports the full count, for example 4 even
                // though none of its 4 tasks are added.
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = kv.Key, IsCollapse = true, GroupNumber = kv.Value.Count() });
                    continue;
                }

                AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() });

                kv.Value.ForEach(t =>
                {
                    AllTaskList.Add(t);
                });

            }
        }

        public override IEnumerable<PopupCommand> GetGroups()
        {
            // Offers the five names that Group recognizes; "starttime" is pre-checked.
            return new List<PopupCommand>() { 
                new PopupCommand() { No = "starttime", Txt = App.Message("GroupStartTime"), IsChecked = true },
                        new PopupCommand() { No = "endtime", Txt = App.Message("GroupDeadline"), IsChecked = false },
                        new PopupCommand() { No = "context", Txt = App.Message("GroupContext"), IsChecked = false },
                        new PopupCommand() { No = "project", Txt = App.Message("GroupProject"), IsChecked = false },
                        new PopupCommand() { No = "priority", Txt = App.Message("GroupPriority"), IsChecked = false }
            };
        }

        private void LoadData()
        {
            // Tomorrow is the half-open range from the start of tomorrow up to the start of the
            // day after, in milliseconds; an item starting exactly at the later boundary is
            // excluded.
            long tomorrow = DateUtils.StartOfTomorrowMills();

            long theDayAfterTomorrow = DateUtils.StartOfDayAfterTomorrowMills();

            // Only items with attribute "plan", active, of data type "task" and with no repeat
            // mode qualify, so repeating tasks never show in this box.
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(task =>
                "plan".Equals(task.Attribute) && task.Actived && task.DataType.Equals("task") && task.RepeatMode == null &&
                task.StartAt >= tomorrow && task.StartAt < theDayAfterTomorrow
              ).ToList();

            // Inactive projects starting tomorrow join the same list; every grouping method
            // recognizes them by DataType "project" and gives them their own group.
            List<Task> inactiveProjectList = MainViewModel.PelrovelCache.AllProjects.Where(p => p.Status == "inactive" && p.DataType == "project" && p.StartAt >= tomorrow && p.StartAt < theDayAfterTomorrow).ToList();

            _tasks.AddRange(inactiveProjectList);

            // Every loaded item, projects included, is marked as belonging to the Tomorrow box.
            _tasks.ForEach(each => each.CurrBox = DataAccess.Common.BoxTypes.Tomorrow);

            // Sorting happens after the projects are appended, so tasks and projects are ordered
            // together before any grouping.
            Sort();
        }

        #region GroupMethods

        #region GroupByStartTime

        /// <summary>
        /// Splits items by the time of day of StartAt into all-day, morning and afternoon groups,
        /// and each group is sorted with its own comparer.
        /// </summary>
        private static Dictionary<string, List<Task>> GroupByStartTime(List<Task> tasks)
        {
            List<Task> allDayTask = new List<Task>();

            List<Task> amTask = new List<Task>();

            List<Task> pmTask = new List<Task>();

            Dictionary<string, List<Task>> dic = new Dictionary<string, List<Task>>();

            foreach (Task task in tasks)
            {
                DateTime dt = DateUtils.ConvertToDateTime(task.StartAt);

                // A start at exactly 00:00 counts as all-day, so a task set for tomorrow at
                // midnight lands here; projects are placed here whatever their start time.
                if (dt.TimeOfDay.Equals(new TimeSpan(0, 0, 0)) || task.DataType == "project")
                {
                    allDayTask.Add(task);
                }
                else
                {
                    DateTime setTime = DateUtils.ConvertToDateTime(task.StartAt);

                    // A start before 12:00 goes to AM; exactly 12:00 goes to PM. The else-if
                    // condition is the complement of this one, so every task that is not all-day
                    // lands in one of the two lists.
                    if (setTime.TimeOfDay < new TimeSpan(12, 0, 0))
                    {
                        amTask.Add(task);
                    }
                    else if (DateUtils.ConvertToDateTime(task.StartAt).TimeOfDay >= new TimeSpan(12, 0, 0))
                    {
                        pmTask.Add(task);
                    }
                }
            }

            // Only non-empty groups get a key; the groups are added in the order all-day, AM, PM.
            if (allDayTask.Count > 0)
            {
                allDayTask.Sort(TaskTodayAllDayComparer.GetInstance());

                dic.Add(_allday, allDayTask);
            }

            if (amTask.Count > 0)
            {
                amTask.Sort(TaskTodayAMPMComparer.GetInstance());

                dic.Add(_am, amTask);
            }

            if (pmTask.Count > 0)
            {
                pmTask.Sort(TaskTodayAMPMComparer.GetInstance()); 
                
                dic.Add(_pm, pmTask);
            }

            return dic;
        }
        #endregion 

        #region GroupByEndTime
        /// <summary>
        /// Buckets items by deadline relative to the current time, not to their start day. The
        /// boundaries are recomputed from DateUtils and DateTime.Now for each comparison.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByEndTime(List<Task> tasks)
        {
            List<Task> overdueList = new List<Task>();

            List<Task> todayList = new List<Task>();

            List<Task> tomorrowList = new List<Task>();

            List<Task> thisWeekList = new List<Task>();

            List<Task> nextWeekList = new List<Task>();

            List<Task> thisMonthList = new List<Task>();

            List<Task> nextMonthLaterList = new List<Task>();

            List<Task> noEndTimeList = new List<Task>();

            List<Task> inactiveProjectList = new List<Task>();

            Dictionary<string, List<Task>> dic = new Dictionary<string, List<Task>>();

            foreach (Task task in tasks)
            {
                // Projects go straight to their own group without any check of EndAt.
                if (task.DataType == "project")
                {
                    inactiveProjectList.Add(task);
                    continue;
                }

                if (task.DataType == "task")
                {
                    // An EndAt of 0 is taken as having no deadline.
                    if (task.EndAt != 0)
                    {
                        if (task.EndAt < DateUtils.StartOfTodayMills())//已過期
                        {
                            overdueList.Add(task);

                        }
                        else if (task.EndAt < DateUtils.StartOfTomorrowMills())//今天
                        {
                            todayList.Add(task);

                        }
                        else if (task.EndAt < DateUtils.StartOfDayAfterTomorrowMills())//明天
                        {
                            tomorrowList.Add(task);

                        }
                        else if (task.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7), DayOfWeek.Monday)))
                        {
                            // 本周:后天、大后天~本周结束
                            thisWeekList.Add(task);

                        }
                        else if (task.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14), DayOfWeek.Monday)))
                        {
                            // 下周：下周一~下周结束
                            nextWeekList.Add(task);

                        }
                        else if (task.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now)))
                        {
                            // 本月+1 至月底
                            thisMonthList.Add(task);
                        }
                        else
                        {
                            nextMonthLaterList.Add(task);
                        }
                    }
                    else
                    {
                        // 无截至  
                        noEndTimeList.Add(task);
                    }
                }
            }

            // Groups are added from the nearest deadline to the latest, then no deadline, then
            // inactive projects; an empty group gets no key.
            if (overdueList.Count > 0)
            {
                overdueList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_overdue, overdueList);
            }

            if (todayList.Count > 0)
            {
                todayList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_today, todayList);
            }

            if (tomorrowList.Count > 0)
            {
                tomorrowList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_tommorrow, tomorrowList);
            }

            if (thisWeekList.Count > 0)
            {
                thisWeekList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_thisWeek, thisWeekList);
            }

            if (nextWeekList.Count > 0)
            {
                nextWeekList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_nextWeek, nextWeekList);
            }

            if (thisMonthList.Count > 0)
            {
                thisMonthList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_thisMonth, thisMonthList);
            }

            if (nextMonthLaterList.Count > 0)
            {
                nextMonthLaterList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_nextMonthandLater, nextMonthLaterList);
            }

            if (noEndTimeList.Count > 0)
            {
                noEndTimeList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_noEndTime, noEndTimeList);
            }

            if (inactiveProjectList.Count > 0)
            {
                // Projects are not sorted here and keep the order they have in the input list.
                dic.Add(_inactivePrj, inactiveProjectList);
            }

            return dic;
        }
        #endregion

        #region GroupByContext
        /// <summary>
        /// Builds one group per cached context name from the tasks whose ContextId equals that
        /// context's UUID. When two contexts share a name, their tasks are merged into one group
        /// and re-sorted. A task whose non-blank ContextId matches no cached context appears in no
        /// group.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByContext(List<Task> tasks)
        {
            Dictionary<string, List<Task>> dic = new Dictionary<string, List<Task>>();

            IEnumerable<TContext> contexts = MainViewModel.PelrovelCache.AllContexts;

            foreach (TContext context in contexts)
            {
                // Projects are excluded here because of the DataType check; they are collected
                // separately below.
                List<Task> groupTask = tasks.Where(t => t.DataType == "task" && t.ContextId == context.UUID).ToList();

                if (groupTask.Count > 0)
                {
                    if (dic.ContainsKey(context.Name))
                    {
                        groupTask.AddRange(dic[context.Name]);
                    }
                    groupTask.Sort(TaskTodayOtherComparer.GetInstance());
                    dic[context.Name] = groupTask;
                }
            }

            // A null, empty or whitespace-only ContextId counts as no context.
            List<Task> noContextList = tasks.Where(t => t.DataType == "task" && string.IsNullOrWhiteSpace(t.ContextId)).ToList();

            if (noContextList.Count > 0)
            {
                noContextList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_noContext, noContextList);
            }

            // Inactive projects form one group that ignores context and keeps input order.
            List<Task> inactiveProjectList = tasks.Where(p => p.DataType == "project").ToList();

            if (inactiveProjectList.Count() > 0)
            {
                dic.Add(_inactivePrj, inactiveProjectList);
            }

            return dic;
        }
        #endregion

        #region GroupByProject
        /// <summary>
        /// Same scheme as GroupByContext, but keyed by project title and matched on ProjectId
        /// against every cached project, so tasks of projects that share a title merge into one
        /// group.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByProject(List<Task> tasks)
        {
            Dictionary<string, List<Task>> dic = new Dictionary<string, List<Task>>();

            IEnumerable<Task> projects = MainViewModel.PelrovelCache.AllProjects;

            foreach (Task each in projects)
            {
                // Each cached project scans the whole task list, so the work grows with projects
                // times tasks.
                List<Task> groupTask = tasks.Where(t => t.DataType == "task" && t.ProjectId == each.UUID).ToList();

                if (groupTask.Count > 0)
                {
                    if (dic.ContainsKey(each.Title))
                    {
                        groupTask.AddRange(dic[each.Title]);
                    }
                    groupTask.Sort(TaskTodayOtherComparer.GetInstance());
                    dic[each.Title] = groupTask;
                }
            }

            // A blank or whitespace-only ProjectId counts as no project; a non-blank id that
            // matches no cached project leaves the task out of every group.
            List<Task> noprojectList = tasks.Where(t => t.DataType == "task" && string.IsNullOrWhiteSpace(t.ProjectId)).ToList();

            if (noprojectList.Count > 0)
            {
                noprojectList.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_noProject, noprojectList);
            }

            List<Task> inactiveProjectList = tasks.Where(p => p.DataType == "project").ToList();

            if (inactiveProjectList.Count() > 0)
            {
                dic.Add(_inactivePrj, inactiveProjectList);
            }

            return dic;
        }
        #endregion

        #region GroupByPriority
        /// <summary>
        /// Priority 3 is high, 2 is medium and 1 is low; any other value, such as 0, a negative
        /// number or 4, falls into the no-priority group.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByPriority(List<Task> tasks)
        {
            List<Task> lpl = new List<Task>();

            List<Task> mpl = new List<Task>();

            List<Task> hpl = new List<Task>();

            List<Task> nopl = new List<Task>();

            List<Task> inactiveProjectList = new List<Task>();

            Dictionary<string, List<Task>> dic = new Dictionary<string, List<Task>>();

            foreach (Task task in tasks)
            {
                if (task.DataType == "project")
                {
                    inactiveProjectList.Add(task);
                    continue;
                }

                if (task.DataType == "task")
                {
                    if (task.Priority == 3)
                    {
                        hpl.Add(task);
                    }
                    else if (task.Priority == 2)
                    {
                        mpl.Add(task);
                    }
                    else if (task.Priority == 1)
                    {
                        lpl.Add(task);
                    }
                    else
                    {
                        nopl.Add(task);
                    }
                }
            }

            // Groups are added from high to low, then no priority, then inactive projects, each
            // only when it has items.
            if (hpl.Count > 0)
            {
                hpl.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_high, hpl);
            }

            if (mpl.Count > 0)
            {
                mpl.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_medium, mpl);
            }

            if (lpl.Count > 0)
            {
                lpl.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_low, lpl);
            }

            if (nopl.Count > 0)
            {
                nopl.Sort(TaskTodayOtherComparer.GetInstance());
                dic.Add(_nopriority, nopl);
            }

            if (inactiveProjectList.Count > 0)
            {
                // Inactive projects are added unsorted, in the order they had in the input list.
                dic.Add(_inactivePrj, inactiveProjectList);
            }

            return dic;
        }
        #endregion

        #endregion
    }
}
