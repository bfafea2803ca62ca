/*
 * Exposes the main window's bindable view state and its task commands. Most properties keep a
 * backing field and raise PropertyChanged only when the value differs, and several setters also
 * drive other state. Closing comments rebuilds the task list, setting ProjectTask loads context
 * and project data, and opening a project or changing the navigation resets the tag selection to
 * All. Commands are created lazily on first read and cached in fields. Task-changing commands
 * update the cached live, completed and trash lists or delegate to the opened view, then refresh
 * the list or broadcast messages through the MvvmLight Messenger.
 */
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.ViewModel;
using Pelrovel.im.ViewModel.ViewModelHelper;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using Pelrovel.im.Application.ViewModel.Setting;
using System;
using Pelrovel.im.View;
using Pelrovel.im.Application.Messages;

namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {

        public string NumberOfWaiting
        {
            get { return _numberOfWaiting; }
            set
            {
                // Like most setters here, this compares first so bindings hear only of real
                // changes.
                if (_numberOfWaiting != value)
                {
                    this._numberOfWaiting = value;
                    RaisePropertyChanged("NumberOfWaiting");
                }
            }
        }

        /// <summary>
        /// InitTasksCollection sets this to the number of tasks left after tag filtering. The
        /// expression form of RaisePropertyChanged takes the property name from the lambda.
        /// </summary>
        public int CountOfTasks
        {
            get { return _countOfTasks; }
            set
            {
                if (_countOfTasks != value)
                {
                    this._countOfTasks = value;
                    this.RaisePropertyChanged(() => this.CountOfTasks);
                }
            }
        }


        public bool IsCommentsOpen
        {
            get
            {
                return _isCommentsOpen;
            }
            set
            {
                if (_isCommentsOpen != value)
                {
                    _isCommentsOpen = value;
                    // Closing the comments pane rebuilds the task list before the change is
                    // raised; opening it does not.
                    if (!IsCommentsOpen)
                    {
                        InitTasksCollection();
                    }
                    this.RaisePropertyChanged(() => this.IsCommentsOpen);
                }
            }
        }

        //快速添加文字
        public string AddMsg
        {
            get { return _addMsg; }
            set
            {
                if (_addMsg != value)
                {
                    _addMsg = value;
                    this.RaisePropertyChanged(() => this.AddMsg);
                }
            }
        }

        /// <summary>
        /// GroupContentsCommand sets this to false before regrouping.
        /// </summary>
        public bool IsGroupPop
        {
            get
            {
                return _isGroupPop;
            }
            set
            {
                if (_isGroupPop != value)
                {
                    _isGroupPop = value;
                    this.RaisePropertyChanged(() => this.IsGroupPop);
                }
            }
        }

        public bool IsTagPop
        {
            get
            {
                return _isTagPop;
            }
            set
            {
                if (_isTagPop != value)
                {
                    _isTagPop = value;
                    this.RaisePropertyChanged(() => this.IsTagPop);
                }
            }
        }

        /// <summary>
        /// 群组项目
        /// </summary>
        public Pelrovel.DataAccess.Task ProjectTask
        {
            get { return _projectTask; }
            set
            {
                if (_projectTask != value)
                {
                    // A non-null project has contexts and projects loaded and its extra attributes
                    // filled from cs and ps before it is stored and announced. Setting null skips
                    // the loading.
                    if (value != null)
                    {
                        LoadContextsAndProjects();
                        ViewModelHelper.Extensions.LoadExtraAttribute(value, cs, ps);
                    }
                    _projectTask = value;
                    this.RaisePropertyChanged(() => this.ProjectTask);
                }
            }
        }

        public bool IsProjectBackBtnShow
        {
            get { return _isProjectBackBtnShow; }
            set
            {
                if (_isProjectBackBtnShow != value)
                {
                    this._isProjectBackBtnShow = value;
                    this.RaisePropertyChanged(() => this.IsProjectBackBtnShow);
                }
            }
        }

        public bool IsBackable
        {
            get
            {
                // Computed on every read with no change notification. It is true only while a task
                // detail, search, detailed project or detailed goal view is open.
                if (OpenedView is TaskDetailViewViewModel || OpenedView is SearchViewModel || (OpenedView is ProjectViewModel && (OpenedView as ProjectViewModel).IsDetail) || (OpenedView is GoalDetailViewModel && (OpenedView as GoalDetailViewModel).IsDetail))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsSetting
        {
            get { return _isSetting; }
            set
            {
                if (_isSetting != value)
                {
                    _isSetting = value;
                    RaisePropertyChanged(() => this.IsSetting);
                }
            }
        }

        public string HelpAddress
        {
            get
            {
                // The local help message is chosen when the cached user has no account type.
                if (PelrovelCache.UserInfo.AccountType == null)
                {
                    return App.Message("HelpAddressLocal");
                }
                else
                {
                    return App.Message("HelpAddress");
                }
            }
        }

        
        public bool IsDraggingToSchedule
        {
            get { return _isDraggingToSchedule; }
            set
            {
                if (_isDraggingToSchedule != value)
                {
                    this._isDraggingToSchedule = value;
                    this.RaisePropertyChanged(() => this.IsDraggingToSchedule);
                }
            }
        }

         public string UserName
         {
             get { return _userName; }
             set
             {
                 if (_userName != value)
                 {
                     _userName = value;
                     this.RaisePropertyChanged(() => this.UserName);
                 }
             }
         }
         /// <summary>
         /// 未读更新信息数量
         /// </summary>
         public int MsgCount
         {
             get { return _msgCount; }
             set {
                 if (_msgCount != value)
                 {
                     _msgCount = value;
                     RaisePropertyChanged(() => this.MsgCount);
                 }  }
         }

        public ScheduleSettingViewModel ScheduleSettingVm
         {
             get { return _scheduleSettingVm; }
             set
             {
                 if (_scheduleSettingVm != value)
                 {
                     _scheduleSettingVm = value;
                     RaisePropertyChanged(()=>this.ScheduleSettingVm);
                 }
             }
         }

        public bool IsProjectOpen
        {
            get
            {
                return _isProjectOpen;
            }
            set
            {
                // Any change replaces CurrentSelTags with a new collection holding only the
                // localized All entry, so InitTasksCollection applies no tag filter after a
                // project is opened or closed.
                if (_isProjectOpen != value)
                {
                    _isProjectOpen = value;
                    CurrentSelTags = new ObservableCollection<string>();
                    CurrentSelTags.Add(ResourceHandler.GetMessage("All"));
                    this.RaisePropertyChanged(() => this.IsProjectOpen);
                }
            }
        }

        private bool _isHomeBoxOpen;
        public bool IsHomeBoxOpen
        {
            get { return _isHomeBoxOpen; }
            set
            {
                if (_isHomeBoxOpen != value)
                {
                    _isHomeBoxOpen = value;
                    this.RaisePropertyChanged(() => this.IsHomeBoxOpen);
                }
            }
        }

        private bool _isProjectHold;
        public bool IsProjectHold
        {
            get { return _isProjectHold; }
            set
            {
                if (_isProjectHold != value)
                {
                    _isProjectHold = value;
                    this.RaisePropertyChanged(() => this.IsProjectHold);
                }
            }
        }

        /// <summary>
        /// InitTasksCollection recomputes this at its end from the final Tasks count, header rows
        /// included.
        /// </summary>
        public bool CurrBoxNoTask
        {
            get { return _currBoxNoTask; }
            set {
                if (_currBoxNoTask != value)
                {
                    _currBoxNoTask = value;
                    this.RaisePropertyChanged(() => this.CurrBoxNoTask);
                } }
        }

        public string EmptyBoxString
        {
            get { return _emptyBoxString; }
            set
            {
                if (_emptyBoxString != value)
                {
                    _emptyBoxString = value;
                    this.RaisePropertyChanged(() => this.EmptyBoxString);
                }
            }
        }

        public bool IsBatchSelected
        {
            get
            {
                return _isBatchSelected;
            }
            set
            {
                if (_isBatchSelected != value)
                {
                    _isBatchSelected = value;
                    this.RaisePropertyChanged(() => this.IsBatchSelected);
                }
            }
        }

        public Pelrovel.DataAccess.Task OpeningCommentTask
        {
            get { return _openingCommentTask; }
            set
            {
                if (_openingCommentTask != value)
                {
                    _openingCommentTask = value;
                    this.RaisePropertyChanged(() => this.OpeningCommentTask);
                }
            }
        }
       

        /// <summary>
        /// Holds the view model of the open page; several commands below branch on its type and
        /// call it to trash, restore and refresh.
        /// </summary>
        public PelrovelViewModelBase OpenedView
        {
            get { return _openedView; }
            set
            {
                if (_openedView != value)
                {
                    _openedView = value;
                    this.RaisePropertyChanged(() => this.OpenedView);
                }
            }
        }

        /// <summary>
        /// InitTasksCollection sets this to empty when no task is listed and to the formatted count
        /// otherwise, and leaves it unchanged while inbox processing is open.
        /// </summary>
        public string TopText
        {
            get
            {
                return _topText;
            }
            set {
                if (_topText != value)
                {
                    _topText = value;
                    this.RaisePropertyChanged(() => this.TopText);
                } }
        }

        public string UserAvatar
        {
            get
            {
                return _userAvatar;
            }
            // Unlike the other setters, this raises PropertyChanged on every assignment, even when
            // the value is unchanged.
            set
            { _userAvatar = value;
            this.RaisePropertyChanged(() => this.UserAvatar);
            }
        }


        public NavigationCommandViewModel CurrentNavigation
        {
            get { return _currentNavigation; }
            // The value must not be null, since it is dereferenced at once. Every assignment,
            // including the same item again, clears the previous item's IsSelected, selects the
            // new one and copies its box type into CurrentBoxType.
            set
            {
                if (_currentNavigation != null)
                {
                    _currentNavigation.IsSelected = false;
                }
                _currentNavigation = value;
                _currentNavigation.IsSelected = true;
                CurrentBoxType = _currentNavigation.Box.BoxType;
                
                // The tag reset is queued at Background priority on the current thread's
                // dispatcher, so it runs after the work already queued there rather than inside
                // this setter.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => {
                    CurrentSelTags = new ObservableCollection<string>();
                    CurrentSelTags.Add(ResourceHandler.GetMessage("All"));
                }), DispatcherPriority.Background);
            }
        }

        public bool IsResetingTaskEmail
        {
            get { return _isResetingTaskEmail; }
            set
            {
                if (_isResetingTaskEmail != value)
                {
                    _isResetingTaskEmail = value;
                    this.RaisePropertyChanged(() => this.IsResetingTaskEmail);
                }
            }
        }

      
        /// <summary>
        /// Created on first read and kept for later reads; there is no setter. GuideVM below works
        /// the same way.
        /// </summary>
        public ReminderSchedulerVM ReminderSchedulerVM
        {
            get {
                if (_reminderSchedulerVM == null)
                {
                    _reminderSchedulerVM=new ReminderSchedulerVM();                    
                }
                return _reminderSchedulerVM; }           
        }

        public GuideViewModel GuideVM
        {
            get {
                if (_guideVM == null)
                {
                    _guideVM = new GuideViewModel();
                }
                return _guideVM; 
            }
        }

        /// <summary>
        /// InitTasksCollection reads the backing field _currentBoxType to choose the source list,
        /// comparer and per-box rules.
        /// </summary>
        public Pelrovel.DataAccess.Common.BoxTypes CurrentBoxType
        {
            get { 
                return _currentBoxType; }
            set {
                if (_currentBoxType != value)
                {
                    _currentBoxType = value;
                    this.RaisePropertyChanged(() => this.CurrentBoxType);
                }
            }
        }

        /// <summary>
        /// A non-blank SearchString takes precedence over every box. Otherwise the resource named
        /// after the box is looked up in the application resources. The as cast gives null if that
        /// resource is not a string, and box types not listed leave EmptyBoxString as it was.
        /// </summary>
        private void SetEmptyBoxTips()
        {
            if(!string.IsNullOrWhiteSpace(SearchString))
            {
                EmptyBoxString=App.Current.FindResource("SearchEmptyTips") as string;
                return;
            }

            if(CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Inbox))
            {
                EmptyBoxString = App.Current.FindResource("InboxEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Today))
            {
                EmptyBoxString = App.Current.FindResource("TodayEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Tomorrow))
            {
                EmptyBoxString = App.Current.FindResource("TomorrowEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Next))
            {
                EmptyBoxString = App.Current.FindResource("NextEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Scheduled))
            {
                EmptyBoxString = App.Current.FindResource("ScheduledEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Someday))
            {
                EmptyBoxString = App.Current.FindResource("SomedayEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Waiting))
            {
                EmptyBoxString = App.Current.FindResource("WaitingEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Completed))
            {
                EmptyBoxString = App.Current.FindResource("CompletedEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Trash))
            {
                EmptyBoxString = App.Current.FindResource("TrashEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Project))
            {
                EmptyBoxString = App.Current.FindResource("ProjectEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Context))
            {
                EmptyBoxString = App.Current.FindResource("ContextEmptyTips") as string;
            }
            else if (CurrentBoxType.Equals(DataAccess.Common.BoxTypes.Filter))
            {
                EmptyBoxString = App.Current.FindResource("FilterEmptyTips") as string;
            }
           
        }

        /// <summary>
        /// A mixed list of DataAccess.Task rows and TaskGroupItem headers. InitTasksCollection
        /// clears and refills the same instance, so this setter fires only when the whole
        /// collection is swapped.
        /// </summary>
        public ObservableCollection<Object> Tasks
        {
            get { return _tasks; }
            set
            {
                if (_tasks != value)
                {
                    _tasks = value;
                    this.RaisePropertyChanged(() => this.Tasks);
                }
            }
        }

        /// <summary>
        /// Built by CreateAddTaskCommand on the first read and then returned from the cached field.
        /// </summary>
        public ICommand AddTaskCommand
        {
            get
            {
                if (_addTaskCommand == null)
                {
                    CreateAddTaskCommand();
                }
                return _addTaskCommand;
            }
        }

        /// <summary>
        /// Parses one line of quick-add text into a new task, reading each space-separated token by
        /// its first character. # sets the project name, @ the context name, &amp; adds a tag, !
        /// the priority and ^ the start; any other token joins the title. Buy milk #Home
        /// &amp;errand gives title Buy milk, project Home and the tag errand. A repeated project or
        /// context marker overwrites the earlier value, while tags accumulate.
        /// </summary>
        private void CreateAddTaskCommand()
        {
            _addTaskCommand = new RelayCommand<string>((result) =>
            {
                //Title项目@上下文&标签!优先级^start_at
                string marker_projectName = "#";
                string marker_contextName = "@";
                string marker_tag = "&";
                string marker_priority = "!";
                string marker_start_at = "^";
                // Repeated spaces produce empty tokens, which the loop skips; a date or name
                // containing a space is split across tokens.
                List<string> strs = result.Split(' ').ToList();
                Pelrovel.DataAccess.Task t = new Pelrovel.DataAccess.Task();
                for (int i = 0; i < strs.Count; i++)
                {
                    string str = strs[i];
                    if(string.IsNullOrWhiteSpace(str))
                        continue;
                    if (str.StartsWith(marker_projectName))
                    {
                        // A bare marker with nothing after it sets an empty name, since
                        // Substring(1) of a one-character token is empty.
                        string name = str.Substring(1);
                        t.ProjectName = name;
                    }
                    else if(str.StartsWith(marker_contextName))
                    {
                        string name = str.Substring(1);
                        t.ContextName = name;
                    }
                    else if (str.StartsWith(marker_tag))
                    {
                        // At most five distinct tags are kept; later or repeated tag tokens are
                        // ignored.
                        if (t.TagList == null)
                        {
                            t.TagList = new List<string>();
                        }
                        string tag = str.Substring(1);
                        if (t.TagList.Count < 5 && !t.TagList.Contains(tag))
                        {
                            t.TagList.Add(tag);
                        }
                    }
                    else if (str.StartsWith(marker_priority))
                    {
                        // The text after the marker must equal the localized message for a
                        // PriorityEnum name. None, Low, Medium and High map to 0 through 3, and
                        // anything else leaves Priority unchanged.
                        string priority = str.Substring(1);
                        if (priority == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.None)))
                        {
                            t.Priority = 0;
                        }
                        else if (priority == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.Low)))
                        {
                            t.Priority = 1;
                        }
                        else if (priority == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.Medium)))
                        {
                            t.Priority = 2;
                        }
                        else if (priority == App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.High)))
                        {
                            t.Priority = 3;
                        }
                    }
                    else if (str.StartsWith(marker_start_at))
                    {
                        string when = str.Substring(1);
                        DateTime flag = new DateTime();
                        // Text that parses as a date under DateTime.TryParse sets StartAt in
                        // milliseconds and puts the task in Scheduled.
                        if (DateTime.TryParse(when, out flag))
                        {
                            t.StartAt = DateUtils.TotalMilliseconds(flag);
                            t.BoxType = DataAccess.Common.BoxTypes.Scheduled;
                        }
                        else
                        {
                            // Otherwise the text is compared, ignoring case, with the localized
                            // names of Today, Next, Tomorrow, Someday and Waiting; no match leaves
                            // BoxType unchanged.
                            string lowerCase = str.Substring(1).ToLower();
                            if(App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Today)).ToLower()==lowerCase)
                            {
                                t.BoxType = BoxTypes.Today;
                            }
                            else if(App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Next)).ToLower()==lowerCase)
                            {
                                t.BoxType = BoxTypes.Next;
                            }
                            else if(App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Tomorrow)).ToLower()==lowerCase)
                            {
                                t.BoxType = BoxTypes.Tomorrow;
                            }
                            else if(App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Someday)).ToLower()==lowerCase)
                            {
                                t.BoxType = BoxTypes.Someday;
                            }
                            else if(App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Waiting)).ToLower()==lowerCase)
                            {
                                t.BoxType = BoxTypes.Waiting;
                            }
                        }
                    }
                    else
                    {
                        // Title words are joined with one space in their original order, even when
                        // marker tokens sit between them.
                        t.Title = string.IsNullOrEmpty(t.Title) ? str : t.Title + string.Format(" {0}", str);
                    }
                }

                //如果有project属性，则预处理box属性
                if (!string.IsNullOrWhiteSpace(t.ProjectName))
                {
                    //项目被指定为inbox也归为next
                    if (t.BoxType == DataAccess.Common.BoxTypes.Inbox
                        || t.BoxType == DataAccess.Common.BoxTypes.Waiting)
                    {
                        // A task given a project moves from Inbox or Waiting to Next, including
                        // Waiting chosen with ^; other box types are kept.
                        t.BoxType = DataAccess.Common.BoxTypes.Next;
                    }
                }

                //过滤，防止在add中直接增加task
                if (!string.IsNullOrWhiteSpace(t.Title))
                {
                    // Only a task with a title is created; input made only of markers produces
                    // nothing. The task gets a new Guid, its box type passes through
                    // NewTaskViewModel.HandleBoxType and its DataType becomes task. It is then
                    // sent through the default Messenger to whichever recipients registered for
                    // Task messages.
                    t.Id = Guid.NewGuid();
                    NewTaskViewModel.HandleBoxType(t);
                    t.DataType = "task";
                    Messenger.Default.Send(t);
                }
            });
        }

        /// <summary>
        /// Plain auto-properties with no change notification, so a binding sees a new value only if
        /// it reads again.
        /// </summary>
        public CommentCollection Comments
        {
            get;
            set;
        }

        public System.Windows.Data.ListCollectionView TasksView
        {
            get;
            set;
        }

        public ICommand ShowCommand
        {
            get
            {
                if (_showCommand == null)
                {
                    CreateShowComand();
                }
                return _showCommand;
            }
        }

        public ICommand GroupContentsCommand
        {
            get
            {
                if(_groupTasksCommand==null)
                {
                    // Closes the group popup, stores the chosen key and clears the collapsed group
                    // names so no group keeps a collapsed state from the old grouping. It then
                    // rebuilds the list.
                    _groupTasksCommand = new RelayCommand<string>((param) =>
                        {
                            IsGroupPop = false;
                            CurrentGroupBy = param;
                            _packupGroupList.Clear();
                            InitTasksCollection();
                            // The grouping key is mapped to the field name that is stored. The
                            // ungrouped key and any key not listed map to null, which is stored as
                            // well.
                            string groupByStr = null;
                            if(GROUPSTRING_CONTEXT.Equals(param))
                            {
                                groupByStr="context";
                            }
                            else if(GROUPSTRING_PROJECT.Equals(param))
                            {
                                groupByStr="project";
                            }
                            else if (GROUPSTRING_STARTTIME.Equals(param))
                            {
                                groupByStr = "start_at";
                            }
                            else if (GROUPSTRING_DEADLINE.Equals(param))
                            {
                                groupByStr = "end_at";
                            }
                            else if (GROUPSTRING_PRIORITY.Equals(param))
                            {
                                groupByStr = "priority";
                            }
                            else if (GROUPSTRING_CONTACT.Equals(param))
                            {
                                groupByStr = "contact";
                            }
                            else if (GROUPSTRING_COMPLETION.Equals(param))
                            {
                                groupByStr = "completed_at";
                            }
                            else if (GROUPSTRING_STATUS.Equals(param))
                            {
                                groupByStr = "status";
                            }
                            else if (GROUPSTRING_BOX.Equals(param))
                            {
                                groupByStr = "box";
                            }
                            // The in-memory navigation box and the stored box get the same value.
                            CurrentNavigation.Box.GroupBy = groupByStr;
                            Pelrovel.Business.Service.UpdateBoxGroupBy(_currentNavigation.Box.UUID,groupByStr);
                        });
                }
                return _groupTasksCommand;
            }
        }

        public ICommand DoubleClickTaskComamnd
        {
            get
            {
                // This and the complete and delete commands below are built by their Create
                // methods on first read and cached in their backing fields.
                if (_doubleClickTaskCommand == null)
                {
                    CreateDoubleClickTaskCommand();
                }
                return _doubleClickTaskCommand;
            }
        }

        public ICommand CompleteTaskCommand
        {
            get
            {
                if (_completeTaskCommand == null)
                {
                    CreateCompleteTaskCommand();
                }
                return _completeTaskCommand;
            }
        }

        public ICommand DeleteTaskCommand
        {
            get
            {
                if (_deleteTaskCommand == null)
                {
                    CreateDeleteTaskCommand();
                }
                return _deleteTaskCommand;
            }
        }

        public ICommand DeleteTaskListCommand
        {
            get
            {
                if (_deleteTaskListCommand == null)
                {
                    // Moves every task in the list to the trash. Each one gets TrashedAt set to
                    // now and is deselected. A completed task has CompletedAt reset and leaves the
                    // completed cache, any other leaves the live cache, and each then joins the
                    // trash cache.
                    _deleteTaskListCommand = new RelayCommand<List<Pelrovel.DataAccess.Task>>((list) =>
                    {
                        List<Pelrovel.DataAccess.Task> toDeleteTasks = new List<Pelrovel.DataAccess.Task>();
                        foreach (Pelrovel.DataAccess.Task t in list)
                        {
                            t.TrashedAt = DateUtils.Now();
                            t.IsSelected = false;
                            if (t.CompletedAt != 0)
                            {
                                t.CompletedAt = 0;
                                _completedTaskList.Remove(t);
                            }
                            else
                            {
                                _taskList.Remove(t);
                            }

                            if (!string.IsNullOrWhiteSpace(t.RepeatMode))
                            {
                                // For a repeating task, the first live task with the same title
                                // that starts after the end of today is also marked deleted and
                                // dropped from the live cache. It is passed to the same service
                                // call, but it is not added to the trash cache.
                                Pelrovel.DataAccess.Task move = _taskList.FirstOrDefault(p => p.Title == t.Title && p.StartAt > DateUtils.TotalMilliseconds(DateUtils.EndOfToday()));
                                if (move != null)
                                {
                                    move.DeletedAt = DateUtils.Now();
                                    move.CompletedAt = 0;
                                    _taskList.Remove(move);
                                    toDeleteTasks.Add(move);
                                }
                            }

                            toDeleteTasks.Add(t);
                            _trashTaskList.Add(t);                            
                            // Closing the comments pane through the property triggers a rebuild of
                            // its own before the explicit one below.
                            if (IsCommentsOpen)
                            {
                                IsCommentsOpen = false;
                            }                            
                            // The list is rebuilt and the counts reset after each task, not once
                            // at the end of the loop.
                            InitTasksCollection();
                            ResetCount();                         
                        }
                        // The service calls run after the loop through the delegate's BeginInvoke
                        // on a thread-pool thread, so the screen updates before storage. TrashTask
                        // is called once per collected task, including those removed by the repeat
                        // rule.
                        new Action(() =>
                        {
                            toDeleteTasks.ForEach(h => Pelrovel.Business.Service.TrashTask(h.Id));
                        }).BeginInvoke(null, null);
                       
                    });
                }
                return _deleteTaskListCommand;
            }
        }

        public ICommand TranshTaskByBottomBarICommand
        {
            get
            {
                if (_transhTaskByBottomBarICommand == null)
                {
                    // Trashes whatever the bottom bar refers to in the open view. In inbox
                    // processing it trashes the current task and sends a BottomBarMessage with
                    // param transh. In task detail it trashes the task, moves back to the parent
                    // view and refreshes it; other views only get the daily plan refresh message,
                    // which is always sent.
                    _transhTaskByBottomBarICommand = new RelayCommand(() =>
                    {
                        if (OpenedView is InboxProcessViewModel)
                        {
                            InboxProcessViewModel inboxProcess = OpenedView as InboxProcessViewModel;
                            DeleteTaskCommand.Execute(inboxProcess.CurrentTask);
                            Messenger.Default.Send<BottomBarMessage>(new BottomBarMessage { param = "transh" });
                        }
                        else if (OpenedView is TaskDetailViewViewModel)
                        {
                            TaskDetailViewViewModel taskDetailVM = OpenedView as TaskDetailViewViewModel;
                            DeleteTaskCommand.Execute(taskDetailVM.CurrentTask);
                            OpenedView = OpenedView.Parent;
                            OpenedView.RefreshView();
                        }
                        Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());                       
                    });
                }
                return _transhTaskByBottomBarICommand;
            }
        }

        public ICommand TranshTaskCommand
        {
            get
            {
                if (_transhTaskCommand == null)
                {
                    _transhTaskCommand = new RelayCommand<object>((obj) =>
                                                                     {
                                                                         // Only a DataAccess.Task parameter is handled;
                                                                         // anything else returns at once. An entry with
                                                                         // DataType task is trashed by the open view, and any
                                                                         // other entry is handled as a project.
                                                                         Pelrovel.DataAccess.Task t = obj as Pelrovel.DataAccess.Task;
                                                                         if (t == null)
                                                                         {
                                                                             return;
                                                                         }
                                                                         //普通任务移入回收站，项目先校验相关任务，不为空提交关联菜单选项
                                                                         if (t.DataType == "task")
                                                                         {
                                                                             OpenedView.TranshTask(t);
                                                                             Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());
                                                                         }
                                                                         else
                                                                         {
                                                                             //相关任务为空，直接删除
                                                                             if (!_taskList.Any(task => task.ProjectId == t.UUID&&task.UUID!=t.UUID))
                                                                             {
                                                                                 Business.Service.TrashProject(t.UUID);
                                                                                 Business.Service.ModifyTaskByTrashProject(t.UUID);
                                                                                 Business.Service.GetProjectByUUID(t.UUID);
                                                                                 NavigationViewModel.LoadBoxData();
                                                                                 Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());                                             
                                                                                 OpenedView.RefreshWithRemb();            
                                                                                 return;
                                                                             }
                                                                             // When live tasks still belong to the project, a
                                                                             // ProjectDeleteWarningView is sent through the
                                                                             // Messenger. Its HandlerNavigation callback performs
                                                                             // the same refresh as the direct path once it fires.
                                                                             Pelrovel.DataAccess.Task project = Business.Service.GetProjectByUUID(t.UUID);
                                                                             ProjectDeleteWarningView pdw = new ProjectDeleteWarningView(project);
                                                                             pdw.HandlerNavigation += new NavigationViewModel.ProjectEveneHandler((o, e) =>
                                                                            {
                                                                                NavigationViewModel.LoadBoxData();
                                                                                Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());                                                                
                                                                                OpenedView.RefreshWithRemb();
                                                                            });
                                                                             Messenger.Default.Send<ProjectDeleteWarningView>(pdw);
                                                                         }
                                                                     });
                }
                return _transhTaskCommand;
            }
        }

        

        public ICommand UnTranshTaskCommand
        {
            get
            {
                if (_unTranshTaskCommand == null)
                {
                    _unTranshTaskCommand = new RelayCommand<Pelrovel.DataAccess.Task>((t) =>
                        {
                            // Restoring is left to the open view, which is refreshed right after.
                            OpenedView.UnTranshTask(t);
                            OpenedView.RefreshView();
                        });
                }
                return _unTranshTaskCommand;
            }
        }

        public ICommand GotoNextCommand
        {
            get
            {
                if (_gotoNextCommand == null)
                {
                    // Each execution runs NotifyOpenedViewChanged directly.
                    _gotoNextCommand = new RelayCommand(NotifyOpenedViewChanged);
                }
                return _gotoNextCommand;
            }
        }

        public ICommand NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    // Built by CreateNavigationCommand on first read and then returned from the
                    // cached field.
                    CreateNavigationCommand();
                }
                return _navigationCommand;
            }
        }
    }
}
