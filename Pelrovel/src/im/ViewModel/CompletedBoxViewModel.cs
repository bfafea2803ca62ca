/*
 * Builds the completed-items view: completed tasks, completed projects and completed goals are
 * loaded, grouped by completion day, context or project, and flattened into AllTaskList as a
 * header item followed by that group's rows. LoadData fills _tasks and _completedGoals. Group
 * fills _groupCacheDic and _groupGoalDic with the chosen pair of grouping functions and keeps the
 * task function in _currentGroupByFunc, which Search and GenerateTempDicIncludeGoal reuse.
 * TagFilter, CollapseGroup and ExpandGroup rebuild or edit AllTaskList from those two
 * dictionaries, so they reflect the last Group call. Archive hands every loaded item to the
 * service on background delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;

using GalaSoft.MvvmLight.Messaging;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Model;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Pelrovel.im.Messages;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// View model for the completed box; goals are shown alongside tasks and projects, each wrapped
    /// in TaskOrGoalforComplete so both kinds can be ordered by one completion value.
    /// </summary>
    public class CompletedBoxViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// Localized titles read once, when the type is first used. GroupByContext and
        /// GroupByProject use them as the key for tasks with no context or project, and as the
        /// single key that holds every goal.
        /// </summary>
        private static string _noProject = App.Message("GroupTitleNoProject");
        private static string _noContext = App.Message("GroupTitleNoContext"); 

        public CompletedBoxViewModel()
        {}

        private static CompletedBoxViewModel _instance = null;
        /// <summary>
        /// Lazily creates one shared instance. The public constructor still lets callers make
        /// separate instances that share no state with it.
        /// </summary>
        public static CompletedBoxViewModel CreateInstance()
        {
            if (_instance == null)
                _instance = new CompletedBoxViewModel(); 
            return _instance;
        }   

        /// <summary>
        /// Completed goals from the last LoadData. Group buckets them into _groupGoalDic, and a
        /// task whose GoalId matches one of them is left out of the task rows.
        /// </summary>
        private List<Goal> _completedGoals = new List<Goal>();
        /// <summary>
        /// Goals by group key, built by the goal overload of the current grouping. Under context or
        /// project grouping it holds at most one key.
        /// </summary>
        private Dictionary<string, List<Goal>> _groupGoalDic = new Dictionary<string, List<Goal>>();

        private Func<List<Task>> _getTasksFunc = () =>
        {
            return Service.GetCompletedTasks();
        };

        /// <summary>
        /// Refills the raw data: completed tasks, then completed projects appended to the same
        /// list, then completed goals.
        /// </summary>
        private void LoadData()
        {
            //search tasks and goals
            _tasks = Service.GetCompletedTasks();
            // Subtasks and extra attributes are attached before projects are appended, so the
            // project rows added below do not pass through these two steps.
            _tasks.LoadSubtasksForTaskList(MainViewModel.PelrovelCache.AllSubtasks);
            _tasks.LoadExtraAttributeForTaskList(MainViewModel.PelrovelCache.cs,
                                                          MainViewModel.PelrovelCache.ps);

            //include completed projects
            _tasks.AddRange(Service.GetAllCompletedProjects());

            //load goals
            _completedGoals = Service.GetCompletedGoals();

            Sort();
        }
        
        /// <summary>
        /// Matches a case-insensitive substring of the title, or of the note when it is not null;
        /// key must not be null, because ToLower is called on it. Only tasks and projects are
        /// searched, not goals. The result is grouped with the current grouping function and
        /// AllTaskList is left untouched, although that function also sets CurrBox and CurrGroupBy
        /// on the matched tasks.
        /// </summary>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            var task_result =
                    _tasks.Where(P =>
                        (P.Title.ToLower().Contains(key.ToLower())) ||
                        (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))
                    ).ToList();

            var resultDic = _currentGroupByFunc(task_result);
            return resultDic;
        }

        public override void RefreshView()
        {
            // Data is reloaded before counting, so the count reflects whatever AllTaskList holds
            // after the reload.
            LoadData();

            // Counts only non-header rows, so items hidden under a collapsed header are not
            // counted; a null list gives "0", which is sent both as text and as an integer.
            var count = AllTaskList == null ? "0" : AllTaskList.Where(p => !(p is TaskGroupHeaderItem)).Count().ToString();
            Messenger.Default.Send<TopBarMessage>(new TopBarMessage()
            {
                TopText = string.Format(App.Message("Topbar_NumberOftasks"), count),
                count = Convert.ToInt32(count)
            });

        }

        public override IEnumerable<Ralvinia.Resources.Controls.PopupCommand> GetGroups()
        {
            // The No values must equal the names Group recognizes; completion time is the
            // preselected option.
            return new List<Ralvinia.Resources.Controls.PopupCommand>(){
                                new Ralvinia.Resources.Controls.PopupCommand {No="completetime",Txt=App.Message("GroupCompletion"),IsChecked=true},
                                new Ralvinia.Resources.Controls.PopupCommand {No="context",Txt=App.Message("GroupContext"),IsChecked=false},
                                new Ralvinia.Resources.Controls.PopupCommand {No="project",Txt=App.Message("GroupProject"),IsChecked=false}
            };
        }

        /// <summary>
        /// Rebuilds AllTaskList for the chosen grouping. Both dictionaries are recomputed, the keys
        /// are merged and ordered, each key gets its goals and tasks merged newest first, and each
        /// group is then written as a header plus rows, or as a lone collapsed header.
        /// </summary>
        public override void Group(string groupName)
        {
            DateTime sw = DateTime.Now;
            
            //determine convert method
            if (groupName == "completetime"){
                _currentGroupByFunc = GroupByComplete;
                _groupCacheDic = GroupByComplete(_tasks);
                _groupGoalDic = GroupByComplete(_completedGoals);
            }else if (groupName == "context"){
                _currentGroupByFunc = GroupByContext;
                _groupCacheDic = GroupByContext(_tasks);
                _groupGoalDic = GroupByContext(_completedGoals);
            }
            else if (groupName == "project"){
                _currentGroupByFunc = GroupByProject;
                _groupCacheDic = GroupByProject(_tasks);
                _groupGoalDic = GroupByProject(_completedGoals);
            }
            else{
                // Any unrecognized name falls back to completion-day grouping.
                _currentGroupByFunc = GroupByComplete;
                _groupCacheDic = GroupByComplete(_tasks);
                _groupGoalDic = GroupByComplete(_completedGoals);
            }
            // Logs the time spent building the dictionaries; sw is reset below to time the list
            // build separately.
            Console.WriteLine("groupCacheDic Load:{0}", (DateTime.Now - sw).TotalMilliseconds);

            sw = DateTime.Now;

            //spilt as group
            var keyList = new List<string>();
            foreach (var key in _groupCacheDic.Keys){
                keyList.Add(key);
            }

            // Goal keys are merged only for completion-day grouping. Under context or project
            // grouping, goals appear only when tasks produced the same key, for example when at
            // least one task has no context.
            if (_currentGroupByFunc == GroupByComplete)
            {
                foreach (var key in _groupGoalDic.Keys)
                {
                    if (!keyList.Contains(key))
                        keyList.Add(key);
                }
            }
               

            //favour : if group by daymonth ,need sort
            if (_currentGroupByFunc == GroupByComplete){
                // Newest day first. On a failed parse TryParse overwrites dt with
                // DateTime.MinValue, so a key that is not a date sorts last instead of throwing.
                keyList = keyList.OrderByDescending(key =>
                {
                     var dt = DateTime.Now;
                     DateTime.TryParse(key,out dt);
                     return dt;
                }).ToList();
            }

            Dictionary<string, List<object>> tmpDic = new Dictionary<string, List<object>>();

            keyList.ForEach(key =>
            {
                var tempLl = new List<TaskOrGoalforComplete>();

                //pick raw goals or tasks for current collection
                if (_groupGoalDic.Keys.Any(k => k == key))
                    tempLl.AddRange(_groupGoalDic[key].Select(p =>
                        new TaskOrGoalforComplete
                        {
                            Completed = p.Completed,
                            obj = p
                        }
                    ).ToList());

                // Group keys that only goals produced skip this block and give a goal-only group.
                if (_groupCacheDic.Keys.Any(k => k == key))
                {
                    var currentTasks = _groupCacheDic[key];
                    foreach (var each in currentTasks)
                    {
                        if (!string.IsNullOrWhiteSpace(each.ProjectId))
                        {
                            // Completed projects are rows in _tasks, so a task whose project sits
                            // in the same group is hidden and only the project row is shown.
                            if (currentTasks.Any(p => p.UUID == each.ProjectId))
                                continue;
                        }

                        if (!string.IsNullOrWhiteSpace(each.GoalId))
                        {
                            // A task of a completed goal is hidden, because that goal is already
                            // listed.
                            if (_completedGoals.Any(g => g.UUID == each.GoalId))
                                continue;
                        }

                        tempLl.Add(new TaskOrGoalforComplete
                        {
                            Completed = each.CompletedAt,
                            obj = each
                        });
                    }
                }

                //order by time 
                tempLl = tempLl.OrderByDescending(p => p.Completed).ToList();

                //genearte list
                var listData = tempLl.Select(p => p.obj).ToList();

                // Add cannot hit a duplicate here, because keyList never holds a key twice.
                tmpDic.Add(key, listData);

            });

            //just need clear and add
            AllTaskList.Clear();

            foreach (var kv in tmpDic)
            {
                //need add header
                if (_isCollapsed)
                {
                    //if collapsed
                    if (_collapsedHeaders.Any(h => h == kv.Key))
                    {
                        // A collapsed group keeps its header and its row count, but its rows are
                        // not added. GroupNumber counts rows after the project and goal filtering.
                        AllTaskList.Add(new TaskGroupHeaderItem()
                                           {
                                               GroupHeaderName = kv.Key,
                                               IsCollapse = true,
                                               GroupNumber = kv.Value.Count()
                                           });

                        continue;
                    }
                }

                //need to expand
                AllTaskList.Add(new TaskGroupHeaderItem()
                                   {
                                       GroupHeaderName = kv.Key,
                                       GroupNumber = kv.Value.Count()
                                   });

                kv.Value.ForEach(each =>
                {
                    AllTaskList.Add(each);
                });
            }

            Console.WriteLine("AllTaskList Load:{0}", (DateTime.Now - sw).TotalMilliseconds);
        }


        /// <summary>
        /// Rebuilds AllTaskList for a tag filter. Untagged mode wins over a tag list, a non-empty
        /// tag list wins over the full view, and the full view also runs when showALL is set or
        /// when tags is empty.
        /// </summary>
        public override void TagFilter(List<string> tags, bool showALL = false, bool showUnTag = false)
        {
            // Nothing requested: the list and the stored filter state stay as they were.
            if (tags == null && !showALL && !showUnTag)
                return;

            // Keeps a copy so later changes to the caller's list do not alter the stored filter.
            _oriTag = tags == null ? new List<string>() : tags.ToList();

            _showAllTag = showALL;
            _showUnTag = showUnTag;
            AllTaskList.Clear();

            //show unTag
            if (showUnTag)
            {
                // Untagged mode reads only _groupCacheDic, so goals never appear. Only rows whose
                // DataType is "task" qualify, which leaves out projects. Collapse state is
                // ignored, and groups with no match get no header.
                foreach (var kv in _groupCacheDic)
                {
                    var unTaglist = kv.Value.Where(t => t.DataType.Equals("task") && t.TagCount == 0).ToList();

                    if (unTaglist.Count() == 0)
                        continue;

                    AllTaskList.Add(new TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        GroupNumber = unTaglist.Count()
                    });

                    unTaglist.ForEach(t =>
                    {
                        AllTaskList.Add(t);

                    });
                }
                return;
            }

            //show tag
            if (tags != null && tags.Count > 0){
                foreach (var kv in _groupCacheDic)
                {
                    var currentValues = kv.Value;
                    // A row must carry every requested tag. Intersect yields distinct values, so
                    // if tags repeats an entry the counts cannot be equal and no row matches. Rows
                    // with a null TagList never match.
                    var results = currentValues.Where(t => t.TagList != null &&
                                                           t.TagList.Intersect(tags).Count() == tags.Count)
                                               .ToList();

                    if (results.Count() == 0)
                        continue;

                    AllTaskList.Add(new TaskGroupHeaderItem()
                                            {
                                                GroupHeaderName = kv.Key,
                                                GroupNumber = results.Count()

                                            });

                    results.ForEach(t =>
                    {
                        AllTaskList.Add(t);

                    });
                }
                return;
            }

            //show full tag

            var tempCompletedAllDic = GenerateTempDicIncludeGoal(); 
            // Full view: the same merged task and goal groups that Group builds, with goal keys
            // included for every grouping.
            var fullTempAllDic = tempCompletedAllDic;
            AllTaskList.Clear(); 
            foreach (var kv in fullTempAllDic){
                //need add header
                if (_isCollapsed)
                {
                    //if collapsed
                    if (_collapsedHeaders.Any(h => h == kv.Key))
                    {
                        // A key named "Ungrouped" never gets a header. When collapsed it shows
                        // nothing at all, and when expanded its rows appear with no header above
                        // them.
                        if(kv.Key != "Ungrouped")
                            AllTaskList.Add(new TaskGroupHeaderItem()
                                            {
                                                GroupHeaderName = kv.Key,
                                                IsCollapse = true,
                                                GroupNumber = kv.Value.Count()
                                            });

                        continue;
                    }
                }

                //need to expand
                if(kv.Key != "Ungrouped")
                    AllTaskList.Add(new TaskGroupHeaderItem()
                                       {
                                           GroupHeaderName = kv.Key,
                                           GroupNumber = kv.Value.Count()
                                       });

                kv.Value.ForEach(t =>
                {
                    AllTaskList.Add(t);
                });

            }
        }

        /// <summary>
        /// Builds the same key-to-rows map as Group, without touching AllTaskList, except that goal
        /// keys are merged under every grouping and not only completion-day grouping.
        /// </summary>
        private Dictionary<string,List<object>> GenerateTempDicIncludeGoal()
        {
            var isComplete = false;
            if (_currentGroupByFunc == GroupByComplete)
            {
                isComplete = true;
            }

            var keyList = new List<string>();
            foreach (var key in _groupCacheDic.Keys)
            {
                keyList.Add(key);
            }

            foreach (var key in _groupGoalDic.Keys)
            {
                if (!keyList.Contains(key))
                    keyList.Add(key);
            }


            //favour : if group by daymonth ,need sort
            if (isComplete)
            {
                // Convert.ToDateTime throws FormatException on a key it cannot parse, where
                // Group's TryParse sorts such a key last; this ordering runs only for
                // completion-day grouping.
                keyList = keyList.OrderByDescending(key => Convert.ToDateTime(key)).ToList();
            }

            var tmpDic = new Dictionary<string, List<object>>();

            keyList.ForEach(key =>
            {
                var tempLl = new List<TaskOrGoalforComplete>();

                //pick raw goals or tasks for current collection
                if (_groupGoalDic.Keys.Any(k => k == key))
                    tempLl.AddRange(_groupGoalDic[key].Select(p =>
                        new TaskOrGoalforComplete
                        {
                            Completed = p.Completed,
                            obj = p
                        }
                    ).ToList());

                if (_groupCacheDic.Keys.Any(k => k == key))
                {
                    var currentTasks = _groupCacheDic[key];
                    foreach (var each in currentTasks)
                    {
                        // Same filters as Group: tasks whose project row is in this group, and
                        // tasks of a completed goal, are dropped.
                        if (!string.IsNullOrWhiteSpace(each.ProjectId))
                        {
                            if (currentTasks.Any(p => p.UUID == each.ProjectId))
                                continue;
                        }

                        if (!string.IsNullOrWhiteSpace(each.GoalId))
                        {
                            if (_completedGoals.Any(g => g.UUID == each.GoalId))
                                continue;
                        }

                        tempLl.Add(new TaskOrGoalforComplete
                        {
                            Completed = each.CompletedAt,
                            obj = each
                        });
                    }
                }

                //order by time 
                tempLl = tempLl.OrderByDescending(p => p.Completed).ToList();

                //genearte list
                var listData = tempLl.Select(p => p.obj).ToList();

                tmpDic.Add(key, listData);

            });
            return tmpDic;
        }

        /// <summary>
        /// Groups tasks by the calendar day of CompletedAt, keyed by the long date string. A null
        /// list gives an empty map. Each task is also stamped with the completed box and the
        /// "completetime" grouping.
        /// </summary>
        private static Dictionary<string, List<Task>> GroupByComplete(List<Task> tasks)
        {
            var dic = new Dictionary<string, List<Task>>();
            if (tasks == null)
                return dic;

            // Sorting newest first puts every task of one day next to the others, so the day check
            // below changes only once per day.
            var orderedList = tasks.OrderByDescending(t => t.CompletedAt).ToList();
            long baseDate = 0;

            foreach (var each in orderedList)
            {
                each.CurrBox = DataAccess.Common.BoxTypes.Completed;
                each.CurrGroupBy = "completetime";

                // A new key is made only when the day differs from the last day seen. With two
                // tasks on one day and one on an earlier day, the first task adds a key holding
                // both same-day tasks, the second matches baseDate's day and is skipped, and the
                // third adds a second key.
                if (DateUtils.ConvertToDateTime(baseDate).Date !=
                    DateUtils.ConvertToDateTime(each.CompletedAt).Date)
                {
                    var key = String.Empty;

                    var currentDate = DateUtils.ConvertToDateTime(each.CompletedAt).Date;
                    key = currentDate.ToLongDateString();

                    // The whole ordered list is scanned for each new day, so every task of that
                    // day lands under the key in descending order.
                    dic.Add(key, orderedList.Where(t => DateUtils.ConvertToDateTime(t.CompletedAt).Date == currentDate).ToList());

                    baseDate = each.CompletedAt;
                }


            }
            return dic;
        }

        public override void SaveGroupBy(string groupBy)
        {
            // Saved under the "completed" box type, the same type GetGroupByCommand looks up.
            ActualSaveGroupBy("completed", groupBy);
        }

        /// <summary>
        /// Clears the visible list at once, then archives every loaded task, project and goal
        /// through fire-and-forget delegates; neither call is awaited and any failure inside them
        /// does not reach the caller.
        /// </summary>
        public void Archive()
        {
            AllTaskList.Clear();
            new Action(() =>
            {
                _tasks.ForEach(p =>
                {
                    // Projects are archived by UUID and ordinary tasks by Id.
                    if (p.DataType == "project")
                        Service.ArchiveProject(p.UUID);
                    else
                        Service.ArchiveTask(p.Id);
                });
            }).BeginInvoke(null, null);

            new Action(() =>
            {
                _completedGoals.ForEach(g =>
                {
                    Service.ArchiveGoal(g.UUID);
                });
            }).BeginInvoke(null, null);

            // The completed-task cache is cleared right away, before the background archiving has
            // finished.
            MainViewModel.PelrovelCache.AllCompletedTasks.Clear();
        }

        /// <summary>
        /// Reads the stored grouping of the first box whose type is "completed"; with no such box
        /// it returns an empty command.
        /// </summary>
        protected override Ralvinia.Resources.Controls.PopupCommand GetGroupByCommand()
        {
            var box = Service.GetAllNotDeletedAndSystemBoxes().FirstOrDefault(b => b.Type == "completed");

            if (box == null) return new Ralvinia.Resources.Controls.PopupCommand();

            var boxGroupby = box.GroupBy;
            var groupByCommands = ConvertToGroupByCommand(boxGroupby);

            return groupByCommands;
        }

        /// <summary>
        /// Groups tasks under the names of live contexts, newest first, with tasks that have no
        /// context under the no-context title. A task whose ContextId refers to a context that is
        /// not live lands in no group. The list must not be null.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByContext(List<Task> tasks)
        {
            var dic = new Dictionary<string, List<Task>>();
            var ccs = Service.GetAllLiveContexts();

            tasks.ForEach(each =>
            {
                each.CurrBox = DataAccess.Common.BoxTypes.Completed;
                each.CurrGroupBy = "context";
            });

            ccs.ForEach(context =>
            {
                var current = tasks.Where(t => t.ContextId == context.UUID).ToList();
                if (current.Count > 0)
                {
                    current = current.OrderByDescending(t => t.CompletedAt).ToList();
                    // Live contexts that share a name are merged into one group and the merged
                    // rows are re-sorted newest first.
                    if (dic.ContainsKey(context.Name))
                        dic[context.Name] = dic[context.Name].Concat(current).OrderByDescending(t => t.CompletedAt).ToList();
                    else
                        dic.Add(context.Name, current);
                }
            });

            var noContexts = tasks.Where(t => string.IsNullOrWhiteSpace(t.ContextId)).ToList();
            if (noContexts.Count > 0)
            {
                noContexts = noContexts.OrderByDescending(t => t.CompletedAt).ToList();
                dic.Add(_noContext, noContexts);

            }

            return dic;
        }

        /// <summary>
        /// Groups tasks under the titles of live projects, newest first, with tasks that have no
        /// project under the no-project title. A task whose ProjectId refers to a project that is
        /// not live lands in no group. The list must not be null.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByProject(List<Task> tasks)
        {
            var dic = new Dictionary<string, List<Task>>();
            var projects = Service.GetAllLiveProjects();

            tasks.ForEach(each =>
            {
                each.CurrBox = DataAccess.Common.BoxTypes.Completed;
                each.CurrGroupBy = "project";
            });


            projects.ForEach(each =>
            {
                var current = tasks.Where(t => t.ProjectId == each.UUID).ToList();

                if (current.Count > 0)
                {
                    current = current.OrderByDescending(t => t.CompletedAt).ToList();
                    // Projects that share a title are merged into one group and re-sorted newest
                    // first.
                    if (dic.ContainsKey(each.Title))
                        dic[each.Title] = dic[each.Title].Concat(current).OrderByDescending(t => t.CompletedAt).ToList();
                    else
                        dic.Add(each.Title, current);
                }

            });

            var noProject = tasks.Where(t => string.IsNullOrWhiteSpace(t.ProjectId)).ToList();

            if (noProject.Count > 0)
            {
                noProject = noProject.OrderByDescending(t => t.CompletedAt).ToList();
                dic.Add(_noProject, noProject);
            }


            return dic;
        }

        /// <summary>
        /// Same day grouping as the task overload, but it uses the goal's Completed value.
        /// </summary>
        private static Dictionary<string, List<Goal>> GroupByComplete(List<Goal> goals)
        {
            var dic = new Dictionary<string, List<Goal>>();
            if (goals == null)
                return dic;

            var orderedList = goals.OrderByDescending(g => g.Completed).ToList();
            long baseDate = 0;

            foreach (var each in orderedList)
            {
                each.CurrBox = DataAccess.Common.BoxTypes.Completed;
                each.CurrGroupBy = "completetime";

                if (DateUtils.ConvertToDateTime(baseDate).Date !=
                    DateUtils.ConvertToDateTime(each.Completed).Date)
                {
                    var key = String.Empty;

                    var currentDate = DateUtils.ConvertToDateTime(each.Completed).Date;
                    key = currentDate.ToLongDateString();

                    dic.Add(key, orderedList.Where(g => DateUtils.ConvertToDateTime(g.Completed).Date == currentDate).ToList());

                    baseDate = each.Completed;
                }


            }
            return dic;
        }

        /// <summary>
        /// Goals are not split by context: every goal goes under the no-context title. The
        /// dictionary holds the caller's list itself, not a copy. A null list gives an empty map.
        /// </summary>
        private static Dictionary<string, List<Goal>> GroupByContext(List<Goal> goals)
        {
            var dic = new Dictionary<string, List<Goal>>();

            if (goals == null)
                return dic;

            dic[_noContext] = goals;

            return dic;
        }

        /// <summary>
        /// Every goal goes under the no-project title, again as the caller's list itself; a null
        /// list gives an empty map.
        /// </summary>
        protected static Dictionary<string, List<Goal>> GroupByProject(List<Goal> goals)
        {
            var dic = new Dictionary<string, List<Goal>>();
            if (goals == null)
                return dic;

            dic[_noProject] = goals;

            return dic;    

        }

        /// <summary>
        /// Removes a group's rows from AllTaskList and leaves its header in place. It covers the
        /// tasks under the key, every goal when the key is a no-context or no-project title, and
        /// goals stored under the same key.
        /// </summary>
        protected override void CollapseGroup(string groupName)
        {
            if (AllTaskList != null)
            {
                if (_groupCacheDic.ContainsKey(groupName))
                {
                    foreach (var item in _groupCacheDic[groupName])
                    {
                        AllTaskList.Remove(item);
                    }
                }

                // Under context or project grouping all goals live under these titles, so
                // collapsing either title removes every goal row.
                if (groupName.Equals(App.Message("GroupTitleNoContext")) || groupName.Equals(App.Message("GroupTitleNoProject")))
                {
                    foreach (var key in _groupGoalDic.Keys)
                    {
                        _groupGoalDic[key].ForEach(p => AllTaskList.Remove(p));
                    }
                }

                if (_groupGoalDic.ContainsKey(groupName))
                {
                    foreach (var item in _groupGoalDic[groupName])
                    {
                        AllTaskList.Remove(item);
                    }
                }
            }
        }

       /// <summary>
       /// Reinserts a group's rows directly after its header, newest first. It uses the same
       /// filters as Group and does nothing when no header with that name is in the list.
       /// </summary>
       protected override void ExpandGroup(string groupName)
        {
            var tempLl = new List<TaskOrGoalforComplete>();
            var tmpHeader = AllTaskList.FirstOrDefault(P => P is TaskGroupHeaderItem && (P as TaskGroupHeaderItem).GroupHeaderName.Equals(groupName));
            if(tmpHeader != null){
                // Rows go just below the header; index is advanced on each insert so the sorted
                // order is kept.
                var index = AllTaskList.IndexOf(tmpHeader) + 1;

                //pick goals
                if (groupName.Equals(App.Message("GroupTitleNoContext")) || groupName.Equals(App.Message("GroupTitleNoProject")))
                {
                    // For a no-context or no-project title, every goal is picked up here, whatever
                    // key it is stored under.
                    foreach (var key in _groupGoalDic.Keys)
                    {
                       _groupGoalDic[key].ForEach(p => tempLl.Add(new TaskOrGoalforComplete()
                                                                    {
                                                                        Completed = p.Completed,
                                                                        obj = p
                                                                    }));
                    }
                }

                //pick tasks
                if (_groupCacheDic != null && 
                    _groupCacheDic.ContainsKey(groupName) && 
                    _groupCacheDic[groupName] != null && 
                    _groupCacheDic[groupName].Count > 0)
                {
                    foreach (var item in _groupCacheDic[groupName])
                    {
                        if (!string.IsNullOrWhiteSpace(item.ProjectId))
                        {
                            if (_groupCacheDic[groupName].Any(p => p.UUID == item.ProjectId))
                                continue;
                        }

                        if (!string.IsNullOrWhiteSpace(item.GoalId))
                        {
                            if (_completedGoals.Any(g => g.UUID == item.GoalId))
                                continue;
                        }

                        tempLl.Add(new TaskOrGoalforComplete()
                        {
                            Completed = item.CompletedAt,
                            obj = item
                        });
                    }
                }

                // Goals under the same key are added only for other titles, because the no-context
                // and no-project titles already took all goals above and would otherwise list them
                // twice.
                if(_groupGoalDic != null && 
                   _groupGoalDic.ContainsKey(groupName) &&
                   !groupName.Equals(App.Message("GroupTitleNoContext")) &&
                   !groupName.Equals(App.Message("GroupTitleNoProject")) &&
                   _groupGoalDic[groupName] != null &&
                   _groupGoalDic[groupName].Count > 0)
                {
                    foreach (var item in _groupGoalDic[groupName])
                    {
                        tempLl.Add(new TaskOrGoalforComplete()
                        {
                            Completed = item.Completed,
                            obj = item
                        });
                    }
                }

                //order by time
                tempLl = tempLl.OrderByDescending(p => p.Completed).ToList();

                // Inserted one by one at consecutive positions, so the group ends up in descending
                // completion order right after its header.
                tempLl.ForEach(p => AllTaskList.Insert(index++, p.obj));
            }
            
        }
    }
}
