/*
 * Backs the trash box view. It loads trashed tasks, trashed projects and trashed goals, buckets
 * them by the calendar day they were trashed, and flattens the buckets into AllTaskList as a
 * header row followed by that day's rows. LoadData fills _tasks and _transhedGoals. TagFilter and
 * Group then rebuild _groupCacheDic and _groupGoalDic through the two GroupByTranshAt overloads,
 * and GenerateTempDicIncludeGoal merges both into one newest-first list per day. CollapseGroup and
 * ExpandGroup later remove or reinsert one day's rows under its header, relying on the
 * dictionaries from the last grouping pass. EmptyTranshBox deletes everything on background calls.
 */
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using Ralvinia.Resources.Controls;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Documents;
using Pelrovel.im.View;

namespace Pelrovel.im.ViewModel
{
    public class TrashBoxViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// Holds the grouped result of the last Search call; being static, it is shared by every
        /// instance.
        /// </summary>
        private static Dictionary<string, List<Pelrovel.DataAccess.Task>> _oriDic;

        #region group string
        /// <summary>
        /// These titles are looked up once, when the class is first initialized, so they keep the
        /// language in effect at that moment.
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

        /// <summary>
        /// Bucket titles used by GroupByStartTime.
        /// </summary>
        private static string _allday = App.Message("GroupTitleAllday");
        private static string _am = App.Message("GroupTitleAM");
        private static string _pm = App.Message("GroupTitlePM");
        private static string _ungrouped = App.Message("GroupTitleUngrouped");
        #endregion

