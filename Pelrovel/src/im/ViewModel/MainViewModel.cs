/*
 * Switches which child view model the main window shows and keeps the window's group and tag popup
 * menus in step with it. Open picks or builds a view model for a BoxTypes value and sets its
 * Parent, mostly to _defaultVM, or to the current view for search, project detail and inbox
 * processing. It then closes the old view, swaps OpenedView, rebuilds the popups from the new view
 * and refreshes it. OpenProject, OpenContext, OpenGoal and OpenFilter do the same switch after
 * loading an entity by UUID through Service. Relay commands, built once on first read, apply
 * grouping and tag filters to whatever OpenedView is at the time they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Microsoft.VisualBasic;
using System.Xml.Serialization;
using Pelrovel.im.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.Application.ViewModel;
using System.Windows.Threading;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using System.ComponentModel.Composition.Hosting;
using Ralvinia.Resources.Controls;
using Ralvinia.Resources.Helpers;
using GalaSoft.MvvmLight.Command;
using NLog;
using Pelrovel.im.Application.ViewModel.Setting;
namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// Collecting most of logic for MainWindow and other util classes (serves as a VM for MainWindow)
    /// </summary>
    public partial class MainViewModel : ViewModelBase
    {
        #region properties
        //缓存控制接口
        public static PelrovelCache PelrovelCache
        {
            get
            {
                // Exposes the shared PelrovelCache.Instance as a static member on the view model.
                return PelrovelCache.Instance;
            }
        }
        /// <summary>
        /// Central view switch. The box value picks the view model, and parent and task are only
        /// read by the TaskDetail, Project and ProjectDetail branches. After the switch the new
        /// view becomes OpenedView, the AddMsg label and popups are reset for it, and bindings are
        /// told IsBackable may have changed.
        /// </summary>
        internal void Open(BoxTypes box, PelrovelViewModelBase parent = null, Pelrovel.DataAccess.Task task = null)
        {
            PelrovelViewModelBase newView = null;
            // Inbox and Today reuse a single Instance each, while most other boxes ask their class
            // for an instance through CreateInstance.
            if (box == BoxTypes.Inbox)
            {
                newView = InboxViewModel.Instance;
                newView.Parent = _defaultVM;
            }
            else
                if (box == BoxTypes.Today)
                {
                    newView = TodayViewModel.Instance;
                    newView.Parent = _defaultVM;
                }
                else
                    if (box == BoxTypes.Search)
                    {
                        // OpenedView is dereferenced here without a null check, so a view must
                        // already be open before Search is requested.
                        newView = SearchViewModel.CreateSearchView();
                        // When the current view's parent is already a search view, no parent is
                        // assigned, so the new search keeps whatever parent CreateSearchView gave
                        // it.
                        if (!(OpenedView.Parent is SearchViewModel))
                        {
                            // Detail-style views are skipped so the search hangs off the list they
                            // came from. For example, searching from a task detail whose parent is
                            // the Inbox view makes the Inbox view the search's parent, not the
                            // detail.
                            if (OpenedView is TaskDetailViewViewModel || OpenedView is InboxProcessViewModel || OpenedView is InboxProcessCvtPrjViewModel)
                            {
                                newView.Parent = OpenedView.Parent;
                            }
                            else
                            {
                                newView.Parent = OpenedView;
                            }
                        }
                    }
                    else
                        if (box == BoxTypes.TaskDetail)
                        {
                            // A TaskDetail view is built only when both parent and task are
                            // supplied. It takes the caller's parent rather than _defaultVM, and
                            // also receives this main view model.
                            if (parent != null && task != null)
                            {
                                newView = new TaskDetailViewViewModel(parent, task, this);

                            }
                        }
                        else
                            if (box == BoxTypes.Project)
                            {
                                // Same factory as the ProjectDetail branch below, but with false
                                // as the second argument and _defaultVM as parent.
                                newView = ProjectViewModel.CreateInstance(task, false);
                                newView.Parent = _defaultVM;
                            }
                            else if (box == BoxTypes.Tomorrow)
                            {
                                newView = TomorrowBoxViewModel.CreateInstance();
                                newView.Parent = _defaultVM;
                            }
                            else if (box == BoxTypes.Next)
                            {
                                newView = NextBoxViewModel.CreateInstance();
                                newView.Parent = _defaultVM;
                            }
                            else
                                if (box == BoxTypes.Someday)
                                {
                                    newView = SomedayBoxViewModel.CreateInstance();
                                    newView.Parent = _defaultVM;
                                }
                                else
                                    if (box == BoxTypes.Scheduled)
                                    {
                                        newView = ScheduledBoxViewModel.CreateInstance();
                                        newView.Parent = _defaultVM;
                                    }
                                    else
                                        if (box == BoxTypes.Waiting)
                                        {
                                            newView = WaitingBoxViewModel.CreateInstance();
                                            newView.Parent = _defaultVM;
                                        }
                                        else
                                            if (box == BoxTypes.Completed)
                                            {
                                                newView = CompletedBoxViewModel.CreateInstance();
                                                newView.Parent = _defaultVM;
                                            }
                                            else
                                                if (box == BoxTypes.Trash)
                                                {
                                                    newView = TrashBoxViewModel.CreateInstance();
                                                    newView.Parent = _defaultVM;
                                                }
                                                else
                                                    if (box == BoxTypes.AllProject)
                                                    {
                                                        newView = AllProjectsViewModel.CreateInstance();
                                                        newView.Parent = _defaultVM;
                                                    }
                                                    else
                                                        if (box == BoxTypes.ProjectDetail)
                                                        {
                                                            newView = ProjectViewModel.CreateInstance(task, true);
                                                            // The factory can hand back the object that is
                                                            // already open. In that case the parent is left
                                                            // alone so a view never becomes its own parent.
                                                            if (newView != OpenedView)
                                                                newView.Parent = OpenedView;
                                                        }
                                                        else
                                                            if (box == BoxTypes.InboxProcess)
                                                            {
                                                                // Inbox processing receives this main view model and
                                                                // is parented to the current view, so going back
                                                                // returns to where processing started.
                                                                newView = InboxProcessViewModel.CreateInstance(this);
                                                                newView.Parent = OpenedView;
                                                            }
                                                            else if (box == BoxTypes.AlllGoal)
                                                            {
                                                                newView = AllGoalViewModel.CreateInstance();
                                                                newView.Parent = _defaultVM;
                                                            }
                                                            else if (box == BoxTypes.AllContext)
                                                            {
                                                                newView = AllContextViewModel.CreateInstance();
                                                                newView.Parent = _defaultVM;
                                                            }
                                                            else
                                                            {
                                                                // Any BoxTypes value not matched above falls back to
                                                                // a new DefaultView built over Tasks.
                                                                newView = new DefaultView(Tasks);
                                                                newView.Parent = _defaultVM;
                                                            }


            // The old view is closed before the new one is opened. On the first call, when nothing
            // is open yet, neither Close nor Open runs and the new view is only assigned.
            if (OpenedView != null)
            {
                OpenedView.Close();
                newView.Open();
            }
            // The add-button label follows the kind of view now shown: project views get the
            // new-project text, goal views the new-goal text, context views the new-context text,
            // and everything else the generic add text.
            if (newView is AllProjectsViewModel || newView is ProjectViewModel)
            {
                AddMsg = App.Message("ContextMenuNewProject");
            }
            else if (newView is AllGoalViewModel || newView is GoalDetailViewModel)
            {
                AddMsg = App.Message("ContextMenuNewGoal");
            }
            else if (newView is AllContextViewModel || newView is ContextViewModel)
            {
                AddMsg = App.Message("ContextMenuNewContext");
            }
            else
            {
                AddMsg = App.Message("AddNew");
            }

            // OpenedView must be reassigned before ReloadGroups and ReloadTags, because both read
            // groups and tags from OpenedView. In the other order the popups would be filled from
            // the view just closed.
            OpenedView = newView;
            ReloadGroups();
            OpenedView.RefreshView();
            ReloadTags();
            // Only inbox processing keeps the next and send buttons as they were; every other box
            // hides both.
            if (box != BoxTypes.InboxProcess)
            {
                ShowNextBtn = false;
                ShowSend = false;
            }
           
            RaisePropertyChanged(() => IsBackable);


        }


        /// <summary>
        /// Loads the project task by UUID and hands it to Open with the same box, so the caller's
        /// box decides between the Project and ProjectDetail branches.
        /// </summary>
        protected void OpenProject(BoxTypes box, PelrovelViewModelBase parent = null, string uuid = null)
        {
            Task task = Service.GetProjectByUUID(uuid);
            Open(box, parent, task);
        }

        /// <summary>
        /// Builds a ContextViewModel for the context loaded by UUID and parents it to _defaultVM.
        /// It then repeats Open's close, swap, refresh and reload steps, but leaves AddMsg and the
        /// send and next buttons untouched.
        /// </summary>
        protected void OpenContext(BoxTypes box, PelrovelViewModelBase parent = null, string uuid = null)
        {
            TContext context = Service.GetContextByUUID(uuid);
            PelrovelViewModelBase view = null;

            view = ContextViewModel.CreateInstance(context);
            view.Parent = _defaultVM;

            if (OpenedView != null)
            {
                OpenedView.Close();
                view.Open();
            }
            OpenedView = view;
            OpenedView.RefreshView();
            ReloadGroups();
            ReloadTags();
            RaisePropertyChanged(() => IsBackable);
        }

        /// <summary>
        /// Same switch as OpenContext, but for a goal loaded by UUID and shown through
        /// GoalDetailViewModel.CreateInstance with true.
        /// </summary>
        protected void OpenGoal(BoxTypes box, PelrovelViewModelBase parent = null, string uuid = null)
        {
            Goal goal = Service.GetGoalByUUID(uuid);
            PelrovelViewModelBase view = null;

            view = GoalDetailViewModel.CreateInstance(goal, true);
            view.Parent = _defaultVM;

            if (OpenedView != null)
            {
                OpenedView.Close();
                view.Open();
            }
            OpenedView = view;
            OpenedView.RefreshView();
            ReloadGroups();
            ReloadTags();
            RaisePropertyChanged(() => IsBackable);
        }

        /// <summary>
        /// Same switch as OpenContext, but for a Box loaded by UUID and shown through
        /// FilterDetailViewModel.
        /// </summary>
        protected void OpenFilter(BoxTypes box, PelrovelViewModelBase parent = null, string uuid = null)
        {
            Pelrovel.DataAccess.Box fil = Service.GetBoxByUUID(uuid);
            PelrovelViewModelBase view = null;

            view = FilterDetailViewModel.CreateInstance(fil);
            view.Parent = _defaultVM;

            if (OpenedView != null)
            {
                OpenedView.Close();
                view.Open();
            }
            OpenedView = view;
            OpenedView.RefreshView();
            ReloadGroups();
            ReloadTags();
            RaisePropertyChanged(() => IsBackable);
        }

        /// <summary>
        /// Refills GroupPopupCommands from OpenedView.GetGroups. The collection is created once and
        /// then cleared and refilled in place. GroupPopupCommands is an auto-property that raises
        /// no change notification, so replacing it after a binding attached would go unseen, while
        /// ObservableCollection's own Clear and Add events are seen.
        /// </summary>
        protected void ReloadGroups()
        {
            if (GroupPopupCommands == null)
            {
                GroupPopupCommands = new ObservableCollection<PopupCommand>();
            }

            GroupPopupCommands.Clear();
            var popupCommands = OpenedView.GetGroups();
            foreach (PopupCommand popupCommand in popupCommands)
            {
                // The popup holds what New() returns for each entry, not the object the view
                // handed out.
                GroupPopupCommands.Add(popupCommand.New());
            }

        }



        /// <summary>
        /// Refills TagPopCommands from OpenedView and, unless isEditTask is true, resets tag
        /// filtering to show all tasks. Search and all-context views return at once and keep the
        /// previous tag list.
        /// </summary>
        protected void ReloadTags(bool isEditTask = false)
        {
            if (OpenedView is SearchViewModel || OpenedView is AllContextViewModel)
            {
                return;
            }
            if (TagPopCommands == null)
            {
                TagPopCommands = new ObservableCollection<PopupCommand>();
            }

            TagPopCommands.Clear();
            var popupCommands = OpenedView.GetTags();
            foreach (PopupCommand popupCommand in popupCommands)
            {
                TagPopCommands.Add(popupCommand.New());
            }
            // When editing a task only the list is rebuilt. The current check marks and the view's
            // active tag filter are left as they are.
            if (isEditTask)
            {
                return;
            }
            // Clears every check mark and applies the same show-all filter as TagAllCommand, then
            // marks the All option checked and the Untagged option unchecked.
            foreach (PopupCommand item in TagPopCommands)
            {
                item.IsChecked = false;
            }
            this.OpenedView.TagFilter(null, true, false);
            this.AllTagChecked = true;
            this.UnTagChecked = false;
        }

        #endregion
        #region commands
        ICommand _collapseExpandGroupCommand;
        public ICommand CollapseExpandGroupCommand
        {
            get
            {
                // Built on first read and reused. The clicked group header is passed to the
                // current view, which handles collapse or expand itself.
                if (_collapseExpandGroupCommand == null)
                    _collapseExpandGroupCommand = new RelayCommand<TaskGroupHeaderItem>((group) => { OpenedView.HanlderGroupHeader(group); });
                return _collapseExpandGroupCommand;
            }
        }
        #region CheckedState
        /// <summary>
        /// Backs the All tag option. The setter raises a change on every assignment, even when the
        /// value is the same.
        /// </summary>
        bool _allTagChecked;
        public bool AllTagChecked
        {
            get { return _allTagChecked; }
            set
            {
                _allTagChecked = value;
                RaisePropertyChanged(() => AllTagChecked);
            }
        }

        /// <summary>
        /// Backs the Untagged tag option; ReloadTags sets it false whenever it resets filtering.
        /// </summary>
        bool _unTagChecked;
        public bool UnTagChecked
        {
            get { return _unTagChecked; }
            set
            {
                _unTagChecked = value;
                RaisePropertyChanged(() => UnTagChecked);
            }
        }

        #endregion 

        #region sendBtn visibility

        /// <summary>
        /// Visibility of the send button. Open sets it false for every box except inbox processing.
        /// </summary>
        private bool _showSend;
        public bool ShowSend
        {
            get
            {
                return this._showSend;
            }
            set
            {
                // Raises a change only when the value actually differs, so bindings are not woken
                // for repeated assignments.
                if (this._showSend != value)
                {
                    this._showSend = value;
                    this.RaisePropertyChanged(() => this.ShowSend);
                }
            }
        }

        /// <summary>
        /// Visibility of the next button; it follows the same rules as ShowSend in Open.
        /// </summary>
        private bool _showNextBtn;
        public bool ShowNextBtn
        {
            get
            {
                return this._showNextBtn;
            }
            set
            {
                if (this._showNextBtn != value)
                {
                    this._showNextBtn = value;
                    this.RaisePropertyChanged(() => this.ShowNextBtn);
                }
            }
        }
        #endregion

        #region send command

        private ICommand _sendCommand;
        public ICommand SendCommand
        {
            get
            {
                if (this._sendCommand == null)
                {
                    // The command is created on first read and then returned unchanged on every
                    // later read.
                    this.CreateSendCommand();
                }
                return this._sendCommand;
            }
        }

        private void CreateSendCommand()
        {
            this._sendCommand = new RelayCommand(() =>
            {
                // The send button does no work here. It only broadcasts a BottomBarMessage with
                // param "send" on the default messenger, and any recipient registered for that
                // message acts on it.
                Messenger.Default.Send<BottomBarMessage>(new BottomBarMessage() { param = "send" });
            });
        }

        #endregion

        /// <summary>
        /// Filled in place by ReloadGroups; GroupCommand looks up its entries by No.
        /// </summary>
        public ObservableCollection<PopupCommand> GroupPopupCommands
        {
            get;
            set;
        }

        /// <summary>
        /// Filled in place by ReloadTags; the tag commands read each entry's IsChecked and Txt.
        /// </summary>
        public ObservableCollection<PopupCommand> TagPopCommands
        {
            get;
            set;
        }

        private ICommand _groupCommand;
        public ICommand GroupCommand
        {
            get
            {
                if (_groupCommand == null)
                {
                    // Single-choice grouping. Every entry is unchecked, then the entry whose No
                    // matches the clicked one is checked. The current view then stores and applies
                    // that grouping.
                    _groupCommand = new RelayCommand<PopupCommand>
                        (
                        (pc) =>
                        {
                            if (this.GroupPopupCommands == null)
                            {
                                return;
                            }
                            foreach (PopupCommand item in GroupPopupCommands)
                            {
                                item.IsChecked = false;
                            }
                            // Entries are matched by No rather than by reference.
                            var newPc = GroupPopupCommands.FirstOrDefault(p => p.No == pc.No);
                            if (newPc != null)
                            {
                                newPc.IsChecked = true;
                            }
                            else
                            {
                                // With entries numbered 0, 1 and 2 and a clicked No of 5, nothing
                                // matches, so entry 0 is checked. SaveGroupBy and Group below
                                // still receive 5.
                                if (GroupPopupCommands.Count > 0)
                                {
                                    GroupPopupCommands[0].IsChecked = true;
                                }
                            }
                            if (OpenedView != null)
                            {
                                // The chosen grouping is saved before the view regroups by it.
                                OpenedView.SaveGroupBy(pc.No);//保存分组方式
                                OpenedView.Group(pc.No);
                            }
                        }
                        );
                }
                return _groupCommand;
            }
        }

        private ICommand _tagFilterCommand;
        public ICommand TagFilterCommand
        {
            get
            {
                if (_tagFilterCommand == null)
                {
                    // Multi-choice tag filter. The clicked entry's check state is copied onto its
                    // match in TagPopCommands. A ClearTagStatusMessage is broadcast, and the view
                    // is then filtered by the text of every checked entry.
                    _tagFilterCommand = new RelayCommand<PopupCommand>
                        (
                        (pc) =>
                        {
                            if (this.TagPopCommands == null)
                            {
                                return;
                            }

                            var newPc = TagPopCommands.FirstOrDefault(p => p.No == pc.No);
                            if (newPc != null)
                            {
                                newPc.IsChecked = pc.IsChecked;
                            }
                            Messenger.Default.Send(new ClearTagStatusMessage());
                            // For example, with "work" and "home" checked the view receives
                            // TagFilter(["work","home"], false, false). With nothing checked it
                            // receives an empty list, not the null that the All and Untagged
                            // commands pass.
                            List<String> tags = (from p in TagPopCommands where p.IsChecked select p.Txt).ToList();
                            this.OpenedView.TagFilter(tags, false, false);
                        }
                        );

                }
                return _tagFilterCommand;
            }
        }

        private ICommand _tagAllCommand;
        public ICommand TagAllCommand
        {
            get
            {
                if (_tagAllCommand == null)
                {
                    // Show-all option: clears every tag check and calls TagFilter with a null list
                    // and the second flag set.
                    _tagAllCommand = new RelayCommand(() =>
                    {
                        if (this.TagPopCommands == null)
                        {
                            return;
                        }

                        foreach (var item in TagPopCommands)
                        {
                            item.IsChecked = false;
                        }
                        this.OpenedView.TagFilter(null, true, false);
                        
                    });

                }
                return _tagAllCommand;
            }
        }

        private ICommand _tagUnTagCommand;
        public ICommand TagUnTagCommand
        {
            get
            {
                if (_tagUnTagCommand == null)
                {
                    // Untagged option: clears every tag check and calls TagFilter with a null list
                    // and only the third flag set.
                    _tagUnTagCommand = new RelayCommand(() =>
                    {
                        if (this.TagPopCommands == null)
                        {
                            return;
                        }

                        foreach (var item in TagPopCommands)
                        {
                            item.IsChecked = false;
                        }
                        this.OpenedView.TagFilter(null, false, true);
                    });
                }
                return _tagUnTagCommand;
            }
        }

        /// <summary>
        /// Maps each box type to a list of group-by types. Being readonly, the reference can only
        /// be assigned during construction.
        /// </summary>
        private readonly Dictionary<BoxTypes, List<GroupByTypes>> _box2GroupbyListDic;

        #endregion

        #region CheckedView state

        private ICommand _searchPopupPriorityCommand;

        private ICommand _searchPriorityClickCommand;
        private ICommand _showCommand;
        private ICommand _newTaskCommand;
        private ICommand _quickNewTaskCommand;
        private ICommand _groupTasksCommand;
        private ICommand _filterTagCommand;

        private ICommand _doubleClickTaskCommand;
        private ICommand _completeTaskCommand;
        private ICommand _deleteTaskCommand;
        private ICommand _navigationCommand;
        private NavigationCommandViewModel _currentNavigation;

        private ICommand _commentsClickCommand;
        private bool _isCommentsOpen;

        private bool _isGroupPop;
        private bool _isTagPop;

        private ICommand _editTaskCommand;
        private ICommand _projectCloseCommand;
        private ICommand _addTaskToTodayBoxCommand;
        private ICommand _removeTaskFromTodayCommand;
        private ICommand _addTaskToPelrovelNowCommand;
        private ICommand _removeTaskFromPelrovelNowCommand;

        private ICommand _addCommentCommand;

        /// <summary>
        /// 归档
        /// </summary>
        private ICommand _archiveTaskCommand;

        /// <summary>
        /// 清空
        /// </summary>
        private ICommand _emptyTrashCommand;

        private ICommand _packupCommand;

        /// <summary>
        /// 恢复任务到原先的箱子
        /// </summary>
        private ICommand _unTrashTaskCommand;

        private ICommand _manualFetchDataFromServiceCommand;
        private NavigationViewModel _navigationViewModel;

        private ICommand _convertTaskCommand;

        private ICommand _processTasksCommmand;

        private ICommand _completeSubtaskCommand;

        private ICommand _openAdvancedSearchCommand;
        private ICommand _clearSearchContentCommand;
        private ICommand _searchTaskCommand;

        private PelrovelViewModelBase _openedView;

        //自动抓取数据的计时器
        private DispatcherTimer _fetchDataFromServerTimer;
        /// <summary>
        /// DispatcherTimer fires on the dispatcher thread it was created on, so its handlers may
        /// touch UI-bound state directly.
        /// </summary>
        private DispatcherTimer _ServerTimerForOneMinite;


        /// <summary>
        /// BackgroundWorker runs DoWork on a thread-pool thread, and its completion event is raised
        /// on the thread that started it when that thread has a synchronization context.
        /// </summary>
        private BackgroundWorker _fetchDataFromServerWorker;
        private BackgroundWorker __ServerTimerForOneMiniteWorker;

        private BackgroundWorker _refreshMainViewWorker; //专门给MainViewModel用来刷新主界面的工作者

        private BackgroundWorker _RefreshOpenedViewWorker;//用来刷新当前View的数据
        /// <summary>
        /// Initialized here, so the list is never null, even before any worker has run.
        /// </summary>
        private List<Pelrovel.DataAccess.Task> _refreshPendingTasks = new List<Pelrovel.DataAccess.Task>();//tasks that arrive while _RefreshOpenedViewWorker is busy

        /// <summary>
        /// Raises IsOpen by name, and only when the value changes.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this._isOpen;
            }

            set
            {
                if (this._isOpen != value)
                {
                    this._isOpen = value;
                    this.RaisePropertyChanged("IsOpen");
                }
            }
        }
        private bool _isOpen;

        /// <summary>
        /// 是否打开添加优先级右键筛选窗口
        /// </summary>
        public bool IsPriorityOpen
        {
            get
            {
                return this._isPriorityOpen;
            }
            set
            {
                if (this._isPriorityOpen != value)
                {
                    this._isPriorityOpen = value;
                    this.RaisePropertyChanged("IsPriorityOpen");
                }
            }
        }
        private bool _isPriorityOpen;
        /// <summary>
        /// Computed from the refresh worker's busy state and has no setter. Bindings only see a new
        /// value when some code raises a change for IsRefreshingTasks.
        /// </summary>
        public bool IsRefreshingTasks
        {
            get
            {
                return _refreshMainViewWorker.IsBusy;

            }
        }
        /// <summary>
        /// Backed by the isFirst field, and raises a change only when the value differs.
        /// </summary>
        public bool IsFirst
        {
            get
            {
                return this.isFirst;
            }

            set
            {
                if (this.isFirst != value)
                {
                    this.isFirst = value;
                    this.RaisePropertyChanged("IsFirst");
                }
            }
        }

        private bool _isArrearaged;
        /// <summary>
        /// Read-only. It changes only through writes to _isArrearaged, which raise no notification
        /// here.
        /// </summary>
        public bool IsArrearaged { get { return _isArrearaged; } }

        /// <summary>
        /// 是否正在同步
        /// </summary>
        public bool IsSynchroing
        {
            // True while synchronization is in progress; the setter raises a change only on a real
            // transition.
            get
            {
                return _isSynchroing;
            }
            set
            {
                if (_isSynchroing != value)
                {
                    _isSynchroing = value;
                    this.RaisePropertyChanged(() => IsSynchroing);
                }
            }
        }
        private bool _isSynchroing;

        private int _countOfInbox;
        /// <summary>
        /// Inbox badge count. The setter raises a change on every assignment, even for the same
        /// number.
        /// </summary>
        public int CountOfInbox
        {
            get { return _countOfInbox; }
            set
            {
                _countOfInbox = value;
                RaisePropertyChanged(() => CountOfInbox);
            }
        }

        private string _numberOfToday;
        private string _numberOfWaiting;

        private BoxTypes _currentBoxType;

        /// <summary>
        /// Internal, so other classes in the assembly may read and replace these task lists
        /// directly.
        /// </summary>
        internal List<Task> _taskList;
        internal List<Task> _completedTaskList;
        internal List<Task> _trashTaskList;
        private int _countOfTasks;
        /// <summary>
        /// The today count is held as text, so change detection compares strings; for example, "3"
        /// and "03" count as different values.
        /// </summary>
        public string NumberOfToday
        {
            get { return this._numberOfToday; }
            set
            {
                if (this._numberOfToday != value)
                {
                    this._numberOfToday = value;
                    this.RaisePropertyChanged("NumberOfToday");
                }
            }
        }

        private string _addMsg;



        #endregion

        #region 项目相关临时数据

        private Task _projectTask;

        private bool _isProjectOpen;

        private bool _isProjectBackBtnShow;
        private bool _currBoxNoTask;
        private string _emptyBoxString;

        private bool _isSetting;


        private Task _openingCommentTask;
        private List<string> _pelrovelNowNUUIDS;
        private bool _isDraggingToSchedule;

        #endregion

        #region 设置相关
        private List<Contact> _contacts;
        private DUser _user;
        private string _currentGroupBy = null;
        private ScheduleSettingViewModel _scheduleSettingVm;
        private bool _isBatchSelected;
        private string _topText;
        #region userInfo 
        private String _userName;
        private string _userAvatar;
        private bool _isResetingTaskEmail;
        private ReminderSchedulerVM _reminderSchedulerVM;
        private GuideViewModel _guideVM;


        #endregion

        #endregion

        private ObservableCollection<object> _tasks;

        private ICommand _gotoInboxView;

        private ICommand _pelrovelNowCommand;
        private ICommand _notNowCommand;
        private ICommand _oneCommand;
        private ICommand _allCommand;

        private ICommand _showTaskDetailViewCommand;
        private ICommand _showGoalDetailViewCommand;
        private ICommand _showContextDetailCommand;
        private ICommand _goToParentCommand;

        private ICommand _completeGoalCommand;
        protected ICommand _activateProjectCommand;

        private bool _clearSearchByNavigation;

        private BoxTypes _previewBox;

        protected bool isSearch = false;

        private BackgroundWorker _projectsTaskHandlerWorker;
        private BackgroundWorker _projectsTaskFrezeeHandlerWorker;
        private BackgroundWorker _projectToTodayHandlerWorder;

        private ICommand _addTaskCommand;
        private ICommand _deleteTaskListCommand;

        private ICommand _clearSearchCommand;

        private ICommand _transhTaskByBottomBarICommand;//底部垃圾桶

        private ICommand _transhTaskCommand;
        private ICommand _unTranshTaskCommand;



        private ICommand _gotoNextCommand;

        /// <summary>
        /// 当前搜索的模式
        /// </summary>
        private SearchMode _searchMode;
        private BackgroundWorker _untrashUncompleteProjectBackWorker;

        private string _searchString;
    }
}
