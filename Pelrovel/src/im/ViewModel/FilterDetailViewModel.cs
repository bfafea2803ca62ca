/*
 * Builds the grouped task list shown for one saved filter. Group loads every task from the service
 * and keeps the non-trashed items of type "task" that pass the filter. It sorts them by the
 * filter's first order column, splits them into titled groups with one of the static grouping
 * functions, and flattens the groups into AllTaskList as a header item followed by its tasks. The
 * filtered list and the chosen grouping function are kept, so Search can regroup a text-matched
 * subset without reloading, which means Group must run before Search. CreateInstance hands out one
 * shared instance, and its CurrFilter must be set before Group or GetGroupByCommand runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Pelrovel.DataAccess;
using Ralvinia.Resources.Controls;
using NLog;
using Pelrovel.DataAccess.Util;
using Pelrovel.Business;
using Ralvinia.Resources;
using Pelrovel.im.ViewModel.ViewModelHelper;

namespace Pelrovel.im.ViewModel
{
    public class FilterDetailViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// Group titles are looked up once, when the class is first used, and serve both as header
        /// text and as dictionary keys in the grouping functions; later results from App.Message
        /// are not picked up.
        /// </summary>
        private static string _doitnow = App.Message("GroupTitlePelrovelNow");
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
        private static string _nextMonthAndFuture = App.Message("GroupTitleSchedule_NextMonthAndFuture");
        private static string _yearly = App.Message("GroupTitleSchedule_Yearly");
        private static string _monthly = App.Message("GroupTitleSchedule_Monthly");
        private static string _weekly = App.Message("GroupTitleSchedule_Weekly");
        private static string _daily = App.Message("GroupTitleSchedule_Daily");
        /// <summary>
        /// Single shared instance returned by CreateInstance; it is created lazily on the first
        /// call and then reused for the life of the process.
        /// </summary>
        private static FilterDetailViewModel _instance = null;

        /// <summary>
        /// Filter whose query, order settings and group-by name drive Group and GetGroupByCommand;
        /// it must be non-null before either runs.
        /// </summary>
        public Pelrovel.DataAccess.Box CurrFilter { get; set; }


        /// <summary>
        /// Reuses one instance and overwrites CurrFilter on every call, so all holders of the view
        /// model see the filter from the latest call, not the one they passed.
        /// </summary>
        public static FilterDetailViewModel CreateInstance(Pelrovel.DataAccess.Box filter)
        {
            if (_instance == null)
            {
                _instance = new FilterDetailViewModel();
            }
            _instance.CurrFilter = filter;
            return _instance;
        }

        /// <summary>
        /// Private so that instances come only from CreateInstance.
        /// </summary>
        private FilterDetailViewModel()
        {
        }

        // Search the cached filtered tasks and group them with the current group setting
        public override Dictionary<string, List<Task>> Search(string key)
        {
            // Matches case-insensitively against the title, and against the note only when it is
            // not null; key and every title must be non-null or ToLower throws. It works on the
            // cached _tasks, so results reflect the last Group call rather than fresh data.
            List<Task> filteredTasksBySearchKey = _tasks.Where(P =>
            {
                return P.Title.ToLower().Contains(key.ToLower()) ||
                    (P.Note != null && P.Note.ToLower().Contains(key.ToLower()));
            }).ToList();
            // Reuses the grouping picked by the last Group call, so search results keep the same
            // group layout and header order as the full list.
            Dictionary<string, List<Task>> resDic = _currentGroupByFunc(filteredTasksBySearchKey);
            return resDic;
        }

        public override void Group(string groupName)
        {
            // Start time for the elapsed-millisecond messages written to the console after
            // grouping and after filling AllTaskList.
            DateTime beginTime = DateTime.Now;
            MainViewModel.FilterQuery query = new MainViewModel.FilterQuery(CurrFilter);
            // Every task is loaded and filtered in memory, and extra attributes are attached from
            // the cache before filtering, because IsFitThisFilter may depend on them.
            List<Task> tasks = Service.GetAllTasks();
            tasks.LoadExtraAttributeForTaskList(MainViewModel.PelrovelCache.cs, MainViewModel.PelrovelCache.ps);
            // Only items that fit the filter query, have data type "task" and have TrashedAt equal
            // to 0 are kept; everything later works on this list.
            _tasks = tasks.Where(t => 
                {
                    return MainViewModel.IsFitThisFilter(t, query) && t.DataType == "task" && t.TrashedAt == 0;
                }
            ).ToList();

            // Subtasks and goals are attached only after filtering, so the cost scales with the
            // filtered list, not with all tasks.
            _tasks.LoadSubtasksForTaskList(MainViewModel.PelrovelCache.AllSubtasks);
            _tasks.LoadGoalForTaskList(MainViewModel.PelrovelCache.AllGoals);

            #region Order By
            if (!String.IsNullOrWhiteSpace(CurrFilter.OrderBy))
            {
                // Only the first comma-separated column is used, and direction comes from
                // CurrFilter.Asc alone; for example "priority,end_at" with Asc false sorts by
                // priority descending and ignores end_at.
                List<string> orderBys = CurrFilter.OrderBy.Split(',').ToList();
                string orderByColumn = orderBys[0];
                string ascOrDesc = CurrFilter.Asc ? "asc" : "desc";
                bool isAsc = false;
                if (ascOrDesc == "asc")
                {
                    isAsc = true;
                }
                // A column other than start_at, end_at or priority leaves the service order
                // unchanged; LINQ ordering is stable, so ties keep their previous order, and the
                // later grouping keeps this order inside each group.
                if (orderByColumn == "start_at")
                {
                    if (isAsc)
                    {
                        _tasks = _tasks.OrderBy(t => t.StartAt).ToList();
                    }
                    else
                    {
                        _tasks = _tasks.OrderByDescending<Task,long>(t => t.StartAt).ToList();
                    }
                }
                else if (orderByColumn == "end_at")
                {
                    if (isAsc)
                    {
                        _tasks = _tasks.OrderBy(t => t.EndAt).ToList();
                    }
                    else
                    {
                        _tasks = _tasks.OrderByDescending<Task, long>(t => t.EndAt).ToList();
                    }
                }
                else if (orderByColumn == "priority")
                {
                    if (isAsc)
                    {
                        _tasks = _tasks.OrderBy(t => t.Priority).ToList();
                    }
                    else
                    {
                        _tasks = _tasks.OrderByDescending<Task,int>(t => t.Priority).ToList();
                    }
                }
            }
            #endregion

            // CurrentGroupby takes the filter's stored name, while the grouping below is chosen by
            // the groupName argument, so the two can differ when a caller passes another name.
            CurrentGroupby = CurrFilter.GroupBy;

            #region Group
            // The chosen function is stored in _currentGroupByFunc so Search can regroup with it,
            // and its result is cached in _groupCacheDic for building AllTaskList.
            if (groupName == "ungrouped")
            {
                _currentGroupByFunc = Ungroup;
                _groupCacheDic = Ungroup(_tasks);
            }
            else if (groupName == "starttime")
            {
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
                // Any unrecognised name, including null, falls back to grouping by start time.
                _currentGroupByFunc = GroupByStartTime;
                _groupCacheDic = GroupByStartTime(_tasks);
            }
            #endregion

            Console.WriteLine("Group Time: {0}", (DateTime.Now - beginTime).TotalMilliseconds);
            beginTime = DateTime.Now;

            #region Write to AllTaskList (which used for UI binding)
            // The bound list is cleared and rebuilt in full on every call, so it holds only the
            // result of this grouping.
            AllTaskList.Clear();
            // A group is shown collapsed only while collapsing is on and its title is among the
            // collapsed headers; a collapsed group adds just its header, with the task count, and
            // none of its tasks.
            foreach (var kv in _groupCacheDic)
            {
                // if a group header is collapsed
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    var group = kv;
                    // The "Ungrouped" key produced by Ungroup gets no header, so a collapsed
                    // ungrouped list adds nothing at all.
                    if (group.Key.Equals("Ungrouped"))
                        continue;

                    AllTaskList.Add(new Model.TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        IsCollapse = true,
                        GroupNumber = kv.Value.Count()
                    });
                }
                else
                {
                    // Expanded groups add a header with the count and then their tasks; the
                    // ungrouped case adds tasks only, giving a flat list.
                    if (!kv.Key.Equals("Ungrouped"))
                    {
                        AllTaskList.Add(new Model.TaskGroupHeaderItem()
                        {
                            GroupHeaderName = kv.Key,
                            GroupNumber = kv.Value.Count()
                        });
                    }

                    // Tasks are added in the order held in the group, which is the order left by
                    // the sort above.
                    kv.Value.ForEach(t => { AllTaskList.Add(t); });
                }
            }
            Console.WriteLine("AllTaskList time: {0}", (DateTime.Now - beginTime).TotalMilliseconds);
            #endregion
        }

        public override void RefreshView()
        {
            // Data is reloaded through Sort before the base refresh runs, so the base sees the
            // updated list.
            LoadData();
            base.RefreshView();
        }

        private void LoadData()
        {
            Sort();
        }
        
        protected override PopupCommand GetGroupByCommand()
        {
            // The group-by command reflects the filter's stored group setting, not the groupName
            // last passed to Group.
            string groupModeName = CurrFilter.GroupBy;
            PopupCommand groupCommand = ConvertToGroupByCommand(groupModeName);
            return groupCommand;
        }

        /// <summary>
        /// Not Group by anything
        /// </summary>
        /// <param name="tasks"></param>
        /// <returns></returns>
        private static Dictionary<string, List<Task>> Ungroup(List<Task> tasks)
        {
            // Always returns exactly one entry, keyed "Ungrouped", even when the list is empty;
            // Group relies on that key to skip the header.
            List<Task> t_all = new List<Task>();

            Dictionary<string, List<Task>> resDic = new Dictionary<string, List<Task>>();
            resDic["Ungrouped"] = t_all;
            tasks.ForEach(p =>
            {
                resDic["Ungrouped"].Add(p);
            });
            return resDic;
        }

        /// <summary>
        /// Group By Time:
        /// Before Today/ Today/ Tommorrow/ This week/ Next week/ This month/ No Start Time
        /// 1. StartAt < Today.Start
        /// 2. Today.Start <= StartAt < Tommorrow.Start
        /// 3. Tommorrow.Start <= StartAt < Day.After.Tommorrow.Start
        /// 4. Day.After.Tommorrow.Start <= StartAt < This.Week.End + 1day
        /// 4. This.Week.End + 1day <= StartAt < Next.Week.End + 1day
        /// 5. Next.Week.End + 1day <= StartAt < This.Month.End + 1day
        /// 6. StartAt >= This.Month.End + 1day
        /// 7. StartAt == 0
        /// </summary>
        /// <param name="tasks"></param>
        /// <returns></returns>
        private static Dictionary<string, List<Task>> GroupByStartTime(List<Task> tasks)
        {
            List<Task> t_beforeToday = new List<Task>();
            List<Task> t_today = new List<Task>();
            List<Task> t_tomorrow = new List<Task>();
            List<Task> t_thisWeek = new List<Task>();
            List<Task> t_nextWeek = new List<Task>();
            List<Task> t_thisMonth = new List<Task>();
            List<Task> t_nextMonthAndFuture = new List<Task>();
            List<Task> t_noStartTime = new List<Task>();
            List<Task> t_yearly = new List<Task>();
            List<Task> t_monthly = new List<Task>();
            List<Task> t_weekly = new List<Task>();
            List<Task> t_daily = new List<Task>();

            Dictionary<string, List<Task>> resDic = new Dictionary<string, List<Task>>();
            foreach (Task p in tasks)
            {
                // Checks run top to bottom and the first match wins, so each task lands in at most
                // one bucket. Zero means no start time and is tested first, even for repeating
                // tasks. Every date bucket requires RepeatMode to be null, so any repeating task
                // skips the date buckets and falls to the repeat-mode checks. Boundaries are
                // millisecond values that are recomputed for each task, and each is an exclusive
                // upper bound.
                if (p.StartAt == 0)
                {
                    t_noStartTime.Add(p);
                }
                else if (p.StartAt < DateUtils.StartOfTodayMills() && p.RepeatMode == null)
                {
                    t_beforeToday.Add(p);
                }
                else if (p.StartAt < DateUtils.StartOfTomorrowMills() && p.RepeatMode == null)
                {
                    t_today.Add(p);
                }
                else if (p.StartAt < DateUtils.StartOfDayAfterTomorrowMills() && p.RepeatMode == null)
                {
                    t_tomorrow.Add(p);
                }
                else if (p.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7), DayOfWeek.Monday)) && p.RepeatMode == null)
                {
                    t_thisWeek.Add(p);
                }
                else if (p.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14), DayOfWeek.Monday)) && p.RepeatMode == null)
                {
                    t_nextWeek.Add(p);
                }
                else if (p.StartAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now)) && p.RepeatMode == null)
                {
                    t_thisMonth.Add(p);
                }
                else if (p.RepeatMode == null)
                {
                    // A non-repeating task with a start time at or after the start of next month;
                    // together with the earlier branches this covers every non-zero start time of
                    // a non-repeating task.
                    t_nextMonthAndFuture.Add(p);
                }
                else if (p.RepeatMode == "yearly")
                {
                    // Only the four literal repeat modes are matched; a task with any other
                    // non-null RepeatMode is placed in no group and does not appear in the result.
                    t_yearly.Add(p);
                }
                else if (p.RepeatMode == "monthly")
                {
                    t_monthly.Add(p);
                }
                else if (p.RepeatMode == "weekly")
                {
                    t_weekly.Add(p);
                }
                else if (p.RepeatMode == "daily")
                {
                    t_daily.Add(p);
                }
            }
            // Empty buckets are left out, so a bucket whose upper bound is at or before an earlier
            // bound never appears; for example, the this-week group stays empty whenever the week
            // boundary is not later than the start of the day after tomorrow.
            if (t_beforeToday.Count > 0)
            {
                resDic.Add(_beforeToday, t_beforeToday);
            }
            if (t_today.Count > 0)
            {
                resDic.Add(_today, t_today);
            }
            if (t_tomorrow.Count > 0)
            {
                resDic.Add(_tommorrow, t_tomorrow);
            }
            if (t_thisWeek.Count > 0)
            {
                resDic.Add(_thisWeek, t_thisWeek);
            }
            if (t_nextWeek.Count > 0)
            {
                resDic.Add(_nextWeek, t_nextWeek);
            }
            if (t_thisMonth.Count > 0)
            {
                resDic.Add(_thisMonth, t_thisMonth);
            }
            if (t_nextMonthAndFuture.Count > 0)
            {
                resDic.Add(_nextMonthAndFuture, t_nextMonthAndFuture);
            }
            // Repeating groups come after the date groups and are added daily, weekly, monthly,
            // yearly, the reverse of the order in which they are tested above.
            if (t_daily.Count > 0)
            {
                resDic.Add(_daily, t_daily);
            }
            if (t_weekly.Count > 0)
            {
                resDic.Add(_weekly, t_weekly);
            }
            if (t_monthly.Count > 0)
            {
                resDic.Add(_monthly, t_monthly);
            }
            if (t_yearly.Count > 0)
            {
                resDic.Add(_yearly, t_yearly);
            }
            // Tasks without a start time are added last, so their group follows every date and
            // repeat group.
            if (t_noStartTime.Count > 0)
            {
                resDic.Add(_noStartTime, t_noStartTime);
            }

            return resDic;
        }

        /// <summary>
        /// 1. EndAt < Today.Start
        /// 2. Today.Start <= EndAt < Tommorrow.Start
        /// 3. Tommorrow.Start <= EndAt < Day.After.Tommorrow.Start
        /// 4. Day.After.Tommorrow.Start <= EndAt < This.Week.End + 1day
        /// 4. This.Week.End + 1day <= EndAt < Next.Week.End + 1day
        /// 5. Next.Week.End + 1day <= EndAt < This.Month.End + 1day
        /// 6. EndAt >= This.Month.End + 1day
        /// 7. EndAt == 0
        /// </summary>
        /// <param name="tasks"></param>
        /// <returns></returns>
        protected static Dictionary<string, List<Task>> GroupByEndTime(List<Task> tasks)
        {
            List<Task> t_overdue = new List<Task>();
            List<Task> t_today = new List<Task>();
            List<Task> t_doitnow = new List<Task>();
            List<Task> t_tomorrow = new List<Task>();
            List<Task> t_thisWeek = new List<Task>();
            List<Task> t_nextWeek = new List<Task>();
            List<Task> t_thisMonth = new List<Task>();
            List<Task> t_nextMonthAndFuture = new List<Task>();
            List<Task> t_noStartTime = new List<Task>();

            Dictionary<string, List<Task>> resDic = new Dictionary<string, List<Task>>();

            // Tasks listed in the cache's do-now set are matched by their NUUID and take
            // precedence over their end time, so an overdue task in that set appears only under
            // the do-now group.
            List<string> pelrovelNowNUUIDs = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            foreach (Task p in tasks)
            {
                // The list lookup is linear, so the check costs the size of the do-now list for
                // each task.
                if (pelrovelNowNUUIDs.Contains(p.GetNUUID()))
                {
                    t_doitnow.Add(p);
                }
                else if (p.EndAt != 0)
                {
                    // End-time bands use the same exclusive boundaries as the start-time grouping,
                    // but repeat mode is ignored here, so repeating tasks are placed by their end
                    // time like any other task.
                    if (p.EndAt < DateUtils.StartOfTodayMills())
                    {
                        t_overdue.Add(p);
                    }
                    else if (p.EndAt < DateUtils.StartOfTomorrowMills())
                    {
                        t_today.Add(p);
                    }
                    else if (p.EndAt < DateUtils.StartOfDayAfterTomorrowMills())
                    {
                        t_tomorrow.Add(p);
                    }
                    else if (p.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7), DayOfWeek.Monday)))
                    {
                        t_thisWeek.Add(p);
                    }
                    else if (p.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14), DayOfWeek.Monday)))
                    {
                        t_nextWeek.Add(p);
                    }
                    else if (p.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now)))
                    {
                        t_thisMonth.Add(p);
                    }
                    else
                    {
                        t_nextMonthAndFuture.Add(p);
                    }
                }
                else
                {
                    // An end time of 0 means no deadline; this list is added under the no-deadline
                    // title, not the no-start-time title.
                    t_noStartTime.Add(p);
                }
            }
            // Output order is do-now, overdue, the date bands, next month and later, then no
            // deadline, with empty groups left out.
            if (t_doitnow.Count > 0)
            {
                resDic.Add(_doitnow, t_doitnow);
            }
            if (t_overdue.Count > 0)
            {
                resDic.Add(_overdue, t_overdue);
            }
            if (t_today.Count > 0)
            {
                resDic.Add(_today, t_today);
            }
            if (t_tomorrow.Count > 0)
            {
                resDic.Add(_tommorrow, t_tomorrow);
            }
            if (t_thisWeek.Count > 0)
            {
                resDic.Add(_thisWeek, t_thisWeek);
            }
            if (t_nextWeek.Count > 0)
            {
                resDic.Add(_nextWeek, t_nextWeek);
            }
            if (t_thisMonth.Count > 0)
            {
                resDic.Add(_thisMonth, t_thisMonth);
            }
            if (t_nextMonthAndFuture.Count > 0)
            {
                resDic.Add(_nextMonthandLater, t_nextMonthAndFuture);
            }
            if (t_noStartTime.Count > 0)
            {
                resDic.Add(_noEndTime, t_noStartTime);
            }
            return resDic;
        }

        protected static Dictionary<string, List<Task>> GroupByContext(List<Task> tasks)
        {
            Dictionary<string, List<Task>> resDic = new Dictionary<string, List<Task>>();
            List<string> pelrovelNowNUUIDS = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            // Do-now tasks are taken first by NUUID membership; the context and no-context passes
            // then leave them out by comparing UUIDs, so each task appears at most once.
            List<Task> task_doitnow = tasks.Where(t => pelrovelNowNUUIDS.Contains(t.GetNUUID())).ToList();
            if (task_doitnow.Count > 0)
            {
                resDic.Add(_doitnow, task_doitnow);
            }
            // Groups follow the order of the cached context list, and each context scans every
            // task, so the cost grows with contexts times tasks times do-now tasks.
            List<TContext> contexts = MainViewModel.PelrovelCache.AllContexts;

            foreach (TContext context in contexts)
            {
                // A task whose ContextId is set but matches no cached context is placed in no
                // group and is left out of the result.
                List<Task> t = tasks.Where(t2 => t2.ContextId == context.UUID && task_doitnow.All(now => now.UUID != t2.UUID)).ToList();
                if (t.Count > 0)
                {
                    // Contexts that share a name merge into a single group keyed by that name,
                    // with tasks appended in context order.
                    if (resDic.ContainsKey(context.Name))
                        resDic[context.Name].AddRange(t);
                    else
                        resDic.Add(context.Name, t);
                }
            }
            // Only a null, empty or blank ContextId counts as having no context; this group is
            // always added last.
            List<Task> t_noContext = tasks.Where(t => string.IsNullOrWhiteSpace(t.ContextId) && task_doitnow.All(now => now.UUID != t.UUID)).ToList();
            if (t_noContext.Count > 0)
            {
                resDic.Add(_noContext, t_noContext);
            }
            return resDic;
        }

        protected static Dictionary<string, List<Task>> GroupByProject(List<Task> tasks)
        {
            Dictionary<string, List<Task>> resDic = new Dictionary<string, List<Task>>();
            List<string> pelrovelNowNUUIDS = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            // Same do-now handling as the context grouping: NUUID membership selects the group,
            // UUID comparison keeps those tasks out of the later groups.
            List<Task> task_doitnow = tasks.Where(t => pelrovelNowNUUIDS.Contains(t.GetNUUID())).ToList();
            if (task_doitnow.Count > 0)
            {
                resDic.Add(_doitnow, task_doitnow);
            }
            // Projects are Task objects from the cache; their UUID is matched against each task's
            // ProjectId and their Title becomes the group key.
            List<Task> projects = MainViewModel.PelrovelCache.AllProjects;

            foreach (Task each in projects)
            {
                // Tasks whose ProjectId points to a project missing from the cache land in no
                // group, and the cost is projects times tasks times do-now tasks.
                List<Task> t = tasks.Where(t2 => t2.ProjectId == each.UUID && task_doitnow.All(now => now.UUID != t2.UUID)).ToList();
                if (t.Count > 0)
                {
                    // Projects with the same title share one group, appended in cache order.
                    if (resDic.ContainsKey(each.Title))
                        resDic[each.Title].AddRange(t);
                    else
                        resDic.Add(each.Title, t);
                }
            }
            // A blank or missing ProjectId means no project; this group comes after every project
            // group.
            List<Task> t_noProject = tasks.Where(t => String.IsNullOrWhiteSpace(t.ProjectId) && task_doitnow.All(now => now.UUID != t.UUID)).ToList();
            if (t_noProject.Count > 0)
            {
                resDic.Add(_noProject, t_noProject);
            }
            return resDic;
        }

        protected static Dictionary<string, List<Task>> GroupByPriority(List<Task> tasks)
        {
            List<Task> t_high = new List<Task>();
            List<Task> t_medium = new List<Task>();
            List<Task> t_low = new List<Task>();
            List<Task> t_nopriority = new List<Task>();
            List<Task> t_doitnow = new List<Task>();
            Dictionary<string, List<Task>> resDic = new Dictionary<string, List<Task>>();
            List<string> pelrovelNowNUUIDS = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            foreach (Task p in tasks)
            {
                // Do-now membership is checked before priority, so a high-priority task in the
                // do-now set appears only under the do-now group.
                if (pelrovelNowNUUIDS.Contains(p.GetNUUID()))
                {
                    t_doitnow.Add(p);
                }
                else if (p.Priority == 3)
                {
                    // Priority values map 3 to high, 2 to medium and 1 to low; any other value,
                    // for example 0 or 4, falls to no priority.
                    t_high.Add(p);
                }
                else if (p.Priority == 2)
                {
                    t_medium.Add(p);
                }
                else if (p.Priority == 1)
                {
                    t_low.Add(p);
                }
                else
                {
                    t_nopriority.Add(p);
                }
            }
            // Groups are added do-now, high, medium, low, then no priority, and empty ones are
            // left out.
            if (t_doitnow.Count > 0)
            {
                resDic.Add(_doitnow, t_doitnow);
            }
            if (t_high.Count > 0)
            {
                resDic.Add(_high, t_high);
            }
            if (t_medium.Count > 0)
            {
                resDic.Add(_medium, t_medium);
            }
            if (t_low.Count > 0)
            {
                resDic.Add(_low, t_low);
            }
            if (t_nopriority.Count > 0)
            {
                resDic.Add(_nopriority, t_nopriority);
            }
            return resDic;
        }

    }
}
