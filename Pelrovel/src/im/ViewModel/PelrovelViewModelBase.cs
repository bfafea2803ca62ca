/*
 * Holds the grouped task list that a task screen binds to and keeps it in step with what the user
 * does. A background worker runs a task-loading function passed as its argument, adds context,
 * project and subtask data to the tasks, then calls Sort, which sends a GroupByMessage to ask for
 * regrouping. Grouped tasks are cached in _groupCacheDic, and AllTaskList is the flat run of
 * header items and tasks that TagFilter builds from that cache. Collapsing a header removes its
 * cached tasks from the flat list, and expanding puts them back. Trash, restore, complete and
 * reopen edit the flat list, drop headers left empty, pass the change to the shared cache and
 * resend the top bar count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Collections;
using System.Collections.ObjectModel;
using Pelrovel.DataAccess;
using Pelrovel.Business;
using Ralvinia.Resources.Controls;
using System.ComponentModel;
using Pelrovel.im.Application.Messages;
using Ralvinia.Resources;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;

namespace Pelrovel.im.ViewModel
{
    public abstract class PelrovelViewModelBase : ViewModelBase
    {
        //当前分组方式
        public string CurrentGroupby { get; set; }
        //当前分组函数
        protected Func<List<Task>, Dictionary<string, List<Task>>> _currentGroupByFunc;
        //Hashtable, 包括数据 context,project, subtask
        protected Hashtable contexts, projects;
        /// <summary>
        /// Live subtasks, refilled by LoadContextsAndProjectsAndSubtasks and attached to _tasks by
        /// the worker.
        /// </summary>
        protected List<SubTask> subtasks;
        //包含数据context,project，subtask
        protected List<Task> _tasks;

        /// <summary>
        /// Arguments of the last TagFilter call that got past its early return, kept so RefreshView
        /// can apply the same filter again.
        /// </summary>
        protected List<string> _oriTag;
        protected bool _showAllTag;
        protected bool _showUnTag;
        //保存分组后的Task，缓存起来。
        protected Dictionary<string, List<Task>> _groupCacheDic;
        /// <summary>
        /// Names of headers that were collapsed when RefreshWithRemb last ran; cleared and refilled
        /// on every call.
        /// </summary>
        protected List<string> _collapsedHeaders = new List<string>();
        
        /// <summary>
        /// True only while RefreshWithRemb is inside its RefreshView call, so code run there can
        /// tell that refresh apart from a plain one.
        /// </summary>
        protected bool _isCollapsed;
        //异步保存group by 至本地数据库
        private Action<string, string> _saveGroupByAction;
        /// <summary>
        /// Wired in the constructor; RunWorkerAsync must be given a Func&lt;List&lt;Task&gt;&gt; as
        /// its argument, because DoWork casts the argument to that type.
        /// </summary>
        protected BackgroundWorker _getTasksWorker;

        //抽象函数
        public abstract Dictionary<string, List<Task>> Search(string key);

        public PelrovelViewModelBase Parent { get; set; }

        public bool IsOpen { get; set; }

        public void Open()
        {
            IsOpen = true;
        }

        public virtual void Close()
        {
            IsOpen = false;
        }

        public string ViewModelType { get; set; }

        public ObservableCollection<TasksGroup> TasksGroups { get; set; }

        public ObservableCollection<Object> AllTaskList { get; set; }

        /// <summary>
        /// Counts headers as well as tasks, so a list holding only headers still counts as
        /// non-empty.
        /// </summary>
        public bool CanProcess
        {
            get { return this is InboxViewModel && AllTaskList.Count() > 0; }
        }
        public virtual bool ShowUncpltEstLabel
        {
            get { return false; }
        }
        public virtual bool ShowCpltEstLabel
        {
            get { return false; }
        }

        /// <summary>
        /// The base keeps no estimate or spent time: the getters return zero and the setters
        /// discard the value.
        /// </summary>
        public virtual int EstimatedTime_Hour { get { return 0; } set { } }
        public virtual int EstimatedTime_Mins { get { return 0; } set { } }
        public virtual int Spent_Hour { get { return 0; } set { } }
        public virtual int Spent_Mins { get { return 0; } set { } }

        /// <summary>
        /// The count comes from the loaded _tasks, not from the visible rows, so it includes tasks
        /// hidden by a filter or a collapsed group.
        /// </summary>
        public virtual void RefreshView()
        {
            string count;
            if (_tasks != null)
                count = _tasks.Count().ToString();
            else
                count = "0";

            Messenger.Default.Send<TopBarMessage>(new TopBarMessage { count = Convert.ToInt32(count), TopText = string.Format(App.Message("Topbar_NumberOftasks"), count) });
            // Applies the last filter again. Before any filter has been stored, the arguments are
            // null, false and false, so TagFilter returns without changing the list.
            TagFilter(_oriTag, _showAllTag, _showUnTag);
        }

        protected virtual PopupCommand GetGroupByCommand()
        {
            return new PopupCommand();
        }

        protected virtual void CollapseGroup(string groupName)
        {   //折叠
            if (AllTaskList != null)
            {
                // Uses the first header whose name matches; if no header matches, nothing happens.
                TaskGroupHeaderItem taskGroupHeaderItem = AllTaskList.FirstOrDefault(g => { if (g is TaskGroupHeaderItem && ((TaskGroupHeaderItem)g).GroupHeaderName == groupName) return true; else return false; }) as TaskGroupHeaderItem;
                if (taskGroupHeaderItem != null)
                {
                    // The name must be a key of _groupCacheDic. The header keeps the full group
                    // size, so a collapsed group still shows how many rows it hides.
                    taskGroupHeaderItem.GroupNumber = _groupCacheDic[groupName].Count();
                    foreach (var task in _groupCacheDic[groupName])
                    {
                        // The group named by App.Message("Goal") holds Goal items, so each task is
                        // cast to Goal before removal.
                        if (groupName.Equals(App.Message("Goal")))
                            AllTaskList.Remove((Goal)task);
                        else
                            AllTaskList.Remove(task);
                    }
                }
            }
        }

        protected virtual void ExpandGroup(string groupName)
        {   //展开
            // Does nothing for an unknown, null or empty group, so expanding such a header leaves
            // the list as it is.
            if (_groupCacheDic != null && _groupCacheDic.ContainsKey(groupName) && _groupCacheDic[groupName] != null && _groupCacheDic[groupName].Count != 0)
            {
                object group = AllTaskList.FirstOrDefault(P => P is TaskGroupHeaderItem && ((TaskGroupHeaderItem)P).GroupHeaderName.Equals(groupName));
                if (group != null)
                {
                    // Inserts right after the header, in cached order. A header at index 3 with
                    // three cached tasks fills indexes 4, 5 and 6 and pushes later rows down.
                    int index = AllTaskList.IndexOf(group) + 1;
                    foreach (var task in _groupCacheDic[groupName])
                    {
                        if (groupName.Equals(App.Message("Goal")))
                            AllTaskList.Insert(index++, (Goal)task);
                        else
                            AllTaskList.Insert(index++, task);
                    }
                }
            }
        }

        public virtual void SaveGroupBy(string groupBy)
        {
        }

        #region HandGroupCommand

        /// <summary>
        /// 保存分组方式。
        /// </summary>
        protected virtual void ActualSaveGroupBy(string box, string groupby)
        {
            //异步执行分组保存动作
            _saveGroupByAction.BeginInvoke(box, groupby, null, null);
        }

        /// <summary>
        /// 排序。
        /// </summary>
        protected virtual void Sort()
        {
            // The command comes from GetGroupByCommand; the base version is an empty PopupCommand.
            Messenger.Default.Send<GroupByMessage>(new GroupByMessage() { GroupBy = GetGroupByCommand() });
        }

        /// <summary>
        /// 将task分组。
        /// </summary>
        /// <param name="groupName"></param>
        public virtual void Group(string groupName)
        {

        }

        public virtual IEnumerable<PopupCommand> GetGroups()
        {
            return new List<PopupCommand>();
        }
        /// <summary>
        /// 取出所有的标签。
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<PopupCommand> GetTags()
        {
            // Returns an empty list when no tasks are loaded.
            List<PopupCommand> tags = new List<PopupCommand>();
            if (_tasks == null) return tags;
            foreach (Task task in _tasks)
            {
                if (task.TagList != null)
                {
                    task.TagList.ForEach(tag =>
                    {
                        // Removes duplicate tags by text while keeping the order of first
                        // appearance. Tasks tagged [a, b] and [b, c] give a, b, c, all unchecked.
                        if (!tags.Any(t => t.Txt == tag))
                        {
                            tags.Add(new PopupCommand { No = tag, Txt = tag, IsChecked = false });
                        }
                    });
                }
            }
            return tags;
        }

        /// <summary>
        /// 根据TAG进行过滤。并排序。
        /// </summary>
        /// <param name="tags"></param>
        /// <param name="showALL"></param>
        public virtual void TagFilter(List<string> tags, bool showALL = false, bool showUnTag = false)
        {

            // With no tags and neither flag set, the call changes nothing, and the earlier filter
            // state and list stay.
            if (tags == null && !showALL && !showUnTag)
                return;

            // Stores a copy, so later changes to the caller's list don't change what RefreshView
            // applies again.
            _oriTag = tags == null ? new List<string>() : tags.ToList();
            _showAllTag = showALL;
            _showUnTag = showUnTag;

            AllTaskList.Clear();

            // showALL takes priority over showUnTag and ignores the tags.
            if (showALL)
            {
                foreach (var pair in _groupCacheDic)
                {
                    // Tasks in the "Ungrouped" bucket get no header and appear directly in the
                    // list.
                    if (!pair.Key.Equals("Ungrouped"))
                        AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = pair.Key, GroupNumber = pair.Value.Count() });
                    pair.Value.ForEach(t => AllTaskList.Add(t));
                }
            }
            else if (showUnTag)
            {
                foreach (var pair in _groupCacheDic)
                {
                    // Keeps only tasks with no tags. A group with none of them adds neither a
                    // header nor rows.
                    List<Task> ts = pair.Value.Where(t => t.TagCount == 0).ToList();

                    if (ts.Count() != 0)
                    {

                        if (!pair.Key.Equals("Ungrouped"))
                            AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = pair.Key, GroupNumber = ts.Count() });
                        ts.ForEach(t => AllTaskList.Add(t));
                    }
                }
            }
            else
            {
                foreach (var pair in _groupCacheDic)
                {
                    List<Task> ancestors = pair.Value;
                    // A task must carry every requested tag: with tags [work, home], a task tagged
                    // [work, home, x] gives an intersection of 2, equal to 2, and is kept, while
                    // [work] gives 1 and is dropped. An empty tag list gives 0 == 0, so every task
                    // with a TagList passes.
                    List<Task> tt = ancestors.Where(t => t.TagList != null && t.TagList.Intersect(tags).Count() == tags.Count).ToList();
                    if (tt.Count() != 0)
                    {
                        if (!pair.Key.Equals("Ungrouped"))
                            AllTaskList.Add(new TaskGroupHeaderItem { GroupHeaderName = pair.Key, GroupNumber = tt.Count() });
                        tt.ForEach(t => AllTaskList.Add(t));
                    }
                }
            }

        }

        /// <summary>
        /// 垃圾桶功能。最后在列表中删除记录，缓存中在删除记录。
        /// </summary>
        /// <param name="task"></param>
        public virtual void TranshTask(Task task)
        {
            // Removal uses the item's equality, so the instance passed in must match the one in
            // the list.
            AllTaskList.Remove(task);

            //用户有可能关闭了"show empty headers"功能，故需这么检查一下；
            for (int i = AllTaskList.Count() - 1; i >= 0; i--)
            {
                // Scans from the end and removes the first header that is last or directly
                // followed by another header, which is a header with no rows left, then stops.
                // With [H1, t1, H2] left after removing t2, H2 is removed. At most one header is
                // removed per call.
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

            MainViewModel.PelrovelCache.TrashedTask(task);
            foreach (var ts in _groupCacheDic.Values)
                ts.Remove(task);
            // _tasks is used without a null check here, so a list must already be loaded.
            _tasks.Remove(task);

            Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());

            // Counts only visible Task rows, unlike RefreshView, which counts _tasks. Filtered or
            // collapsed tasks are left out of this count.
            string count = AllTaskList.Where(p => p is Task).Count().ToString();

            Messenger.Default.Send<TopBarMessage>(new TopBarMessage { count = Convert.ToInt32(count), TopText = string.Format(App.Message("Topbar_NumberOftasks"), count) });
        }

        public virtual void UnTranshTask(Task task)
        {
            AllTaskList.Remove(task);

            if (_tasks != null) _tasks.Remove(task);

            //用户有可能关闭了"show empty headers"功能，故需这么检查一下；
            for (int i = AllTaskList.Count() - 1; i >= 0; i--)
            {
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

            // A project is restored through the service only: no cache call and no daily plan
            // refresh.
            if (task.DataType == "project")
            {
                Service.UnTrashProject(task.UUID);
            }
            else
            {
                MainViewModel.PelrovelCache.UnTranshTask(task);
                if (!string.IsNullOrWhiteSpace(task.ProjectId))
                {
                    // If the task's project is itself in the trash (TrashedAt not zero), the task
                    // is detached from it and saved, so it is not restored under a trashed
                    // project.
                    Task parent = Service.GetProjectByUUID(task.ProjectId);
                    if (parent.TrashedAt != 0)
                    {
                        task.ProjectId = String.Empty;
                        task.ProjectName = String.Empty;
                        MainViewModel.PelrovelCache.UpdateTask(task);
                    }
                }

                Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());
            }

            string count = AllTaskList.Where(p => p is Task).Count().ToString();

            Messenger.Default.Send<TopBarMessage>(new TopBarMessage { count = Convert.ToInt32(count), TopText = string.Format(App.Message("Topbar_NumberOftasks"), count) });
        }

        public virtual void CompleteTask(Task task)
        {
            AllTaskList.Remove(task);

            //用户有可能关闭了"show empty headers"功能，故需这么检查一下；
            for (int i = AllTaskList.Count() - 1; i >= 0; i--)
            {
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

            // The cache is told before the list count is sent and before the daily plan is asked
            // to refresh.
            MainViewModel.PelrovelCache.CompleteTask(task);

            string count = AllTaskList.Where(p => p is Task).Count().ToString();

            Messenger.Default.Send<TopBarMessage>(new TopBarMessage { count = Convert.ToInt32(count), TopText = string.Format(App.Message("Topbar_NumberOftasks"), count) });

            Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());

            string bin = string.Empty;
            // Finds the group holding a task with the same Id; if more than one matches, the last
            // one wins.
            foreach (var pair in _groupCacheDic)
            {
                var ts = pair.Value;
                if (ts.Any(t => t.Id == task.Id))
                {
                    bin = pair.Key;
                }
            }

            if (!string.IsNullOrEmpty(bin))
                _groupCacheDic[bin].Remove(task);

            if (_tasks != null) _tasks.Remove(task);
        }

        public virtual void UnCompleteTask(Task task)
        {
            //如果，此时列表中只有一个已完成任务。要删除掉已完成任务分组。
            //catche中更新task
            int index = AllTaskList.IndexOf(task);
            // index is read before removal, so afterwards it points at the row that followed the
            // task; a task not in the list gives -1 and no header is removed.
            AllTaskList.Remove(task);

            // If the task sat between two headers, the header before it is now empty and is
            // removed. If it was the last row, a header before it is removed. In [H1, t1, H2, t2],
            // reopening t2 (index 3) leaves 3 rows, AllTaskList[2] is H2, and H2 goes.
            if (AllTaskList.Count > index)
            {
                if (index > 0 && AllTaskList[index] is TaskGroupHeaderItem && AllTaskList[index - 1] is TaskGroupHeaderItem)
                {
                    AllTaskList.RemoveAt(index - 1);
                }
            }
            else if (index > 0 && AllTaskList[index - 1] is TaskGroupHeaderItem)
            {
                AllTaskList.RemoveAt(index - 1);
            }


            // Unlike CompleteTask, _tasks and _groupCacheDic are left as they are, and no daily
            // plan refresh is sent.
            MainViewModel.PelrovelCache.UnCompletedTask(task);

            string count = AllTaskList.Where(p => p is Task).Count().ToString();

            Messenger.Default.Send<TopBarMessage>(new TopBarMessage { count = Convert.ToInt32(count), TopText = string.Format(App.Message("Topbar_NumberOftasks"), count) });
        }

        #endregion

        public PelrovelViewModelBase()
        {
            ViewModelType = "undefined";
            CurrentGroupby = String.Empty;
            TasksGroups = new ObservableCollection<TasksGroup>();
            AllTaskList = new ObservableCollection<object>();

            _groupCacheDic = new Dictionary<string, List<Task>>();
            // Runs on a thread-pool thread through ActualSaveGroupBy, which starts it without a
            // callback, so the caller neither waits for nor sees the outcome.
            _saveGroupByAction = (box, groupby) =>
            {
                // box is matched against the box Type; if no such box exists, nothing is saved.
                var oridinalBox = Service.GetAllNotDeletedAndSystemBoxes().FirstOrDefault(b => b.Type == box);

                if (oridinalBox == null)
                    return;

                // Skips the write when the stored value already matches. An unknown groupby,
                // including "ungrouped", turns into null before this comparison and the save.
                if (oridinalBox.GroupBy == ConvertToAPIGroupby(groupby))
                    return;

                Service.UpdateBoxGroupBy(oridinalBox.UUID, ConvertToAPIGroupby(groupby));
                MainViewModel.PelrovelCache.UpdateBox();
            };

            _getTasksWorker = new BackgroundWorker();
            _getTasksWorker.DoWork += new DoWorkEventHandler(_getTasks_DoWork);
            // When started from the UI thread, BackgroundWorker raises RunWorkerCompleted back on
            // that thread, so Sort runs there after loading.
            _getTasksWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_getTasks_RunWorkerCompleted);
        }

        public void HanlderGroupHeader(TaskGroupHeaderItem groupHeader)
        {
            // IsCollapse is read as the state to move to: false expands, true collapses.
            if (!groupHeader.IsCollapse)
            {   //展开
                ExpandGroup(groupHeader.GroupHeaderName);
            }
            else
            {   //折叠
                CollapseGroup(groupHeader.GroupHeaderName);
            }

        }

        public virtual void RefreshWithRemb()
        {
            // Records which headers were collapsed before the list is rebuilt.
            this._collapsedHeaders.Clear();

            //记住一些属性
            foreach (var obj in this.AllTaskList)
            {
                if (obj is TaskGroupHeaderItem)
                {   //group
                    TaskGroupHeaderItem group = obj as TaskGroupHeaderItem;
                    if (group.IsCollapse)
                    {   //折叠
                        this._collapsedHeaders.Add(group.GroupHeaderName);
                    }
                }
            }
            //排序
            this._isCollapsed = true;
            this.RefreshView();
            this._isCollapsed = false;
        }


        #region 辅助函数
        protected void LoadContextsAndProjectsAndSubtasks()
        {
            List<TContext> contexts = Service.GetContexts();
            List<Task> proejcts = Service.GetProjects();
            this.contexts = new Hashtable();
            foreach (TContext context in contexts)
            {
                // If two contexts share a UUID, the first name is kept.
                if (!this.contexts.ContainsKey(context.UUID))
                {
                    this.contexts.Add(context.UUID, context.Name);
                }
            }

            this.projects = new Hashtable();
            foreach (Task task in proejcts)
            {
                // UUID to title map for projects; the first title wins for a duplicate UUID.
                if (!this.projects.ContainsKey(task.UUID))
                {
                    this.projects.Add(task.UUID, task.Title);
                }
            }

            this.subtasks = Service.GetAllLiveSubtasks();
        }

        protected PopupCommand ConvertToGroupByCommand(string groupBy)
        {
            // Turns the API grouping name into the name used on screen. "start_at" gives
            // "starttime", and an unknown or null value gives "ungrouped".
            PopupCommand groupByCommand = new PopupCommand();
            switch (groupBy)
            {
                case "context":
                    groupByCommand.No = "context";
                    break;
                case "project":
                    groupByCommand.No = "project";
                    break;
                case "priority":
                    groupByCommand.No = "priority";
                    break;
                case "start_at":
                    groupByCommand.No = "starttime";
                    break;
                case "end_at":
                    groupByCommand.No = "endtime";
                    break;
                case "contacts":
                    groupByCommand.No = "contact";
                    break;
                case "completed_at":
                    groupByCommand.No = "completetime";
                    break;
                case "status":
                    groupByCommand.No = "status";
                    break;
                case "box":
                    groupByCommand.No = "box";
                    break;
                default:
                    groupByCommand.No = "ungrouped";
                    break;
            }
            return groupByCommand;
        }

        protected string ConvertToAPIGroupby(string groupby)
        {
            // The reverse of ConvertToGroupByCommand: "starttime" gives "start_at". Anything not
            // listed, "ungrouped" included, gives null.
            string apiGroupby = string.Empty;
            switch (groupby)
            {
                case "context":
                    apiGroupby = "context";
                    break;
                case "project":
                    apiGroupby = "project";
                    break;
                case "priority":
                    apiGroupby = "priority";
                    break;
                case "starttime":
                    apiGroupby = "start_at";
                    break;
                case "endtime":
                    apiGroupby = "end_at";
                    break;
                case "contact":
                    apiGroupby = "contacts";
                    break;
                case "completetime":
                    apiGroupby = "completed_at";
                    break;
                case "status":
                    apiGroupby = "status";
                    break;
                case "box":
                    apiGroupby = "box";
                    break;
                default:
                    apiGroupby = null;
                    break;
            }

            return apiGroupby;
        }

        //转化box.GroupBy
        protected string GetBoxGroupBy(Pelrovel.im.Model.Box box)
        {
            // Same mapping as ConvertToGroupByCommand, but it reads the box's stored value and
            // returns the bare string.
            string groupBy = string.Empty;

            switch (box.GroupBy)
            {
                case "context":
                    groupBy = "context";
                    break;
                case "project":
                    groupBy = "project";
                    break;
                case "priority":
                    groupBy = "priority";
                    break;
                case "start_at":
                    groupBy = "starttime";
                    break;
                case "end_at":
                    groupBy = "endtime";
                    break;
                case "contacts":
                    groupBy = "contact";
                    break;
                case "completed_at":
                    groupBy = "completetime";
                    break;
                case "status":
                    groupBy = "status";
                    break;
                case "box":
                    groupBy = "box";
                    break;
                default:
                    groupBy = "ungrouped";
                    break;
            }

            return groupBy;
        }
        #endregion
        #region 线程完成后调用
        void _getTasks_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs once loading has finished, so regrouping starts only after _tasks and its extra
            // data are in place.
            if (e.Error != null)
                return;
            Sort();
        }
        #endregion

        #region 线程执行过程中调用
        void _getTasks_DoWork(object sender, DoWorkEventArgs e)
        {
            // If the argument is not a Func<List<Task>>, the cast gives null and the call below
            // fails.
            Func<List<Task>> getTasksMethod = e.Argument as Func<List<Task>>;
            // _tasks is replaced on the worker thread. The lookups are loaded after it, and the
            // two Extensions calls use them to add extra data to each task.
            _tasks = getTasksMethod();
            LoadContextsAndProjectsAndSubtasks();
            Extensions.LoadExtraAttributeForTaskList(_tasks, this.contexts, this.projects);
            Extensions.LoadSubtasksForTaskList(_tasks, this.subtasks);
        }
        #endregion
    }
}
