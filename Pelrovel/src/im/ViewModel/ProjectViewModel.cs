/*
 * Drives a single project's detail screen: it loads the project's fields, groups its tasks by box
 * into a flat list of headers and tasks, and tracks completion progress. CreateInstance hands out
 * one shared instance and copies the project's display fields into it. RefreshView runs LoadData,
 * which ends in Sort, and then broadcasts the count of open tasks. Group fills the inherited
 * _tasks, _groupCacheDic and AllTaskList, and CompleteProjectCommand and Search later read that
 * same _tasks. Quick-entry text from AddTaskToPrj and project completion go out through the
 * MvvmLight Messenger, and the view is then refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.Messages;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using Pelrovel.im.View;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Task = Pelrovel.DataAccess.Task;
using System;

using Pelrovel.im.ViewModel.ViewModelHelper;
namespace Pelrovel.im.ViewModel
{
    public class ProjectViewModel : PelrovelViewModelBase
    {
        #region Instance

        /// <summary>
        /// The one shared instance: every CreateInstance call reuses it, so state left by an
        /// earlier project stays in it until it is overwritten.
        /// </summary>
        private static ProjectViewModel _instance = null;
        /// <summary>
        /// Creates the instance on the first call and, on every call, overwrites IsDetail and
        /// CurrentProject. Title, description, time scope and context are copied only when
        /// currProject is non-null, so a null project keeps the previous project's text. The task
        /// list is not loaded here; that waits for RefreshView.
        /// </summary>
        public static ProjectViewModel CreateInstance(Task currProject,
                                                      bool isDetail = false)
                                                      
        {
            if (_instance == null)
            {
                _instance = new ProjectViewModel();
            }
            _instance.IsDetail = isDetail;
            _instance.CurrentProject = currProject;
            if (currProject != null)
            {
                _instance.TaskTimeScope = currProject.StartAtString;
                _instance.Title = currProject.Title;
                _instance.TaskDescription = currProject.Note;
                // The context name is looked up in the cached contexts by UUID and stored on the
                // project before ContextString is read from it. If no cached context matches,
                // ContextString keeps its previous value.
                if (!string.IsNullOrWhiteSpace(currProject.ContextId))
                {
                    var context = MainViewModel.PelrovelCache.AllContexts.FirstOrDefault(p => p.UUID == currProject.ContextId);
                    if (context != null)
                    {
                        currProject.ContextName = context.Name;
                        _instance.ContextString = currProject.ContextString;
                    }
                }
                _instance.ProjectProgressValue = 66;
            }
            return _instance;
        }

        /// <summary>
        /// Private so that instances come only through CreateInstance.
        /// </summary>
        private ProjectViewModel()
        {
        }

        #endregion
        #region Property
        private bool _isDetail;
        /// <summary>
        /// 标记是否作为detail页面来显示，true则是detail页面
        /// </summary>
        public bool IsDetail
        {
            get
            {
                return this._isDetail;
            }
            set
            {
                // Raises a change notification only when the value actually changes. The plain
                // string properties below raise one on every set.
                if (this._isDetail != value)
                {
                    this._isDetail = value;
                    RaisePropertyChanged(() => IsDetail);
                }
            }
        }
        /// <summary>
        /// Starts as true. LoadData sets it to false for a trashed or completed project, and
        /// CompleteProjectCommand sets it again after toggling.
        /// </summary>
        private bool _isComplete = true;
        /// <summary>
        /// 用于控制button
        /// </summary>
        public bool IsComplete
        {
            get
            {
                return this._isComplete;
            }
            set
            {
                if (this._isComplete != value)
                {
                    this._isComplete = value;
                    RaisePropertyChanged(() => IsComplete);
                }
            }
        }
        /// <summary>
        /// 当前展示的modelview对象
        /// </summary>
        private Task _currentProject;
        public Task CurrentProject
        {
            get
            {
                return this._currentProject;
            }
            set
            {
                // Raises a notification on every assignment, even when the same project is
                // assigned again.
                this._currentProject = value;
                RaisePropertyChanged("CurrentProject");
            }
        }

        /// <summary>
        /// 这里的日期随下方的。也是跟着data.CurrenProject ，都没直接赋值
        /// </summary>
        private string _taskTimeScope;
        public string TaskTimeScope
        {
            get
            {
                // The getter is derived from CurrentProject.TimeForDetail and gives an empty
                // string when there is no project or no such text. Assigning the property mainly
                // makes bindings read it again.
                if (this.CurrentProject != null && !string.IsNullOrEmpty(this.CurrentProject.TimeForDetail))
                {
                    return this.CurrentProject.TimeForDetail;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                this._taskTimeScope = value;
                RaisePropertyChanged("TaskTimeScope");
            }
        }

        private string _title;
        /// <summary>
        /// 当前标题
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string _taskDescription;
        /// <summary>
        /// 当前任务备注
        /// </summary>
        public string TaskDescription
        {
            get
            {
                return this._taskDescription;
            }
            set
            {
                this._taskDescription = value;
                RaisePropertyChanged("TaskDescription");
            }
        }

        private string _contextString;
        /// <summary>
        /// 场景的字符串 不含@
        /// </summary>
        public string ContextString
        {
            get
            {
                return this._contextString;
            }
            set
            {
                this._contextString = value;
                RaisePropertyChanged("ContextString");
            }
        }

        /// <summary>
        /// 当前目标文本是否显示
        /// </summary>
        private bool _isGoalStringVisible;
        public bool IsGoalStringVisible
        {
            get { return _isGoalStringVisible; }
            set
            {
                _isGoalStringVisible = value;
                RaisePropertyChanged("IsGoalStringVisible");
            }
        }
        /// <summary>
        /// 目标
        /// </summary>
        private string _currentGoalString;
        public string CurrentGoalString
        {
            get { return _currentGoalString; }
            set
            {
                _currentGoalString = value;
                RaisePropertyChanged("CurrentGoalString");
            }
        }
        #endregion
        //输入项目任务
        private ICommand _addTaskToPrj;
        public ICommand AddTaskToPrj
        {
            get
            {
                // A new RelayCommand is built on every read of the property. Its handler parses
                // one line of quick-entry text split on single spaces. "@x" sets the context name,
                // "&x" adds a tag, "!x" sets a priority, "^x" sets a date or box, and every other
                // token is appended to the title. Example: "Call Ann @phone &work &work" gives
                // title "Call Ann", context "phone" and the one tag "work".
                this._addTaskToPrj = new RelayCommand<string>(delegate(string result)
                {
                    var at = "@";
                    var eq = "&";
                    var ex = "!";
                    var sc = "^";

                    // Splitting on a single space makes runs of spaces yield empty tokens, and the
                    // blank check below skips those. A null result would throw here.
                    var ss = result.Split(' ').ToList();
                    var model = new Task();

                    for (var i = 0; i < ss.Count; i++)
                    {
                        var str = ss[i];

                        if (string.IsNullOrWhiteSpace(str))
                            continue;

                        // Set only once a non-blank token is seen, so all-blank input leaves
                        // ProjectName and Title empty and nothing is sent.
                        model.ProjectName = CurrentProject.Title;

                        if (str.StartsWith(at))
                        {
                            // A later "@" token replaces an earlier one, and a bare "@" gives an
                            // empty context name.
                            var ctxName = str.Substring(1);
                            model.ContextName = ctxName;
                        }
                        else if (str.StartsWith(eq))
                        {
                            if (model.TagList == null)
                            {
                                model.TagList = new List<string>();
                            }

                            var tagName = str.Substring(1);

                            // At most five tags are kept. Duplicates and any tag past the fifth
                            // are silently dropped.
                            if (model.TagList.Count < 5 && !model.TagList.Contains(tagName))
                            {
                                model.TagList.Add(tagName);
                            }
                        }
                        else if (str.StartsWith(ex))
                        {
                            var predefinedPriority = str.Substring(1);

                            // The suffix must equal App.Message of the enum name exactly, with
                            // case counted. Unmatched text leaves Priority unchanged.
                            if (predefinedPriority == App.Message(PriorityEnum.None.ToString()))
                            {
                                model.Priority = (int)PriorityEnum.None;
                            }
                            else if (predefinedPriority == App.Message(PriorityEnum.Low.ToString()))
                            {
                                model.Priority = (int)PriorityEnum.Low;
                            }
                            else if (predefinedPriority == App.Message(PriorityEnum.Medium.ToString()))
                            {
                                model.Priority = (int)PriorityEnum.Medium;
                            }
                            else if (predefinedPriority == App.Message(PriorityEnum.High.ToString()))
                            {
                                model.Priority = (int)PriorityEnum.High;
                            }
                        }
                        else if (str.StartsWith(sc))
                        {
                            var predefinedBox = str.Substring(1);

                            DateTime dt = new DateTime();
                            // A suffix that DateTime.TryParse accepts becomes a scheduled start in
                            // milliseconds via DateUtils. Only text that fails to parse is
                            // matched, ignoring case, against the box names App.Message returns.
                            if (DateTime.TryParse(predefinedBox, out dt))
                            {
                                model.StartAt = DateUtils.TotalMilliseconds(dt);
                                model.BoxType = BoxTypes.Scheduled;
                            }
                            else
                            {
                                var boxTypeStr = str.Substring(1).ToLower();
                                if (App.Message(BoxTypes.Today.ToString()).ToLower() == boxTypeStr)
                                {
                                    model.BoxType = BoxTypes.Today;
                                }
                                else if (App.Message(BoxTypes.Next.ToString()).ToLower() == boxTypeStr)
                                {
                                    model.BoxType = BoxTypes.Next;
                                }
                                else if (App.Message(BoxTypes.Tomorrow.ToString()).ToLower() == boxTypeStr)
                                {
                                    model.BoxType = BoxTypes.Tomorrow;
                                }
                                else if (App.Message(BoxTypes.Someday.ToString()).ToLower() == boxTypeStr)
                                {
                                    model.BoxType = BoxTypes.Someday;
                                }
                                else if (App.Message(BoxTypes.Waiting.ToString()).ToLower() == boxTypeStr)
                                {
                                    model.BoxType = BoxTypes.Waiting;
                                }
                            }
                        }
                        else
                        {
                            // Each plain token is added with a leading space, so "Buy milk" builds
                            // " Buy milk". TrimStart further down removes only the leading space.
                            model.Title += string.Format(" {0}", str);
                        }
                    }

                    // Tasks entered for a project never stay in Unknown or Waiting and are moved
                    // to Next. An explicit "^" box of Today, Tomorrow or Someday, or a scheduled
                    // date, is kept.
                    if (!string.IsNullOrWhiteSpace(model.ProjectName))
                    {
                        if ((model.BoxType == BoxTypes.Unknown) || (model.BoxType == BoxTypes.Waiting))
                        {
                            model.BoxType = BoxTypes.Next;
                        }
                    }

                    // No task is sent without a title, even when context, tags or a box were
                    // given.
                    if (!string.IsNullOrWhiteSpace(model.Title))
                    {
                        model.Id = Guid.NewGuid();
                        NewTaskViewModel.HandleBoxType(model);
                        model.DataType = "task";
                        model.AllDay = true;
                        model.Title = model.Title.TrimStart();

                        // Broadcasts the new Task to whatever recipients are registered for that
                        // type, then reloads this view so the task can appear in the grouped list.
                        Messenger.Default.Send(model);

                        RefreshView();
                    }
                });
                return this._addTaskToPrj;
            }
        }
        #region label
        private double _projectProgressValue;
        public double ProjectProgressValue
        {
            get
            {
                return this._projectProgressValue;
            }
            set
            {
                this._projectProgressValue = value;
                RaisePropertyChanged("ProjectProgressValue");
            }
        }
        #endregion

        #region groupby

        /// <summary>
        /// These group labels are resolved once, when the type is first used, and serve as the
        /// dictionary keys in GroupByBox. The Completed comparison in Group checks against them.
        /// </summary>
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
        /// Copies the project's fields into the bindable properties, resolves its goal and sets
        /// IsComplete, then calls Sort. With a null project only CurrentProject is cleared before
        /// Sort runs.
        /// </summary>
        private void LoadData(Task currProject)
        {
            CurrentProject = currProject;
            if (currProject != null)
            {
                TaskTimeScope = currProject.StartAtString;
                Title = currProject.Title;
                TaskDescription = currProject.Note;
                ContextString = currProject.ContextString;

                // The goal is looked up through Service by UUID. When none matches, the goal label
                // is hidden, but CurrentGoalString is still built from whatever GoalName the
                // project already holds.
                var goal = Service.GetAllGoals()
                    .FirstOrDefault(P => P.UUID == currProject.GoalId);
                if (goal != null)
                {
                    CurrentProject.GoalName = goal.Name;
                    IsGoalStringVisible = true;
                }
                else
                {
                    IsGoalStringVisible = false;
                }

                CurrentGoalString = "◎ " + CurrentProject.GoalName;

                ProjectProgressValue = 66;

                // The complete button is enabled only for a project that is neither trashed nor
                // completed. A trashed project is caught first, whatever its CompletedAt.
                if (CurrentProject.TrashedAt != 0)
                {
                    IsComplete = false;
                }
                else if (CurrentProject.CompletedAt > 0)
                {
                    IsComplete = false;
                }
                else
                {
                    IsComplete = true;
                }

            }
            Sort();
        }

        /// <summary>
        /// sort task by box
        /// </summary>
        /// <param name="groupName"></param>
        public override void Group(string groupName)
        {
            // Loads the project's tasks that are not trashed, archived or hidden. For a trashed
            // project the list is replaced by one that keeps trashed tasks but drops completed
            // ones, so its progress counts only open tasks.
            _tasks = Service.GetTasksByProject(CurrentProject.UUID)
               .Where(t => t.TrashedAt == 0 && t.ArchivedAt == 0 && t.HiddenAt == 0).ToList();

            if (CurrentProject.TrashedAt != 0)
            {
                _tasks = Service.GetTasksByProject(CurrentProject.UUID)
                    .Where(t => t.ArchivedAt == 0 && t.HiddenAt == 0 && t.CompletedAt == 0)
                    .ToList();
            }

            // Subtasks, extra attributes and goals are attached from the cache before grouping, so
            // later readers of _tasks see them filled in.
            _tasks.LoadSubtasksForTaskList(MainViewModel.PelrovelCache.AllSubtasks);
            _tasks.LoadExtraAttributeForTaskList(MainViewModel.PelrovelCache.cs,
                                                MainViewModel.PelrovelCache.ps);
            _tasks.LoadGoalForTaskList(MainViewModel.PelrovelCache.AllGoals);
            _tasks.ForEach(delegate(Task each) { each.CurrGroupBy = "project"; });

            // Progress is completed tasks over all loaded tasks, as a percentage. For example, 1
            // done of 4 gives 25, and a project with no tasks shows 100 rather than dividing by
            // zero.
            var all = (double)_tasks.Count();
            var resolved = (double)_tasks.Count(p => p.CompletedAt != 0);
            ProjectProgressValue = all == 0 ? 100 : (resolved / all) * 100;

            AllTaskList.Clear();
            // A completed project shows its tasks as one flat list with no headers. The cached
            // group is keyed "Ungrouped" when empty and by the Completed label otherwise.
            if (CurrentProject.CompletedAt != 0)
            {
                if (_tasks.Count == 0)
                {
                    _groupCacheDic = new Dictionary<string, List<Task>>
                        {
                            { "Ungrouped", _tasks }
                        };
                }
                else
                {
                    _groupCacheDic = new Dictionary<string, List<Task>>
                        {
                            { App.Message("Completed"), _tasks }
                        };
                }

                foreach (var item in _tasks)
                {
                    AllTaskList.Add(item);
                }
            }
            else
            {
                // For an open project the list holds a header before each box group. Groups come
                // in the order GroupByBox adds them, and each header's GroupNumber is that group's
                // size.
                _groupCacheDic = GroupByBox(_tasks);

                foreach (var kv in _groupCacheDic)
                {
                    if (CurrentProject.CompletedAt != 0)
                    {
                        kv.Value.ForEach(t => { AllTaskList.Add(t); });
                        continue;
                    }

                    // When collapsing is on and this group's header is among the collapsed ones,
                    // only a collapsed header is added and its tasks are left out of AllTaskList.
                    if (_isCollapsed)
                    {
                        if (_collapsedHeaders.Any(h => h == kv.Key))
                        {
                            AllTaskList.Add(new TaskGroupHeaderItem()
                                { GroupHeaderName = kv.Key, IsCollapse = true, GroupNumber = kv.Value.Count() });
                            continue;
                        }
                    }


                    var header = new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() };
                    AllTaskList.Add(header);
                    // The Completed group is always shown as a collapsed header without its tasks.
                    // It still appears in _groupCacheDic.
                    if (kv.Key == completed)
                    {
                        header.IsCollapse = true;
                    }
                    else
                    {
                        kv.Value.ForEach(t => { AllTaskList.Add(t); });
                    }
                }
            }
        }

        /// <summary>
        /// 根据盒子类型从属性字段上进行分组
        /// </summary>
        /// <param name="tasks"></param>
        /// <returns></returns>
        protected static Dictionary<string, List<Task>> GroupByBox(List<Task> tasks)
        {
            // Sorts each task into exactly one group, checking in this precedence: trashed,
            // completed, repeating, today, next, tomorrow, scheduled, someday, waiting. A task
            // that fits none of them is left out entirely.
            var todayList = new List<Task>();
            var nextList = new List<Task>();
            var tomorrowList = new List<Task>();
            var scheduledList = new List<Task>();
            var somedayList = new List<Task>();
            var waitingList = new List<Task>();
            var completedList = new List<Task>();
            var repeatedList = new List<Task>();
            var transhList = new List<Task>();
            var groupDic = new Dictionary<string, List<Task>>();
            foreach (var t in tasks)
            {
                if (t.TrashedAt != 0)
                {
                    transhList.Add(t);
                }
                else if (t.CompletedAt != 0)
                {
                    completedList.Add(t);
                }
                else if (!string.IsNullOrWhiteSpace(t.RepeatMode))
                {
                    repeatedList.Add(t);
                }
                else if (t.IsInTodayBox)
                {
                    todayList.Add(t);
                }
                else if (t.IsInNextBox)
                {
                    nextList.Add(t);
                }
                else if (t.IsInTomorrowBox)
                {
                    tomorrowList.Add(t);
                }
                else if (t.IsInScheduledBox)
                {
                    scheduledList.Add(t);
                }
                else if (t.IsInSomeDayBox)
                {
                    somedayList.Add(t);
                }
                else if (t.IsInWaitBox)
                {
                    waitingList.Add(t);
                }
            }

            // Empty groups are never added. Groups are added in this fixed sequence, and Group
            // lists them in that sequence. Next is ordered by Pos ascending, completed and trashed
            // are newest first, waiting keeps its input order, and the rest use their comparers.
            if (todayList.Count > 0)
            {
                todayList.Sort(TaskProjectTodayBoxComparer.GetInstance());
                groupDic.Add(today, todayList);
            }
            if (nextList.Count > 0)
            {
                nextList = nextList.OrderBy(t => t.Pos).ToList();
                groupDic.Add(next, nextList);
            }
            if (tomorrowList.Count > 0)
            {
                tomorrowList.Sort(TaskProjectTodayBoxComparer.GetInstance());
                groupDic.Add(tmr, tomorrowList);
            }
            if (scheduledList.Count > 0)
            {
                scheduledList.Sort(TaskProjectSchduleComparer.GetInstance());
                groupDic.Add(scheduled, scheduledList);
            }
            if (somedayList.Count > 0)
            {
                somedayList.Sort(TaskProjectSomadayComparer.GetInstance());
                groupDic.Add(someday, somedayList);
            }
            if (waitingList.Count > 0)
            {
                groupDic.Add(waiting, waitingList);
            }
            if (repeatedList.Count > 0)
            {
                repeatedList.Sort(TaskProjectRepeatComparer.GetInstance());
                groupDic.Add(repeat, repeatedList);
            }
            if (completedList.Count > 0)
            {
                completedList = completedList.OrderByDescending(t => t.CompletedAt).ToList();
                groupDic.Add(completed, completedList);
            }
            if (transhList.Count > 0)
            {
                transhList = transhList.OrderByDescending(t => t.TrashedAt).ToList();
                groupDic.Add(transh, transhList);
            }
            return groupDic;
        }

        #endregion
        private ICommand _completeProjectCommand;
        public ICommand CompleteProjectCommand
        {
            get
            {
                // Built once and cached, unlike AddTaskToPrj. The handler toggles the project: it
                // reopens a completed project, or completes an open one.
                if (this._completeProjectCommand == null)
                {
                    this._completeProjectCommand = new RelayCommand(delegate
                    {
                        // Reopening is refused when another project, with a different UUID,
                        // already has this project's trimmed title. The alert text is sent through
                        // Messenger and nothing else changes.
                        if (CurrentProject.CompletedAt > 0) // Uncomplete project
                        {
                            var allProjectList = MainViewModel.PelrovelCache.AllProjects;
                            foreach (var project in allProjectList)
                            {
                                if (project.Title == CurrentProject.Title.Trim() && project.UUID != CurrentProject.UUID)
                                {
                                    // the same project name is already existed, so send message for alert
                                    Messenger.Default.Send(App.Message("alert_msg_project_same_name_exists"));

                                    return;
                                }
                            }

                            // CompletedAt is cleared locally before the service call so that the
                            // following RefreshView and IsComplete logic see the project as open.
                            CurrentProject.CompletedAt = 0;
                            RaisePropertyChanged(() => CurrentProject.CompletedAt);
                            Service.UnCompleteProject(CurrentProject.Id);
                            RefreshView();
                            //better user experience:change te project in MainView when complete project
                            Messenger.Default.Send(new RefreshProjectMessage());
                        }
                        else // Complete project
                        {
                            // If the tasks from the last Group still include open ones, the
                            // project is not completed here. A warning view is sent instead and
                            // the screen refreshes when it navigates, so CompletedAt stays 0 and
                            // IsComplete stays true.
                            if (_tasks.Count(t => t.CompletedAt == 0) > 0)
                            {
                                RaisePropertyChanged(() => CurrentProject.CompletedAt);
                                var warningView = new ProjectCompleteWarningView(CurrentProject);
                                warningView.HandlerNavigation += delegate(object o, ProjectEventArgs e) { RefreshView(); };
                                Messenger.Default.Send(warningView);
                            }
                            else
                            {
                                // With no open tasks loaded, the project is marked complete, and
                                // every task the service returns for it that is not yet trashed,
                                // completed, archived or deleted is completed through the cache.
                                CurrentProject.CompletedAt = DateUtils.Now();
                                Service.CompleteProject(CurrentProject.Id);
                                var projectTasks = Service.GetTasksByProject(CurrentProject.UUID);
                                foreach (var t in projectTasks)
                                {
                                    if ((t.TrashedAt == 0) && (t.CompletedAt == 0) && (t.ArchivedAt == 0) && (t.DeletedAt == 0))
                                    {
                                        MainViewModel.PelrovelCache.CompleteTask(t);
                                    }
                                }

                                //better user experience:change te project in MainView when complete project
                                Messenger.Default.Send(new RefreshProjectMessage());
                            }
                        }
                        // Re-enables the button whenever the project ended up open, including
                        // after a refused reopen or a shown warning.
                        if (CurrentProject.CompletedAt > 0)
                        {
                            IsComplete = false;
                        }
                        else
                        {
                            IsComplete = true;
                        }
                    });
                }
                return this._completeProjectCommand;
            }
        }

        /// <summary>
        /// 重载数据
        /// </summary>
        public override void RefreshView()
        {
            // Reloads everything from the current project, then sends the top bar the count of
            // open tasks in _tasks. The count is sent both as a number and inside the formatted
            // Topbar_NumberOftasks text, and is 0 when no tasks are loaded.
            LoadData(_currentProject);

            var undoneTaskCount = _tasks != null ? _tasks.Where(t => t.CompletedAt == 0).Count().ToString() : "0";
            Messenger.Default.Send(new TopBarMessage
                {
                    count = System.Convert.ToInt32(undoneTaskCount),
                    TopText = string.Format(App.Message("Topbar_NumberOftasks"), undoneTaskCount)
                });
        }

        /// <summary>
        /// called when complete task
        /// </summary>
        /// <param name="task"></param>
        public override void CompleteTask(Task task)
        {
            // After the base completion, _tasks and progress are recomputed from the service,
            // excluding trashed and archived tasks but keeping hidden ones. RefreshView then
            // reloads the view state from CurrentProject.
            base.CompleteTask(task);

            _tasks = Service.GetTasksByProject(CurrentProject.UUID)
                .Where(t => t.TrashedAt == 0 && t.ArchivedAt == 0)
                .ToList();

            var all = (double)_tasks.Count();
            var resolved = (double)_tasks.Count(p => p.CompletedAt != 0);
            ProjectProgressValue = all == 0 ? 100 : (resolved / all) * 100;

            RefreshView();
        }

        /// <summary>
        /// Matches, ignoring case, the search key as a substring of a task's title or note,
        /// searching only the tasks from the last load. It returns an empty dictionary when nothing
        /// is loaded or nothing matches, and otherwise returns the matches grouped by box just like
        /// the main list.
        /// </summary>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            var dic = new Dictionary<string, List<Task>>();

            if (_tasks == null || _tasks.Count == 0)
                return dic;
           
            var searchTask = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();

            if (searchTask == null || searchTask.Count == 0)
                return dic;

            return GroupByBox(searchTask);
        }
    }
}
