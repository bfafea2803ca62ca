/*
 * Builds the grouped list shown for the "next" box. It keeps cached live "next" tasks that are
 * active, not completed, not trashed and not in an inactive project, groups them by project,
 * context, priority or deadline, and flattens the groups into AllTaskList as header items followed
 * by tasks. _tasks holds the filtered tasks, _groupCacheDic the current grouping, and
 * _currentGroupByFunc the grouping function that Group last chose; search, refresh and completion
 * reuse that function. The _isShowOne flag switches between showing every task and showing only
 * the first task per group, with the header still giving the full count.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Ralvinia.Resources.Controls;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.DataAccess;
using Pelrovel.Business;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Utility;

namespace Pelrovel.im.ViewModel
{
    public class NextBoxViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// Header titles are read once through App.Message and then used as dictionary keys, so
        /// each grouping's titles must differ from one another for the res.Add calls below to
        /// succeed.
        /// </summary>
        private static string _noProject = App.Message("GroupTitleNoProject");
        private static string _noContext = App.Message("GroupTitleNoContext");
        private static string _high = App.Message("High");
        private static string _medium = App.Message("Medium");
        private static string _low = App.Message("Low");
        private static string _nopriority = App.Message("GroupTitlePriorityNone");

        private static string _today = App.Message("GroupTitleToday");
        private static string _tommorrow = App.Message("GroupTitleTomorrow");
        private static string _thisWeek = App.Message("GroupTitleThisWeek");
        private static string _nextWeek = App.Message("GroupTitleNextWeek");
        private static string _thisMonth = App.Message("GroupTitleThisMonth");
        private static string _nextMonthandLater = App.Message("GroupTitleNextMonthAndLater");
        private static string _noStartTime = App.Message("GroupTitleNoStartTime");
        private static string _noEndTime = App.Message("GroupTitleDeadlineNoDeadline");
        private static string _overdue = App.Message("GroupTitleDeadlineOverdue");
        /// <summary>
        /// Shared instance handed out by CreateInstance; it is created on the first call.
        /// </summary>
        private static NextBoxViewModel _instance = null;
        /// <summary>
        /// Static, so one search result is shared by every instance; only Search writes it.
        /// </summary>
        private static Dictionary<string, List<Task>> _oriDic;
        /// <summary>
        /// Set by ShowOneTask and ShowAllTasks; refresh, tag filtering, completion, Group and
        /// ExpandGroup read it to choose between one task per group and all tasks.
        /// </summary>
        private bool _isShowOne;
        /// <summary>
        /// Every call after the first returns the same object, although the public constructor
        /// still allows separate instances.
        /// </summary>
        public static NextBoxViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new NextBoxViewModel();
            }
            return _instance;
        }

        public NextBoxViewModel()
        {
        }

        /// <summary>
        /// Refills _tasks from the cache with the "next" filter, then removes tasks whose project
        /// is inactive, copies the cache's cs and ps into contexts and projects, and finally calls
        /// Sort.
        /// </summary>
        private void LoadData()
        {
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(t => t != null && t.Attribute == "next" && t.Actived
                && t.CompletedAt == 0 && t.TrashedAt == 0 && t.DataType == "task").ToList();
            // Walking backwards keeps the indexes of unvisited entries valid when RemoveAt shifts
            // later items down.
            for (int i = _tasks.Count() - 1; i >= 0; i--)
            {
                if (!string.IsNullOrWhiteSpace(_tasks[i].ProjectId))
                {
                    var project = MainViewModel.PelrovelCache.AllProjects.FirstOrDefault(p => p.UUID == _tasks[i].ProjectId);
                    // A task whose ProjectId matches no cached project is kept, just like a task
                    // with no project.
                    if (project != null && project.Status == Default.INACTIVE)
                    {
                        _tasks.RemoveAt(i);
                    }
                }
            }
            contexts = MainViewModel.PelrovelCache.cs;
            projects = MainViewModel.PelrovelCache.ps;
            Sort();
        }

        /// <summary>
        /// Regroups from the cache and shows one task per group. The header's GroupNumber is the
        /// full group size, so a group of 5 tasks gives a header showing 5 followed by only its
        /// first task. The grouping functions add only non-empty lists, so Value[0] exists.
        /// </summary>
        public void ShowOneTask()
        {
            _isShowOne = true;
            var tempDic = GroupByOne();
            AllTaskList.Clear();
            foreach (var item in tempDic)
            {
                var header = new TaskGroupHeaderItem
                {
                    GroupHeaderName = item.Key,
                    GroupNumber = item.Value.Count(),
                    IsShowCount = true
                };
                AllTaskList.Add(header);
                AllTaskList.Add(item.Value[0]);
            }
        }


        /// <summary>
        /// Same regrouping as ShowOneTask, but each header is followed by every task in its group,
        /// in the group's own order.
        /// </summary>
        public void ShowAllTasks()
        {
            _isShowOne = false;
            var tempDic = GroupByAll();
            AllTaskList.Clear();
            foreach (var item in tempDic)
            {
                var header = new TaskGroupHeaderItem()
                {
                    GroupHeaderName = item.Key,
                    GroupNumber = item.Value.Count()
                };
                AllTaskList.Add(header);
                item.Value.ForEach(t =>
                {
                    AllTaskList.Add(t);
                });
            }
        }

        public override void SaveGroupBy(string groupBy)
        {
            // Stores the choice under the "next" box type, the same type GetGroupByCommand looks
            // up.
            this.ActualSaveGroupBy("next", groupBy);
        }

        protected override PopupCommand GetGroupByCommand()
        {
            var targetBox = MainViewModel.PelrovelCache.Boxes.FirstOrDefault(b => b.Type == "next");
            // If the cache holds no box of type "next", an empty command is returned instead of a
            // converted saved setting.
            if (targetBox == null)
            {
                return new PopupCommand();
            }
            var groupBy = targetBox.GroupBy;
            var pc = this.ConvertToGroupByCommand(groupBy);
            return pc;
        }

        /// <summary>
        /// Matches case-insensitively by lower-casing both sides, on the title or on a non-null
        /// note. For example, key "Call" matches the title "call mom", and an empty key matches
        /// every task. The matches are grouped with the current function and the result is kept in
        /// _oriDic.
        /// </summary>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            var tasks = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
            _oriDic = _currentGroupByFunc.Invoke(tasks);
            return _oriDic;
        }

        /// <summary>
        /// Reloads data first. In one-task mode the rebuild goes through RefreshWithRemb to
        /// ShowOneTask, so the base refresh does not expand the groups to every task.
        /// </summary>
        public override void RefreshView()
        {
            LoadData();
            if (_isShowOne)
            {
                RefreshWithRemb();
                return;
            }
            base.RefreshView();
        }

        /// <summary>
        /// In one-task mode the list is rebuilt by ShowOneTask instead of by the base method.
        /// </summary>
        public override void RefreshWithRemb()
        {
            if (_isShowOne)
            {
                ShowOneTask();
                return;
            }
            base.RefreshWithRemb();
        }

        /// <summary>
        /// The base filter runs first, and the one-task layout is then rebuilt by ShowOneTask.
        /// </summary>
        public override void TagFilter(List<string> tags, bool showALL = false, bool showUnTag = false)
        {
            base.TagFilter(tags, showALL, showUnTag);
            if (_isShowOne)
            {
                ShowOneTask();
            }
        }

        /// <summary>
        /// Removes a completed task from the list and from the cached groups. In one-task mode it
        /// either fills the emptied slot with the group's next task or drops the group's header.
        /// </summary>
        public override void CompleteTask(Task task)
        {
            // The index is taken before removal so that a replacement task can go back into the
            // same slot.
            var index = AllTaskList.IndexOf(task);
            AllTaskList.Remove(task);
            MainViewModel.PelrovelCache.CompleteTask(task);

            if (_isShowOne)
            {
                // The group key is looked up by UUID before _groupCacheDic is rebuilt below.
                var oKey = _groupCacheDic.FirstOrDefault(kv => kv.Value.Any(t => t.UUID == task.UUID)).Key;

                // This reload reads from Service rather than the cache and filters on HiddenAt
                // instead of CompletedAt and TrashedAt. It then loads subtasks and extra
                // attributes before regrouping.
                _tasks = Service.GetAllLiveTasks().Where(t => t.Attribute == "next" && t.Actived &&
                    t.HiddenAt == 0 && t.DataType == "task"
                    && !MainViewModel.PelrovelCache.AllProjects.Any(p => p.UUID == t.ProjectId && p.Status == Default.INACTIVE)).ToList();
                _tasks.LoadSubtasksForTaskList();
                _tasks.LoadExtraAttributeForTaskList(contexts, projects);
                _groupCacheDic = _currentGroupByFunc.Invoke(_tasks);

                // In one-task mode each header is followed by exactly one task. For example, in
                // [H(A), t1, H(B), t2], completing t1 at index 1 puts A's new first task at index
                // 1 if A still has tasks; otherwise RemoveAt(0) drops H(A).
                if (_groupCacheDic.Keys.Contains(oKey))
                {
                    var selectedTask = _groupCacheDic[oKey][0];
                    AllTaskList.Insert(index, selectedTask);
                }
                else
                {
                    AllTaskList.RemoveAt(index - 1);
                }
            }
            else
            {
                //Remove TaskGroupHeaderNOde and item that is under the header if the task is end the group   
                for (int i = AllTaskList.Count() - 1; i >= 0; i--)
                {
                    // A header that is last in the list, or that is directly followed by another
                    // header, has no tasks left. The first such header found from the end is
                    // removed. Checking i + 1 first keeps AllTaskList[i + 1] within range. For
                    // example, removing t2 from [H(A), t1, H(B), t2] leaves H(B) at the end, so it
                    // is removed.
                    if (AllTaskList[i] is TaskGroupHeaderItem && i + 1 >= AllTaskList.Count())
                    {
                        AllTaskList.RemoveAt(i);
                        break;
                    }
                    else if (AllTaskList[i] is TaskGroupHeaderItem && AllTaskList[i + 1] is TaskGroupHeaderItem)
                    {
                        AllTaskList.RemoveAt(i);
                        break;
                    }
                }
            }

            //update topbar count
            var text = AllTaskList.Where(p => p is Task).Count().ToString();
            // The top bar count is the number of Task items left in AllTaskList, and headers are
            // not counted.
            Messenger.Default.Send(new TopBarMessage() { count = Convert.ToInt32(text), TopText = string.Format(App.Message("Topbar_NumberOftasks"), text) });
            Messenger.Default.Send(new RefreshDailyPlanView());

            // The containing group is found by Id here, whereas the lookup above matched by UUID.
            // If several groups hold the task, the last one found wins.
            string groupName = string.Empty;
            foreach (var kv in _groupCacheDic)
            {
                var kvTasks = kv.Value;
                if (kvTasks.Any(t => t.Id == task.Id))
                {
                    groupName = kv.Key;
                }
            }
            if (!string.IsNullOrEmpty(groupName))
            {
                _groupCacheDic[groupName].Remove(task);
            }
            _tasks.Remove(task);
        }

        public override IEnumerable<PopupCommand> GetGroups()
        {
            // The No values are the same strings that Group's switch handles, and "project" is
            // checked by default.
            return new List<PopupCommand>()
            {
                new PopupCommand(){No = "project", Txt = App.Message("GroupProject"), IsChecked = true},
                new PopupCommand(){No = "context", Txt = App.Message("GroupContext"), IsChecked = false},
                new PopupCommand(){No = "priority", Txt = App.Message("GroupPriority"), IsChecked = false},
                new PopupCommand(){No = "endtime", Txt = App.Message("GroupDeadline"), IsChecked = false}
            };
        }

        /// <summary>
        /// Records the grouping, picks the grouping function and stores it for later regrouping,
        /// builds _groupCacheDic, then flattens it into AllTaskList. Any unrecognised name falls
        /// back to project grouping.
        /// </summary>
        public override void Group(string groupName)
        {
            var t1 = DateTime.Now;
            this.CurrentGroupby = groupName;
            _groupCacheDic = new Dictionary<string, List<Task>>();
            switch (groupName)
            {
                case "project":
                    _currentGroupByFunc = GroupByProject;
                    _groupCacheDic = GroupByProject(_tasks);
                    break;
                case "context":
                    _currentGroupByFunc = GroupByContext;
                    _groupCacheDic = GroupByContext(_tasks);
                    break;
                case "priority":
                    _currentGroupByFunc = GroupByPriority;
                    _groupCacheDic = GroupByPriority(_tasks);
                    break;
                case "endtime":
                    _currentGroupByFunc = GroupByEndTime;
                    _groupCacheDic = GroupByEndTime(_tasks);
                    break;
                default:
                    _currentGroupByFunc = GroupByProject;
                    _groupCacheDic = GroupByProject(_tasks);
                    break;
            }
            // Prints the elapsed milliseconds for grouping and, further down, for building the
            // list.
            Console.WriteLine("groupCacheDic Load:{0}", (DateTime.Now - t1).TotalMilliseconds);
            t1 = DateTime.Now;
            AllTaskList.Clear();
            foreach (var kv in _groupCacheDic)
            {
                var groupKey = kv.Key;
                // Rows in the list are ordered by Pos for every grouping, while _groupCacheDic
                // keeps each grouping's own order, which ExpandGroup and ShowOneTask use.
                List<Task> tasks = kv.Value.OrderBy(t => t.Pos).ToList();
                if (_isShowOne)
                {
                    //Add header
                    AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, IsCollapse = false, GroupNumber = kv.Value.Count() });
                    AllTaskList.Add(tasks[0]);
                }
                else
                {
                    // A collapsed group gets only a header marked IsCollapse, and its tasks are
                    // skipped. ExpandGroup can insert them later.
                    if (_isCollapsed)
                    {
                        if (_collapsedHeaders.Any(h => h == kv.Key))
                        {
                            AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, IsCollapse = true, GroupNumber = kv.Value.Count() });
                            continue;
                        }
                    }
                    AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() });
                    tasks.ForEach(t =>
                    {
                        AllTaskList.Add(t);
                    });
                }
            }
            Console.WriteLine("AllTaskList Load:{0}", (DateTime.Now - t1).TotalMilliseconds);
        }

        protected override void ExpandGroup(string groupName)
        {
            // Does nothing unless the group is cached, non-empty and has a header in the list.
            if (_groupCacheDic != null && _groupCacheDic.ContainsKey(groupName) && _groupCacheDic[groupName] != null && _groupCacheDic[groupName].Count() > 0)
            {
                var tgheader = AllTaskList.FirstOrDefault(P => P is TaskGroupHeaderItem && (P as TaskGroupHeaderItem).GroupHeaderName.Equals(groupName));
                if (tgheader != null)
                {
                    // Tasks are inserted right after the header, in cached order. For example,
                    // with the header at index 4 they go to 5, 6 and so on. In one-task mode only
                    // the first task is inserted.
                    var index = AllTaskList.IndexOf(tgheader) + 1;
                    foreach (var t in _groupCacheDic[groupName])
                    {
                        AllTaskList.Insert(index++, t);
                        if (_isShowOne)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups are added in the cache's project order, with the no-project group last. Projects
        /// that share a Title merge into one group that is re-sorted by Pos. A task whose non-blank
        /// ProjectId matches no project ends up in no group.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByProject(List<Task> tasks)
        {
            var res = new Dictionary<string, List<Task>>();
            var projects = MainViewModel.PelrovelCache.AllProjects;
            foreach (var each in projects)
            {
                var eachList = tasks.Where(t => t.ProjectId == each.UUID).OrderBy(p => p.Pos).ToList(); ;
                if (eachList.Count() > 0)
                {
                    res[each.Title] = res.ContainsKey(each.Title) ? res[each.Title].Concat(eachList).OrderBy(p => p.Pos).ToList() : eachList;
                }
            }
            //notProject
            var noProjectList = tasks.Where(t => string.IsNullOrWhiteSpace(t.ProjectId)).OrderBy(p => p.Pos).ToList();
            if (noProjectList.Count() > 0)
            {
                res.Add(_noProject, noProjectList);
            }
            return res;
        }

        /// <summary>
        /// Keyed by context Name. Contexts with the same name merge, and each list is sorted with
        /// TaskNextComparer. As with projects, a non-blank ContextId that matches no context leaves
        /// the task ungrouped.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByContext(List<Task> tasks)
        {
            var res = new Dictionary<string, List<Task>>();
            var contexts = MainViewModel.PelrovelCache.AllContexts;
            foreach (var context in contexts)
            {
                var eachList = tasks.Where(t => t.ContextId == context.UUID).ToList();
                if (eachList.Count > 0)
                {
                    if (res.ContainsKey(context.Name))
                    {
                        eachList.AddRange(res[context.Name]);
                    }
                    eachList.Sort(TaskNextComparer.GetInstance());
                    res[context.Name] = eachList;
                }
            }
            //noContext
            var noContextList = tasks.Where(t => string.IsNullOrWhiteSpace(t.ContextId)).ToList();
            if (noContextList.Count() > 0)
            {
                noContextList.Sort(TaskNextComparer.GetInstance());
                res.Add(_noContext, noContextList);
            }
            return res;
        }

        /// <summary>
        /// Priority 3 is high, 2 is medium and 1 is low; any other value, such as 0 or 5, goes to
        /// no priority. Buckets are added in the order high, medium, low, none, each sorted by Pos,
        /// and empty buckets are left out.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByPriority(List<Task> tasks)
        {
            List<Task> low = new List<Task>();
            List<Task> mid = new List<Task>();
            List<Task> high = new List<Task>();
            List<Task> nopriority = new List<Task>();
            var res = new Dictionary<string, List<Task>>();
            foreach (var t in tasks)
            {
                if (t.Priority == 3) high.Add(t);
                else if (t.Priority == 2) mid.Add(t);
                else if (t.Priority == 1) low.Add(t);
                else nopriority.Add(t);
            }
            if (high.Count() > 0)
            {
                high = high.OrderBy(p => p.Pos).ToList();
                res.Add(_high, high);
            }
            if (mid.Count() > 0)
            {
                mid = mid.OrderBy(p => p.Pos).ToList();
                res.Add(_medium, mid);
            }
            if (low.Count() > 0)
            {
                low = low.OrderBy(p => p.Pos).ToList();
                res.Add(_low, low);
            }
            if (nopriority.Count() > 0)
            {
                nopriority = nopriority.OrderBy(p => p.Pos).ToList();
                res.Add(_nopriority, nopriority);
            }
            return res;
        }

        /// <summary>
        /// An EndAt of 0 means no deadline. The other checks run in order, so a task lands in the
        /// first bucket whose upper bound is above EndAt. For example, an EndAt from the start of
        /// tomorrow up to just before the start of the day after goes to tomorrow. The week bounds
        /// are the Monday-based week starts of the dates 7 and 14 days ahead, and all bounds are
        /// recomputed from DateTime.Now for each task.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByEndTime(List<Task> tasks)
        {
            List<Task> overdue = new List<Task>();
            List<Task> today = new List<Task>();
            List<Task> tommorrow = new List<Task>();
            List<Task> thisWeek = new List<Task>();
            List<Task> nextWeek = new List<Task>();
            List<Task> thisMonth = new List<Task>();
            List<Task> nextAndLater = new List<Task>();
            List<Task> noEndTime = new List<Task>();
            var res = new Dictionary<string, List<Task>>();
            foreach (var t in tasks)
            {
                if (t.EndAt != 0)
                {
                    if (t.EndAt < DateUtils.StartOfTodayMills())
                    {
                        overdue.Add(t);
                    }
                    else if (t.EndAt < DateUtils.StartOfTomorrowMills())
                    {
                        today.Add(t);
                    }
                    else if (t.EndAt < DateUtils.StartOfDayAfterTomorrowMills())
                    {
                        tommorrow.Add(t);
                    }
                    else if (t.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7), DayOfWeek.Monday)))
                    {
                        thisWeek.Add(t);
                    }
                    else if (t.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14), DayOfWeek.Monday)))
                    {
                        nextWeek.Add(t);
                    }
                    else if (t.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now)))
                    {
                        thisMonth.Add(t);
                    }
                    else
                    {
                        nextAndLater.Add(t);
                    }
                }
                else
                {
                    noEndTime.Add(t);
                }
            }
            // Non-empty buckets are added from overdue through later, with no deadline last, and
            // each is sorted with TaskNextComparer.
            if (overdue.Count() > 0)
            {
                overdue.Sort(TaskNextComparer.GetInstance());
                res.Add(_overdue, overdue);
            }
            if (today.Count() > 0)
            {
                today.Sort(TaskNextComparer.GetInstance());
                res.Add(_today, today);
            }
            if (tommorrow.Count() > 0)
            {
                tommorrow.Sort(TaskNextComparer.GetInstance());
                res.Add(_tommorrow, tommorrow);
            }
            if (thisWeek.Count() > 0)
            {
                thisWeek.Sort(TaskNextComparer.GetInstance());
                res.Add(_thisWeek, thisWeek);
            }
            if (nextWeek.Count() > 0)
            {
                nextWeek.Sort(TaskNextComparer.GetInstance());
                res.Add(_nextWeek, nextWeek);
            }
            if (thisMonth.Count() > 0)
            {
                thisMonth.Sort(TaskNextComparer.GetInstance());
                res.Add(_thisMonth, thisMonth);
            }
            if (nextAndLater.Count() > 0)
            {
                nextAndLater.Sort(TaskNextComparer.GetInstance());
                res.Add(_nextMonthandLater, nextAndLater);
            }
            if (noEndTime.Count() > 0)
            {
                noEndTime.Sort(TaskNextComparer.GetInstance());
                res.Add(_noEndTime, noEndTime);
            }
            return res;
        }

        /// <summary>
        /// Refilters from the cache and overwrites both _tasks and _groupCacheDic. Unlike LoadData,
        /// it does not call Sort, and it checks for inactive projects with a single Any over the
        /// projects.
        /// </summary>
        protected Dictionary<string, List<Task>> GroupByOne()
        {
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(t => t != null && t.Attribute == "next"
            && t.Actived && t.CompletedAt == 0 && t.TrashedAt == 0 && t.DataType == "task"
            && !MainViewModel.PelrovelCache.AllProjects.Any(p => p.UUID == t.ProjectId && p.Status == Default.INACTIVE)).ToList();
            _groupCacheDic = _currentGroupByFunc.Invoke(_tasks);
            return _groupCacheDic;
        }

        /// <summary>
        /// Uses the same filter and regrouping as GroupByOne; the two differ only in which Show
        /// method calls them.
        /// </summary>
        protected Dictionary<string, List<Task>> GroupByAll()
        {
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(t => t != null && t.Attribute == "next"
            && t.Actived && t.CompletedAt == 0 && t.TrashedAt == 0 && t.DataType == "task"
            && !MainViewModel.PelrovelCache.AllProjects.Any(p => p.UUID == t.ProjectId && p.Status == Default.INACTIVE)).ToList();
            _groupCacheDic = _currentGroupByFunc.Invoke(_tasks);
            return _groupCacheDic;
        }
    }
}
