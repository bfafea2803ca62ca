/*
 * Builds the two task lists of the daily plan screen from the task cache and keeps them in step
 * with user commands. LoadTasks copies the cache's live tasks into _oriTasks. SetTodayTasks then
 * sorts planned tasks due before tomorrow into TodayTasks in fixed blocks, and SetNextTasks turns
 * active next-step tasks into group headers, each followed by its tasks, in NextTasks. The groups
 * are kept in _nextDic for collapse and expand. Commands change a task through the cache, rebuild
 * the affected list, raise the empty flags and broadcast RefreshMainViewMessage. CreateInstance
 * hands out one shared instance and stores the parent view used to open task details.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.Messages.PlanMessages;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using Pelrovel.im.ViewModel.ViewModelHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

#endregion

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class TaskListViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Snapshot of the cache's live tasks. Both visible lists are rebuilt from it, so commands
        /// that change a task in the cache re-read it before rebuilding.
        /// </summary>
        private List<Task> _oriTasks;
        /// <summary>
        /// 下一步的任务字典， Key:projectName
        /// </summary>
        private Dictionary<string, List<Task>> _nextDic;
        /// <summary>
        /// Each command is created lazily by its property getter and then reused for the life of
        /// the shared instance.
        /// </summary>
        private ICommand _showNextTasksCommand;
        private ICommand _collapseExpandGroupCommand;
        private ICommand _addTaskCommand;
        private ICommand _showTaskDetailViewCommand;
        private ICommand _toNextCommand;
        private ICommand _toTodayCommand;
        private ICommand _editTaskCommand;
        private ICommand _toNowCommand;
        private ICommand _notNowCommand;

        /// <summary>
        /// Filled by the editor loaders: ps maps project UUID to title, and cs maps context UUID to
        /// name. EditTaskCommand passes both to Extensions.LoadExtraAttribute.
        /// </summary>
        private Hashtable ps;
        private Hashtable cs;

        #endregion

        #region Public Properties

        /// <summary>
        /// TodayTasks only ever receives Task items. NextTasks mixes TaskGroupHeaderItem headers
        /// with the Task items of each group, each header placed before its tasks.
        /// </summary>
        public ObservableCollection<Object> TodayTasks { get; set; }
        public ObservableCollection<Object> NextTasks { get; set; }

        private bool _showNextTasks;
        public bool ShowNextTasks
        {
            get
            {
                return this._showNextTasks;
            }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value twice
                // notifies once.
                if (this._showNextTasks != value)
                {
                    this._showNextTasks = value;
                    this.RaisePropertyChanged(() => ShowNextTasks);
                }
            }
        }

        public bool TodayIsEmpty
        {
            get
            {
                if (null == this.TodayTasks)
                {
                    return true;
                }

                // TodayTasks holds only tasks, so counting every item is the same as counting
                // tasks.
                return this.TodayTasks.Count() == 0;
            }
        }

        public bool NextIsEmpty
        {
            get
            {
                if (null == this.NextTasks)
                {
                    return true;
                }

                // Headers are ignored here, so a list holding only group headers still counts as
                // empty.
                return this.NextTasks.Count(_ => _ is Task) == 0;
            }
        }

        /// <summary>
        /// Unlike NextIsEmpty, this counts every item in NextTasks, headers included.
        /// </summary>
        public bool BothIsEmpty
        {
            get
            {
                if (null == this.NextTasks && null == this.TodayTasks)
                    return true;

                if (null == this.NextTasks)
                    return this.TodayTasks.Count() == 0;

                if (null == this.TodayTasks)
                    return this.NextTasks.Count() == 0;

                return this.TodayTasks.Count() == 0 && this.NextTasks.Count() == 0;
            }
        }

        #endregion

        #region CTor and Infrastructure

        /// <summary>
        /// Protected so instances come from CreateInstance. Because that method keeps a single
        /// instance, the two message handlers below are registered only once.
        /// </summary>
        protected TaskListViewModel()
        {
            this._oriTasks = new List<Task>();

            this.TodayTasks = new ObservableCollection<object>();
            this.NextTasks = new ObservableCollection<object>();

            #region Register Message Handler

            // Refresh View
            Messenger.Default.Register<RefreshDailyPlanView>(this
                , m => this.LoadTasks());
            // Both a plan view refresh and the end of a task edit reload everything from the cache
            // rather than patching single items.
            Messenger.Default.Register<TaskEditCompleteMessage>(this
                , (m) => this.LoadTasks());

            #endregion
        }

        #endregion

        #region Static

        private static TaskListViewModel _instance;
        /// <summary>
        /// Static and overwritten on every CreateInstance call, so ShowTaskDetailViewCommand opens
        /// details on the most recently supplied parent.
        /// </summary>
        private static DailyPlanViewModel _parentView;

        /// <summary>
        /// Reuses the single instance, replaces the stored parent, reloads both lists and hides the
        /// next-step section, so each call resets the view state.
        /// </summary>
        public static TaskListViewModel CreateInstance(DailyPlanViewModel parentView)
        {
            if (_instance == null)
            {
                _instance = new TaskListViewModel();
            }

            _parentView = parentView;

            _instance.LoadTasks();
            _instance.ShowNextTasks = false;

            return _instance;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Only re-announces the three empty flags and does not rebuild either list, so callers
        /// change the collections first.
        /// </summary>
        public void FreshView()
        {
            this.RaisePropertyChanged(() => TodayIsEmpty);
            this.RaisePropertyChanged(() => NextIsEmpty);
            this.RaisePropertyChanged(() => BothIsEmpty);
        }

        public int GetTotalTime()
        {
            int total = 0;

            // Sums EstimatedTime over the Task items of today's list; an empty list gives 0.
            this.TodayTasks.OfType<Task>().ToList().ForEach(t => total += t.EstimatedTime);

            return total;
        }

        public void SaveTasks()
        {
            // Task references are copied into a new list on the calling thread, so later changes
            // to the bound collections do not alter which tasks get saved.
            List<Task> tasks = new List<Task>();
            this.TodayTasks.OfType<Task>().ToList().ForEach(t => tasks.Add(t));

            this.NextTasks.OfType<Task>().ToList().ForEach(t => tasks.Add(t));

            Action saveAction = () =>
                {
                    tasks.ForEach(t => MainViewModel.PelrovelCache.UpdateTask(t));
                };

            // The updates run asynchronously through the delegate's BeginInvoke with no callback,
            // so this method returns before any task is written.
            saveAction.BeginInvoke(null, null);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// 加载数据，初始化View里的 WPFItemList。
        /// </summary>
        private void LoadTasks()
        {
            // 加载数据
            this._oriTasks = MainViewModel.PelrovelCache.AllLivedTasks;

            // Each list is rebuilt independently from _oriTasks. The flags are raised only after
            // both rebuilds so bindings see the final counts.
            this.SetTodayTasks();

            this.SetNextTasks();

            this.RaisePropertyChanged(() => TodayIsEmpty);
            this.RaisePropertyChanged(() => NextIsEmpty);
            this.RaisePropertyChanged(() => BothIsEmpty);
        }

        private void SetTodayTasks()
        {
            // Cleared first; if _oriTasks is null the list stays empty.
            this.TodayTasks.Clear();

            if (this._oriTasks != null)
            {
                long start = DateUtils.StartOfTomorrowMills();

                // Keeps active, non-repeating planned items of data type task whose start is
                // before midnight tonight, which includes overdue ones from earlier days.
                var todayTasks = this._oriTasks.Where(task => "plan" == task.Attribute
                    && task.Actived
                    && task.DataType.Equals("task")
                    && task.RepeatMode == null
                    && task.StartAt < start).ToList();

                List<Task> nows = new List<Task>();
                List<Task> noTimes = new List<Task>();
                List<Task> allDays = new List<Task>();
                List<Task> firstAllDays = new List<Task>();
                List<Task> thirdAllDays = new List<Task>();

                foreach (var task in todayTasks)
                {
                    // A task flagged Now goes to the first block whatever its date. Otherwise the
                    // start of today separates overdue tasks from today's.
                    var todayStartMil = DateUtils.StartOfTodayMills();
                    if (task.Now)
                    {
                        nows.Add(task);
                    }
                    else if (task.StartAt < todayStartMil)
                    {
                        // Started before today, e.g. StartAt yesterday 15:00 lands here rather
                        // than in an afternoon block.
                        noTimes.Add(task);
                    }

                    //是全天的
                    else
                    {
                        var taskStartTime = DateUtils.ConvertToDateTime(task.StartAt);
                        // A start at exactly 00:00 today marks an all-day task, e.g. today 00:00
                        // goes to allDays.
                        if (taskStartTime.TimeOfDay.Equals(new TimeSpan(0, 0, 0)))
                        {
                            allDays.Add(task);
                        }
                        else
                        {
                            var firstEndTime = DateUtils.ConvertToDateTime(task.StartAt);
                            // Timed tasks split at noon: 09:30 goes to firstAllDays, while 12:00
                            // and later, e.g. 14:00, go to thirdAllDays. The second test holds
                            // whenever the first fails.
                            if (firstEndTime.TimeOfDay < new TimeSpan(12, 0, 0))
                            {
                                firstAllDays.Add(task);
                            }
                            else if (DateUtils.ConvertToDateTime(task.StartAt).TimeOfDay >= new TimeSpan(12, 0, 0))
                            {
                                thirdAllDays.Add(task);
                            }
                        }
                    }
                }

                //今天待办里的顺序是固定的【用Pos字段控制顺序】
                // 便于大家预估时间，确定优先级。
                if (nows.Count > 0)
                {
                    // OrderBy is stable, so Now tasks with equal Pos keep their cache order.
                    nows = nows.OrderBy(t => t.Pos).ToList();
                }

                // 今天【不含】的，按时间（无，上午，下午）顺序【升序】排序
                if (noTimes.Count > 0)
                {
                    // Each remaining block is sorted with its own comparer. The order of the
                    // blocks themselves is fixed by the adds below.
                    noTimes.Sort(TaskTodayAMPMComparer.GetInstance());
                }

                if (allDays.Count > 0)
                {
                    allDays.Sort(TaskTodayAllDayComparer.GetInstance());
                }

                if (firstAllDays.Count > 0)
                {
                    firstAllDays.Sort(TaskTodayAMPMComparer.GetInstance());
                }

                if (thirdAllDays.Count > 0)
                {
                    thirdAllDays.Sort(TaskTodayAMPMComparer.GetInstance());
                }

                // 添加顺序按【时间（无，上午，下午）、Pos(优先级)】
                nows.ForEach(t => this.TodayTasks.Add(t));
                // Final order: Now tasks, overdue tasks, all-day tasks, morning tasks, afternoon
                // tasks.
                noTimes.ForEach(t => this.TodayTasks.Add(t));

                //全天任务，时间被放到了0点，故在上下午任务之外
                allDays.ForEach(t => this.TodayTasks.Add(t));

                firstAllDays.ForEach(t => this.TodayTasks.Add(t));
                thirdAllDays.ForEach(t => this.TodayTasks.Add(t));
            }
        }

        /// <summary>
        /// Rebuilding replaces every header object and re-adds all tasks of each group, so no
        /// collapse state from before is carried over.
        /// </summary>
        private void SetNextTasks()
        {
            // 取所有的下一步任务
            // 按组分类
            // 每个组展现成一个组头 + 任务列表
            this.NextTasks.Clear();

            // 加载数据
            if (this._oriTasks == null)
            {
                return;
            }

            //全部的下一步任务
            var nextTasks = this._oriTasks.Where(t => "next" == t.Attribute && t.Actived).ToList();
            // Unlike the today filter, only the next attribute and the active flag are checked.
            // _nextDic keeps the same list objects that back the groups, and collapse, expand and
            // ToTodayCommand all work on them.
            this._nextDic = GroupByProject(nextTasks);

            foreach (var item in this._nextDic)
            {
                // The group list arrives sorted by TaskTodayOtherComparer and is re-sorted by Pos
                // only for display. The list in _nextDic keeps the comparer order, which is the
                // order ExpandGroup reinserts.
                var t = item.Value.OrderBy(t2 => t2.Pos).ToList();

                // GroupNumber is the task count at build time; later removals do not change it.
                this.NextTasks.Add(new TaskGroupHeaderItem
                {
                    GroupHeaderName = item.Key,
                    GroupNumber = item.Value.Count()
                });

                t.ForEach(this.NextTasks.Add);
            }
        }

        /// <summary>
        /// 下一步的任务，按组分类
        /// </summary>
        /// <param name="tasks"></param>
        /// <returns></returns>
        protected static Dictionary<string, List<Task>> GroupByProject(List<Task> tasks)
        {
            // Groups are keyed by project title, so two projects with the same title share one
            // group, and their merged list is sorted again.
            Dictionary<string, List<Task>> relDict = new Dictionary<string, List<Task>>();
            List<Task> allProjects = MainViewModel.PelrovelCache.AllProjects;

            foreach (var each in allProjects)
            {
                // Tasks are matched by ProjectId against the cache's projects. A task whose
                // ProjectId is neither blank nor a known project UUID ends up in no group.
                var subList = tasks.Where(t => t.ProjectId == each.UUID).ToList();
                if (subList.Count > 0)
                {
                    //NextTasks顺序是固定的【用Pos字段控制顺序】
                    // 便于大家预估时间，确定优先级。
                    if (relDict.ContainsKey(each.Title))
                    {
                        relDict[each.Title].AddRange(subList);
                        relDict[each.Title].Sort(TaskTodayOtherComparer.GetInstance());
                    }
                    else
                    {
                        subList.Sort(TaskTodayOtherComparer.GetInstance());
                        relDict.Add(each.Title, subList);
                    }
                }
            }

            var noProject = tasks.Where(t => string.IsNullOrWhiteSpace(t.ProjectId)).ToList();
            if (noProject.Count > 0)
            {
                //NextTasks顺序是固定的【用Pos字段控制顺序】
                // 便于大家预估时间，确定优先级。
                noProject.Sort(TaskTodayOtherComparer.GetInstance());
                // Tasks with a blank ProjectId go under the _noProject title, added after all
                // project groups.
                relDict.Add(_noProject, noProject);
            }
            return relDict;
        }

        /// <summary>
        /// Removes the group's tasks from NextTasks but leaves its header. groupName must be a key
        /// of the current _nextDic.
        /// </summary>
        protected void CollapseGroup(string groupName)
        {
            if (this.NextTasks != null)
            {
                foreach (var t in this._nextDic[groupName])
                {
                    this.NextTasks.Remove(t);
                }
            }
        }

        /// <summary>
        /// Returns early when the group is unknown or empty, or when its header is not in
        /// NextTasks.
        /// </summary>
        protected virtual void ExpandGroup(string groupName)
        {
            if (this._nextDic == null
                || !this._nextDic.ContainsKey(groupName)
                || this._nextDic[groupName] == null
                || this._nextDic[groupName].Count == 0)
            {
                return;
            }

            var gHeaderObj = this.NextTasks.FirstOrDefault(P => P is TaskGroupHeaderItem && ((TaskGroupHeaderItem)P).GroupHeaderName.Equals(groupName));

            if (gHeaderObj == null)
            {
                return;
            }

            // Tasks are inserted directly after the header in _nextDic order, e.g. a header at
            // index 3 with two tasks puts them at 4 and 5.
            int insertPos = this.NextTasks.IndexOf(gHeaderObj) + 1;

            foreach (var t in this._nextDic[groupName])
            {
                this.NextTasks.Insert(insertPos++, t);
            }
        }

        /// <summary>
        /// Reads the header's IsCollapse as it is when the command runs: false shows the group's
        /// tasks, true hides them.
        /// </summary>
        protected void HanlderGroupHeader(TaskGroupHeaderItem groupHeader)
        {
            if (false == groupHeader.IsCollapse)
            {
                // 展开
                this.ExpandGroup(groupHeader.GroupHeaderName);
            }
            else
            {
                // 折叠
                this.CollapseGroup(groupHeader.GroupHeaderName);
            }
        }

        #endregion

        #region Editor

        /// <summary>
        /// Fills cs from the service's contexts and ps from its projects, skipping any UUID already
        /// present so the first entry wins.
        /// </summary>
        private void LoadContextsAndProjects()
        {
            List<TContext> contextTasks = Service.GetContexts();
            List<Task> pjtasks = Service.GetProjects();
            this.cs = new Hashtable();
            foreach (var context in contextTasks)
            {
                if (!this.cs.ContainsKey(context.UUID))
                {
                    this.cs.Add(context.UUID, context.Name);
                }
            }

            this.ps = new Hashtable();
            foreach (var task in pjtasks)
            {
                if (!this.ps.ContainsKey(task.UUID))
                {
                    this.ps.Add(task.UUID, task.Title);
                }
            }
        }

        private void LoadLiveAndCompletedProject()
        {
            // Replaces ps with live or completed projects. EditTaskCommand runs this after
            // LoadContextsAndProjects, so this set is the one that reaches LoadExtraAttribute.
            List<Task> pjtasks = Service.GetAllLiveOrCompleteProjects();
            this.ps = new Hashtable();
            foreach (var task in pjtasks)
            {
                if (!this.ps.ContainsKey(task.UUID))
                {
                    this.ps.Add(task.UUID, task.Title);
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// 展开命令处理
        /// </summary>
        public ICommand ShowNextTasksCommand
        {
            get
            {
                if (this._showNextTasksCommand == null)
                {
                    // Only ever turns the next-step section on; CreateInstance is where it goes
                    // back to false.
                    this._showNextTasksCommand = new RelayCommand(() => this.ShowNextTasks = true);
                }

                return this._showNextTasksCommand;
            }
        }

        /// <summary>
        /// 展开折叠命令
        /// </summary>
        public ICommand CollapseExpandGroupCommand
        {
            get
            {
                if (this._collapseExpandGroupCommand == null)
                {
                    // The command parameter is the clicked group header.
                    this._collapseExpandGroupCommand = new RelayCommand<TaskGroupHeaderItem>((group) => this.HanlderGroupHeader(group));
                }

                return this._collapseExpandGroupCommand;
            }
        }

        /// <summary>
        /// AddTask 命令
        /// </summary>
        public ICommand AddTaskCommand
        {
            get
            {
                if (this._addTaskCommand == null)
                {
                    this.CreateAddTaskCommand();
                }

                return this._addTaskCommand;
            }
        }

        /// <summary>
        /// ShowTaskDetailView 命令
        /// </summary>
        public ICommand ShowTaskDetailViewCommand
        {
            get
            {
                if (this._showTaskDetailViewCommand == null)
                {
                    // Opens the detail box on the static parent view stored by the latest
                    // CreateInstance, passing the clicked task.
                    this._showTaskDetailViewCommand = new RelayCommand<Task>((task) => _parentView.Open(BoxTypes.TaskDetail, _parentView, task));
                }

                return this._showTaskDetailViewCommand;
            }
        }

        private void CreateAddTaskCommand()
        {
            this._addTaskCommand = new RelayCommand<String>(taskTxt =>
            {
                var task = Task.CreateTask(taskTxt);
                // Text without a caret is put in the today box before HandleBoxType runs. Text
                // containing a caret keeps the box type CreateTask set.
                if (!taskTxt.Contains("^"))
                {
                    task.BoxType = BoxTypes.Today;
                }

                NewTaskViewModel.HandleBoxType(task);

                // A task with a blank title is dropped without sending anything.
                if (!string.IsNullOrWhiteSpace(task.Title))
                {
                    // The new task is broadcast as a Task message for its receivers to handle.
                    Messenger.Default.Send(task);

                    if (task.IsInTodayBox)
                    {
                        // TodayTasks is rebuilt from the current _oriTasks; no fresh read from the
                        // cache happens here.
                        this.SetTodayTasks();
                        this.RaisePropertyChanged(() => TodayIsEmpty);
                        this.RaisePropertyChanged(() => NextIsEmpty);
                        this.RaisePropertyChanged(() => BothIsEmpty);
                    }

                    Messenger.Default.Send(new RefreshMainViewMessage());
                }
            });
        }

        /// <summary>
        /// 变成下一步命令
        /// </summary>
        public ICommand ToNextCommand
        {
            get
            {
                if (this._toNextCommand == null)
                {
                    this._toNextCommand = new RelayCommand<Task>(task =>
                    {
                        // A task started before today is routed to ToTodayCommand instead, so this
                        // command never moves an overdue task to next.
                        if (task.StartAt < DateUtils.StartOfTodayMills())
                        {
                            this.ToTodayCommand.Execute(task);
                        }
                        else
                        {
                            MainViewModel.PelrovelCache.SetTaskToNext(task);

                            // Re-read after the cache change so the rebuild of NextTasks below
                            // sees the task as next.
                            this._oriTasks = MainViewModel.PelrovelCache.AllLivedTasks;

                            // Only the moved task is removed from today, while the next list is
                            // rebuilt in full, which replaces all group headers.
                            this.TodayTasks.Remove(task);
                            this.SetNextTasks();
                            this.FreshView();

                            Messenger.Default.Send(new RefreshMainViewMessage());
                        }
                        
                    });
                }

                return this._toNextCommand;
            }
        }

        /// <summary>
        /// 变成今日待办的命令
        /// </summary>
        public ICommand ToTodayCommand
        {
            get
            {
                if (this._toTodayCommand == null)
                {
                    this._toTodayCommand = new RelayCommand<Task>(task =>
                    {
                        MainViewModel.PelrovelCache.SetTaskToToday(task);

                        this._oriTasks = MainViewModel.PelrovelCache.AllLivedTasks;

                        // The task is also removed from every group list in _nextDic, so a later
                        // ExpandGroup cannot bring it back.
                        this.NextTasks.Remove(task);

                        if (this._nextDic != null)
                        {
                            foreach (var list in this._nextDic.Values)
                            {
                                list.Remove(task);
                            }
                        }

                        // Walks backwards so RemoveAt never shifts an index not yet visited. An
                        // expanded header is dropped when it is the last item or is directly
                        // followed by another header, meaning its group lost its last task; e.g.
                        // [H1, T1, H2] becomes [H1, T1]. Collapsed headers are kept because their
                        // tasks are hidden, so adjacency says nothing about them.
                        for (var i = this.NextTasks.Count() - 1; i >= 0; i--)
                        {
                            if (i == this.NextTasks.Count() - 1 && this.NextTasks[i] is TaskGroupHeaderItem && !((TaskGroupHeaderItem)this.NextTasks[i]).IsCollapse)
                            {
                                this.NextTasks.RemoveAt(i);
                            }
                            else if (i < this.NextTasks.Count() - 1 && this.NextTasks[i] is TaskGroupHeaderItem && !((TaskGroupHeaderItem)this.NextTasks[i]).IsCollapse && this.NextTasks[i + 1] is TaskGroupHeaderItem)
                            {
                                this.NextTasks.RemoveAt(i);
                            }
                        }

                        // Today is rebuilt from the refreshed _oriTasks so the task takes its
                        // sorted place.
                        this.SetTodayTasks();
                        this.FreshView();

                        Messenger.Default.Send(new RefreshMainViewMessage());
                    });
                }

                return this._toTodayCommand;
            }
        }

        /// <summary>
        /// EditTaskOoTime 命令
        /// </summary>
        public ICommand EditTaskCommand
        {
            get
            {
                if (this._editTaskCommand == null)
                {
                    this._editTaskCommand = new RelayCommand<Task>(task =>
                    {
                        // The editor works on a fresh copy loaded by Id, not on the bound list
                        // item. When the edit ends, the TaskEditCompleteMessage handler reloads
                        // both lists.
                        Task orignalTask = Service.GetTaskById(task.Id);
                        this.LoadContextsAndProjects();
                        this.LoadLiveAndCompletedProject();
                        Extensions.LoadExtraAttribute(orignalTask, this.cs, this.ps);
                        // UnHandleBoxType is applied before NewTaskViewModel.Create reads the
                        // task.
                        NewTaskViewModel.UnHandleBoxType(orignalTask);
                        NewTaskViewModel newTaskVM = NewTaskViewModel.Create(orignalTask);
                        newTaskVM.IsOpen = true;
                        // Two messages follow: the first flags the plan view as editing, and the
                        // second carries the opened editor view model.
                        Messenger.Default.Send(new PlanViewEditTaskMessage() { IsEdit = true });
                        DailyPlanEditTaskMessage msg = new DailyPlanEditTaskMessage() { VM = newTaskVM };
                        Messenger.Default.Send(msg);
                        
                    });
                }

                return this._editTaskCommand;
            }
        }

        /// <summary>
        /// 将任务设置成行动
        /// </summary>
        public ICommand ToNowCommand
        {
            get
            {
                if (this._toNowCommand == null)
                {
                    this._toNowCommand = new RelayCommand<Task>(task =>
                        {
                            // The flag is changed on the bound instance and persisted through the
                            // cache. Rebuilding today then moves the task into the first,
                            // Pos-ordered block.
                            task.Now = true;
                            MainViewModel.PelrovelCache.UpdateTask(task);
                            this.SetTodayTasks();
                            this.FreshView();

                            Messenger.Default.Send(new RefreshMainViewMessage());
                        });
                }

                return this._toNowCommand;
            }
        }

        /// <summary>
        /// 将任务由行动改成非行动
        /// </summary>
        public ICommand NotNowCommand
        {
            get
            {
                if (this._notNowCommand == null)
                {
                    this._notNowCommand = new RelayCommand<Task>(task =>
                        {
                            // With Now cleared, the rebuild puts the task back into its date-based
                            // block.
                            task.Now = false;
                            MainViewModel.PelrovelCache.UpdateTask(task);
                            this.SetTodayTasks();
                            this.FreshView();

                            Messenger.Default.Send(new RefreshMainViewMessage());
                        });
                }

                return this._notNowCommand;
            }
        }
        #endregion
        
        /// <summary>
        /// Group title for tasks without a project, read once through App.Message when the type is
        /// initialised.
        /// </summary>
        private static readonly string _noProject = App.Message("GroupTitleNoProject");
    }

    /// <summary>
    /// Message with no content; receivers react to its type alone.
    /// </summary>
    public class RefreshMainViewMessage
    {
        public RefreshMainViewMessage()
        { 
        }
    }

    /// <summary>
    /// The constructor's handler reacts to this message by reloading both lists.
    /// </summary>
    public class RefreshDailyPlanView
    {
        public RefreshDailyPlanView()
        {
        }
    }
}
