/*
 * Shows one goal and its tasks through a single shared view model. CreateInstance points the
 * reused static instance at a goal. RefreshView reloads that goal from Service and passes it
 * through LoadData. Group reads the goal's tasks, recomputes the progress percentage and rebuilds
 * AllTaskList as header rows followed by tasks, bucketed by GroupByBox. AddTaskToPrj parses
 * quick-entry text into a new Task and broadcasts it through the MvvmLight Messenger, and
 * CompeteGoalCommand toggles the goal's completion through PelrovelCache. The _tasks list filled
 * by Group or CompleteTask is also the only source Search filters, so Search returns nothing until
 * one of them has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;

using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.Business;
using Pelrovel.Business.Model;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using GalaSoft.MvvmLight.Messaging;

namespace Pelrovel.im.ViewModel
{
    public class GoalDetailViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// One instance serves every caller for the life of the process, so whatever view last
        /// called CreateInstance decides which goal it shows.
        /// </summary>
        private static GoalDetailViewModel _instance = null;

        /// <summary>
        /// Always returns the same object, so a second call with another goal overwrites the first
        /// goal, title and notes. With a null goal only IsDetail and CurrentGoal change, and Title,
        /// TaskDescription and GoalProgressValue keep the previous goal's values. The progress
        /// shown here is a fixed 66 until Group or CompleteTask recomputes it from the tasks.
        /// </summary>
        public static GoalDetailViewModel CreateInstance(Goal currGoal, bool isDetail = false)
        {
            if (_instance == null)
            {
                _instance = new GoalDetailViewModel();
            }
            _instance.IsDetail = isDetail;
            _instance.CurrentGoal = currGoal;
            if (currGoal != null)
            {
                _instance.Title = currGoal.Name;
                _instance.TaskDescription = currGoal.Notes;
                _instance.GoalProgressValue = 66;
            }
            
            return _instance;
        }

        /// <summary>
        /// Private so that instances only come from CreateInstance and the shared field stays the
        /// single copy.
        /// </summary>
        private GoalDetailViewModel()
        {
        }

        /// <summary>
        /// Copies the goal's name and notes into the bound properties and derives IsComplete.
        /// Trashed is checked first, so a trashed goal always gets false. Otherwise IsComplete is
        /// true only while Completed is zero or negative. For example, Trashed 0 with Completed 0
        /// gives true, while a nonzero Completed timestamp gives false.
        /// </summary>
        private void LoadData(Goal currGoal)
        {
            CurrentGoal = currGoal;
            if (currGoal != null)
            {
                Title = currGoal.Name;
                TaskDescription = currGoal.Notes;
                GoalProgressValue = 66;

                if (CurrentGoal.Trashed != 0)
                {
                    IsComplete = false;
                }
                else if (CurrentGoal.Completed <= 0)
                {
                    IsComplete = true;
                }
                else
                {
                    IsComplete = false;
                }
            }

            // TrashStatus and CompletedStatus have no setters and read straight from CurrentGoal,
            // so they must be announced by hand after the goal object changes.
            Sort();
            RaisePropertyChanged("CompletedStatus");
            RaisePropertyChanged("TrashStatus");
        }

        /// <summary>
        /// These localized header texts are resolved once, when the class is first used. They serve
        /// as both the display names and the dictionary keys of GroupByBox, and Group compares keys
        /// against the completed text.
        /// </summary>
        private static string str_prj_active = App.Message("AllProjects_ActiveProjects");
        private static string str_prj_inactive = App.Message("AllProjects_InactiveProjects");

        private static string today = App.Message("Today");
        private static string next = App.Message("Next");
        private static string tmr = App.Message("Tomorrow");
        private static string scheduled = App.Message("Scheduled");
        private static string someday = App.Message("Someday");
        private static string waiting = App.Message("Waiting");
        private static string completed = App.Message("Completed");
        private static string repeat = App.Message("GroupTitleRepeated");
        private static string transh = App.Message("Trash");

        /// <summary>
        /// The groupName argument is not read. A goal that is not trashed shows only untrashed
        /// tasks. A trashed goal also keeps trashed tasks, which GroupByBox then places under the
        /// Trash header. Archived and hidden tasks are always left out.
        /// </summary>
        public override void Group(string groupName)
        {
            var all_tasks_count_p = 0;
            var completed_count_p = 0;
            if (_currentGoal.Trashed == 0)
            {
                _tasks = Service.GetTaskByGoal(_currentGoal.UUID).Where(t => t.TrashedAt == 0 && t.ArchivedAt == 0 && t.HiddenAt == 0).ToList();
            }
            else
            {
                _tasks = Service.GetTaskByGoal(_currentGoal.UUID).Where(t => t.ArchivedAt == 0 && t.HiddenAt == 0).ToList();
            }

            if (_tasks != null)
            {
                all_tasks_count_p = _tasks.Count();
                // A task counts as done when CompletedAt holds any nonzero value, and the same
                // filtered list provides both counts.
                completed_count_p = _tasks.Count(p => !(p.CompletedAt == 0));
            }

            // With no tasks the goal reads as fully done (100) instead of dividing by zero.
            if (all_tasks_count_p == 0)
            {
                GoalProgressValue = 100;
            }
            else
            {
                // Both counts are cast to double so the division is not integer division. For
                // example, 1 done of 3 gives 33.33, not 0, and 3 of 4 gives 75.
                GoalProgressValue = ((double)completed_count_p / (double)all_tasks_count_p) * 100;
            }

            AllTaskList.Clear();
            // A completed goal lists its tasks flat, with no headers and no collapse handling. The
            // cache is stored under a single empty-string key so later code still finds a
            // dictionary.
            if (CurrentGoal.Completed!=0)
            {
                _groupCacheDic = new Dictionary<string, List<Task>>();
                _groupCacheDic[string.Empty] = _tasks;
                foreach (var item in _tasks)
                {
                    AllTaskList.Add(item);
                }
                return;
            }

            _groupCacheDic = GroupByBox(_tasks);
            foreach (var kv in _groupCacheDic)
            {
                //Handle Collapse
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, IsCollapse = true, GroupNumber = kv.Value.Count });
                    continue;
                }

                //Handle UnCollapse
                var group_item = new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count };
                AllTaskList.Add(group_item);
                // The Completed group is always shown collapsed: its header carries the count, but
                // its tasks are never added to the list here.
                if (kv.Key == completed)
                {
                    group_item.IsCollapse = true;
                    continue;
                }

                kv.Value.ForEach(t => AllTaskList.Add(t));
            }
        }

        /// <summary>
        /// Puts each task in exactly one bucket, by the first rule it meets in this order: trashed,
        /// completed, active project, inactive project, repeating, then the today, next, tomorrow,
        /// scheduled, someday and waiting boxes. For example, a repeating task that is also in the
        /// today box lands under Repeat. A task that meets none of the rules appears in no group.
        /// Empty buckets get no entry. The keys are the localized texts, so two headers that
        /// translate to the same words would make Add throw.
        /// </summary>
        protected static Dictionary<string, List<Task>> GroupByBox(List<Task> tasks)
        {
            var today_tasks = new List<Task>();
            var next_tasks = new List<Task>();
            var tomorrow_tasks = new List<Task>();
            var scheduled_tasks = new List<Task>();
            var someday_tasks = new List<Task>();
            var waiting_tasks = new List<Task>();
            var repeat_tasks = new List<Task>();
            var active_projects_tasks = new List<Task>();
            var inactive_projects_tasks = new List<Task>();
            var completed_tasks = new List<Task>();
            var trashed_tasks = new List<Task>();

            var group_results = new Dictionary<string, List<Task>>();

            foreach (var t in tasks)
            {
                if (t.TrashedAt != 0)
                {
                    trashed_tasks.Add(t);
                    continue;
                }

                if (t.CompletedAt != 0)
                {
                    completed_tasks.Add(t);
                    continue;
                }

                // Project rows whose Status is neither "active" nor "inactive" fall through to the
                // repeat and box checks below.
                if (t.DataType == DataType.project.ToString() && t.Status == "active")
                {
                    active_projects_tasks.Add(t);
                    continue;
                }

                if (t.DataType == DataType.project.ToString() && t.Status == "inactive")
                {
                    inactive_projects_tasks.Add(t);
                    continue;
                }

                if (!string.IsNullOrWhiteSpace(t.RepeatMode))
                {
                    repeat_tasks.Add(t);
                    continue;
                }

                if (t.IsInTodayBox)
                {
                    today_tasks.Add(t);
                    continue;
                }

                if (t.IsInNextBox)
                {
                    next_tasks.Add(t);
                    continue;
                }

                if (t.IsInTomorrowBox)
                {
                    tomorrow_tasks.Add(t);
                    continue;
                }

                if (t.IsInScheduledBox)
                {
                    scheduled_tasks.Add(t);
                    continue;
                }

                if (t.IsInSomeDayBox)
                {
                    someday_tasks.Add(t);
                    continue;
                }

                if (t.IsInWaitBox)
                {
                    waiting_tasks.Add(t);
                    continue;
                }
            }

            // Groups are added in this order, and Group lays out headers by enumerating the
            // result, which for a Dictionary that only ever has entries added follows the order
            // they were added.
            if (today_tasks.Count > 0)
            {
                today_tasks.Sort(TaskProjectTodayBoxComparer.GetInstance());
                group_results.Add(today, today_tasks);
            }
            if (next_tasks.Count > 0)
            {
                // OrderBy is stable, so tasks with equal Pos keep the order in which the service
                // returned them.
                next_tasks = next_tasks.OrderBy(t => t.Pos).ToList();
                group_results.Add(next, next_tasks);
            }
            if (tomorrow_tasks.Count > 0)
            {
                tomorrow_tasks.Sort(TaskProjectTodayBoxComparer.GetInstance());
                group_results.Add(tmr, tomorrow_tasks);
            }
            if (scheduled_tasks.Count > 0)
            {
                scheduled_tasks.Sort(TaskProjectSchduleComparer.GetInstance());
                group_results.Add(scheduled, scheduled_tasks);
            }
            if (someday_tasks.Count > 0)
            {
                someday_tasks.Sort(TaskProjectSomadayComparer.GetInstance());
                group_results.Add(someday, someday_tasks);
            }
            // Waiting tasks are not sorted and keep their fetch order.
            if (waiting_tasks.Count > 0)
            {
                group_results.Add(waiting, waiting_tasks);
            }
            if (repeat_tasks.Count > 0)
            {
                repeat_tasks.Sort(TaskProjectRepeatComparer.GetInstance());
                group_results.Add(repeat, repeat_tasks);
            }
            if (active_projects_tasks.Count > 0)
            {
                active_projects_tasks = active_projects_tasks.OrderBy(p => p.Pos).ToList();
                group_results.Add(str_prj_active, active_projects_tasks);
            }
            if (inactive_projects_tasks.Count > 0)
            {
                inactive_projects_tasks = inactive_projects_tasks.OrderBy(p => p.Pos).ToList();
                group_results.Add(str_prj_inactive, inactive_projects_tasks);
            }
            if (completed_tasks.Count > 0)
            {
                // Completed and trashed groups list the most recent first, by their millisecond
                // timestamps.
                completed_tasks = completed_tasks.OrderByDescending(t => t.CompletedAt).ToList();
                group_results.Add(completed, completed_tasks);
            }
            if (trashed_tasks.Count > 0)
            {
                trashed_tasks = trashed_tasks.OrderByDescending(t => t.TrashedAt).ToList();
                group_results.Add(transh, trashed_tasks);
            }
            return group_results;
        }

        private bool _isDetail;
        /// <summary>
        /// Notifies only on a real change, unlike CurrentGoal, Title and the other setters below,
        /// which always notify.
        /// </summary>
        public bool IsDetail
        {
            get { return _isDetail; }
            set 
            {
                if (_isDetail != value)
                {
                    _isDetail = value;
                    RaisePropertyChanged(() => IsDetail);
                }
            }
        }

        private bool _isComplete;
        public bool IsComplete
        {
            get { return _isComplete; }
            set
            {
                if (_isComplete != value)
                {
                    _isComplete = value;
                    RaisePropertyChanged(() => IsComplete);
                }
            }
        }

        private Goal _currentGoal;
        public Goal CurrentGoal
        {
            get { return _currentGoal; }
            set
            {
                _currentGoal = value;
                RaisePropertyChanged("CurrentGoal");
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set 
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string _taskDescription;
        public string TaskDescription
        {
            get { return _taskDescription; }
            set
            {
                _taskDescription = value;
                RaisePropertyChanged("TaskDescription");
            }
        }

        private double _goalProgressValue;
        public double GoalProgressValue
        {
            get { return _goalProgressValue; }
            set
            {
                _goalProgressValue = value;
                RaisePropertyChanged("GoalProgressValue");
            }
        }

        /// <summary>
        /// Empty when there is no goal or no detail time text. IsShowTopInfo derives from it, and
        /// RefreshView announces both by hand because neither has a setter.
        /// </summary>
        public string GoalTimeScope
        {
            get
            {
                if (CurrentGoal != null && !string.IsNullOrEmpty(CurrentGoal.TimeForDetail))
                {
                    return CurrentGoal.TimeForDetail;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads through CurrentGoal without a null check, so it expects a goal to be set before
        /// binding.
        /// </summary>
        public long TrashStatus
        {
            get
            {
                return CurrentGoal.Trashed;
            }
        }

        public long CompletedStatus
        {
            get
            {
                return CurrentGoal.Completed;
            }
        }

        public bool IsShowTopInfo
        {
            get
            {
                if (string.IsNullOrEmpty(this.GoalTimeScope))
                {
                    return false;
                }
                return true;
            }
        }

        private System.Windows.Input.ICommand _addTaskToPrj;
        /// <summary>
        /// The getter builds a fresh RelayCommand on every read instead of reusing _addTaskToPrj.
        /// The input is split on single spaces into tokens: # sets the project, @ the context,
        /// &amp; adds a tag, ! sets the priority, ^ sets a date or a box, and any other token
        /// becomes part of the title. For example, "Write report #Work &amp;draft" gives the title
        /// "Write report", the project "Work", the tags [draft] and, because no box was named, the
        /// Next box.
        /// </summary>
        public System.Windows.Input.ICommand AddTaskToPrj
        {
            get
            {
                _addTaskToPrj = new RelayCommand<string>(
                    (result) =>
                    {
                        var currGoal = this.CurrentGoal;
                        var sharp = "#";
                        var at = "@";
                        var and = "&";
                        var exclaimation = "!";
                        var caret = "^";

                        var tokens = result.Split(' ').ToList();
                        var quickTaskResult = new Task();
                        for (var c = 0; c < tokens.Count; c++)
                        {
                            var item = tokens[c];
                            if (string.IsNullOrWhiteSpace(item))
                            {
                                continue;
                            }

                            // The goal id is only assigned once a non-blank token is seen. Blank
                            // input leaves it unset, but then the title is empty too and nothing
                            // is sent.
                            quickTaskResult.GoalId = currGoal.UUID;

                            if (item.StartsWith(sharp))
                            {
                                var pro = item.Substring(1);
                                quickTaskResult.ProjectName = pro;
                                continue;
                            }
                            if (item.StartsWith(at))
                            {
                                var con = item.Substring(1);
                                quickTaskResult.ContextName = con;
                                continue;
                            }
                            if (item.StartsWith(and))
                            {
                                // add tags;
                                if (quickTaskResult.TagList == null)
                                {
                                    quickTaskResult.TagList = new List<string>();
                                }
                                var tag = item.Substring(1);
                                // At most five distinct tags are kept. A sixth tag, or a repeat of
                                // a tag already present (compared case-sensitively), is dropped
                                // without notice.
                                if (quickTaskResult.TagList.Count < 5 && !quickTaskResult.TagList.Contains(tag))
                                {
                                    quickTaskResult.TagList.Add(tag);
                                }
                                continue;
                            }
                            if (item.StartsWith(exclaimation))
                            {
                                var priority = item.Substring(1);
                                // Priority words must match the localized enum names exactly, case
                                // included. An unknown word leaves Priority at its default.
                                if (priority == App.Message(typeof(PriorityEnum).GetEnumName(PriorityEnum.None)))
                                {
                                    quickTaskResult.Priority = 0;
                                    continue;
                                }
                                if (priority == App.Message(typeof(PriorityEnum).GetEnumName(PriorityEnum.Low)))
                                {
                                    quickTaskResult.Priority = 1;
                                    continue;
                                }
                                if (priority == App.Message(typeof(PriorityEnum).GetEnumName(PriorityEnum.Medium)))
                                {
                                    quickTaskResult.Priority = 2;
                                    continue;
                                }
                                if (priority == App.Message(typeof(PriorityEnum).GetEnumName(PriorityEnum.High)))
                                {
                                    quickTaskResult.Priority = 3;
                                    continue;
                                }
                                continue;
                            }
                            if (item.StartsWith(caret))
                            {
                                var tomorrowOrNotDate = item.Substring(1);
                                var result_minus4_char = DateTime.MinValue;
                                // DateTime.TryParse uses the current culture. A parsed date
                                // schedules the task at that moment, converted to milliseconds by
                                // DateUtils, and this is the only way to reach the Scheduled box.
                                if (DateTime.TryParse(tomorrowOrNotDate, out result_minus4_char))
                                {
                                    quickTaskResult.StartAt = DateUtils.TotalMilliseconds(result_minus4_char);
                                    quickTaskResult.BoxType = BoxTypes.Scheduled;
                                }
                                else
                                {
                                    // Box names are compared in lower case against the localized
                                    // Today, Next, Tomorrow, Someday and Waiting names. Any other
                                    // word leaves the box unchanged.
                                    var boxType = item.Substring(1).ToLower();
                                    if (App.Message(typeof(BoxTypes).GetEnumName(BoxTypes.Today)).ToLower() == boxType)
                                    {
                                        quickTaskResult.BoxType = BoxTypes.Today;
                                        continue;
                                    }
                                    if (App.Message(typeof(BoxTypes).GetEnumName(BoxTypes.Next)).ToLower() == boxType)
                                    {
                                        quickTaskResult.BoxType = BoxTypes.Next;
                                        continue;
                                    }
                                    if (App.Message(typeof(BoxTypes).GetEnumName(BoxTypes.Tomorrow)).ToLower() == boxType)
                                    {
                                        quickTaskResult.BoxType = BoxTypes.Tomorrow;
                                        continue;
                                    }
                                    if (App.Message(typeof(BoxTypes).GetEnumName(BoxTypes.Someday)).ToLower() == boxType)
                                    {
                                        quickTaskResult.BoxType = BoxTypes.Someday;
                                        continue;
                                    }
                                    if (App.Message(typeof(BoxTypes).GetEnumName(BoxTypes.Waiting)).ToLower() == boxType)
                                    {
                                        quickTaskResult.BoxType = BoxTypes.Waiting;
                                        continue;
                                    }
                                }
                                continue;
                            }

                            // Each plain word is appended with a leading space. The first space is
                            // removed by the Trim below, and a null Title simply concatenates as
                            // empty.
                            quickTaskResult.Title += string.Format(" {0}", item);
                            continue;
                        }

                        // A task created for a goal defaults to the Next box when no ^ token chose
                        // one.
                        if (!string.IsNullOrWhiteSpace(quickTaskResult.GoalId) && quickTaskResult.BoxType == BoxTypes.None)
                        {
                            quickTaskResult.BoxType = BoxTypes.Next;
                        }

                        // Input made only of prefixed tokens, such as "#Work", produces no title
                        // and so creates nothing.
                        if (!string.IsNullOrWhiteSpace(quickTaskResult.Title))
                        {
                            quickTaskResult.Id = Guid.NewGuid();
                            quickTaskResult.Title = quickTaskResult.Title.Trim();
                            quickTaskResult.AllDay = true;
                            NewTaskViewModel.HandleBoxType(quickTaskResult);

                            quickTaskResult.DataType = DataType.task.ToString();
                            // The new task is handed to whichever recipients are registered with
                            // the default Messenger for Task messages, and the view is reloaded
                            // right after.
                            Messenger.Default.Send(quickTaskResult);

                            RefreshView();
                        }
                    });
                return _addTaskToPrj;
            }
        }

        private System.Windows.Input.ICommand _completeGoalCommand;
        /// <summary>
        /// Created once and cached, unlike AddTaskToPrj. A zero Completed means open, so the
        /// command stamps the current time and completes the goal in the cache. Any nonzero value
        /// is reset to 0 and the goal is uncompleted.
        /// </summary>
        public System.Windows.Input.ICommand CompeteGoalCommand
        {
            get
            {
                if (_completeGoalCommand == null)
                {
                    _completeGoalCommand = new RelayCommand(
                        () =>
                        {
                            
                            if (CurrentGoal.Completed == 0)
                            {
                                CurrentGoal.Completed = DateUtils.Now();
                                MainViewModel.PelrovelCache.CompleteGoal(CurrentGoal);
                            }
                            else
                            {
                                CurrentGoal.Completed = 0;
                                MainViewModel.PelrovelCache.UnCompleteGoal(CurrentGoal);
                            }
                            RefreshView();
                            // This runs after RefreshView, so it reads the goal reloaded from
                            // Service rather than the object changed above. As in LoadData,
                            // IsComplete ends up true when the goal is open.
                            if (CurrentGoal.Completed == 0)
                            {
                                IsComplete = true;
                            }
                            else
                            {
                                IsComplete = false;
                            }
                        });
                }
                return _completeGoalCommand;
            }
        }

        /// <summary>
        /// Replaces CurrentGoal with a fresh copy fetched by the old goal's UUID before LoadData
        /// runs. The order matters: the derived GoalTimeScope and IsShowTopInfo are announced only
        /// once the new goal is in place, and the base refresh runs last.
        /// </summary>
        public override void RefreshView()
        {
            CurrentGoal = Service.GetGoalByUUID(_currentGoal.UUID);
            LoadData(_currentGoal);
            RaisePropertyChanged("GoalTimeScope");
            RaisePropertyChanged("IsShowTopInfo");
            base.RefreshView();
        }

        /// <summary>
        /// After the base class completes the task, progress is recomputed from the goal's tasks.
        /// Unlike Group, this filter drops trashed and archived tasks but keeps hidden ones, so the
        /// two counts can differ when hidden tasks exist.
        /// </summary>
        public override void CompleteTask(Task task)
        {
            base.CompleteTask(task);
            // update goal progress
            _tasks = Service.GetTaskByGoal(this.CurrentGoal.UUID).Where(t => t.TrashedAt == 0 && t.ArchivedAt == 0).ToList();

            var all_tasks_count_p = _tasks.Count();
            var completed_count_p = _tasks.Count(p => !(p.CompletedAt == 0));

            if (all_tasks_count_p == 0)
            { 
                GoalProgressValue = 100;
            }
            else
            {
                GoalProgressValue = ((double)completed_count_p / (double)all_tasks_count_p) * 100;
            }
            RefreshView();
        }

        /// <summary>
        /// Matches key case-insensitively as a substring of each cached task's title or note. A
        /// task with no note can still match on its title. The matches are bucketed by GroupByBox,
        /// so results use the same headers as the main list. The result is empty when nothing is
        /// cached or nothing matches.
        /// </summary>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            var result = new Dictionary<string, List<Task>>();
            if (this._tasks!=null && this._tasks.Count > 0)
            {
                var filterTask = this._tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
                if (filterTask == null || filterTask.Count == 0)
                {
                    return result;
                }
                return GroupByBox(filterTask);

            }
            return result;
        }
    }
}
