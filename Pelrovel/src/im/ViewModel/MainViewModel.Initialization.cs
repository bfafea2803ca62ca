/*
 * Builds the main window's relay commands and loads the task lists that the views display. Most
 * commands act by sending MVVM Light Messenger messages or by calling Service and PelrovelCache.
 * Creating a task fills in defaults from the current navigation box and the open view, then sends
 * a NewTaskViewModel to whichever recipient is registered for it. LoadTaskData fills _taskList and
 * the shared cs and ps tables, which map context and project UUIDs to names.
 * LoadCompletedAndTrashData and the project double-click later reuse those tables. Two
 * DispatcherTimers start background workers on a schedule, and a tick is skipped while its worker
 * is still busy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Threading;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.im.Application.Messages;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using Pelrovel.Business;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.ViewModel.ViewModelHelper;
using NLog;
using Pelrovel.im.ViewModel;
using Newtonsoft.Json;



namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// The "new" command depends on context: in the project, goal or context list and detail
        /// views it asks for a new project, goal or context instead of a task.
        /// </summary>
        private void CreateNewTaskCommand()
        {
            this._newTaskCommand = new RelayCommand(
                () =>
                {
                    // Each of these three checks sends its message and returns, so the task
                    // defaults below only apply in other views.
                    if (OpenedView is AllProjectsViewModel || OpenedView is ProjectViewModel)
                    {
                        Messenger.Default.Send(new NewProjectCommandMessage());
                        return;
                    }
                    if (OpenedView is AllGoalViewModel || OpenedView is GoalDetailViewModel)
                    {
                        Messenger.Default.Send(new NewGoalCommandMessage());
                        return;
                    }
                    if (OpenedView is AllContextViewModel || OpenedView is ContextViewModel)
                    {
                        Messenger.Default.Send(new NewContextCommandMessage());
                        return;
                    }


                    Task task = Task.CreateTask(System.Guid.NewGuid());
                    task.IsNew = true;
                    
                    // The new task starts in the box of the list being shown, and the checks below
                    // may change that.
                    task.BoxType = _currentBoxType;
                    // The checks run in order, so later ones override earlier ones. Example: with
                    // the project back button shown while the navigation box is Trash, ProjectName
                    // is set and BoxType becomes Next, but then the Trash check resets BoxType to
                    // Inbox.
                    try
                    {
                        //如果在项目盒子下打开新建对话框，
                        if (_currentNavigation.Box.BoxType== BoxTypes.Project)
                        {
                            task.ProjectName = _currentNavigation.Box.Name;
                            task.BoxType = BoxTypes.Next;
                        }
                        if (_currentNavigation.Box.BoxType==BoxTypes.Context)
                        {
                            task.ContextName = _currentNavigation.Box.Name;
                        }
                        if (_currentNavigation.Box.BoxType==BoxTypes.Filter)
                        {
                            task.BoxType= BoxTypes.Inbox;
                        }
                        if (OpenedView is ProjectViewModel)
                        {
                            ProjectViewModel pvm = OpenedView as ProjectViewModel;
                            task.ProjectName = pvm.CurrentProject.Title;
                            task.BoxType = BoxTypes.Next;
                        }
                        // Only an open project that is neither completed nor trashed (both
                        // timestamps 0) claims the new task.
                        if (IsProjectBackBtnShow && ProjectTask != null && ProjectTask.CompletedAt == 0 && ProjectTask.TrashedAt == 0)
                        {
                            task.ProjectName = ProjectTask.Title;
                            task.BoxType = BoxTypes.Next;
                        }
                        if (_currentNavigation.Box.BoxType==BoxTypes.Completed || _currentNavigation.Box.BoxType==BoxTypes.Trash)
                        {
                            task.BoxType = BoxTypes.Inbox;
                        }
                        // A Context box type is never kept on a new task. It lands in Inbox, and
                        // any ContextName set above stays on it.
                        if (task.BoxType == BoxTypes.Context)
                        {
                            task.BoxType = BoxTypes.Inbox;
                        }
                        // The dialog is not opened here. The task is wrapped in a NewTaskViewModel
                        // and sent to whatever is registered for that message type.
                        Messenger.Default.Send<NewTaskViewModel>(NewTaskViewModel.Create(task));
                    }
                    catch (Exception ex)
                    {
                        // The task is written to the log before the exception is raised again.
                        App.WriteLogForTask(task); 
                        throw ex;
                    }
                });
        }

        private void CreateShowComand()
        {
            this._showCommand = new RelayCommand(
                () =>
                {
                    // Sends the plain string "Show", so every recipient registered for string
                    // messages receives it.
                    Messenger.Default.Send<String>("Show");
                });
        }

        private void CreateNavigationViewModel()
        {
            // The navigation view model gets this main view model passed in.
            _navigationViewModel = new NavigationViewModel(this);
        }

        /// <summary>
        /// 快速添加任务的Command
        /// </summary>
        private void CreateQuickNewTaskCommand()
        {
            this._quickNewTaskCommand = new RelayCommand(
                () =>
                {
                    // Each execution sends a new, empty QuickNewTaskViewModel.
                    Messenger.Default.Send<QuickNewTaskViewModel>(new QuickNewTaskViewModel());
                });

        }

        /// <summary>
        /// 双击任务Command
        /// </summary>
        private void CreateDoubleClickTaskCommand()
        {
            // The parameter is typed object because bound items can be things other than tasks.
            // Non-Task arguments are ignored, and CanExecute returns false for them.
            this._doubleClickTaskCommand = new RelayCommand<object>(
                (obj) =>
                {
                    if (!(obj is Task))
                    {
                        return;
                    }
                    Task task = obj as Task;
                    // Double-clicking a project while no project is open opens it in place. Any
                    // other double-click, including one on a project while a project is already
                    // open, toggles the description.
                    if (task.DataType == "project" && !this.IsProjectOpen)
                    {
                        //打开项目盒子
                        this.ProjectTask = task;
                        this.IsProjectOpen = true;
                        this.IsProjectBackBtnShow = true;

                        //关闭搜索
                        ClearSearchCommand.Execute(null);

                        //如果是已删除的项目，就必须加载项目列表
                        _currentBoxType = BoxTypes.Project;
                        // _currentBoxType is set to Project first because InitGroups picks the
                        // grouping options by _currentBoxType.
                        InitGroups();
                        // For a trashed project, ps is rebuilt from the service (the first title
                        // wins for a repeated UUID), and names are reapplied to _trashTaskList
                        // before the collection is rebuilt.
                        if (ProjectTask.TrashedAt != 0)
                        {
                            ps = new Hashtable();
                            var projects = Service.GetAllLiveOrCompleteOrTrashProjects();
                            foreach (var project in projects)
                            {
                                if (!ps.ContainsKey(project.UUID))
                                {
                                    ps.Add(project.UUID, project.Title);
                                }
                            }
                            Extensions.LoadExtraAttributeForTaskList(_trashTaskList, cs, ps);
                        }
                        InitTasksCollection();
                        return;
                    }
                    task.DescriptionVisible = !task.DescriptionVisible;
                }, 
                (obj) =>
                {
                    if (obj is Task)
                    {
                        Task task = obj as Task;
                        // Only tasks with a non-blank note, and projects, respond to a
                        // double-click.
                        return !string.IsNullOrWhiteSpace(task.Note)||task.DataType == "project";
                    }
                    else
                    {
                        return false;
                    }
                });
        }

        /// <summary>
        /// 完成任务Command
        /// </summary>
        private void CreateCompleteTaskCommand()
        {
            // The command works as a toggle based on CompletedAt: a nonzero value means the task
            // is done, so it is reopened; zero means it is completed.
            this._completeTaskCommand = new RelayCommand<Task>(
                (task) =>
                {
                    if (task.CompletedAt != 0)
                    {
                        UnCompleteTask(task);
                    }
                    else
                    {
                        CompleteTask(task);
                    }
                    // After either direction, the project list refreshes if it is open, and the
                    // daily plan view is told to refresh.
                    if (OpenedView is AllProjectsViewModel)
                    {
                        (OpenedView as AllProjectsViewModel).RefreshWithRemb();
                    }
                    Messenger.Default.Send(new RefreshDailyPlanView());
                },
                (task) =>
                {
                    //当任务未删除时
                    if (task != null && task.ArchivedAt == 0)
                    {
                        return true;
                    }
                    return false;
                }
                );
        }

        /// <summary>
        /// 删除任务Command
        /// </summary>
        private void CreateDeleteTaskCommand()
        {
            // When more than one item in Tasks is selected, every selected item goes through
            // DeleteTaskListCommand and the argument is ignored. Otherwise only the argument is
            // deleted.
            this._deleteTaskCommand = new RelayCommand<Task>(
                (task) =>
                {
                    //如果当前选中的大于一个
                    if (Tasks.Count(t =>
                    {
                        if (t is Task && (t as Task).IsSelected)
                        {
                            return true;
                        }
                        return false;
                    }) > 1 )
                    {
                        List<Task> selectedTasks = new List<Task>();
                        for (int i = 0; i < Tasks.Count; i++)
                        {
                            
                            if (!(Tasks[i] is Task))
                            {
                                continue;
                            }
                            Task selected = Tasks[i] as Task;
                            if (selected.IsSelected)
                            {
                                // Trashed or archived selections are left out of the batch.
                                // Example: three selected tasks with one in Trash produce a list
                                // of two.
                                if (selected.BoxType == BoxTypes.Trash || selected.ArchivedAt != 0)
                                {
                                    continue;
                                }
                                selectedTasks.Add(selected);
                            }

                        }
                        DeleteTaskListCommand.Execute(selectedTasks);

                    }
                    else
                    {
                        // A single delete does nothing to an archived task.
                        if (task.ArchivedAt == 0)
                        {
                            DeleteTask(task);
                        }
                    }
                },
                t => {return t != null && !(t.BoxType == Pelrovel.DataAccess.Common.BoxTypes.Trash); });
        }

        /// <summary>
        /// 导航Command
        /// </summary>
        private void CreateNavigationCommand()
        {
            // CurrentNavigation is set first. Project, context, goal and filter boxes then open by
            // their UUID, and every other box type opens by type alone.
            this._navigationCommand = new RelayCommand<NavigationCommandViewModel>(
                (navigation) =>
                {
                    CurrentNavigation = navigation;
                    if (navigation.Box.BoxType == Pelrovel.DataAccess.Common.BoxTypes.Project)
                    {
                        OpenProject(navigation.Box.BoxType, null, navigation.Box.UUID);
                        return;
                    }
                    if (navigation.Box.BoxType==Pelrovel.DataAccess.Common.BoxTypes.Context)
                    {
                        OpenContext(navigation.Box.BoxType, null, navigation.Box.UUID);
                        return;
                    }
                    if (navigation.Box.BoxType == Pelrovel.DataAccess.Common.BoxTypes.Goal)
                    {
                        OpenGoal(navigation.Box.BoxType, null, navigation.Box.UUID);
                        return;
                    }
                    if (navigation.Box.BoxType == Pelrovel.DataAccess.Common.BoxTypes.Filter)
                    {
                        OpenFilter(navigation.Box.BoxType,null, navigation.Box.UUID);
                        return;
                    }
                    Open(navigation.Box.BoxType, null, null);
                });

        }


        private void CreateCompleteSubtaskCommand()
        {
            // Toggles a subtask by its CompletedAt, calling the service with only its Id. No view
            // refresh happens here.
            this._completeSubtaskCommand = new RelayCommand<SubTask>(
                (SubTask s) =>
                {
                    if (s.CompletedAt == 0)
                    {
                        Service.CompleteSubtask(s.Id);
                    }
                    else
                    {
                        Service.UnCompleteSubtask(s.Id);
                    }
                });
        }
        #endregion


        #region Methods
        #region Init Methods

        private void InitConstData()
        {
        }

        /// <summary>
        /// The lists must exist before LoadTaskData clears and fills them, and counts are reset
        /// afterwards.
        /// </summary>
        private void InitContents()
        {
            _taskList = new List<Task>();
            _completedTaskList = new List<Task>();
            _trashTaskList = new List<Task>();
            Tasks = new ObservableCollection<object>();
            LoadTaskData();
            ResetCount();
        }

        /// <summary>
        /// Rebuilds Groups for _currentBoxType, then chooses CurrentGroupBy from the GroupBy string
        /// stored on the current navigation box.
        /// </summary>
        internal void InitGroups()
        {
            Groups.Clear();
            // Groups follows the order of the configured list. A GroupByTypes value not handled in
            // the switch adds nothing.
            Action<List<GroupByTypes>> Load = (list) =>
                {
                    list.ForEach(each =>
                        {
                            switch (each)
                            {
                                case GroupByTypes.Null:
                                    Groups.Add(MainViewModel.GROUPSTRING_UNGROUPED);
                                    break;
                                case GroupByTypes.Context:
                                    Groups.Add(MainViewModel.GROUPSTRING_CONTEXT);
                                    break;
                                case GroupByTypes.Project:
                                    Groups.Add(MainViewModel.GROUPSTRING_PROJECT);
                                    break;
                                case GroupByTypes.StartAt:
                                    Groups.Add(MainViewModel.GROUPSTRING_STARTTIME);
                                    break;
                                case GroupByTypes.EndAt:
                                    Groups.Add(MainViewModel.GROUPSTRING_DEADLINE);
                                    break;
                                case GroupByTypes.Priority:
                                    Groups.Add(MainViewModel.GROUPSTRING_PRIORITY);
                                    break;
                                case GroupByTypes.Contacts:
                                    Groups.Add(MainViewModel.GROUPSTRING_CONTACT);
                                    break;
                                case GroupByTypes.CompletedAt:
                                    Groups.Add(MainViewModel.GROUPSTRING_COMPLETION);
                                    break;
                                case GroupByTypes.Status:
                                    Groups.Add(MainViewModel.GROUPSTRING_STATUS);
                                    break;
                                case GroupByTypes.Box:
                                    Groups.Add(MainViewModel.GROUPSTRING_BOX);
                                    break;

                            }
                        });
                };

            // _box2GroupbyListDic must hold an entry for _currentBoxType; this lookup sits outside
            // the try below.
            Load(_box2GroupbyListDic[_currentBoxType]);
            // Any exception here, such as a null CurrentNavigation or an empty Groups when
            // indexing [0], is only logged, and CurrentGroupBy keeps its previous value.
            try
            {
                if (string.IsNullOrEmpty(CurrentNavigation.Box.GroupBy))
                {
                    CurrentGroupBy = Groups[0];
                }
                else
                {
                    // Stored keys are lower-case identifiers. "contacts" and "contact" both select
                    // contact grouping, and unknown keys fall back to the first group. The chosen
                    // string is not checked against Groups.
                    switch (CurrentNavigation.Box.GroupBy)
                    {
                        case "context":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_CONTEXT;
                            break;
                        case "project":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_PROJECT;
                            break;
                        case "priority":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_PRIORITY;
                            break;
                        case "start_at":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_STARTTIME;
                            break;
                        case "end_at":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_DEADLINE;
                            break;
                        case "contacts":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_CONTACT;
                            break;
                        case "contact":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_CONTACT;
                            break;
                        case "completed_at":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_COMPLETION;
                            break;
                        case "status":
                            CurrentGroupBy = GROUPSTRING_STATUS;
                            break;
                        case "box":
                            CurrentGroupBy = MainViewModel.GROUPSTRING_BOX;
                            break;
                        default:
                            CurrentGroupBy = Groups[0];
                            break;

                    }
                }

            }
            catch (Exception ex)
            {
                logger.Error("error when changing group: " + ex.Message);
            }
        }

        /// <summary>
        /// Reloads live tasks and rebuilds cs (context UUID to Name) and ps (project UUID to
        /// Title). Null UUIDs are skipped, and for a repeated UUID the first entry wins. The tasks
        /// get names and subtasks attached, then are copied into _taskList.
        /// </summary>
        internal void LoadTaskData()
        {
            _taskList.Clear();
            var allTask = Service.GetAllLiveTasks();

            var contexts = Service.GetContexts();
            var projects = Service.GetAllLiveOrCompleteOrTrashProjects();

            cs = new Hashtable();
            foreach (var context in contexts)
            {
                if (context.UUID != null && !cs.ContainsKey(context.UUID))
                    cs.Add(context.UUID, context.Name);
            }
            ps = new Hashtable();
            projects = Service.GetAllLiveOrCompleteOrTrashProjects();
            foreach (var p in projects)
            {
                if (p.UUID != null && !ps.ContainsKey(p.UUID))
                    ps.Add(p.UUID, p.Title);
            }

            Extensions.LoadExtraAttributeForTaskList(allTask, cs, ps);

            Extensions.LoadSubtasksForTaskList(allTask);
            allTask.ForEach(t => _taskList.Add(t));


            // The same reload also refreshes the cached "now" task ids, the contacts and the
            // user's nickname.
            this._pelrovelNowNUUIDS = Service.GetPelrovelNowTaskNUUIDs();
            this._contacts = Service.GetAllPassedContacts();


            _user = PelrovelCache.UserInfo;
            if (_user != null)
            {
                this.UserName = _user.Nickname;
            }


            // While isFirst is set, the completed and trashed lists are left as they are.
            if (!isFirst)
            {
                LoadCompletedAndTrashData();
            }

        }

        /// <summary>
        /// Loads the completed and trashed lists using whatever cs and ps the last LoadTaskData
        /// built.
        /// </summary>
        private void FirstLoadCompletedAndTrashData()
        {
            var contexts = Service.GetContexts();
            var projects = Service.GetAllLiveOrCompleteOrTrashProjects();

            LoadCompletedAndTrashData();
        }

        /// <summary>
        /// Both lists are cleared and refilled in place, so any reference to them held elsewhere
        /// sees the new contents.
        /// </summary>
        private void LoadCompletedAndTrashData()
        {
            this._completedTaskList.Clear();
            this._trashTaskList.Clear();

            List<Task> tempCompleteList = Service.GetCompletedTasks();
            Extensions.LoadExtraAttributeForTaskList(tempCompleteList, cs, ps);
            foreach (var task in tempCompleteList)
            {
                _completedTaskList.Add(task);
            }

            List<Task> tempTrashList = Service.GetTrashedTasks();
            Extensions.LoadExtraAttributeForTaskList(tempTrashList, cs, ps);
            foreach (var task in tempTrashList)
            {
                _trashTaskList.Add(task);
            }
        }

        private void InitTimer()
        {
            // Both timers run on the dispatcher thread. The fetch timer fires every 2 minutes 30
            // seconds and the popup timer every minute.
            _fetchDataFromServerTimer = new DispatcherTimer();
            _fetchDataFromServerTimer.Tick += new EventHandler(FetchDataFromServer);
            _fetchDataFromServerTimer.Interval = new System.TimeSpan(0, 2, 30);
            _fetchDataFromServerTimer.Start();

            
            _ServerTimerForOneMinite = new DispatcherTimer();
            _ServerTimerForOneMinite.Tick += new EventHandler(OneMinitePopup);
            _ServerTimerForOneMinite.Interval = new System.TimeSpan(0, 1, 0);
            _ServerTimerForOneMinite.Start();
            
        }

        
        /// <summary>
        /// Also called directly. has_real_clicked is true only for RoutedEventArgs, such as a
        /// button click. Timer ticks and the direct call with EventArgs.Empty pass false. A trigger
        /// that arrives while the worker is busy is dropped.
        /// </summary>
        public void FetchDataFromServer(object sender, System.EventArgs e)
        {
            if (!this._fetchDataFromServerWorker.IsBusy)
            {
                bool has_real_clicked = (e is System.Windows.RoutedEventArgs);
                this._fetchDataFromServerWorker.RunWorkerAsync(has_real_clicked);
            }
        }

        /// <summary>
        /// Follows the same pattern: the tick is skipped if the previous run is still busy.
        /// </summary>
        private void OneMinitePopup(object sender, System.EventArgs e) 
        {
            if (!this.__ServerTimerForOneMiniteWorker.IsBusy)
            {
                this.__ServerTimerForOneMiniteWorker.RunWorkerAsync();
            }
        }

        #endregion


        #region handler service notify

        //处理服务发过来的通知
        private void HandlerProjectTasks(Task project)
        {
            
            // A new project is only added to the cache. For an existing project, its live tasks
            // are reloaded and marked Actived only when the project is in Today or Next.
            if (project != null)
            {
                if (project.IsNew)
                {
                    PelrovelCache.AddProject(project);
                }
                else
                {

                    PelrovelCache.UpdateProject(project);
                    // Live tasks are fetched in full and filtered by ProjectId against the
                    // project's UUID.
                    var taskList = Service.GetAllLiveTasks().Where(t => t.ProjectId == project.UUID).ToList();
                    LoadContextsAndProjects();
                    Extensions.LoadExtraAttributeForTaskList(taskList, cs, ps);
                    for (int i = taskList.Count - 1; i >= 0; i--)
                    {
                        if (project.BoxType == BoxTypes.Today || project.BoxType == BoxTypes.Next)
                        {
                            taskList[i].Actived = true;
                        }
                        else
                        {
                            taskList[i].Actived = false;
                        }
                        PelrovelCache.Init();
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
