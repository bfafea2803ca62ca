/*
 * Builds the list view for the someday box, which holds tasks whose Attribute is "noplan" and that
 * are still active. RefreshView loads those tasks from the shared cache into _tasks. Group then
 * turns them into a dictionary of group title to sorted tasks, using one of the static GroupBy
 * functions, and flattens that into AllTaskList as header items followed by their tasks. The
 * chosen function is kept in _currentGroupByFunc so that Search can regroup a filtered subset the
 * same way. The grouping choice is saved and read back under the "someday" box type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelrovel.im.Utility;
using Pelrovel.im.Model;
using Ralvinia.Resources.Controls;
using Pelrovel.DataAccess;
using Pelrovel.Business;
using Pelrovel.DataAccess.Util;
using System.Windows;

namespace Pelrovel.im.ViewModel
{
    public class SomedayBoxViewModel : PelrovelViewModelBase
    {

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on later
        /// calls. The constructor is public, so other instances can still be made directly.
        /// </summary>
        public static SomedayBoxViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new SomedayBoxViewModel();
            }

            return _instance;

        }


        /// <summary>
        /// Uses the same noplan-and-active filter as LoadData, but it asks the business service for
        /// live tasks instead of reading the cache.
        /// </summary>
        private Func<List<Task>> _getTasksFunc = () =>
        {
            return Pelrovel.Business.Service.GetAllLiveTasks()
                       .Where(t => t.Attribute == "noplan" && t.Actived) //Someday don't show finished task, otherwise i should process intenal expendtasks, and this will cause some you-thougt-uncanny loose your task.
                       .ToList();
        };
        public SomedayBoxViewModel()
        {

        }



        #region Function

        /// <summary>
        /// Load all data
        /// </summary>
        private void LoadData()
        {
            // Clears the old groups before _tasks is replaced, so groups from the previous load
            // are not shown next to the new data.
            TasksGroups.Clear();
            // Reads from the in-memory cache, not the service, so this reload sees whatever the
            // cache currently holds.
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks
                       .Where(t => t.Attribute == "noplan" && t.Actived)
                       .ToList();

            Sort();

        }

        /// <summary>
        /// Matches the key case-insensitively against the title and, when a note exists, against
        /// the note. For example, the key "Call" matches the title "call Bob" or the note "recall
        /// later". The matches are regrouped with the function that Group last set, and the result
        /// is also stored in the static _oriDic.
        /// </summary>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            var list = _tasks.Where(P =>
                P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
            _oriDic = _currentGroupByFunc(list);

            return _oriDic;
        }

        /// <summary>
        /// Data is reloaded before the base refresh runs. The stored tag filter (_oriTag,
        /// _showAllTag, _showUnTag) is reapplied last, so it acts on the freshly loaded view.
        /// </summary>
        public override void RefreshView()
        {
            LoadData();
            base.RefreshView();
            TagFilter(_oriTag, _showAllTag, _showUnTag);
        }

        #endregion

        #region Command

        /// <summary>
        /// Saves the choice under the "someday" box type, which is the same type GetGroupByCommand
        /// looks up when reading it back.
        /// </summary>
        public override void SaveGroupBy(string groupBy)
        {
            ActualSaveGroupBy("someday", groupBy);
        }

        protected override PopupCommand GetGroupByCommand()
        {
            var box = Pelrovel.Business.Service.GetAllNotDeletedAndSystemBoxes().FirstOrDefault(b => b.Type == "someday");
            // If no box of type "someday" is found, an empty command is returned instead of
            // converting a stored grouping.
            if (box == null)
            {
                return new PopupCommand();
            }

            var groupBy = box.GroupBy;
            PopupCommand pp = ConvertToGroupByCommand(groupBy);
            return pp;
        }

        #endregion



        /// <summary>
        /// Because this field is static, the last search result is shared by every instance of this
        /// view model.
        /// </summary>
        private static Dictionary<string, List<Task>> _oriDic;

        /// <summary>
        /// Any name other than endtime, context or project falls through to priority grouping. The
        /// chosen function is remembered so Search groups the same way, and the grouped result is
        /// cached in _groupCacheDic.
        /// </summary>
        public override void Group(string groupName)
        {
            CurrentGroupby = groupName;

            if (groupName == "endtime")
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
            {    //default.
                _currentGroupByFunc = GroupByPriority;
                _groupCacheDic = GroupByPriority(_tasks);
            }

            // Flattens the groups into one list in dictionary order. Each group becomes a header
            // item carrying the task count, followed by its tasks.
            AllTaskList.Clear();
            foreach (KeyValuePair<string, List<Task>> kv in _groupCacheDic)
            {

                // A collapsed group contributes only its header, marked collapsed, with the count
                // still set. Its tasks are left out of the list.
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    AllTaskList.Add(new TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        IsCollapse = true,
                        GroupNumber = kv.Value.Count()

                    });
                    continue;
                }

                // For "ungrouped", the default branch above still groups by priority. Headers are
                // skipped, so tasks appear in priority order without group titles.
                if (groupName != "ungrouped")
                {

                    AllTaskList.Add(new TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        GroupNumber = kv.Value.Count()
                    });
                }

                kv.Value.ForEach(t => AllTaskList.Add(t));
            }
        }

        /// <summary>
        /// Offers four grouping choices, none of them pre-checked.
        /// </summary>
        public override IEnumerable<PopupCommand> GetGroups()
        {
            return new List<PopupCommand>
            {
                new PopupCommand() { No = "priority", Txt = App.Message("GroupPriority"), IsChecked = false },
                new PopupCommand() { No = "endtime", Txt = App.Message("GroupDeadline"), IsChecked = false },
                new PopupCommand() { No = "context", Txt = App.Message("GroupContext"), IsChecked = false },
                new PopupCommand() { No = "project", Txt = App.Message("GroupProject"), IsChecked = false }
            };
        }
        /// <summary>
        /// Sorts the caller's list in place and stores that same list object under the ungrouped
        /// title.
        /// </summary>
        protected static Dictionary<string, List<Task>> UnGroup(List<Task> tasks)
        {

            var group = new Dictionary<string, List<Task>>();

            tasks.Sort(TaskSomedayComparer.GetInstance());

            group[_ungrouped] = tasks;

            return group;
        }

        /// <summary>
        /// Puts each task into the first deadline bucket whose upper bound it falls below. The
        /// buckets are checked from overdue onward, so a task due both this month and next week
        /// lands in next week.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByEndTime(List<Task> tasks)
        {
            var overdue = new List<Task>();
            var today = new List<Task>();
            var tomorrow = new List<Task>();
            var thisWeek = new List<Task>();
            var nextWeek = new List<Task>();
            var thisMonth = new List<Task>();
            var nextAndLater = new List<Task>();
            var noEndTime = new List<Task>();

            var group = new Dictionary<string, List<Task>>();


            foreach (var t in tasks)
            {
                // An EndAt of 0 means the task has no deadline.
                if (t.EndAt != 0)
                {
                    // Deadlines are compared as milliseconds. Anything before the start of today
                    // counts as overdue.
                    if (t.EndAt < DateUtils.StartOfTodayMills())
                    {
                        overdue.Add(t);
                        continue;

                    }

                    if (t.EndAt < DateUtils.StartOfTomorrowMills())
                    {
                        today.Add(t);
                        continue;

                    }

                    if (t.EndAt < DateUtils.StartOfDayAfterTomorrowMills())
                    {
                        tomorrow.Add(t);
                        continue;

                    }

                    // The bound is the Monday-based week start of the date seven days ahead, and
                    // fourteen days ahead for the next-week check.
                    if (t.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7), DayOfWeek.Monday)))
                    {
                        thisWeek.Add(t);
                        continue;

                    }


                    if (t.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14), DayOfWeek.Monday)))
                    {
                        nextWeek.Add(t);
                        continue;

                    }

                    // Tasks that pass every earlier check but come before the start of next month
                    // go to this month. Everything after that goes to next month and later.
                    if (t.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now)))
                    {
                        thisMonth.Add(t);
                        continue;

                    }

                    nextAndLater.Add(t);

                }
                else
                {
                    noEndTime.Add(t);


                }



            }

            // Only non-empty buckets are added, in order from overdue through no deadline. Each
            // bucket is sorted with the someday comparer first.
            if (overdue.Count > 0)
            {
                overdue.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_overdue, overdue);
            }

            if (today.Count > 0)
            {
                today.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_today, today);
            }

            if (tomorrow.Count > 0)
            {
                tomorrow.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_tommorrow, tomorrow);
            }
            if (thisWeek.Count > 0)
            {
                thisWeek.Sort(TaskSomedayComparer.GetInstance());

                group.Add(_thisWeek, thisWeek);
            }

            if (nextWeek.Count > 0)
            {
                nextWeek.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_nextWeek, nextWeek);
            }

            if (thisMonth.Count > 0)
            {
                thisMonth.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_thisMonth, thisMonth);
            }

            if (nextAndLater.Count > 0)
            {
                nextAndLater.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_nextMonthandLater, nextAndLater);
            }


            if (noEndTime.Count > 0)
            {
                noEndTime.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_noEndTime, noEndTime);

            }

            return group;
        }


        /// <summary>
        /// Groups tasks by each live context whose UUID equals the task's ContextId. A task gets a
        /// group only if its ContextId matches a live context or is blank.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByContext(List<Task> tasks)
        {
            var group = new Dictionary<string, List<Task>>();

            var contexts = Pelrovel.Business.Service.GetAllLiveContexts();
            foreach (var context in contexts)
            {
                var list = tasks.Where(t => t.ContextId == context.UUID).ToList();
                if (list.Count > 0)
                {
                    // Two contexts with the same name share one group. For example, 2 tasks under
                    // one "Home" and 3 under another give a single "Home" group of 5, which is
                    // re-sorted.
                    if (group.ContainsKey(context.Name))
                    {
                        list.AddRange(group[context.Name]);
                    }
                    list.Sort(TaskSomedayComparer.GetInstance());
                    group[context.Name] = list;
                }

            }

            // A null, empty or whitespace ContextId counts as having no context. Those tasks go
            // into one group added after the named contexts.
            var noContext = tasks.Where(t => string.IsNullOrWhiteSpace(t.ContextId)).ToList();

            if (noContext.Count > 0)
            {
                noContext.Sort(TaskSomedayComparer.GetInstance());

                group.Add(_noContext, noContext);

            }
            return group;
        }


        /// <summary>
        /// Works like GroupByContext, but keys on ProjectId and project Title. Projects that share
        /// a title are merged into one group, and blank ProjectIds form the trailing no-project
        /// group.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByProject(List<Task> tasks)
        {
            //projectName,tasks

            var group = new Dictionary<string, List<Task>>();

            var projects = Pelrovel.Business.Service.GetAllLiveProjects();
            foreach (var each in projects)
            {
                var list = tasks.Where(t => t.ProjectId == each.UUID).ToList();
                if (list.Count > 0)
                {
                    if (group.ContainsKey(each.Title))
                    {
                        list.AddRange(group[each.Title]);
                    }
                    list.Sort(TaskSomedayComparer.GetInstance());
                    group[each.Title] = list;
                }

            }

            var noProject = tasks.Where(t => string.IsNullOrWhiteSpace(t.ProjectId)).ToList();

            if (noProject.Count > 0)
            {
                noProject.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_noProject, noProject);

            }

            return group;
        }

        protected static Dictionary<string, List<Task>> GroupByPriority(List<Task> tasks)
        {
            //capital list:     High,Medium,Low,None

            var low = new List<Task>();
            var medium = new List<Task>();
            var high = new List<Task>();
            var nopriority = new List<Task>();

            var group = new Dictionary<string, List<Task>>();

            foreach (var each in tasks)
            {

                // Priority 3 is high, 2 is medium and 1 is low. Any other value, such as 0 or 5,
                // falls into the no-priority group.
                if (each.Priority == 3)
                {
                    high.Add(each);
                    continue;
                }
                if (each.Priority == 2)
                {
                    medium.Add(each);
                    continue;
                }
                if (each.Priority == 1)
                {
                    low.Add(each);
                    continue;
                }
                nopriority.Add(each);

            }
            // Groups are added in the order high, medium, low, none, and empty groups are omitted.
            if (high.Count > 0)
            {
                high.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_high, high);
            }

            if (medium.Count > 0)
            {
                medium.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_medium, medium);
            }

            if (low.Count > 0)
            {
                low.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_low, low);
            }

            if (nopriority.Count > 0)
            {
                nopriority.Sort(TaskSomedayComparer.GetInstance());
                group.Add(_nopriority, nopriority);
            }
            return group;
        }

        /// <summary>
        /// These titles are looked up once, when the type is initialized, and reused as group keys
        /// by every instance.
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
        private static string _ungrouped = App.Message("GroupTitleUngrouped");

        private static SomedayBoxViewModel _instance = null;

    }


}