        private static TrashBoxViewModel _instance = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call;
        /// the public constructor can still make separate instances, which do not share the
        /// per-instance lists below.
        /// </summary>
        public static TrashBoxViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new TrashBoxViewModel();
            }

            return _instance;
        }

        /// <summary>
        /// Trashed goals as last loaded; also used to hide tasks whose goal is in the trash too.
        /// </summary>
        List<Goal> _transhedGoals = new List<Goal>();
        /// <summary>
        /// Trashed goals bucketed under the same long-date keys as _groupCacheDic, so a day's goals
        /// and tasks can be merged under one header.
        /// </summary>
        Dictionary<string, List<Goal>> _groupGoalDic = new Dictionary<string, List<Goal>>();   
     
        public TrashBoxViewModel()
        {
           
        }

        private void LoadData()
        {

            TasksGroups.Clear();

            // Only cache entries with DataType "task" are taken here; trashed projects from the
            // service are appended, so _tasks mixes both kinds, which EmptyTranshBox tells apart
            // by DataType.
            _tasks = MainViewModel.PelrovelCache.AllTrashedTasks.Where(p => p.DataType == "task").ToList();
            _tasks.AddRange(Pelrovel.Business.Service.GetallTrasnehProjects());
           
            _transhedGoals = Business.Service.GetTranshedGoals();
     

            // Called last, once _tasks and _transhedGoals are both filled.
            Sort();
        }

        /// <summary>
        /// Merges the day keys of the task and goal dictionaries into one map from day key to a
        /// mixed list of tasks and goals, newest trashed first, leaving out tasks that belong under
        /// another listed row.
        /// </summary>
        private Dictionary<string, List<object>> GenerateTempDicIncludeGoal()
        {
            List<string> distinKeys = new List<string>();
            foreach (var key in _groupCacheDic.Keys)
            {
                distinKeys.Add(key);
            }

            foreach (var key in _groupGoalDic.Keys)
            {
                if (!distinKeys.Contains(key))
                {
                    distinKeys.Add(key);
                }
            }

            // Keys are long date strings written by GroupByTranshAt in the current culture;
            // Convert.ToDateTime parses them back the same way so days can be ordered, a later day
            // before an earlier one.
            distinKeys = distinKeys.OrderByDescending(key => Convert.ToDateTime(key)).ToList();

            Dictionary<string, List<object>> result = new Dictionary<string, List<object>>();
            foreach (var key in distinKeys)
            {
                // Goals and tasks keep their trash timestamp in different fields, so each is
                // wrapped with that value in Transhed to be sorted together.
                List<TaskOrGoalForDelete> combine = new List<TaskOrGoalForDelete>();
                List<object> temList;

                if (_groupGoalDic.Keys.Any(k => k == key))
                {
                    combine.AddRange(_groupGoalDic[key].Select(p => new TaskOrGoalForDelete { Transhed = p.Trashed, obj = p }));
                }

                if (_groupCacheDic.Keys.Any(k => k == key))
                {
                    // The parent check only looks inside the same day's list, so a child whose
                    // project was trashed on another day is still listed.
                    List<Pelrovel.DataAccess.Task> tasks = _groupCacheDic[key];
                    foreach (var each in tasks)
                    {
                        //子任务不进行显示
                        if (!string.IsNullOrWhiteSpace(each.ProjectId) && tasks.Any(p => p.UUID == each.ProjectId))
                        {
                            continue;
                        }

                        //如果目标一起删除，那目标下的任务也不需要显示
                        if (!string.IsNullOrWhiteSpace(each.GoalId) && _transhedGoals.Any(g => g.UUID == each.GoalId))
                        {
                            continue;
                        }

                        combine.Add(new TaskOrGoalForDelete { Transhed = each.TrashedAt, obj = each });
                    }
                }

                // Newest trashed first within the day; keys go into result in the order of
                // distinKeys.
                combine = combine.OrderByDescending(p => p.Transhed).ToList();
                temList = combine.Select(p => p.obj).ToList();

                result.Add(key, temList);
            }

            return result;
        }

        public override void TagFilter(List<string> tags, bool showALL = false, bool showUnTag = false)
        {
            // Grouping here is always by trash date, whatever group-by choice is stored; both
            // dictionaries are rebuilt before the early return below, so collapse and expand work
            // on fresh data.
            _currentGroupByFunc = GroupByTranshAt;
            _tasks.Sort(TaskTrashComparer.GetInstance());
            _groupCacheDic = _currentGroupByFunc(_tasks);
            _groupGoalDic = GroupByTranshAt(_transhedGoals);

            // With no tags and neither flag set, only the dictionaries are refreshed and
            // AllTaskList is left as it was.
            if (tags == null && !showALL && !showUnTag)
            {
                return;
            }

            // Copies the tags so the stored filter does not change if the caller edits its list
            // afterwards.
            _oriTag = tags == null ? new List<string>() : tags.ToList();
            _showAllTag = showALL;
            _showUnTag = showUnTag;

            AllTaskList.Clear();

            // Untagged view: only rows with DataType "task" and a TagCount of 0, so projects and
            // goals are left out; the child and trashed-goal hiding and the collapse state do not
            // apply here.
            if (showUnTag)
            {
                foreach (KeyValuePair<string, List<Pelrovel.DataAccess.Task>> each in _groupCacheDic)
                {
                    List<Pelrovel.DataAccess.Task> taskList = (from t in each.Value where t.DataType.Equals("task") && t.TagCount == 0 select t).ToList();
                    
                    if (taskList.Count() == 0)
                    {
                        continue;
                    }

                    AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = each.Key, GroupNumber = taskList.Count() });
                    taskList.ForEach(t => { AllTaskList.Add(t); });

                }
            }
            else if (tags != null && tags.Count > 0)
            {
                List<Pelrovel.DataAccess.Task> filter;
                foreach (KeyValuePair<string, List<Pelrovel.DataAccess.Task>> each in _groupCacheDic)
                {
                    List<Pelrovel.DataAccess.Task> taskList = each.Value;
                    // Intersect returns distinct values, so a task matches only when its TagList
                    // holds every entry of tags and tags has no repeats; e.g. tags {a, b} matches
                    // TagList {a, b, c} but not {a}.
                    filter = (from t in taskList where t.TagList != null && t.TagList.Intersect(tags).Count() == tags.Count select t).ToList();

                    if (filter.Count() == 0)
                    {
                        continue;
                    }

                    AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = each.Key, GroupNumber = filter.Count() });
                    filter.ForEach(t => { AllTaskList.Add(t); });
                }

            }
            else
            {
                // No filter: the same build as Group, with goals merged in.
                Dictionary<string, List<object>> temDic = GenerateTempDicIncludeGoal();
                AllTaskList.Clear();
                foreach (var kv in temDic)
                {
                    // A collapsed day still gets its header, marked IsCollapse and carrying the
                    // count of its hidden rows, but none of the rows themselves.
                    if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                    {
                        // A key equal to "Ungrouped" gets no header; its rows are listed bare.
                        if (kv.Key != "Ungrouped")
                        {
                            AllTaskList.Add(new TaskGroupHeaderItem
                            {
                                GroupHeaderName = kv.Key,
                                IsCollapse = true,
                                GroupNumber = kv.Value.Count()
                            });
                        }
                        continue;

                    }

                    if (kv.Key != "Ungrouped")
                    {
                        AllTaskList.Add(new TaskGroupHeaderItem
                        {
                            GroupHeaderName = kv.Key,
                            GroupNumber = kv.Value.Count()
                        });
                    }

                    kv.Value.ForEach(t => { AllTaskList.Add(t); });
                }
            }
        }

        /// <summary>
        /// Matches key case-insensitively as a substring of Title or Note, skipping a null Note,
        /// over _tasks only (goals are not searched), then groups the hits with _currentGroupByFunc
        /// and keeps the result in _oriDic; e.g. key "Buy" matches a title "buy milk".
        /// </summary>
        public override Dictionary<string, List<Pelrovel.DataAccess.Task>> Search(string key)
        {
            var filter = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower())
         || (P.Note != null && P.Note.ToLower().Contains(key.ToLower())));

            _oriDic = _currentGroupByFunc(filter.ToList());

            return _oriDic;
        }

        public override void RefreshView()
        {
            // Reloads the data first, so the count below reflects whatever AllTaskList holds after
            // the reload.
            LoadData();
           
            string countStr;
            if (AllTaskList != null)
            {
                // Header rows are skipped, and a collapsed day lists no rows, so its hidden items
                // are not counted.
                countStr = AllTaskList.Where(p => !(p is TaskGroupHeaderItem)).Count().ToString();
            }
            else
            {
                countStr = "0";
            }
            // The count string fills the localized Topbar_NumberOftasks format and is parsed back
            // for the numeric count sent through the MvvmLight messenger.
            Messenger.Default.Send<TopBarMessage>(new TopBarMessage
                {
                    count = System.Convert.ToInt32(countStr),
                    TopText = string.Format(App.Message("Topbar_NumberOftasks"), countStr)
                });
        }

        public override void SaveGroupBy(string groupBy)
        {
            // Stores the choice against the box type "trash".
            this.ActualSaveGroupBy("trash", groupBy);
        }

        /// <summary>
        /// Reads the stored group-by of the first box whose Type is "trash"; with no such box, an
        /// empty PopupCommand is returned.
        /// </summary>
        protected override PopupCommand GetGroupByCommand()
        {
            Pelrovel.DataAccess.Box box = Pelrovel.Business.Service.GetAllNotDeletedAndSystemBoxes().FirstOrDefault(b => b.Type == "trash");

            if (box == null)
            {
                return new PopupCommand();
            }

            string currentGroupBy = box.GroupBy;

            PopupCommand command = this.ConvertToGroupByCommand(currentGroupBy);
            return command;
        }

        /// <summary>
        /// groupName is not read: the view is always rebuilt by trash date, goals included, with
        /// the same steps as the no-filter branch of TagFilter.
        /// </summary>
        public override void Group(string groupName)
        {
            this._currentGroupByFunc = GroupByTranshAt;
           
            this._tasks.Sort(TaskTrashComparer.GetInstance());

            this._groupCacheDic = this._currentGroupByFunc(this._tasks);
            // The goal dictionary must be rebuilt together with the task one, because
            // GenerateTempDicIncludeGoal, CollapseGroup and ExpandGroup look up both under the
            // same day key.
            this._groupGoalDic = GroupByTranshAt(this._transhedGoals);

            Dictionary<string, List<object>> temDic = GenerateTempDicIncludeGoal();
            AllTaskList.Clear();
            foreach (var kv in temDic)
            {
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    if (kv.Key != "Ungrouped")
                    {
                        AllTaskList.Add(new TaskGroupHeaderItem
                        {
                            GroupHeaderName = kv.Key,
                            IsCollapse = true,
                            GroupNumber = kv.Value.Count()
                        });
                    }
                    continue;
                
                }

                if (kv.Key != "Ungrouped")
                {
                    AllTaskList.Add(new TaskGroupHeaderItem
                    {
                        GroupHeaderName = kv.Key,
                        GroupNumber = kv.Value.Count()
                    });
                }

                kv.Value.ForEach(t => { AllTaskList.Add(t); });
            }
        }

        public override IEnumerable<PopupCommand> GetGroups()
        {
            // A fixed list of six group-by choices, with "ungrouped" checked.
            return new List<PopupCommand>
            {
                new PopupCommand{No = "ungrouped", Txt = App.Message("GroupUngrouped"), IsChecked=true},
                new PopupCommand{No = "starttime", Txt = App.Message("GroupStartTime"), IsChecked=false},
                new PopupCommand{No = "endtime", Txt = App.Message("GroupDeadline"), IsChecked=false},
                new PopupCommand{No = "context", Txt = App.Message("GroupContext"), IsChecked=false},
                new PopupCommand{No = "project", Txt = App.Message("GroupProject"), IsChecked=false},
                new PopupCommand{No = "priority", Txt = App.Message("GroupPriority"), IsChecked=false},
            };
        }

        public void EmptyTranshBox()
        {
            // The cached trash list is cleared at once; the deletes below run later, so the method
            // returns before they finish.
            MainViewModel.PelrovelCache.AllTrashedTasks.Clear();

            // Runs through the delegate's BeginInvoke on a background thread and reads _tasks only
            // when it runs, so _tasks must not be replaced or edited before it finishes; projects
            // are deleted by UUID, every other row by Id.
            new Action(() =>
            {
                this._tasks.ForEach(p =>
                {
                    if (p.DataType == "project")
                    {
                        Pelrovel.Business.Service.DeleteProject(p.UUID);
                    }
                    else
                    {
                        Pelrovel.Business.Service.DeleteTask(p.Id);
                    }
                });
            }).BeginInvoke(null, null);

            // Goals are deleted on a second, independent background call; the two calls have no
            // set order between them.
            new Action(() =>
            {
                _transhedGoals.ForEach(g => Business.Service.DeleteGoal(g.UUID));
            }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Buckets by the time of day of StartAt: exactly midnight means all-day, before noon means
        /// AM, noon or later means PM; e.g. 09:30 goes to AM, 12:00 to PM, 00:00 to all-day.
        /// Non-empty buckets are sorted with TaskTrashComparer and added in the order all-day, AM,
        /// PM.
        /// </summary>
        static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByStartTime(List<Pelrovel.DataAccess.Task> tasks)
        {
            List<Pelrovel.DataAccess.Task> allDayList = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> AMList = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> PMist = new List<Pelrovel.DataAccess.Task>();
            Dictionary<string, List<Pelrovel.DataAccess.Task>> groups = new Dictionary<string, List<DataAccess.Task>>();

            foreach (Pelrovel.DataAccess.Task t in tasks)
            {
                System.DateTime st = DateUtils.ConvertToDateTime(t.StartAt);
                if (st.TimeOfDay.Equals(new TimeSpan(0, 0, 0)))
                {
                    allDayList.Add(t);

                }
                else
                {
                    System.DateTime st2 = DateUtils.ConvertToDateTime(t.StartAt);
                    if (st2.TimeOfDay < new TimeSpan(12, 0, 0))
                    {
                        AMList.Add(t);
                    }
                    else if (DateUtils.ConvertToDateTime(t.StartAt).TimeOfDay >= new TimeSpan(12, 0, 0))
                    {
                        PMist.Add(t);
                    }
                }
            }

            if (allDayList.Count > 0)
            {
                allDayList.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_allday, allDayList);
            }

            if (AMList.Count > 0)
            {
                AMList.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_am, AMList);
            }

            if (PMist.Count > 0)
            {
                PMist.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_pm, PMist);
            }

            return groups;
        }

        /// <summary>
        /// Buckets by EndAt in milliseconds against DateUtils day, week and month bounds; an EndAt
        /// of 0 means no deadline.
        /// </summary>
        protected static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByEndTime(List<Pelrovel.DataAccess.Task> tasks)
        {
            List<Pelrovel.DataAccess.Task> overdue = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> today = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> tomorrow = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> thisWeek = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> nextWeek = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> thisMonth = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> nextMonthAndLater = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> noEndTime = new List<Pelrovel.DataAccess.Task>();
            Dictionary<string, List<Pelrovel.DataAccess.Task>> groups = new Dictionary<string, List<DataAccess.Task>>();

            foreach (Pelrovel.DataAccess.Task t in tasks)
            {
                if (t.EndAt != 0)
                {
                    // The tests run in order and the first bound passed wins; e.g. a deadline
                    // tomorrow goes to the tomorrow bucket even when tomorrow is also in the next
                    // week, and the next-week bucket can hold a deadline beyond the start of next
                    // month.
                    if (t.EndAt < DateUtils.StartOfTodayMills())
                    {
                        overdue.Add(t);
                    }
                    else if (t.EndAt < (DateUtils.StartOfTomorrowMills()))
                    {
                        today.Add(t);
                    }
                    else if (t.EndAt < (DateUtils.StartOfDayAfterTomorrowMills()))
                    {
                        tomorrow.Add(t);
                    }
                    else if (t.EndAt < (DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(System.DateTime.Now.AddDays(7), DayOfWeek.Monday))))
                    {
                        thisWeek.Add(t);
                    }
                    else if (t.EndAt < (DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(System.DateTime.Now.AddDays(14), DayOfWeek.Monday))))
                    {
                        nextWeek.Add(t);
                    }
                    else if (t.EndAt < (DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(System.DateTime.Now))))
                    {
                        thisMonth.Add(t);
                    }
                    else
                    {
                        nextMonthAndLater.Add(t);
                    }
                }
                else
                {
                    noEndTime.Add(t);
                }
            }

            // Groups are added only when non-empty, from overdue through no deadline, each sorted
            // with TaskTrashComparer.
            if (overdue.Count > 0)
            {
                overdue.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_overdue, overdue);
            }

            if (today.Count > 0)
            {
                today.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_today, today);
            }

            if (tomorrow.Count > 0)
            {
                tomorrow.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_tommorrow, tomorrow);
            }

            if (thisWeek.Count > 0)
            {
                thisWeek.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_thisWeek, thisWeek);
            }

            if (nextWeek.Count > 0)
            {
                nextWeek.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_nextWeek, nextWeek);
            }

            if (thisMonth.Count > 0)
            {
                thisMonth.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_thisMonth, thisMonth);
            }

            if (nextMonthAndLater.Count > 0)
            {
                nextMonthAndLater.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_nextMonthandLater, nextMonthAndLater);
            }

            if (noEndTime.Count > 0)
            {
                noEndTime.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_noEndTime, noEndTime);
            }

            return groups;
        }

        /// <summary>
        /// One group per live context name, holding tasks whose ContextId equals that context's
        /// UUID; contexts sharing a name merge into one group, re-sorted. Tasks with a blank
        /// ContextId go under _noContext; tasks whose ContextId matches no live context land in no
        /// group.
        /// </summary>
        protected static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByContext(List<Pelrovel.DataAccess.Task> tasks)
        {
            Dictionary<string, List<Pelrovel.DataAccess.Task>> ret = new Dictionary<string, List<DataAccess.Task>>();
            List<Pelrovel.DataAccess.TContext> contexts = Business.Service.GetAllLiveContexts();

            foreach (Pelrovel.DataAccess.TContext context in contexts)
            {
                List<Pelrovel.DataAccess.Task> ctxTasks = tasks.Where(t => t.ContextId == context.UUID).ToList();
                if (ctxTasks.Count > 0)
                {
                    if (ret.ContainsKey(context.Name))
                    {
                        ctxTasks.AddRange(ret[context.Name]);
                    }
                    ctxTasks.Sort(TaskTrashComparer.GetInstance());
                    ret[context.Name] = ctxTasks;
                }
            }

            List<Pelrovel.DataAccess.Task> noContext = tasks.Where(t => string.IsNullOrWhiteSpace(t.ContextId)).ToList();
            if (noContext.Count > 0)
            {
                noContext.Sort(TaskTrashComparer.GetInstance());
                ret.Add(_noContext, noContext);
            }

            return ret;
        }

        /// <summary>
        /// One group per live project title, holding tasks whose ProjectId equals that project's
        /// UUID; projects sharing a title merge into one group. Tasks with a blank ProjectId go
        /// under _noProject; tasks pointing at a project that is not live land in no group.
        /// </summary>
        protected static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByProject(List<Pelrovel.DataAccess.Task> tasks)
        {
            Dictionary<string, List<Pelrovel.DataAccess.Task>> ret = new Dictionary<string, List<DataAccess.Task>>();
            List<Pelrovel.DataAccess.Task> projects = Business.Service.GetAllLiveProjects();

            foreach (Pelrovel.DataAccess.Task each in projects)
            {
                List<Pelrovel.DataAccess.Task> projTasks = tasks.Where(t => t.ProjectId == each.UUID).ToList();
                if (projTasks.Count > 0)
                {
                    if (ret.ContainsKey(each.Title))
                    {
                        projTasks.AddRange(ret[each.Title]);
                    }
                    projTasks.Sort(TaskTrashComparer.GetInstance());
                    ret[each.Title] = projTasks;
                }
            }

            List<Pelrovel.DataAccess.Task> noProject = tasks.Where(t => string.IsNullOrWhiteSpace(t.ProjectId)).ToList();
            if (noProject.Count > 0)
            {
                noProject.Sort(TaskTrashComparer.GetInstance());
                ret.Add(_noProject, noProject);
            }

            return ret;
        }

        /// <summary>
        /// Priority 3 is high, 2 medium and 1 low; any other value, 0 included, goes to the
        /// no-priority group, and groups are added in that order when non-empty.
        /// </summary>
        protected static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByPriority(List<Pelrovel.DataAccess.Task> tasks)
        {
            List<Pelrovel.DataAccess.Task> lowPriority = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> mediumPriority = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> highPriority = new List<Pelrovel.DataAccess.Task>();
            List<Pelrovel.DataAccess.Task> nopriority = new List<Pelrovel.DataAccess.Task>();
            Dictionary<string, List<Pelrovel.DataAccess.Task>> groups = new Dictionary<string, List<DataAccess.Task>>();

            foreach (Pelrovel.DataAccess.Task t in tasks)
            {
                if (t.Priority == 3)
                {
                    highPriority.Add(t);
                }
                else if (t.Priority == 2)
                {
                    mediumPriority.Add(t);
                }
                else if (t.Priority == 1)
                {
                    lowPriority.Add(t);
                }
                else
                {
                    nopriority.Add(t);
                }
            }

            if (highPriority.Count > 0)
            {
                highPriority.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_high, highPriority);
            }

            if (mediumPriority.Count > 0)
            {
                mediumPriority.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_medium, mediumPriority);
            }

            if (lowPriority.Count > 0)
            {
                lowPriority.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_low, lowPriority);
            }

            if (nopriority.Count > 0)
            {
                nopriority.Sort(TaskTrashComparer.GetInstance());
                groups.Add(_nopriority, nopriority);
            }

            return groups;
        }

        
        /// <summary>
        /// Groups tasks by the calendar day of TrashedAt, keyed by that day's long date string; a
        /// null list gives an empty dictionary.
        /// </summary>
        protected static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByTranshAt(List<Pelrovel.DataAccess.Task> tasks)
        {
            Dictionary<string, List<Pelrovel.DataAccess.Task>> ret = new Dictionary<string, List<DataAccess.Task>>();

            if (tasks == null)
            {
                return ret;
            }

            // The descending sort keeps each day's tasks in one run, so each day key is added once
            // and ret.Add never meets a duplicate.
            List<Pelrovel.DataAccess.Task> sorted = tasks.OrderByDescending(t => t.TrashedAt).ToList();
            long preCompletedAt = 0;
            foreach (Pelrovel.DataAccess.Task each in sorted)
            {
                // preCompletedAt starts at 0, so a task trashed on the same calendar date that
                // ConvertToDateTime gives for 0 matches the start value and gets no group.
                if (DateUtils.ConvertToDateTime(preCompletedAt).Date != DateUtils.ConvertToDateTime(each.TrashedAt).Date)
                {
                    System.DateTime preCompletedDate = DateUtils.ConvertToDateTime(each.TrashedAt).Date;
                    // The group is drawn from the whole sorted list, so it holds every task of
                    // that day, newest first; e.g. tasks trashed at 10:00 and 08:00 on one day and
                    // at 20:00 the day before give two keys, the first holding two tasks.
                    ret.Add(preCompletedDate.ToLongDateString(), sorted.Where(t => DateUtils.ConvertToDateTime(t.TrashedAt).Date == preCompletedDate).ToList());
                    preCompletedAt = each.TrashedAt;
                }
            }

            return ret;
        }

        /// <summary>
        /// Day bucketing for goals by Goal.Trashed, with keys in the same format as the task
        /// overload so GenerateTempDicIncludeGoal can merge them.
        /// </summary>
        protected static Dictionary<string, List<Goal>> GroupByTranshAt(List<Goal> goals)
        {
            Dictionary<string, List<Goal>> ret = new Dictionary<string, List<Goal>>();
            if (goals == null)
            {
                return ret;
            }

            List<Goal> sorted = goals.OrderByDescending(t => t.Trashed).ToList();
            long preCompletedAt = 0;
            foreach (Goal each in sorted)
            {
                if (DateUtils.ConvertToDateTime(preCompletedAt).Date != DateUtils.ConvertToDateTime(each.Trashed).Date)
                {
                    System.DateTime preCompletedDate = DateUtils.ConvertToDateTime(each.Trashed).Date;
                    ret.Add(preCompletedDate.ToLongDateString(), sorted.Where(t => DateUtils.ConvertToDateTime(t.Trashed).Date == preCompletedDate).ToList());
                    preCompletedAt = each.Trashed;
                }
            }

            return ret;
        }

        /// <summary>
        /// Removes the day's tasks and goals from AllTaskList but leaves its header in place;
        /// children and tasks under trashed goals were never listed, so nothing of theirs needs
        /// removing.
        /// </summary>
        protected override void CollapseGroup(string groupName)
        {
            if (this.AllTaskList != null)
            {
                if (_groupCacheDic.ContainsKey(groupName))
                {
                    foreach (DataAccess.Task item in _groupCacheDic[groupName])
                    {
                        this.AllTaskList.Remove(item);
                    }
                }

                if (_groupGoalDic.ContainsKey(groupName))
                {
                    foreach (Goal g in _groupGoalDic[groupName])
                    {
                        AllTaskList.Remove(g);
                    }

                }
            }
        }

        /// <summary>
        /// Reinserts a day's rows just below its header; if the header is not in AllTaskList,
        /// nothing is inserted.
        /// </summary>
        protected override void ExpandGroup(string groupName)
        {
            if (_groupCacheDic != null && _groupCacheDic.ContainsKey(groupName)
               && _groupCacheDic[groupName] != null && _groupCacheDic[groupName].Count > 0)
            {
                object itemToExpand = this.AllTaskList.FirstOrDefault(P => P is TaskGroupHeaderItem
                    && (P as TaskGroupHeaderItem).GroupHeaderName.Equals(groupName));

                if (itemToExpand != null)
                {
                    // i starts right below the header and advances with each insert, keeping the
                    // tasks in _groupCacheDic order, newest trashed first.
                    int i = this.AllTaskList.IndexOf(itemToExpand) + 1;


                    foreach (DataAccess.Task item in _groupCacheDic[groupName])
                    {
                       List<Pelrovel.DataAccess.Task> subTasks = _groupCacheDic[groupName];

                        //子任务不进行显示
                        if (!string.IsNullOrWhiteSpace(item.ProjectId) && subTasks.Any(p => p.UUID == item.ProjectId))
                        {
                            continue;
                        }

                        //如果目标一起删除，那目标下的任务也不需要显示
                        if (!string.IsNullOrWhiteSpace(item.GoalId) && _transhedGoals.Any(g => g.UUID == item.GoalId))
                        {
                            continue;
                        }
                        this.AllTaskList.Insert(i++, item);

                    }
                }
            }

            if (_groupGoalDic != null && _groupGoalDic.ContainsKey(groupName)
              && _groupGoalDic[groupName] != null && _groupGoalDic[groupName].Count > 0)
            {
                object itemToExpand = this.AllTaskList.FirstOrDefault(P => P is TaskGroupHeaderItem
                    && (P as TaskGroupHeaderItem).GroupHeaderName.Equals(groupName));

                if (itemToExpand != null)
                {
                    // Goals are inserted from the header again, so they end up above the tasks
                    // just inserted rather than in the merged trash-time order that
                    // GenerateTempDicIncludeGoal builds.
                    int i = this.AllTaskList.IndexOf(itemToExpand) + 1;

                    foreach (Goal goal in _groupGoalDic[groupName])
                    {
                        this.AllTaskList.Insert(i++, goal);
                    }
                }


            }
        }


    }
}
