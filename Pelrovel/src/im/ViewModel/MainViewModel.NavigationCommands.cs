/*
 * Supplies the main window's navigation and action commands, the grouping options per task box,
 * startup wiring, back-navigation and search dispatch for the main view model. Most commands are
 * built on first access and cached in a backing field; several goal and context commands are built
 * anew on every get. Actions change tasks and goals through PelrovelCache or Service, refresh the
 * open view and the navigation data, and broadcast through Messenger.Default so other views can
 * react. The constructor sets up in a fixed order: messenger, group-by table, contents, workers
 * and timer, collections, cache, then opening Today and starting the background fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.Windows.Data;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Pelrovel.DataAccess;
using Pelrovel.Business;
using Pelrovel.im.View;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using Pelrovel.im.Application.ViewModel;
using Pelrovel.im.Model;
using Pelrovel.im.Messages;
using Pelrovel.im.Application.Messages;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.ViewModel.Setting;

namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        #region properties

        /// <summary>
        /// Group-by choices offered when the Inbox box is open; the constructor maps each box type
        /// to one of these lists.
        /// </summary>
        readonly List<GroupByTypes> GROUPBYS_INBOX = new List<GroupByTypes>
        {
             GroupByTypes.Null,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.EndAt
        };
     
        /// <summary>
        /// Today's choices start with StartAt, unlike the Inbox list.
        /// </summary>
        readonly List<GroupByTypes> GROUPBYS_TODAY = new List<GroupByTypes>
        {
              GroupByTypes.StartAt,GroupByTypes.EndAt,GroupByTypes.Context,
              GroupByTypes.Project,GroupByTypes.Priority

        };
        readonly List<GroupByTypes> GROUPBYS_NEXT = new List<GroupByTypes>
        {
            GroupByTypes.Project,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.EndAt
        };
        readonly List<GroupByTypes> GROUPBYS_TOMORROW = new List<GroupByTypes>
        {
            GroupByTypes.Null,GroupByTypes.Project,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.EndAt
        };
        readonly List<GroupByTypes> GROUPBYS_SCHEDULE = new List<GroupByTypes>
        {
            GroupByTypes.Project,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.StartAt,GroupByTypes.EndAt
        };
        readonly List<GroupByTypes> GROUPBYS_SOMEDAY = new List<GroupByTypes>
        {
            GroupByTypes.Null,GroupByTypes.Project,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.EndAt
        };
        /// <summary>
        /// The Waiting box is the only one here whose list includes Contacts.
        /// </summary>
        readonly List<GroupByTypes> GROUPBYS_WAITING = new List<GroupByTypes>
        {
            GroupByTypes.Contacts,GroupByTypes.Project,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.EndAt
        };
        /// <summary>
        /// The Completed box's list leads with CompletedAt.
        /// </summary>
        readonly List<GroupByTypes> GROUPBYS_COMPLETE = new List<GroupByTypes>
        {
            GroupByTypes.CompletedAt,GroupByTypes.Project,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.StartAt,GroupByTypes.EndAt
        };
        readonly List<GroupByTypes> GROUPBYS_TRASH = new List<GroupByTypes>
        {
            GroupByTypes.Null,GroupByTypes.Project,GroupByTypes.Context,GroupByTypes.Priority,GroupByTypes.StartAt,GroupByTypes.EndAt
        };
        /// <summary>
        /// The Projects list offers only Status and EndAt.
        /// </summary>
        readonly List<GroupByTypes> GROUPBYS_PROJECTS = new List<GroupByTypes>
        {
            GroupByTypes.Status,GroupByTypes.EndAt
        };
        readonly List<GroupByTypes> GROUPBYS_FILTER = new List<GroupByTypes>
        {
            GroupByTypes.Null,GroupByTypes.Context,GroupByTypes.Project,GroupByTypes.Priority,GroupByTypes.StartAt,GroupByTypes.EndAt
        };
        readonly List<GroupByTypes> GROUPBYS_CALENDAR = new List<GroupByTypes>
        {
            GroupByTypes.Null,GroupByTypes.EndAt,GroupByTypes.Context,GroupByTypes.Project,GroupByTypes.Priority
        };

        /// <summary>
        /// Resource keys for day-of-week group titles, ordered Sunday first, so index 0 is Sunday,
        /// matching System.DayOfWeek numbering (DayOfWeek.Wednesday is 3, giving
        /// "GroupTitleWednesday").
        /// </summary>
        string[] GroupTitleDayKeys =
            {
               "GroupTitleSunday",
               "GroupTitleMonday",
               "GroupTitleTuesday",
               "GroupTitleWednesday",
               "GroupTitleThursday",
               "GroupTitleFriday",
               "GroupTitleSaturday"
            };
        /// <summary>
        /// Resource keys for month group titles, January at index 0; a 1-based DateTime.Month must
        /// be reduced by one, so March (3) reads index 2.
        /// </summary>
        string[] GroupTitleMonthKeys = 
            {
                "GroupTitleJanuary",
                "GroupTitleFebruary",
                "GroupTitleMarch",
                "GroupTitleApril",
                "GroupTitleMay",
                "GroupTitleJune" ,
                "GroupTitleJuly",
                "GroupTitleAugust",
                "GroupTitleSeptember",
                "GroupTitleOctober",
                "GroupTitleNovember",
                "GroupTitleDecember",
            };
        private List<TaskGroupItem> _packupGroupList = new List<TaskGroupItem>();
        private bool isFirst = true;
        private int _msgCount = 10;

        /// <summary>
        /// Background worker for refreshing the task view; it can report progress and accept
        /// cancellation requests.
        /// </summary>
        private BackgroundWorker _refreshTaskViewWorker = new BackgroundWorker()
        {
            WorkerReportsProgress = true,
            WorkerSupportsCancellation = true
        };
        private List<Task> tempTaskList = new List<Task>();
        private List<Task> currentBoxAllTaskList = new List<Task>();
        private List<object> sortedTasks = new List<object>();
        protected string taskConditions = "";
        protected string searchMode = "";

        /// <summary>
        /// Built once on first access; opens the Goal box for the parameter's UUID, passing the
        /// currently open view, so it expects a non-null Goal.
        /// </summary>
        public ICommand ShowGoalDetailViewCommand
        {
            get
            {
                if (_showGoalDetailViewCommand == null)
                    _showGoalDetailViewCommand = new RelayCommand<Goal>(
                        goal =>
                        {
                            OpenGoal(BoxTypes.Goal, this.OpenedView, goal.UUID);
                        });
                return _showGoalDetailViewCommand;
            }
        }
        /// <summary>
        /// Same lazy pattern as the goal command, but opens the Context box for the given
        /// TContext's UUID.
        /// </summary>
        public ICommand ShowContextDetailCommand
        {
            get
            {
                if (_showContextDetailCommand == null)
                    _showContextDetailCommand = new RelayCommand<TContext>(
                        context =>
                        {
                            OpenContext(BoxTypes.Context, this.OpenedView, context.UUID);
                        });
                return _showContextDetailCommand;
            }
        } 
        /// <summary>
        /// Switches the open view to the shared InboxViewModel.Instance rather than creating a new
        /// inbox view.
        /// </summary>
        public ICommand GotoInboxView
        {
            get
            {
                if (_gotoInboxView == null)
                    _gotoInboxView = new RelayCommand(
                        () =>
                        {
                            OpenedView = InboxViewModel.Instance;
                        });
                return _gotoInboxView;
            }
        }        
        /// <summary>
        /// Reuses the routed-event handler for fetching, supplying this view model as sender and a
        /// fresh empty RoutedEventArgs.
        /// </summary>
        public ICommand ManualFetchDataFromServiceCommand
        {
            get
            {
                if (_manualFetchDataFromServiceCommand == null)
                    _manualFetchDataFromServiceCommand = new RelayCommand(
                        () =>
                        {
                            FetchDataFromServer(this, new RoutedEventArgs());
                        });
                return _manualFetchDataFromServiceCommand;
            }
        }

        public ObservableCollection<string> Tags
        {
            get;
            set;
        }
        public ObservableCollection<string> Groups
        {
            get;
            set;
        }
        /// <summary>
        /// The command is built by CreateCompleteSubtaskCommand, which assigns
        /// _completeSubtaskCommand; the null check keeps it from being rebuilt.
        /// </summary>
        public ICommand CompleteSubtaskCommand
        {
            get
            {
                if (_completeSubtaskCommand == null)
                    CreateCompleteSubtaskCommand();
                return _completeSubtaskCommand;
            }
        }
        /// <summary>
        /// Marks the task as a "now" task, stores it through PelrovelCache, then refreshes the open
        /// view with RefreshWithRemb.
        /// </summary>
        public ICommand PelrovelNowCommand
        {
            get
            {
                if (_pelrovelNowCommand == null)
                    _pelrovelNowCommand = new RelayCommand<Task>(
                        t =>
                        {
                            t.Now = true;
                            PelrovelCache.UpdateTask(t);
                            OpenedView.RefreshWithRemb();
                        });
                return _pelrovelNowCommand;
            }
        }
        /// <summary>
        /// Mirror of PelrovelNowCommand that clears the flag; unlike that command it also
        /// broadcasts RefreshDailyPlanView so the daily plan drops the task.
        /// </summary>
        public ICommand NotNowCommand
        {
            get
            {
                if (_notNowCommand == null)
                    _notNowCommand = new RelayCommand<Task>(
                        t =>
                        {
                            t.Now = false;
                            PelrovelCache.UpdateTask(t);
                            OpenedView.RefreshWithRemb();
                            Messenger.Default.Send<RefreshDailyPlanView>(new RefreshDailyPlanView());
                        });
                return _notNowCommand;
            }
        }


        public ICommand OpenAdvancedSearchCommand
        {
            get
            {
                if (_openAdvancedSearchCommand == null)
                    CreateOpenAdvancedSearchCommand();
                return _openAdvancedSearchCommand;
            }
        }
        public ICommand ClearSearchContentCommand
        {
            get
            {
                if (_clearSearchContentCommand == null)
                    CreateClearSearchContentCommand();
                return _clearSearchContentCommand;
            }
        }
        /// <summary>
        /// Lazily created by CreateSearchTaskCommand, which expects a three-string parameter list.
        /// </summary>
        public ICommand SearchTaskCommand
        {
            get
            {
                if (_searchTaskCommand == null)
                    CreateSearchTaskCommand();
                return _searchTaskCommand;
            }
        }
        /// <summary>
        /// Acts only while a NextBoxViewModel is open; in any other view it does nothing.
        /// </summary>
        public ICommand OneCommand
        {
            get
            {
                if (_oneCommand == null)
                    _oneCommand = new RelayCommand(
                        () =>
                        {
                            if (this.OpenedView is NextBoxViewModel)
                            {
                                NextBoxViewModel model = this.OpenedView as NextBoxViewModel;
                                model.ShowOneTask();
                            }
                        });
                return _oneCommand;
            }
        }
        /// <summary>
        /// Counterpart of OneCommand, asking the Next box to show all tasks; likewise a no-op in
        /// other views.
        /// </summary>
        public ICommand AllCommand
        {
            get
            {
                if (_allCommand == null)
                    _allCommand = new RelayCommand(
                        () =>
                        {
                            if (this.OpenedView is NextBoxViewModel)
                            {
                                NextBoxViewModel model = this.OpenedView as NextBoxViewModel;
                                model.ShowAllTasks();
                            }
                        });
                return _allCommand;
            }
        }
        /// <summary>
        /// Delegates to GoBackToParent, which does nothing when the open view has no parent.
        /// </summary>
        public ICommand GoToParentCommand
        {
            get
            {
                if (_goToParentCommand == null)
                    _goToParentCommand = new RelayCommand(
                        () =>
                        {
                            GoBackToParent();
                        });
                return _goToParentCommand;
            }
        }
        public ICommand CompleteGoalCommand
        {
            get
            {
                return new RelayCommand<Goal>(goal =>
                                                  {
                                                  });
            }
        }
        #endregion
        #region constructors
        /// <summary>
        /// The design-mode check returns before any messaging, data or worker setup, so the
        /// designer builds an empty instance.
        /// </summary>
        public MainViewModel()
        {
            if (base.IsInDesignMode)
                return;
            Console.WriteLine("MainViewModel");
            InitMessenger();

            // Each box type is added once; Dictionary.Add throws ArgumentException on a duplicate
            // key, so adding a box type twice would fail the constructor.
            _box2GroupbyListDic = new Dictionary<BoxTypes, List<GroupByTypes>>();
            _box2GroupbyListDic.Add(BoxTypes.Inbox, GROUPBYS_INBOX);
            _box2GroupbyListDic.Add(BoxTypes.Completed, GROUPBYS_COMPLETE);
            _box2GroupbyListDic.Add(BoxTypes.Context, GROUPBYS_CONTEXT);
            _box2GroupbyListDic.Add(BoxTypes.Filter, GROUPBYS_FILTER);
            _box2GroupbyListDic.Add(BoxTypes.Next, GROUPBYS_NEXT);
            _box2GroupbyListDic.Add(BoxTypes.Project, GROUPBYS_PROJECT);
            _box2GroupbyListDic.Add(BoxTypes.Scheduled, GROUPBYS_SCHEDULE);
            _box2GroupbyListDic.Add(BoxTypes.Someday, GROUPBYS_SOMEDAY);
            _box2GroupbyListDic.Add(BoxTypes.Today, GROUPBYS_TODAY);
            _box2GroupbyListDic.Add(BoxTypes.Tomorrow, GROUPBYS_TOMORROW);
            _box2GroupbyListDic.Add(BoxTypes.Trash, GROUPBYS_TRASH);
            _box2GroupbyListDic.Add(BoxTypes.Waiting, GROUPBYS_WAITING);
            InitContents();
            InitWorkers();
            InitTimer();
            Groups = new ObservableCollection<string>();
            Tags = new ObservableCollection<string>();
            Comments = new CommentCollection();
            // GetDefaultView returns the shared default view of Tasks; the "as" cast leaves
            // TasksView null if that view is not a ListCollectionView.
            TasksView = CollectionViewSource.GetDefaultView(Tasks) as ListCollectionView;
            CurrentNavigation = NavigationViewModel.NavigateToToday;
            // The cache is initialized and the daily reminder time reset before the Today box is
            // opened below.
            PelrovelCache.Init();
            PelrovelCache.ResetDailyRemiderTime();
            Open(BoxTypes.Today,null,null);
            InitGroups();
            IsProjectOpen = false;
            IsOpen = true;
            _searchString = string.Empty;
            // Starts the server fetch on a background thread with argument false; RunWorkerAsync
            // throws InvalidOperationException if this worker is already busy.
            _fetchDataFromServerWorker.RunWorkerAsync(false);
            Console.WriteLine("End MainViewModel");
        }
        #endregion

        /// <summary>
        /// Goes back one level. A project or goal whose parent is a DefaultMainViewModelBase gets a
        /// list view as parent first: for a goal, a non-empty trash time picks the Trash box, else
        /// a non-empty completion time picks Completed, else All Goals. Then the view moves to that
        /// parent, or stays put if the parent is still a DefaultMainViewModelBase, and groups, tags
        /// and IsBackable are reloaded.
        /// </summary>
        private void GoBackToParent()
        {
            if (OpenedView.Parent != null)
            {
                if (OpenedView is ProjectViewModel && OpenedView.Parent is DefaultMainViewModelBase)
                    OpenedView.Parent = AllProjectsViewModel.CreateInstance();
                if (OpenedView is GoalDetailViewModel && OpenedView.Parent is DefaultMainViewModelBase)
                {
                    // Trash time is checked before completion time, so a goal carrying both
                    // strings returns to the Trash box.
                    if (!string.IsNullOrEmpty((OpenedView as GoalDetailViewModel).CurrentGoal.TranshTimeStringForDetail))
                        OpenedView.Parent = TrashBoxViewModel.CreateInstance();
                    else if (!string.IsNullOrEmpty((OpenedView as GoalDetailViewModel).CurrentGoal.CompleteTimeStringforDetail))
                        OpenedView.Parent = CompletedBoxViewModel.CreateInstance();
                    else
                        OpenedView.Parent = AllGoalViewModel.CreateInstance();
                }
                if (OpenedView.Parent is DefaultMainViewModelBase)
                {
                    // Assigning the view to itself keeps the current view but still goes through
                    // the OpenedView setter.
                    OpenedView = OpenedView;
                }
                else
                {
                    OpenedView = OpenedView.Parent;
                }
                OpenedView.RefreshView();
                ReloadGroups();
                ReloadTags(false);
                // IsBackable is raised last, after the open view may have changed.
                RaisePropertyChanged(() => IsBackable);
            }
        }

        /// <summary>
        /// Expects [search string, search mode, priority search mode]; anything but exactly three
        /// items is ignored, which also covers the null and empty checks.
        /// </summary>
        private void CreateSearchTaskCommand()
        {
            _searchTaskCommand = new RelayCommand<List<string>>(
                paraList =>
                {
                    if (paraList == null || paraList.Count == 0 || paraList.Count != 3) return;

                    // The Search box is opened, with the current view passed in, only when not
                    // already open; the message is sent after that either way.
                    if (!(this.OpenedView is SearchViewModel))
                    {
                        Open(BoxTypes.Search, OpenedView, null);
                    }
                    Messenger.Default.Send<TopSearchBoxMessage>(new TopSearchBoxMessage { SearchString = paraList[0], SearchMode = paraList[1], PriSearchMode = paraList[2] });
                });
        }

        /// <summary>
        /// Sends this MainViewModel itself as the message, so only recipients registered for the
        /// MainViewModel type receive it.
        /// </summary>
        private void CreateOpenAdvancedSearchCommand()
        {
            _openAdvancedSearchCommand = new RelayCommand(
                () =>
                {
                    Messenger.Default.Send<MainViewModel>(this);
                });
        }

        /// <summary>
        /// Clears the search box only while the Search view is open; the parameter must be non-null
        /// because ToString is called on it.
        /// </summary>
        private void CreateClearSearchContentCommand()
        {
            _clearSearchContentCommand = new RelayCommand<string>(
                para =>
                {
                    if (OpenedView is SearchViewModel)
                        Messenger.Default.Send<ClearSearchBoxMessage>(new ClearSearchBoxMessage { SearchMode = para.ToString() });
                });
        }

        public NavigationViewModel NavigationViewModel
        {
            get
            {
                if (_navigationViewModel == null)
                {
                    CreateNavigationViewModel();
                }
                return _navigationViewModel;
            }
        }

        /// <summary>
        /// Group-by for the open box.
        /// </summary>
        public string CurrentGroupBy
        {
            get
            {
                return _currentGroupBy;
            }
            set
            {
                // Unchanged values are normally ignored, but for Project, Context and Filter boxes
                // the change is always raised; switching between two projects both grouped by
                // "Status" still notifies listeners to regroup.
                if (_currentGroupBy != value || _currentBoxType == BoxTypes.Project || _currentBoxType == BoxTypes.Context || _currentBoxType == BoxTypes.Filter)
                {
                    _currentGroupBy = value;
                    RaisePropertyChanged(() => CurrentGroupBy);
                }
            }
        }

        public ObservableCollection<string> CurrentSelTags
        {
            get;
            set;
        }

        #region Setting viewmodels and commands

        /// <summary>
        /// Proxies the scheduler's daily plan flag; reads false while ReminderSchedulerVM is null,
        /// and writes are dropped without notification in that case.
        /// </summary>
        public bool IsDailyPlanRemind
        {
            get
            {
                if (this.ReminderSchedulerVM == null)
                { return false; }
                return ReminderSchedulerVM.IsDailyPlanRemind;
            }
            set
            {
                if (this.ReminderSchedulerVM != null)
                {
                    this.ReminderSchedulerVM.IsDailyPlanRemind = value;
                    this.RaisePropertyChanged("IsDailyPlanRemind");
                }
            }
        }
        /// <summary>
        /// Same proxy pattern for the daily review reminder flag.
        /// </summary>
        public bool IsDailyReviewRemind
        {
            get
            {
                if (this.ReminderSchedulerVM == null)
                { return false; }
                return ReminderSchedulerVM.IsDailyReviewRemind;
            }
            set
            {
                if (this.ReminderSchedulerVM != null)
                {
                    this.ReminderSchedulerVM.IsDailyReviewRemind = value;
                    this.RaisePropertyChanged("IsDailyReviewRemind");
                }
            }
        }
        /// <summary>
        /// Same proxy pattern for the weekend reminder flag.
        /// </summary>
        public bool IsWeekendRemind
        {
            get
            {
                if (this.ReminderSchedulerVM == null)
                { return false; }
                return ReminderSchedulerVM.IsWeekendRemind;
            }
            set
            {
                if (this.ReminderSchedulerVM != null)
                {
                    this.ReminderSchedulerVM.IsWeekendRemind = value;
                    this.RaisePropertyChanged("IsWeekendRemind");
                }
            }
        }

        #endregion

        #region Task operations

        public ICommand NewTaskCommand
        {
            get
            {
                if (_newTaskCommand == null)
                    CreateNewTaskCommand();
                return _newTaskCommand;
            }
        }
        public ICommand QuickNewTaskCommand
        {
            get
            {
                if (_quickNewTaskCommand == null)
                    CreateQuickNewTaskCommand();
                return _quickNewTaskCommand;
            }
        }
        #endregion




        #region 目标的处理

        /// <summary>
        /// Built anew on each get; sends an EditGoalMessage carrying the goal so a listener can
        /// open the editor.
        /// </summary>
        public ICommand EditGoalCommand
        {
            get
            {
                return new RelayCommand<Goal>(goal =>
                                                  {
                                                      Messenger.Default.Send<EditGoalMessage>(
                                                          new EditGoalMessage()
                                                              {
                                                                  goal = goal
                                                              });
                                                  });
            }
        }
        /// <summary>
        /// A goal is trashed directly only when _taskList holds no task linked to it by GoalId
        /// other than the entry whose UUID equals the goal's own. Otherwise a GoalDeleteWarningView
        /// is created and sent through the messenger, and the navigation and daily plan refresh
        /// runs only when its HandlerNavigation event fires. With two tasks whose GoalId is the
        /// goal's UUID, the warning path is taken.
        /// </summary>
        public ICommand TrashGoalCommand
        {
            get
            {
                return new RelayCommand<Goal>(goal =>
                                                  {
                                                      if (!_taskList.Any(task => task.GoalId == goal.UUID && task.UUID != goal.UUID))
                                                      {
                                                          // The goal is trashed first, then the tasks tied to
                                                          // it through the goal's UUID.
                                                          Service.TranshGoal(goal.UUID);
                                                          Service.TrashTaskByCompleteOrTrashGoal(goal.UUID);
                                                          Service.GetGoalByUUID(goal.UUID);
                                                          NavigationViewModel.LoadBoxData();
                                                          // The navigation counts, the daily plan and the open
                                                          // view are refreshed in that order after trashing.
                                                          Messenger.Default.Send(
                                                              new RefreshDailyPlanView() { });
                                                          OpenedView.RefreshWithRemb();
                                                      }
                                                      else
                                                      {
                                                          GoalDeleteWarningView gdw;
                                                          gdw = new GoalDeleteWarningView(goal);
                                                          gdw.HandlerNavigation += (object o, GoalEventArgs e) =>
                                                          {
                                                              NavigationViewModel.LoadBoxData();
                                                              Messenger.Default.Send(
                                                              new RefreshDailyPlanView() { });
                                                              OpenedView.RefreshWithRemb();
                                                          };
                                                          Messenger.Default.Send<GoalDeleteWarningView>(gdw);
                                                      }
                                                      // Runs in both branches, so the open view refreshes
                                                      // right away even while the warning is still
                                                      // pending.
                                                      OpenedView.RefreshView();
                                                  });
            }
        }

        /// <summary>
        /// Restores a trashed goal through the cache, then refreshes the open view and reloads goal
        /// navigation data.
        /// </summary>
        public ICommand UnTrashGoalCommand
        {
            get
            {
                return new RelayCommand<Goal>(goal =>
                {
                    PelrovelCache.UnTranshGoal(goal);
                    OpenedView.RefreshView();
                    NavigationViewModel.LoadGoalData();

                });
            }
        }
        #endregion

        #region 上下文的处理
        public ICommand EditContextCommand
        {
            get
            {
                return new RelayCommand<TContext>(context =>
                                                  {
                                                          
                                                  });
            }
        }

        public ICommand TrashContextCommand
        {
            get
            {
                return new RelayCommand<TContext>(context =>
                                                  {

                                                  });
            }
        }


        #endregion

        /// <summary>
        /// Trashes a mixed selection: the parameter is accepted as any IEnumerable, such as a list
        /// control's selected items, and a parameter that is not one is ignored. Tasks and goals
        /// are split out and anything else is skipped; each cache call runs only for a non-empty
        /// group, and goal navigation reloads only when goals were trashed. Two tasks and one goal
        /// give TrashedTasks(2 items) and TranshGoals(1 item).
        /// </summary>
        public ICommand TranshManyCommand
        {
            get
            {
                return new RelayCommand<object>(obj =>
                {
                    var lst = obj as IEnumerable;
                    if (lst != null)
                    {
                        List<Task> tasks = new List<Task>();
                        List<Goal> goals = new List<Goal>();
                        foreach (var item in lst)
                        {
                            if (item is Task)
                                tasks.Add((Task)item);
                            if (item is Goal)
                                goals.Add((Goal)item);
                        }
                        if(tasks.Count()>0)
                            PelrovelCache.TrashedTasks(tasks);
                        if (goals.Count() > 0)
                        {
                            PelrovelCache.TranshGoals(goals);
                            NavigationViewModel.LoadGoalData();
                        }
                        // The open view refreshes whenever the parameter was enumerable, even if
                        // nothing in it was a Task or Goal.
                        OpenedView.RefreshView();   
                    }                 
                });
            }
        }

        /// <summary>
        /// Toggles completion: Completed of 0 means open, so the goal is stamped with
        /// DateUtils.Now() and completed; any other value is reset to 0 and uncompleted. It is
        /// cached in _completeGoalCommand, while the CompleteGoalCommand property above builds its
        /// own separate command.
        /// </summary>
        public ICommand CompeteGoalCommand
        {
            get
            {
                if (_completeGoalCommand == null)
                    _completeGoalCommand = new RelayCommand<Goal>(
                        goal =>
                        {
                            if (goal.Completed == 0)
                            {
                                goal.Completed = DateUtils.Now();
                                PelrovelCache.CompleteGoal(goal);
                            }
                            else
                            {
                                goal.Completed = 0;
                                PelrovelCache.UnCompleteGoal(goal);
                            }
                            OpenedView.RefreshView();
                            this.NavigationViewModel.LoadGoalData();
                        });
                return _completeGoalCommand;
            }
        }

        /// <summary>
        /// Ignores any argument that is not a Task. It marks the task active with status "active"
        /// and StartAt reset to 0, then broadcasts the task typed as object, so only recipients
        /// registered for object messages receive it.
        /// </summary>
        public ICommand ActivateProjectCommand
        {
            get
            {
                if (_activateProjectCommand == null)
                {
                    _activateProjectCommand = new RelayCommand<object>(
                    arg =>
                    {
                        var t = arg as Task;
                        if (t == null)
                            return;

                        t.Actived = true;
                        t.Status = "active";
                        t.StartAt = 0;
                        Messenger.Default.Send<object>(t);
                    });
                }
                return _activateProjectCommand;
            }
        }
   
    }
}
