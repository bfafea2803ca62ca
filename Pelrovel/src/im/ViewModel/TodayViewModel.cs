/*
 * Builds the today list from the shared task cache. LoadTaskGroups, reached through ReloadTasks
 * and RefreshView, filters the cached tasks into _tasks and then calls Sort. Group buckets _tasks with one
 * of five static grouping functions and stores that function so Search can regroup the same way.
 * It then flattens the buckets into AllTaskList as a header item followed by that group's tasks.
 * Every grouping puts tasks marked Now first, ordered by Pos, and adds a bucket only when it is
 * non-empty. Tasks typed by the user are broadcast through the Messenger and are not added to _tasks
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Pelrovel.im.Model;
using Ralvinia.Resources.Controls;
using Pelrovel.DataAccess;
using GalaSoft.MvvmLight.Messaging;
using System.IO;
using System.Security.Principal;
using Pelrovel.DataAccess.Common;
using System.Windows;
using Pelrovel.im.Utility;
using Hardcodet.Wpf.TaskbarNotification;
using Pelrovel.DataAccess.Util;
using System.Text.RegularExpressions;

namespace Pelrovel.im.ViewModel
{
    public class TodayViewModel : PelrovelViewModelBase
    {
        #region Singleton

        /// <summary>
        /// Labels are read once, when the type is first used, and serve both as header text and as
        /// dictionary keys, so two labels resolving to the same text would make Dictionary.Add
        /// throw when both groups are present.
        /// </summary>
        private static readonly string _doitnow = App.Message("GroupTitlePelrovelNow");
        private static readonly string _beforeToday = App.Message("GroupTitleBeforeToday");
        private static readonly string _today = App.Message("GroupTitleToday");
        private static readonly string _tommorrow = App.Message("GroupTitleTomorrow");
        private static readonly string _thisWeek = App.Message("GroupTitleThisWeek");
        private static readonly string _nextWeek = App.Message("GroupTitleNextWeek");
        private static readonly string _thisMonth = App.Message("GroupTitleThisMonth");
        private static readonly string _nextMonthandLater = App.Message("GroupTitleNextMonthAndLater");
        private static readonly string _noStartTime = App.Message("GroupTitleNoStartTime");

        private static readonly string _noEndTime = App.Message("GroupTitleDeadlineNoDeadline");
        private static readonly string _overdue = App.Message("GroupTitleDeadlineOverdue");

        private static readonly string _high = App.Message("High");
        private static readonly string _medium = App.Message("Medium");
        private static readonly string _low = App.Message("Low");
        private static readonly string _nopriority = App.Message("GroupTitlePriorityNone");

        private static readonly string _noProject = App.Message("GroupTitleNoProject");
        private static readonly string _noContext = App.Message("GroupTitleNoContext");

        private static readonly string _allday = App.Message("GroupTitleAllday");
        private static readonly string _am = App.Message("GroupTitleAM");
        private static readonly string _pm = App.Message("GroupTitlePM");

        /// <summary>
        /// Holds the last result built by Search; being static, it is shared across instances
        /// rather than owned by the singleton.
        /// </summary>
        private static Dictionary<string, List<Task>> _oriDic;
        /// <summary>
        /// Set only by the constructor; Instance uses the parameterless constructor, which passes
        /// null here.
        /// </summary>
        private MainViewModel _parentViewModel;

        private ICommand _addTaskCommand;

        private TodayViewModel()
            : this(null)
        {

        }

        private TodayViewModel(MainViewModel parentViewModel)
        {
            this._parentViewModel = parentViewModel;
        }

        /// <summary>
        /// Created on first read; the command parameter is the text the user typed, passed
        /// unchanged to AddATask.
        /// </summary>
        public ICommand AddTaskCommand
        {
            get
            {
                if (_addTaskCommand == null)
                {
                    CreateAddTaskCommand();
                }
                return _addTaskCommand;
            }
        }

        #endregion
        private static TodayViewModel _instance = null;

        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards; the
        /// constructors are private, so callers outside the class can only get it here.
        /// </summary>
        public static TodayViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TodayViewModel();
                }
                return _instance;
            }
        }


        public void ReloadTasks() {
            LoadTaskGroups();
        }

        /// <summary>
        /// Matches key as a substring of the title or, when a note exists, the note, ignoring case:
        /// key "Mail" matches the title "Send email". The matches are regrouped with
        /// _currentGroupByFunc, which Group sets, so a search keeps the current grouping, and the
        /// result replaces _oriDic.
        /// </summary>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            var l = new List<TasksGroup>();
            // Both sides are lowered with ToLower, which uses the current culture; key must not be
            // null, or ToLower throws here.
            List<Task> searchResult = _tasks.Where<Task>(
                P => {
                    return P.Title.ToLower().Contains(key.ToLower())  ||
                        (P.Note != null && P.Note.ToLower().Contains(key.ToLower()));
                }).ToList<Task>();

            _oriDic = this._currentGroupByFunc(searchResult);
            return _oriDic;
        }

        /// <summary>
        /// Reloading comes first, so _tasks is already rebuilt when the base refresh runs.
        /// </summary>
        public override void RefreshView() {
            this.ReloadTasks();
            base.RefreshView();
        }

        public override void CompleteTask(Task task) {
            base.CompleteTask(task);
        }

        /// <summary>
        /// The groupName values are the No keys offered by GetGroups; any other value, null
        /// included, falls back to grouping by start time. The chosen function is kept for Search,
        /// and its result is cached in _groupCacheDic.
        /// </summary>
        public override void Group(string groupName)
        {
            DateTime start = DateTime.Now;

            CurrentGroupby = groupName;
            if (groupName == "starttime")
            {
                this._currentGroupByFunc = GroupByStartTime;
                _groupCacheDic = GroupByStartTime(_tasks);
            }
            else if (groupName == "endtime")
            {
                this._currentGroupByFunc = GroupByEndTime;
                _groupCacheDic = GroupByEndTime(_tasks);
            }
            else if (groupName == "context")
            {
                this._currentGroupByFunc = GroupByContext;
                _groupCacheDic = GroupByContext(_tasks);
            }
            else if (groupName == "project")
            {
                this._currentGroupByFunc = GroupByProject;
                _groupCacheDic = GroupByProject(_tasks);
            }
            else if (groupName == "priority")
            {
                this._currentGroupByFunc = GroupByPriority;
                _groupCacheDic = GroupByPriority(_tasks);
            }
            else
            {
                this._currentGroupByFunc = GroupByStartTime;
                _groupCacheDic = GroupByStartTime(_tasks);
            }
            Console.WriteLine("Group Time: {0}", (DateTime.Now - start).TotalMilliseconds);
          
            start = DateTime.Now;
            // AllTaskList is cleared and rebuilt from scratch, so the dictionary's enumeration
            // order decides the order of groups on screen.
            AllTaskList.Clear();
            foreach (KeyValuePair<string, List<Task>> kv in _groupCacheDic)
            {
                // A collapsed group still shows its header with the full count: a collapsed AM
                // group of 4 tasks yields one header with GroupNumber 4 and no task rows, because
                // continue skips adding the tasks.
                if (this._isCollapsed && this._collapsedHeaders.Any(h => h == kv.Key))
                {
                    AllTaskList.Add(new TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        IsCollapse = true,
                        GroupNumber = kv.Value.Count()
                    });
                    continue;
                }
                AllTaskList.Add(new TaskGroupHeaderItem()
                {
                    GroupHeaderName = kv.Key,
                    GroupNumber = kv.Value.Count()
                });
                kv.Value.ForEach(t => AllTaskList.Add(t));
            }
            Console.WriteLine("AllTaskList time: {0}", (DateTime.Now - start).TotalMilliseconds);
        }

        /// <summary>
        /// 最重要的函数，用来将数据归成不同的组，分组规则如下
        /// 1. PelrovelNow
        /// 2. AM，PM，Allday
        /// </summary>
        /// <returns></returns>
        private static Dictionary<string, List<Task>> GroupByStartTime(List<Task> tasks)
        {
            // Buckets by StartAt, a millisecond value. Now tasks come first, then anything
            // starting before today, then the rest split by time of day, so every task lands in
            // exactly one bucket. A StartAt of 0 is below the start of today and therefore goes to
            // the before-today group.
            var t_doitnow = new List<Task>();
            var t_beforeToday = new List<Task>();
            var t_allday = new List<Task>();
            var t_am = new List<Task>();
            var t_pm = new List<Task>();

            var groupedtasks = new Dictionary<string, List<Task>>();

            var doitnowTasks = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            foreach (Task task in tasks)
            {
                var today_start = DateUtils.StartOfTodayMills();

                // Now is tested first, so a Now task never also appears under its start time.
                if (task.Now)
                {
                    t_doitnow.Add(task);
                }
                else if (task.StartAt < today_start)
                {
                    t_beforeToday.Add(task);
                }
                else
                {
                    var t = DateUtils.ConvertToDateTime(task.StartAt);
                    // A start of exactly midnight counts as all day. Today at 00:00 goes to all
                    // day and 09:30 to AM. Both 12:00 and 14:15 go to PM, because noon itself
                    // fails the below-12:00 test.
                    if (t.TimeOfDay.Equals(new System.TimeSpan(0, 0, 0)))
                    {
                        t_allday.Add(task);
                    }
                    else
                    {
                        var dt = DateUtils.ConvertToDateTime(task.StartAt);
                        if (dt.TimeOfDay < new System.TimeSpan(12, 0, 0))
                        {
                            t_am.Add(task);
                        }
                        else if (DateUtils.ConvertToDateTime(task.StartAt).TimeOfDay >= new System.TimeSpan(12, 0, 0))
                        {
                            t_pm.Add(task);
                        }
                    }
                }
            }
            if (t_doitnow.Count > 0)
            {
                // Now tasks keep their manual order by Pos; all-day tasks use their own comparer,
                // while before-today, AM and PM share the AM/PM comparer.
                groupedtasks.Add(_doitnow, t_doitnow.OrderBy(t => t.Pos).ToList());
            }
            if (t_beforeToday.Count > 0)
            {
                t_beforeToday.Sort(TaskTodayAMPMComparer.GetInstance());
                groupedtasks.Add(_beforeToday, t_beforeToday);
            }
            if (t_allday.Count > 0)
            {
                var contexts = MainViewModel.PelrovelCache.AllContexts;
                t_allday.Sort(TaskTodayAllDayComparer.GetInstance());
                groupedtasks.Add(_allday, t_allday);
            }
            if (t_am.Count > 0)
            {
                t_am.Sort(TaskTodayAMPMComparer.GetInstance());
                groupedtasks.Add(_am, t_am);
            }
            if (t_pm.Count > 0)
            {
                t_pm.Sort(TaskTodayAMPMComparer.GetInstance());
                groupedtasks.Add(_pm, t_pm);
            }
            return groupedtasks;
        }

        /// <summary>
        /// Buckets by deadline, EndAt in milliseconds, where 0 means none. The tests run in order
        /// and the first match wins, so the ranges never overlap: an overdue deadline is below
        /// every later bound too, yet lands only in overdue.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByEndTime(List<Task> tasks)
        {
            var t_doitnow = new List<Task>();
            var t_overdue = new List<Task>();
            var t_today = new List<Task>();
            var t_tomorrow = new List<Task>();
            var t_thisWeek = new List<Task>();
            var t_nextWeek = new List<Task>();
            var t_thisMonth = new List<Task>();
            var t_nextMonthAndLater = new List<Task>();
            var t_noEndTime = new List<Task>();

            var groupedtasks = new Dictionary<string, List<Task>>();

            var doitnowTasks = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            foreach (Task task in tasks)
            {
                if (task.Now)
                {
                    t_doitnow.Add(task);
                }
                else if (task.EndAt == 0)
                {
                    t_noEndTime.Add(task);
                }
                else
                {
                    if (task.EndAt < DateUtils.StartOfTodayMills())
                    {
                        t_overdue.Add(task);
                    }
                    else if (task.EndAt < DateUtils.StartOfTomorrowMills())
                    {
                        t_today.Add(task);
                    }
                    else if (task.EndAt < DateUtils.StartOfDayAfterTomorrowMills())
                    {
                        t_tomorrow.Add(task);
                    }
                    else if (task.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7), DayOfWeek.Monday)))
                    {
                        t_thisWeek.Add(task);
                    }
                    else if (task.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14), DayOfWeek.Monday)))
                    {
                        t_nextWeek.Add(task);
                    }
                    else if (task.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now)))
                    {
                        t_thisMonth.Add(task);
                    }
                    else
                    {
                        t_nextMonthAndLater.Add(task);
                    }
                }
            }
            if (t_doitnow.Count > 0)
            {
                groupedtasks.Add(_doitnow, t_doitnow.OrderBy(t => t.Pos).ToList());
            }
            if (t_overdue.Count > 0)
            {
                // Apart from Now, every deadline bucket is ordered by TaskTodayOtherComparer;
                // empty buckets are skipped, so no header appears for them.
                t_overdue.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_overdue, t_overdue);
            }
            if (t_today.Count > 0)
            {
                t_today.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_today, t_today);
            }
            if (t_tomorrow.Count > 0)
            {
                t_tomorrow.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_tommorrow, t_tomorrow);
            }
            if (t_thisWeek.Count > 0)
            {
                t_thisWeek.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_thisWeek, t_thisWeek);
            }
            if (t_nextWeek.Count > 0)
            {
                t_nextWeek.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_nextWeek, t_nextWeek);
            }
            if (t_thisMonth.Count > 0)
            {
                t_thisMonth.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_thisMonth, t_thisMonth);
            }
            if (t_nextMonthAndLater.Count > 0)
            {
                t_nextMonthAndLater.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_nextMonthandLater, t_nextMonthAndLater);
            }
            if (t_noEndTime.Count > 0)
            {
                t_noEndTime.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_noEndTime, t_noEndTime);
            }

            return groupedtasks;
        }

        /// <summary>
        /// Groups by context in the order AllContexts gives. Now tasks come first, then one group
        /// per context named by its Name, then tasks with a blank ContextId. Now tasks are left out
        /// of later groups by UUID, so each task appears at most once. A task whose ContextId
        /// matches no cached context falls in none of the groups and is not listed. Contexts with
        /// the same name share one group; a name equal to the Now or no-context label makes Add
        /// throw.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByContext(List<Task> tasks)
        {
            var groupedtasks = new Dictionary<string, List<Task>>();

            var doitnowTasks = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            var doitnow_tasks = tasks.Where(t => t.Now).OrderBy(t => t.Pos).ToList();
            if (doitnow_tasks.Count > 0)
            {
                groupedtasks.Add(_doitnow, doitnow_tasks);
            }

            var contexts = MainViewModel.PelrovelCache.AllContexts;
            foreach (TContext context in contexts)
            {
                // For each context the whole task list is scanned again, and the Now list for each
                // match, so the cost grows with contexts times tasks.
                var each_tasks = tasks.Where(t => t.ContextId == context.UUID &&
                    doitnow_tasks.All(now => now.UUID != t.UUID)
                ).ToList();
                if (each_tasks.Count > 0)
                {
                    if (groupedtasks.ContainsKey(context.Name))
                    {
                        each_tasks.AddRange(groupedtasks[context.Name]);
                    }
                    each_tasks.Sort(TaskTodayOtherComparer.GetInstance());
                    groupedtasks[context.Name] = each_tasks;
                }
            }
            // 将没有context的任务加到group的结尾
            var t_no_context = tasks.Where(t => string.IsNullOrWhiteSpace(t.ContextId) &&
                                           doitnow_tasks.All(now => now.UUID != t.UUID) ).ToList();
            if (t_no_context.Count > 0)
            {
                t_no_context.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_noContext, t_no_context);
            }
            return groupedtasks;
        }

        /// <summary>
        /// Follows the same scheme as GroupByContext, but with projects. Each cached project is a
        /// Task whose Title names its group, and tasks match on ProjectId. Tasks with a blank
        /// ProjectId come last. A ProjectId that names no cached project leaves the task out of
        /// every group; projects with the same title share one group.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByProject(List<Task> tasks)
        {
            var groupedtasks = new Dictionary<string, List<Task>>();

            var doitnowTasks = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            var doitnow_tasks = tasks.Where(t => t.Now).OrderBy(t => t.Pos).ToList();
            if (doitnow_tasks.Count > 0)
            {
                groupedtasks.Add(_doitnow, doitnow_tasks);
            }

            var projects = MainViewModel.PelrovelCache.AllProjects;
            foreach (Task each in projects)
            {
                var each_tasks = tasks.Where(t => t.ProjectId == each.UUID &&
                                             doitnow_tasks.All(now => now.UUID != t.UUID)
                                            ) .ToList();
                if (each_tasks.Count > 0)
                {
                    if (groupedtasks.ContainsKey(each.Title))
                    {
                        each_tasks.AddRange(groupedtasks[each.Title]);
                    }
                    each_tasks.Sort(TaskTodayOtherComparer.GetInstance());
                    groupedtasks[each.Title] = each_tasks;
                }
            }
            var t_no_project = tasks.Where(t => string.IsNullOrWhiteSpace(t.ProjectId) &&
                                           doitnow_tasks.All(now => now.UUID != t.UUID)
                                          ).ToList();
            if (t_no_project.Count > 0)
            {
                t_no_project.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_noProject, t_no_project);
            }

            return groupedtasks;
        }

        /// <summary>
        /// Maps Priority 3 to high, 2 to medium and 1 to low; any other value, such as 0 or 5, goes
        /// to the no-priority group. Groups are added high first, not in the order the lists are
        /// declared.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByPriority(List<Task> tasks)
        {
            var t_doitnow = new List<Task>();
            var t_low = new List<Task>();
            var t_medium = new List<Task>();
            var t_high = new List<Task>();
            var t_nopriority = new List<Task>();

            var groupedtasks = new Dictionary<string, List<Task>>();

            var doitnowTasks = MainViewModel.PelrovelCache.PelrovelNowTaskNUUIDs;
            foreach (Task task in tasks)
            {
                if (task.Now)
                {
                    t_doitnow.Add(task);
                }
                else if (task.Priority == 3)
                {
                    t_high.Add(task);
                }
                else if (task.Priority == 2)
                {
                    t_medium.Add(task);
                }
                else if (task.Priority == 1)
                {
                    t_low.Add(task);
                }
                else
                {
                    t_nopriority.Add(task);
                }
            }
            if (t_doitnow.Count > 0)
            {
                groupedtasks.Add(_doitnow, t_doitnow.OrderBy(t => t.Pos).ToList());
            }
            if (t_high.Count > 0)
            {
                t_high.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_high, t_high);
            }
            if (t_medium.Count > 0)
            {
                t_medium.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_medium, t_medium);
            }
            if (t_low.Count > 0)
            {
                t_low.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_low, t_low);
            }
            if (t_nopriority.Count > 0)
            {
                t_nopriority.Sort(TaskTodayOtherComparer.GetInstance());
                groupedtasks.Add(_nopriority, t_nopriority);
            }

            return groupedtasks;
        }

        private void CreateAddTaskCommand()
        {
            // Built without a CanExecute predicate, so the command is always enabled and always
            // runs AddATask.
            this._addTaskCommand = new RelayCommand<string>(txt =>
            {
                this.AddATask(txt);
            });
        }

        /// <summary>
        /// The text is parsed by Task.CreateTask, and nothing is sent when the parsed title is
        /// blank. Otherwise the task is put in the today box and passed through HandleBoxType. It
        /// is then broadcast to Messenger recipients registered for Task; _tasks is not changed here.
        /// </summary>
        private void AddATask(string taskString)
        {
            var task = Task.CreateTask(taskString);
            if (!string.IsNullOrWhiteSpace(task.Title))
            {
                task.BoxType = BoxTypes.Today;
                NewTaskViewModel.HandleBoxType(task);
                Messenger.Default.Send<Task>(task);
            }
        }

        public override void SaveGroupBy(string groupBy)
        {
            // Uses the box key "today", the same Type that GetGroupByCommand looks up among the
            // cached boxes.
            ActualSaveGroupBy("today", groupBy);
        }

        #region implement LeafTaskGroup

        protected override PopupCommand GetGroupByCommand()
        {
            // With no today box in the cache an empty PopupCommand is returned; otherwise the
            // box's saved GroupBy is converted into a command.
            DataAccess.Box box = MainViewModel.PelrovelCache.Boxes.FirstOrDefault(b => b.Type == "today");
            if (box == null)
            {
                return new PopupCommand();
            }
            var currentGroupby = box.GroupBy;
            PopupCommand command = ConvertToGroupByCommand(currentGroupby);
            return command;
        }

        public override IEnumerable<PopupCommand> GetGroups()
        {
            // The No values here are exactly the strings Group compares against; changing one
            // without changing Group sends that choice to the start-time fallback. Start time is
            // checked by default.
            var comms = new List<PopupCommand>
                {
                    new PopupCommand(){No = "starttime", Txt= App.Message("GroupStartTime"), IsChecked=true},
                    new PopupCommand(){No = "endtime", Txt= App.Message("GroupDeadline"), IsChecked = false},
                    new PopupCommand(){No = "context", Txt= App.Message("GroupContext"), IsChecked = false},
                    new PopupCommand(){No = "project", Txt= App.Message("GroupProject"), IsChecked = false},
                    new PopupCommand(){No = "priority", Txt= App.Message("GroupPriority"), IsChecked = false}
                };
            return comms;
        }
        #endregion

        #region LoadTaskGroups

        /// <summary>
        ///  Load all the tasks, and grouped.
        /// </summary>
        private void LoadTaskGroups()
        {
            var startOfTomorrowMills = DateUtils.StartOfTomorrowMills();

            // Keeps tasks whose Attribute is "plan" and DataType is "task", that are Actived, have
            // no RepeatMode, and start before tomorrow, which includes every earlier day. Calling
            // Equals on the literal makes a null Attribute give false rather than throw.
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where((task) => 
                task != null && "plan".Equals(task.Attribute) && task.Actived && 
                task.DataType.Equals("task") && task.RepeatMode == null &&
                task.StartAt < startOfTomorrowMills).ToList();
            // 由于今天时需要显示之前的所有计划（到今天开始前）
            for (int i = _tasks.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt does not shift entries not yet visited. A
                // task is dropped only when its project is found in the cache and is inactive; a
                // task whose project is missing stays.
                if (!string.IsNullOrWhiteSpace(_tasks[i].ProjectId))
                {
                    Task projectTask = MainViewModel.PelrovelCache.AllProjects.FirstOrDefault(
                        p => p.UUID == _tasks[i].ProjectId);
                    if (projectTask != null && projectTask.Status == Default.INACTIVE)
                    {
                        _tasks.RemoveAt(i);
                    }
                }
            }
            // Every remaining task is tagged with the today box before Sort runs.
            _tasks.ForEach((each) => { each.CurrBox = BoxTypes.Today; });
            Sort();
        }

        #endregion
    }
}
