/*
 * Builds and maintains the sidebar entries as NavigationCommandViewModel objects. The fixed lists
 * are created lazily by their property getters. Context, project, goal and filter entries are
 * rebuilt from Box lists that LoadBoxData and its helpers fill from the business service. The
 * constructor stores the MainViewModel, runs LoadBoxData and then registers for
 * NavigationRefreshMessage, so the main view model's navigation command, current navigation and
 * task lists are shared state that the delete, trash and refresh steps change. Edit commands look
 * up the record and raise an event for a listener to open an editor, while trash, delete, freeze
 * and activate either call the service or send Messenger messages and then rebuild the affected
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.DataAccess.Util;
using Pelrovel.DataAccess.Common;
using Pelrovel.Business;
using Pelrovel.im.Model;
using Pelrovel.im.ViewModel.ViewModelHelper;
using System.Windows;
using Pelrovel.im.Messages;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using Pelrovel.im.Application.Messages;
using Pelrovel.im.Utility;
using Pelrovel.im.View;
using NLog;
namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// One instance serves one MainViewModel, which is passed to the constructor. The instance
    /// registers itself with Messenger.Default during construction and receives navigation refresh
    /// messages from then on.
    /// </summary>
    public class NavigationViewModel : ViewModelBase
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region All Boxes
        #region 系统Box
        /// <summary>
        /// This field is internal rather than protected and is filled lazily. Code that reads the
        /// field instead of the property sees null until NavigateToInbox or LoadBoxData has run.
        /// Within this class it is read directly only after construction, when LoadBoxData has
        /// already built it.
        /// </summary>
        internal NavigationCommandViewModel _navigateToInbox;
        /// <summary>
        /// The entry is built on first read. LoadBoxData reads every fixed entry during
        /// construction, so after the constructor this getter and its siblings never return null.
        /// </summary>
        public NavigationCommandViewModel NavigateToInbox
        {
            get
            {
                if (_navigateToInbox == null)
                {
                    CreateNavigateToInboxCommand();
                }
                return _navigateToInbox;
            }
        }

        /// <summary>
        /// The fields behind the fixed entries are set once by their Create method, and LoadBoxData
        /// later only replaces their Box and IsShow.
        /// </summary>
        protected NavigationCommandViewModel _navigateToToday;
        public NavigationCommandViewModel NavigateToToday
        {
            get
            {
                if (_navigateToToday == null)
                {
                    CreateNavigateToTodayCommand();
                }
                return _navigateToToday;
            }
        }

        protected NavigationCommandViewModel _navigateToNext;

        public NavigationCommandViewModel NavigateToNext
        {
            get
            {
                if (_navigateToNext == null)
                {

                    // The name of the Create method is used as it stands. Like the other fixed
                    // entries, the object it creates is kept for the life of this view model.
                    CreateNavigateToNextxCommand();
                }
                return _navigateToNext;
            }
        }

        protected NavigationCommandViewModel _navigateToTomorrow;

        public NavigationCommandViewModel NavigateToTomorrow
        {
            get
            {
                if (_navigateToTomorrow == null)
                {
                    CreateNavigateToTomorrowCommand();
                }
                return _navigateToTomorrow;
            }
        }




        protected NavigationCommandViewModel _navigateToScheduled;
        public NavigationCommandViewModel NavigateToScheduled
        {
            get
            {
                if (_navigateToScheduled == null)
                {
                    // Scheduled, tomorrow and someday are the entries whose visibility LoadBoxData
                    // takes from the stored record, so IsShow set here is only a default.
                    CreateNavigateToScheduledCommand();
                }
                return _navigateToScheduled;
            }
        }
        protected NavigationCommandViewModel _navigateToSomeday;
        public NavigationCommandViewModel NavigateToSomeday
        {
            get
            {
                if (_navigateToSomeday == null)
                {
                    CreateNavigateToSomedayCommand();
                }
                return _navigateToSomeday;
            }
        }
        protected NavigationCommandViewModel _navigateToWaiting;
        public NavigationCommandViewModel NavigateToWaiting
        {
            get
            {
                if (_navigateToWaiting == null)
                {
                    CreateNavigateToWaitingCommand();
                }
                return _navigateToWaiting;
            }
        }




        /// <summary>
        /// This collection is replaced as a whole, never reused, each time CreateContextCommands
        /// runs.
        /// </summary>
        protected ObservableCollection<NavigationCommandViewModel> _contextCommands;
        /// <summary>
        /// The setter compares references, so assigning the same instance raises nothing. Item adds
        /// and removes are reported by the ObservableCollection itself, while swapping in a new
        /// collection raises PropertyChanged so that bindings switch to it.
        /// </summary>
        public ObservableCollection<NavigationCommandViewModel> ContextCommands
        {
            get
            {
                if (_contextCommands == null)
                {
                    CreateContextCommands();
                }
                return _contextCommands;
            }
            set
            {
                if (_contextCommands != value)
                {
                    _contextCommands = value;
                    RaisePropertyChanged(() => ContextCommands);
                }
            }
        }



        /// <summary>
        /// This collection follows _projectBoxes and is rebuilt by CreateProjectCommands after
        /// LoadProjectData or AddProject.
        /// </summary>
        protected ObservableCollection<NavigationCommandViewModel> _projectCommands;
        public ObservableCollection<NavigationCommandViewModel> ProjectCommands
        {
            get
            {
                if (_projectCommands == null)
                {
                    CreateProjectCommands();
                }
                return _projectCommands;
            }
            set
            {
                if (_projectCommands != value)
                {
                    _projectCommands = value;
                    RaisePropertyChanged(() => ProjectCommands);
                }
            }
        }

        /// <summary>
        /// This collection follows _goalBoxes and is rebuilt only by CreateGoalCommands, which
        /// LoadGoalData calls.
        /// </summary>
        protected ObservableCollection<NavigationCommandViewModel> _goalCommands;
        public ObservableCollection<NavigationCommandViewModel> GoalCommands
        {
            get
            {
                if (_goalCommands == null)
                {
                    CreateGoalCommands();
                }
                return _goalCommands;
            }
            set
            {
                if (_goalCommands != value)
                {
                    _goalCommands = value;
                    RaisePropertyChanged(() => GoalCommands);
                }
            }
        }

        /// <summary>
        /// This collection holds the saved user filters and is rebuilt from _filterBoxes, except
        /// that TrashFilterCommand removes single entries from it directly.
        /// </summary>
        protected ObservableCollection<NavigationCommandViewModel> _filterCommands;
        public ObservableCollection<NavigationCommandViewModel> FilterCommands
        {
            get
            {
                if (_filterCommands == null)
                {
                    CreateFilterCommands();
                }
                return _filterCommands;
            }
            set
            {
                if (_filterCommands != value)
                {
                    _filterCommands = value;
                    RaisePropertyChanged(() => FilterCommands);
                }
            }
        }

        protected NavigationCommandViewModel _navigateToCompleted;
        public NavigationCommandViewModel NavigateToCompleted
        {
            get
            {
                if (_navigateToCompleted == null)
                {
                    CreateCompletedCommand();
                }
                return _navigateToCompleted;
            }
        }

        /// <summary>
        /// This entry is the only fixed entry whose Box is not set when it is created; see
        /// CreateTrashCommand.
        /// </summary>
        protected NavigationCommandViewModel _navigateToTrash;
        public NavigationCommandViewModel NavigateToTrash
        {
            get
            {
                if (_navigateToTrash == null)
                {
                    CreateTrashCommand();
                }
                return _navigateToTrash;
            }
        }



        #region buttonEdit
        /// <summary>
        /// The event lets a view open the context editor; this class itself only supplies the
        /// selected Box.
        /// </summary>
        public delegate void EditEventHandler(object sender, BoxEventArgs e);
        public event NavigationViewModel.EditEventHandler EditContext;
        protected ICommand _editContextCommand;
        public ICommand EditContextCommand
        {
            get
            {
                if (_editContextCommand == null)
                {
                    // The handler dereferences arg.Box, so the command parameter must be a
                    // NavigationCommandViewModel that has a Box. With no subscriber the command
                    // does nothing.
                    _editContextCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        if (EditContext != null)
                            EditContext(this, new BoxEventArgs(arg.Box));
                    });
                }
                return _editContextCommand;
            }
        }

        protected ICommand _deleteContextCommand;
        public ICommand DeleteContextCommand
        {
            get
            {
                if (_deleteContextCommand == null)
                {
                    // Deleting a context updates, in this order, the source list, the visible
                    // list, the stored context, every task that uses it, the current navigation
                    // and finally the main task data.
                    _deleteContextCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        // The loop walks backwards and stops at the first match, so only one box
                        // with this UUID is removed even if there are duplicates. The reverse walk
                        // keeps indices valid after RemoveAt.
                        for (var i = _contextBoxes.Count - 1; i >= 0; i--)
                        {
                            if (_contextBoxes[i].UUID == arg.Box.UUID)
                            {
                                _contextBoxes.RemoveAt(i);
                                break;
                            }
                        }
                        // The entry is removed by reference from the existing collection, so no
                        // PropertyChanged is raised and bound lists update through the
                        // collection's own change notice.
                        ContextCommands.Remove(arg);
                        Pelrovel.Business.Service.DeleteContext(arg.Box.UUID);
                        //remove context info from tasks
                        List<Pelrovel.DataAccess.Task> taskList = Pelrovel.Business.Service.GetTasksByContext(arg.Box.UUID);
                        // Each task that referred to the context gets both ContextId and
                        // ContextName cleared and is saved separately, so a context used by 5
                        // tasks causes 5 UpdateTask calls.
                        foreach (Pelrovel.DataAccess.Task task in taskList)
                        {
                            task.ContextId = null;
                            task.ContextName = null;
                            Pelrovel.Business.Service.UpdateTask(task, false);

                        }

                        // This is a reference comparison with the open entry. If the deleted
                        // context was open, navigation falls back to the first remaining context,
                        // or to the inbox when none is left; deleting the only context therefore
                        // opens the inbox.
                        if (this._mainViewModel.CurrentNavigation == arg)
                        {
                            if (ContextCommands.Count > 0)
                            {
                                this._mainViewModel.NavigationCommand.Execute(_contextCommands[0]);
                            }
                            else
                            {
                                this._mainViewModel.NavigationCommand.Execute(_navigateToInbox);
                            }
                        }
                        // Task data is reloaded and the collection rebuilt after navigation has
                        // moved, so the content pane shows tasks whose context fields were just
                        // cleared.
                        this._mainViewModel.LoadTaskData();
                        this._mainViewModel.InitTasksCollection();
                    });
                }
                return _deleteContextCommand;
            }
        }
        /// <summary>
        /// The event carries a fully loaded project task for a project editor to display.
        /// </summary>
        public delegate void ProjectEveneHandler(object sender, ProjectEventArgs e);
        public event NavigationViewModel.ProjectEveneHandler EditProject;

        protected ICommand _editProjectCommand;
        public ICommand EditProjectCommand
        {
            get
            {
                if (_editProjectCommand == null)
                {
                    // With no subscriber nothing is loaded. Otherwise the project is fetched by
                    // its display Name, not its UUID, so it is the service that decides which
                    // project two entries with equal names resolve to.
                    _editProjectCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        if (EditProject != null)
                        {

                            Pelrovel.DataAccess.Task task = Pelrovel.Business.Service.GetProjectByName(arg.Box.Name);
                            // Before editing, BoxType is derived from the project's status and
                            // start time; see SetBoxType.
                            SetBoxType(task);
                            List<Pelrovel.DataAccess.TContext> contextList = Pelrovel.Business.Service.GetContexts();
                            List<Pelrovel.DataAccess.Task> projectList = Pelrovel.Business.Service.GetProjects();
                            // UUID-to-name tables for all contexts and projects are built so that
                            // LoadExtraAttribute can resolve names. Hashtable.Add throws
                            // ArgumentException on a repeated key, so a repeated UUID would stop
                            // the command before the event is raised.
                            System.Collections.Hashtable contextHash = new System.Collections.Hashtable();
                            foreach (Pelrovel.DataAccess.TContext context in contextList)
                            {
                                contextHash.Add(context.UUID, context.Name);
                            }

                            System.Collections.Hashtable projectHash = new System.Collections.Hashtable();
                            foreach (Pelrovel.DataAccess.Task task2 in projectList)
                            {
                                projectHash.Add(task2.UUID, task2.Title);
                            }

                            task.LoadExtraAttribute(contextHash, projectHash);

                            EditProject(this, new ProjectEventArgs(task));
                        }
                    });
                }
                return _editProjectCommand;
            }
        }
        public delegate void GoalEventHandler(object sender, GoalEventArgs e);
        public event NavigationViewModel.GoalEventHandler EditGoal;
        /// <summary>
        /// The getter returns a new RelayCommand on every read, so each binding evaluation gets its
        /// own command object. The goal is fetched by UUID before the subscriber check, so the
        /// lookup runs even when nobody listens.
        /// </summary>
        public ICommand EditGoalCommand
        {
            get
            {

                return new RelayCommand<NavigationCommandViewModel>(arg =>
                {
                    Pelrovel.DataAccess.Goal goal = Pelrovel.Business.Service.GetGoalByUUID(arg.Box.UUID);
                    if (EditGoal != null)
                    {
                        EditGoal(this, new GoalEventArgs(goal));
                    }
                });
            }
        }

        public delegate void FilterEventHandler(object sender, FilterEventArgs e);
        public event NavigationViewModel.FilterEventHandler EditFilter;

        private ICommand _editFilterCommand;
        public ICommand EditFilterCommand
        {
            get
            {
                if (_editFilterCommand == null)
                {
                    _editFilterCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        // The filter record is looked up by the entry's Name rather than by UUID
                        // and is passed unchanged to the editor.
                        Pelrovel.DataAccess.Box box = Pelrovel.Business.Service.GetUserBoxByName(arg.Box.Name);
                        if (EditFilter != null)
                            EditFilter(this, new FilterEventArgs(box));
                    });
                }
                return _editFilterCommand;
            }
        }
        private ICommand _trashFilterCommand;
        public ICommand TrashFilterCommand
        {
            get
            {
                if (_trashFilterCommand == null)
                {
                    _trashFilterCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        // The record found by Name is trashed in the service, and then the first
                        // visible entry with the same Name is removed. If none matches, Remove
                        // receives null and returns false, leaving the collection unchanged.
                        Pelrovel.DataAccess.Box box = Pelrovel.Business.Service.GetUserBoxByName(arg.Box.Name);
                        Pelrovel.Business.Service.TrashUserBox(box);
                        NavigationCommandViewModel naviViewModel = FilterCommands.FirstOrDefault(p => p.Box.Name == box.Name);
                        FilterCommands.Remove(naviViewModel);
                    });
                }
                return _trashFilterCommand;
            }
        }

        protected ICommand _trashProjectCommand;
        public ICommand TrashProjectCommand
        {
            get
            {
                if (_trashProjectCommand == null)
                {
                    _trashProjectCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        // A project counts as empty when no cached live task has this UUID as its
                        // ProjectId. The project's own row shares the UUID and is excluded. For
                        // example, a project holding only finished tasks that are no longer in
                        // AllLivedTasks is trashed at once.
                        if (!MainViewModel.PelrovelCache.AllLivedTasks.Any<DataAccess.Task>((t) => { return t.ProjectId == arg.Box.UUID && t.UUID != arg.Box.UUID; }))
                        {
                            // The project is trashed before its tasks are adjusted. The record is
                            // then reloaded so that the main trash list holds its current state,
                            // and the sidebar entry and its box are removed.
                            Pelrovel.Business.Service.TrashProject(arg.Box.UUID);
                            Pelrovel.Business.Service.ModifyTaskByTrashProject(arg.Box.UUID);

                            var task = Pelrovel.Business.Service.GetProjectByUUID(arg.Box.UUID);

                            _mainViewModel._trashTaskList.Add(task);
                            RefreshAfterCompleteOrDeleteProject(arg);
                        }
                        else
                        {
                            // Otherwise a warning view is sent through Messenger for the UI to
                            // show. The sidebar entry is removed only if and when that view raises
                            // HandlerNavigation.
                            var project = Pelrovel.Business.Service.GetProjectByUUID(arg.Box.UUID);
                            ProjectDeleteWarningView view = new ProjectDeleteWarningView(project);
                            view.HandlerNavigation += (o, e) =>
                            {
                                RefreshAfterCompleteOrDeleteProject(arg);
                            };
                            Messenger.Default.Send(view);
                        }

                        // This message is sent in both branches right away, so the all-projects
                        // view refreshes even while the warning view is still open.
                        Messenger.Default.Send<RefreshContantViewMessage>(new RefreshContantViewMessage()
                        {
                            CurrentBox = BoxTypes.Project,
                            CurrentVM = AllProjectsViewModel.CreateInstance()
                        });
                    });
                }
                return _trashProjectCommand;
            }
        }

        public ICommand TrashGoalCommand
        {
            get
            {
                // As with EditGoalCommand, the getter creates a new command object on every read.
                return new RelayCommand<NavigationCommandViewModel>(arg =>
                {
                    {
                        var goal = Pelrovel.Business.Service.GetGoalByUUID(arg.Box.UUID);
                        // The same emptiness rule applies as for projects, using GoalId, and the
                        // goal's own UUID is excluded. The trash goes through the cache object
                        // rather than the service, and the daily plan view is told to refresh.
                        if (!MainViewModel.PelrovelCache.AllLivedTasks.Any<DataAccess.Task>(task => task.GoalId == goal.UUID && task.UUID != goal.UUID))
                        {
                            MainViewModel.PelrovelCache.TranshGoal(goal);
                            Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());
                        }
                        else
                        {
                            // In this branch the sidebar is reloaded and the daily plan refreshed
                            // again only when the warning view raises HandlerNavigation.
                            var view = new GoalDeleteWarningView(goal);
                            view.HandlerNavigation += (o, e) =>
                            {
                                this.LoadBoxData();
                                Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());
                            };
                            Messenger.Default.Send(view);
                        }

                    }
                    // This runs right after either branch. LoadBoxData already ends by calling
                    // LoadGoalData, so goal boxes are loaded twice here, and the second load sets
                    // GoalCommands to a new instance once more.
                    this.LoadBoxData();
                    LoadGoalData();

                    Messenger.Default.Send<RefreshContantViewMessage>(new RefreshContantViewMessage()
                    {
                        CurrentBox = BoxTypes.Goal,
                        CurrentVM = AllGoalViewModel.CreateInstance()
                    });
                });
            }
        }

        protected ICommand _freezeProjectCommand;
        public ICommand FreezeProjectCommand
        {
            get
            {
                if (_freezeProjectCommand == null)
                {
                    // Only the fetched object is changed: it becomes inactive with StartAt 0, and
                    // it is sent inside a Conditions message together with the label. Nothing in
                    // this class saves it or rebuilds the sidebar, so both are left to whatever
                    // receives Conditions.
                    _freezeProjectCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        var task = Pelrovel.Business.Service.GetProjectByUUID(arg.Box.UUID);
                        task.Actived = false;
                        task.StartAt = 0;
                        task.Status = Status.inactive.ToString();
                        Conditions msg2 = new Conditions
                        {
                            FreezonTaskNames = "Frozen",
                            task = task
                        };
                        Messenger.Default.Send(msg2);
                    });
                }
                return _freezeProjectCommand;
            }
        }

        protected ICommand _activateProjectCommand;
        public ICommand ActivateProjectCommand
        {
            get
            {
                if (_activateProjectCommand == null)
                {
                    // The project is marked active with StartAt 0 and sent as Send<object>, so it
                    // reaches recipients registered for the object message type. Saving it and
                    // reloading the project entries are left to those recipients.
                    _activateProjectCommand = new RelayCommand<NavigationCommandViewModel>((arg) =>
                    {
                        var task = Pelrovel.Business.Service.GetProjectByUUID(arg.Box.UUID);
                        task.Actived = true;
                        task.Status = Status.active.ToString();
                        task.StartAt = 0;
                        Messenger.Default.Send<object>(task);
                    });
                }
                return _activateProjectCommand;
            }
        }

        #endregion
        #endregion
        #endregion
        /// <summary>
        /// These are the source lists that the Create...Commands methods build from. They are
        /// refilled by the Load methods, extended by AddContext and AddProject, and trimmed by the
        /// delete and trash paths, which change the list and the visible collection together.
        /// </summary>
        private List<Box> _contextBoxes = new List<Box>();
        internal List<Box> _projectBoxes = new List<Box>();
        internal List<Box> _goalBoxes = new List<Box>();
        private List<Box> _filterBoxes = new List<Box>();
        /// <summary>
        /// These keep the last loaded, sorted lists. _projects holds only the active projects kept
        /// by LoadProjectData.
        /// </summary>
        private List<DataAccess.Task> _projects;
        private List<DataAccess.TContext> _contexts;


        /// <summary>
        /// Order matters here. _mainViewModel is assigned before LoadBoxData because the click
        /// handlers and commands built there read it, and LoadBoxData forces creation of every
        /// fixed entry through the property getters.
        /// </summary>
        public NavigationViewModel(MainViewModel mainVM)
        {
            this._mainViewModel = mainVM;
            LoadBoxData();
            // The value is the day of the month one day ahead: on 31 January it gives 1 and on 14
            // March it gives 15. It is set only here, so it does not change while the application
            // runs past midnight.
            DayInToday = DateTime.Now.AddDays(1).Day;
            InitMessages();
        }

        private void InitMessages()
        {
            // Only goal and project refreshes are handled, and other NavigationBoxType values are
            // ignored. Each reload is followed by RefreshView on the opened view, which is
            // dereferenced without a check.
            Messenger.Default.Register<NavigationRefreshMessage>(this, m =>
            {
                if (m.type == NavigationBoxType.goal)
                {
                    LoadGoalData();
                    this._mainViewModel.OpenedView.RefreshView();
                }
                else if (m.type == NavigationBoxType.project)
                {
                    this.LoadProjectData();
                    this._mainViewModel.OpenedView.RefreshView();
                }
            });
        }

        /// <summary>
        /// Rebuilds the whole sidebar. Fixed entries get a fresh Box carrying the stored UUID and
        /// GroupBy, and then contexts, projects, goals and filters are reloaded and their
        /// collections are recreated through the property setters.
        /// </summary>
        public void LoadBoxData()
        {

            List<DataAccess.Box> boxs = Pelrovel.Business.Service.GetAllNotDeletedAndSystemBoxes();
            Box box;
            foreach (DataAccess.Box dbBox in boxs)
            {
                // The new Box replaces the one made by the Create method, keeping the record's
                // UUID and GroupBy. No Name is set on it here, and BoxType is set after assignment
                // in each branch.
                box = new Box();
                box.UUID = dbBox.UUID;
                box.GroupBy = dbBox.GroupBy;
                // Type is matched exactly and case-sensitively against fixed strings. A record
                // with any other Type is skipped, which leaves that entry's earlier Box and IsShow
                // in place.
                if (dbBox.Type.Equals("inbox"))
                {
                    NavigateToInbox.IsShow = true;
                    NavigateToInbox.Box = box;
                    NavigateToInbox.Box.BoxType = BoxTypes.Inbox;
                }
                else if (dbBox.Type.Equals("today"))
                {
                    NavigateToToday.IsShow = true;
                    NavigateToToday.Box = box;
                    NavigateToToday.Box.BoxType = BoxTypes.Today;
                }
                else if (dbBox.Type.Equals("next"))
                {
                    NavigateToNext.IsShow = true;
                    NavigateToNext.Box = box;
                    NavigateToNext.Box.BoxType = BoxTypes.Next;
                }
                else if (dbBox.Type.Equals("tomorrow"))
                {
                    // Only tomorrow, scheduled and someday take visibility from the record's
                    // HiddenAt; inbox, today, next, waiting, completed and trash are always shown
                    // when their record exists.
                    NavigateToTomorrow.IsShow = IsShow(dbBox as DataAccess.Box);
                    NavigateToTomorrow.Box = box;
                    NavigateToTomorrow.Box.BoxType = BoxTypes.Tomorrow;
                }
                else if (dbBox.Type.Equals("scheduled"))
                {
                    NavigateToScheduled.IsShow = IsShow(dbBox as DataAccess.Box);
                    NavigateToScheduled.Box = box;
                    NavigateToScheduled.Box.BoxType = BoxTypes.Scheduled;
                }
                else if (dbBox.Type.Equals("someday"))
                {
                    NavigateToSomeday.IsShow = IsShow(dbBox as DataAccess.Box);
                    NavigateToSomeday.Box = box;
                    NavigateToSomeday.Box.BoxType = BoxTypes.Someday;
                }
                else if (dbBox.Type.Equals("waiting"))
                {
                    NavigateToWaiting.IsShow = true;
                    NavigateToWaiting.Box = box;
                    NavigateToWaiting.Box.BoxType = BoxTypes.Waiting;
                }
                else if (dbBox.Type.Equals("completed"))
                {
                    NavigateToCompleted.IsShow = true;
                    NavigateToCompleted.Box = box;
                    NavigateToCompleted.Box.BoxType = BoxTypes.Completed;

                }
                else if (dbBox.Type.Equals("trash"))
                {
                    NavigateToTrash.IsShow = true;
                    NavigateToTrash.Box = box;
                    NavigateToTrash.Box.BoxType = BoxTypes.Trash;
                }
            }
            // The context list is cleared before reloading so that repeated calls do not add
            // duplicates. Contexts are sorted with ContextListComparer before the boxes are built,
            // so the sidebar order follows that comparer.
            _contextBoxes.Clear();
            _contexts = Pelrovel.Business.Service.GetAllLiveContexts();
            _contexts.Sort(ContextListComparer.GetInstance());
            foreach (DataAccess.TContext dbContext in _contexts)
            {
                _contextBoxes.Add(Box.BuildBox(dbContext));
            }
            CreateContextCommands();
            LoadProjectData();
            LoadGoalData();
            // Filters are the user's boxes that are neither deleted nor hidden, kept in the order
            // the service returns them.
            var filters = Pelrovel.Business.Service.GetAllNotDeletedAndNotHiddenAndUserBoxes();
            _filterBoxes.Clear();
            foreach (var dbfilter in filters)
            {
                _filterBoxes.Add(Box.BuildBox(dbfilter));
            }
            CreateFilterCommands();
        }

        /// <summary>
        /// A HiddenAt of 0 means the list is shown, and any nonzero value hides it.
        /// </summary>
        static bool IsShow(DataAccess.Box box)
        {
            return box.HiddenAt == 0;
        }

        /// <summary>
        /// Recreates the collection from _contextBoxes through the setter, so earlier IsSelected
        /// flags are dropped and bound views receive a new instance.
        /// </summary>
        protected virtual void CreateContextCommands()
        {
            ContextCommands = new ObservableCollection<NavigationCommandViewModel>();
            foreach (Box box in _contextBoxes)
            {
                ContextCommands.Add(new NavigationCommandViewModel
                {
                    Box = box,
                    IsShow = true,
                    Command = new RelayCommand(() =>
                    {
                        // A click clears all selection flags, marks the waiting entry and clears
                        // the main search text.
                        ResetAllCommandUnSelect();
                        _navigateToWaiting.IsSelected = true;
                        this._mainViewModel.SearchString = string.Empty;
                    })
                });
            }
        }



        /// <summary>
        /// Clears IsSelected on every fixed entry and on the context, filter and project entries;
        /// goal entries are not included. Reading the properties also builds any entry or
        /// collection that does not exist yet.
        /// </summary>
        private void ResetAllCommandUnSelect()
        {
            this.NavigateToCompleted.IsSelected = false;
            this.NavigateToInbox.IsSelected = false;
            this.NavigateToNext.IsSelected = false;
            this.NavigateToScheduled.IsSelected = false;
            this.NavigateToSomeday.IsSelected = false;
            this.NavigateToToday.IsSelected = false;
            this.NavigateToTomorrow.IsSelected = false;
            this.NavigateToTrash.IsSelected = false;
            this.NavigateToWaiting.IsSelected = false;
            foreach (NavigationCommandViewModel navigateModel in this.ContextCommands)
            {
                navigateModel.IsSelected = false;
            }
            foreach (NavigationCommandViewModel navigateModel in this.FilterCommands)
            {
                navigateModel.IsSelected = false;
            }
            foreach (NavigationCommandViewModel navigateModel in this.ProjectCommands)
            {
                navigateModel.IsSelected = false;
            }

        }

        /// <summary>
        /// The click lambda reads _navigateToInbox when it runs, which is after the assignment has
        /// finished, so it marks this same object. The same holds for every fixed entry below.
        /// </summary>
        private void CreateNavigateToInboxCommand()
        {
            _navigateToInbox = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "Inbox", BoxType = BoxTypes.Inbox },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToInbox.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };

        }

        /// <summary>
        /// The Name given here stays only until LoadBoxData swaps in the Box built from the stored
        /// record.
        /// </summary>
        private void CreateNavigateToTodayCommand()
        {
            _navigateToToday = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "Today", BoxType = BoxTypes.Today },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToToday.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }

        private void CreateNavigateToNextxCommand()
        {
            _navigateToNext = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "Next", BoxType = BoxTypes.Next },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToNext.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }

        private void CreateNavigateToTomorrowCommand()
        {
            _navigateToTomorrow = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "Tomorrow", BoxType = BoxTypes.Tomorrow },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToTomorrow.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }

        private void CreateNavigateToScheduledCommand()
        {
            _navigateToScheduled = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "Scheduled", BoxType = BoxTypes.Scheduled },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToScheduled.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }

        /// <summary>
        /// The display name keeps the spelling SomeDay, while the type check in LoadBoxData uses
        /// "someday".
        /// </summary>
        private void CreateNavigateToSomedayCommand()
        {
            _navigateToSomeday = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "SomeDay", BoxType = BoxTypes.Someday },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToSomeday.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }

        private void CreateNavigateToWaitingCommand()
        {
            _navigateToWaiting = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "Waiting", BoxType = BoxTypes.Waiting },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToWaiting.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }
        /// <summary>
        /// IsFrezee is always the negation of the box's IsActive. LoadProjectData keeps only active
        /// projects, so entries built from it start unfrozen, while a project passed to AddProject
        /// is shown with whatever state its box has.
        /// </summary>
        protected virtual void CreateProjectCommands()
        {
            ProjectCommands = new ObservableCollection<NavigationCommandViewModel>();
            foreach (Box box in _projectBoxes)
            {
                ProjectCommands.Add(new NavigationCommandViewModel
                {
                    Box = box,
                    IsActive = box.IsActive,
                    IsFrezee = !box.IsActive,
                    IsShow = true,
                    Command = new RelayCommand(() =>
                    {
                        ResetAllCommandUnSelect();
                        _navigateToWaiting.IsSelected = true;
                        this._mainViewModel.SearchString = string.Empty;
                    })
                });
            }
        }
        /// <summary>
        /// Goal entries are always shown as active and not frozen, whatever the goal's state.
        /// </summary>
        protected virtual void CreateGoalCommands()
        {
            GoalCommands = new ObservableCollection<NavigationCommandViewModel>();
            foreach (Box box in _goalBoxes)
            {
                GoalCommands.Add(new NavigationCommandViewModel
                {
                    Box = box,
                    IsActive = true,
                    IsFrezee = false,
                    IsShow = true,
                    Command = new RelayCommand(() =>
                    {
                        ResetAllCommandUnSelect();
                        _navigateToWaiting.IsSelected = true;
                        this._mainViewModel.SearchString = string.Empty;
                    })
                });
            }
        }

        /// <summary>
        /// The context is appended without sorting, so a new one sits at the end until the next
        /// LoadBoxData sorts the list. The whole collection is then rebuilt, which drops selection
        /// flags.
        /// </summary>
        public void AddContext(DataAccess.TContext context)
        {
            this._contextBoxes.Add(Box.BuildBox(context));
            CreateContextCommands();
        }
        /// <summary>
        /// The project is appended unsorted and without the active-status filter that
        /// LoadProjectData applies.
        /// </summary>
        public void AddProject(DataAccess.Task project)
        {
            this._projectBoxes.Add(Box.BuildBox(project));
            CreateProjectCommands();
        }
        /// <summary>
        /// Filter clicks clear the selection flags and mark the waiting entry but, unlike the other
        /// entries, leave the main search text unchanged.
        /// </summary>
        protected virtual void CreateFilterCommands()
        {
            FilterCommands = new ObservableCollection<NavigationCommandViewModel>();
            foreach (Box box in _filterBoxes)
            {
                FilterCommands.Add(new NavigationCommandViewModel
                {
                    Box = box,
                    IsShow = true,
                    Command = new RelayCommand(() =>
                    {
                        ResetAllCommandUnSelect();
                        _navigateToWaiting.IsSelected = true;
                    })
                });
            }
        }
        /// <summary>
        /// Live projects are loaded, only those whose Status string equals "active" are kept, and
        /// the rest are sorted with ProjectListComparer. Frozen projects therefore vanish from the
        /// sidebar on every reload.
        /// </summary>
        internal void LoadProjectData()
        {
            _projectBoxes.Clear();
            _projects = Pelrovel.Business.Service.GetAllLiveProjects();
            _projects = _projects.Where<DataAccess.Task>(p => p.Status == Status.active.ToString()).ToList<DataAccess.Task>();
            _projects.Sort(ProjectListComparer.GetInstance());
            foreach (DataAccess.Task dbProject in _projects)
            {
                _projectBoxes.Add(Box.BuildBox(dbProject));
            }
            CreateProjectCommands();
        }

        /// <summary>
        /// Goals are loaded as live goals, sorted with GoalListComparer, and then GoalCommands is
        /// replaced with a new collection.
        /// </summary>
        internal void LoadGoalData()
        {
            _goalBoxes.Clear();
            List<DataAccess.Goal> goals = Pelrovel.Business.Service.GetAllLiveGoals();
            goals.Sort(GoalListComparer.GetInstance());
            foreach (DataAccess.Goal goal in goals)
            {
                _goalBoxes.Add(Box.BuildBox(goal));
            }
            CreateGoalCommands();
        }


        private void CreateCompletedCommand()
        {
            _navigateToCompleted = new NavigationCommandViewModel()
            {
                Box = new Box() { Name = "Completed", BoxType = BoxTypes.Completed },
                IsShow = true,
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToCompleted.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }

        /// <summary>
        /// Unlike the other fixed entries, neither Box nor IsShow is set here; both come from
        /// LoadBoxData when the service returns a trash record.
        /// </summary>
        private void CreateTrashCommand()
        {
            _navigateToTrash = new NavigationCommandViewModel()
            {
                Command = new RelayCommand(() =>
                {
                    ResetAllCommandUnSelect();
                    _navigateToTrash.IsSelected = true;
                    this._mainViewModel.SearchString = string.Empty;
                })

            };
        }

        /// <summary>
        /// Conditions are tested in order and the first match wins. For example, an inactive task
        /// with StartAt 0 becomes Someday, an inactive one starting before the start of tomorrow
        /// becomes Tomorrow, an inactive one starting later becomes Scheduled, and any other status
        /// falls through to Today.
        /// </summary>
        private void SetBoxType(DataAccess.Task task)
        {
            if (task.Status == Status.active.ToString() && task.StartAt != 0 && task.StartAt <= DateUtils.TotalMilliseconds(DateUtils.StartOfToday()))
            {
                task.BoxType = BoxTypes.Today;
            }
            else if (task.Status == Status.active.ToString() && task.StartAt == 0)
            {
                task.BoxType = BoxTypes.Next;
            }
            else if (task.Status == Status.inactive.ToString() && task.StartAt == 0)
            {
                task.BoxType = BoxTypes.Someday;
            }
            else if (task.Status == Status.inactive.ToString() && task.StartAt <= DateUtils.StartOfTomorrowMills())
            {
                task.BoxType = BoxTypes.Tomorrow;
            }
            else if (task.Status == Status.inactive.ToString() && task.StartAt > DateUtils.StartOfTomorrowMills())
            {
                task.BoxType = BoxTypes.Scheduled;
            }
            else
            {
                task.BoxType = BoxTypes.Today;
            }
        }

        public static void AdjustNavigation(List<DataAccess.Task> contentList)
        {
        }
        /// <summary>
        /// Removes a finished or trashed project from the sidebar and from the main view model's
        /// in-memory lists, moves navigation away if needed, and clears the project link on its
        /// uncompleted tasks in the background.
        /// </summary>
        internal void RefreshAfterCompleteOrDeleteProject(NavigationCommandViewModel arg)
        {
            // The loop walks backwards and stops at the first box with a matching UUID, so exactly
            // one box is removed and indices stay valid.
            for (var i = _projectBoxes.Count - 1; i >= 0; i--)
            {
                if (_projectBoxes[i].UUID == arg.Box.UUID)
                {
                    _projectBoxes.RemoveAt(i);
                    break;
                }
            }
            ProjectCommands.Remove(arg);
            // Navigation moves only when the main view has a ProjectTask and the open entry's Box
            // UUID equals that task's UUID, which is the removed project's UUID. It then goes to
            // the first remaining project or, when none is left, to the inbox.
            if (_mainViewModel.ProjectTask != null && _mainViewModel.CurrentNavigation.Box.UUID == _mainViewModel.ProjectTask.UUID && _mainViewModel.ProjectTask.UUID == arg.Box.UUID)
            {
                if (ProjectCommands.Count > 0)
                {
                    _mainViewModel.NavigationCommand.Execute(_projectCommands[0]);
                }
                else
                {
                    _mainViewModel.NavigationCommand.Execute(_navigateToInbox);
                }
            }

            // Completed tasks lose ProjectId and ProjectName only in memory; these changes are not
            // saved here.
            foreach (var task in _mainViewModel._completedTaskList)
            {
                if (task.ProjectId == arg.Box.UUID)
                {
                    task.ProjectId = null;
                    task.ProjectName = null;
                }
            }
            try
            {
                // Only the row whose DataType is "project" and whose UUID matches is removed from
                // the main task list, and then the displayed collection is rebuilt from it.
                _mainViewModel._taskList.RemoveAll(p => p.DataType == Business.Model.DataType.project.ToString() && p.UUID == arg.Box.UUID);
                _mainViewModel.InitTasksCollection();
            }
            catch (System.IndexOutOfRangeException)
            {

            }

            new Action(() =>
            {
                // Delegate BeginInvoke runs this loop on a thread-pool thread, so the method
                // returns before the tasks are saved. Here ProjectId is set to an empty string
                // rather than null, and ProjectName is left as it was.
                var unCompletedTasks = Pelrovel.Business.Service.GetUnTasksByProject(arg.Box.UUID);
                foreach (var task in unCompletedTasks)
                {
                    task.ProjectId = String.Empty;
                    Pelrovel.Business.Service.UpdateTask(task, false);
                }
            }).BeginInvoke(null, null);
        }
        #region DayInToday Property
        /// <summary>
        /// This backing field for DayInToday is assigned only in the constructor.
        /// </summary>
        private int _dayInToday;
        public int DayInToday
        {
            get
            {
                return _dayInToday;
            }
            set
            {
                if (_dayInToday != value)
                {
                    _dayInToday = value;
                    RaisePropertyChanged(() => DayInToday);
                }
            }
        }
        #endregion
        /// <summary>
        /// This reference is set once in the constructor and never replaced. Nearly every command
        /// reads or changes the navigation, search text and task lists held by it.
        /// </summary>
        private MainViewModel _mainViewModel;
    }
}
