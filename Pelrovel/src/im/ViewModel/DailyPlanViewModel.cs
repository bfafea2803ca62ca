/*
 * Coordinates the daily planning screen as a single shared instance. OpenedView is the child view
 * model on display, either the task list or a view opened through Open, and GoToParentCommand
 * returns to the list. The complete and trash commands remove a task from the list's Today or Next
 * collection, drop a group header left without tasks, update the cache and broadcast refresh
 * messages. EstimatedTimeString compares the user's working hours with the total task time and
 * sets IsExceed as a side effect. The Done and Complete commands record the current date in the
 * registry and announce that planning is finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;
using Pelrovel.Business;
using Pelrovel.DataAccess.Common;
using Ralvinia.Resources.Helpers.Messages;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.Business.Util;
using Pelrovel.im.Application.Messages.PlanMessages;
using Ralvinia.Resources.Helpers;
using Pelrovel.DataAccess.Util;
using Pelrovel.DataAccess;


namespace Pelrovel.im.ViewModel
{
    public class DailyPlanViewModel : ViewModelBase
    { 
        /// <summary>
        /// The task list created with the instance; the complete, trash and group commands act on
        /// this one even while OpenedView shows another view.
        /// </summary>
        internal TaskListViewModel _taskListViewModel;

        public ViewModelBase OpenedView
        {
            get;
            set;
        }

        /// <summary>
        /// Set only by EstimatedTimeString's getter, so it is current only after that string has
        /// been read.
        /// </summary>
        public bool IsExceed
        {
            get;
            set;
        }

        /// <summary>
        /// Working minutes are end minus start minus the lunch break. A value that fails to parse
        /// counts as zero, since TryParse overwrites the MinValue start value. Example: 09:00 to
        /// 18:00 with a 12:00 to 13:00 break gives 480 minutes; with 300 minutes of tasks, 180
        /// remain, h = 3 and m = 0, so the "no minutes" text is shown.
        /// </summary>
        public string EstimatedTimeString
        {
            get
            {
                TimeSpan ts_WorkingStartTime = TimeSpan.MinValue;
                TimeSpan.TryParse(_user.WorkingStartTime, out ts_WorkingStartTime);
                TimeSpan ts_WorkingEndTime = TimeSpan.MinValue;
                TimeSpan.TryParse(_user.WorkingEndTime, out ts_WorkingEndTime);
                TimeSpan ts_BreakStartTime = TimeSpan.MinValue;
                TimeSpan.TryParse(_user.LunchBreakStartTime, out ts_BreakStartTime);
                TimeSpan ts_BreakEndTime = TimeSpan.MinValue;
                TimeSpan.TryParse(_user.LunchBreakEndTime, out ts_BreakEndTime);

                Int32 timeRange = Convert.ToInt32((ts_WorkingEndTime - ts_WorkingStartTime - (ts_BreakEndTime - ts_BreakStartTime)).TotalMinutes);
                // Task time is compared in minutes; an equal total already counts as exceeded and
                // shows the arranged-time text.
                Int32 estimatedTime = _instance._taskListViewModel.GetTotalTime();
                if (estimatedTime < timeRange)
                {
                    IsExceed = false;
                    RaisePropertyChanged<bool>(() => IsExceed);
                    estimatedTime = timeRange - estimatedTime;
                    Int32 h = estimatedTime / 60;
                    Int32 m = estimatedTime % 60;

                    if (h == 0) return string.Format(App.Message("Dailyplan_TimeNoHourLeft"), m);
                    else if (m == 0) return string.Format(App.Message("Dailyplan_TimeNoMiniLeft"), h);
                    else return string.Format(App.Message("Dailyplan_TimeLeft"), h, m);
                }
                else
                {
                    IsExceed = true;
                    RaisePropertyChanged<bool>(() => IsExceed);
                    Int32 h = estimatedTime / 60;
                    Int32 m = estimatedTime % 60;

                    return string.Format(App.Message("Dailyplan_TimeArranged"), h, m);
                }
            }
        }

        private static DailyPlanViewModel _instance;
        private Pelrovel.DataAccess.DUser _user;

        /// <summary>
        /// Builds the instance and its task list on first use. Every access then replaces
        /// OpenedView with the result of TaskListViewModel.CreateInstance and reloads the user from
        /// the cache, so callers get the list view and current working hours.
        /// </summary>
        public static DailyPlanViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DailyPlanViewModel();
                    _instance._taskListViewModel = TaskListViewModel.CreateInstance(_instance);
                    _instance.OpenedView = _instance._taskListViewModel;
                }
                _instance.OpenedView = TaskListViewModel.CreateInstance(_instance);
                _instance._user = MainViewModel.PelrovelCache.UserInfo;
                return _instance;
            }
        }

        /// <summary>
        /// Protected so callers go through Instance; registering the messages here means each
        /// instance listens from creation.
        /// </summary>
        protected DailyPlanViewModel()
        {
            InitMessages();
        }

        /// <summary>
        /// Only TaskDetail and CvtProject change OpenedView; any other box just raises the change
        /// notice for the current view. TaskDetail casts parent to DailyPlanViewModel.
        /// </summary>
        public void Open(BoxTypes box, ViewModelBase parent = null, Task task = null)
        {
            if (box == BoxTypes.TaskDetail)
            {
                OpenedView = new TaskDetailViewForPlanViewModel((DailyPlanViewModel)parent, task);
            }
            else if (box == BoxTypes.CvtProject)
            {
                OpenedView = new DailyPlanCvtPrjViewModel(task, this);
            }

            RaisePropertyChanged<ViewModelBase>(() => OpenedView);
        }

        private void InitMessages()
        {
            // Each EstimedTimeMessage makes bindings read EstimatedTimeString again, which also
            // updates IsExceed.
            Messenger.Default.Register<Ralvinia.Resources.Controls.EstimedTimeMessage>(this, m =>
            {
                RaisePropertyChanged(() => EstimatedTimeString);
            });
        }

        public ICommand CompleteTaskCommand {
            get
            {
                return new RelayCommand<Task>(t =>
                {
                    TaskListViewModel model = _taskListViewModel;
                
                        // After removing from NextTasks, the backward scan deletes at most one
                        // header: the last item if it is a header, or else the last header
                        // directly followed by another. Example: [H1, H2, c] after removing a task
                        // under H1 removes H1.
                        if (t.IsInTodayBox)
                        {
                            model.TodayTasks.Remove(t);
                        }
                        else
                        {
                            model.NextTasks.Remove(t);
                            for (int i = model.NextTasks.Count() - 1 ; i >= 0; i--)
                            {
                                if (model.NextTasks[i] is Model.TaskGroupHeaderItem &&
                                    (i + 1 >= model.NextTasks.Count()))
                                {
                                    model.NextTasks.RemoveAt(i);
                                    break;
                                }
                                else if (model.NextTasks[i] is Model.TaskGroupHeaderItem &&
                                    ((model.NextTasks[i + 1] is Model.TaskGroupHeaderItem)))
                                {
                                    model.NextTasks.RemoveAt(i);
                                    break;
                                }
                            }
                        }

                        // An empty Next list is rebuilt with FreshView.
                        if (model.NextTasks.Count == 0)
                        {
                            model.FreshView();
                        }

                        // The cache is updated after the on-screen lists, then both refresh
                        // messages go out.
                        MainViewModel.PelrovelCache.CompleteTask(t);

                        Messenger.Default.Send<RefreshMainViewMessage>(new RefreshMainViewMessage());
                        Messenger.Default.Send<DailyPlanCompleteTaskMessage>(new DailyPlanCompleteTaskMessage());
                    });
            }
        }

        /// <summary>
        /// Same removal and header cleanup as CompleteTaskCommand, but the cache trashes the task
        /// instead of completing it.
        /// </summary>
        public ICommand TranshCommand
        {
            get
            {
                return new RelayCommand<Task>(t =>
                {
                    TaskListViewModel model = _taskListViewModel;

                        if (t.IsInTodayBox)
                        {
                            model.TodayTasks.Remove(t);

                        }
                        else
                        {
                            model.NextTasks.Remove(t);
                            for (int i = model.NextTasks.Count() - 1; i >= 0; i--)
                            {
                                if (model.NextTasks[i] is Model.TaskGroupHeaderItem &&
                                    (i + 1 >= model.NextTasks.Count()))
                                {
                                    model.NextTasks.RemoveAt(i);
                                    break;
                                }
                                else if (model.NextTasks[i] is Model.TaskGroupHeaderItem &&
                                    ((model.NextTasks[i + 1] is Model.TaskGroupHeaderItem)))
                                {
                                    model.NextTasks.RemoveAt(i);
                                    break;
                                }
                            }
                        }


                        if (model.NextTasks.Count == 0)
                        {
                            model.FreshView();
                        }

                        MainViewModel.PelrovelCache.TrashedTask(t);

                        Messenger.Default.Send<RefreshMainViewMessage>(new RefreshMainViewMessage());
                        Messenger.Default.Send<DailyPlanCompleteTaskMessage>(new DailyPlanCompleteTaskMessage());

                    });
            }
        }

        private ICommand _goToParentCommand;
        public ICommand GoToParentCommand
        {
            get
            {
                if (_goToParentCommand == null)
                {
                    _goToParentCommand = new RelayCommand(() =>
                    {
                        if (OpenedView != null)
                        {
                            TaskDetailViewForPlanViewModel td = OpenedView as TaskDetailViewForPlanViewModel;
                            OpenedView = TaskListViewModel.CreateInstance(this);
                            // Only when leaving a task detail whose Attribute is "next" is the
                            // Next list shown again.
                            if (td !=null && td.CurrentTask.Attribute.Equals("next"))
                            {
                                (OpenedView as TaskListViewModel).ShowNextTasks = true;
                            }
                            RaisePropertyChanged<ViewModelBase>(() => OpenedView);
                        }
                    });
                }
                return _goToParentCommand;
            }
        }

        private ICommand _collapseExpandGroupCommand;
        public ICommand CollapseExpandGroupCommand
        {
            get
            {
                if (_collapseExpandGroupCommand == null)
                {
                    _collapseExpandGroupCommand = new RelayCommand<Model.TaskGroupHeaderItem>((group) =>
                    {
                        // Passes the header on to the task list's own command.
                        _taskListViewModel.CollapseExpandGroupCommand.Execute(group);
                    });
                }
                return _collapseExpandGroupCommand;
            }
        }

        /// <summary>
        /// Stores today's short date in the registry, announces completion, then clears the user's
        /// RemindDailyPlan flag and saves the user through Service.
        /// </summary>
        public ICommand DoneCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                  
                        Domain.Service.RegistryOp.UpdateRegister_CrtDailyPlanDate(DateTime.Now.ToShortDateString());
                        Messenger.Default.Send<DailyPlanDoneMessage>(new DailyPlanDoneMessage());
                        MainViewModel.PelrovelCache.UserInfo.RemindDailyPlan = false;
                        Service.UpdateUser(MainViewModel.PelrovelCache.UserInfo);
                     
                });
            }
        }

        /// <summary>
        /// Same registry write and message as DoneCommand, but it keeps the RemindDailyPlan flag
        /// and does not save the user.
        /// </summary>
        public ICommand CompleteCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    
                        Domain.Service.RegistryOp.UpdateRegister_CrtDailyPlanDate(DateTime.Now.ToShortDateString());
                        Messenger.Default.Send<DailyPlanDoneMessage>(new DailyPlanDoneMessage());
                   
                });
            }
        }
    }
}
