/*
 * Runs a day's review one task at a time, ending in a summary view. CreateInstance keeps one
 * shared instance, sets its date and calls LoadData, which builds the task list from
 * MainViewModel.PelrovelCache and opens either a detail view for the current task or the summary.
 * The navigation commands, the trash command and HandlerRemoveTask first set _currentTask and then
 * call MoveToTargetTask, which turns a list index into a detail view or, past the end, the
 * summary. The position text and the four time properties all read _currentTask, so they are
 * raised again after each move.
 */
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Model;
using Ralvinia.Resources.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Pelrovel.DataAccess;


using Pelrovel.DataAccess.Common;
using Pelrovel.im.Application.Messages.PlanMessages;
using Pelrovel.im.Application.Messages.ReviewingMessage;


namespace Pelrovel.im.ViewModel
{
    /// <summary>
    ///  复盘 mvvm
    /// </summary>
    public class DailyReviewViewModel : ViewModelBase
    {

        /// <summary>
        /// Review list: tasks completed on the review day in completion order, followed by the
        /// still-open tasks picked in LoadData; every index-based move works on this list.
        /// </summary>
        private List<Task> _oriTasks;
        private Task _currentTask;

        private string _itemPosAndCount;

        private DateTime _reviewDate;
        /// <summary>
        /// Holds either a TaskDetailViewForReviewViewModel or a DailyReviewSummaryViewModel;
        /// several commands cast it and expect the matching type.
        /// </summary>
        public ViewModelBase OpenedView { get; set; }


        public Task CurrentTask
        {
            get { return _currentTask; }
            // The setter raises no change; MoveToTargetTask raises CurrentTask itself after
            // moving.
            set { _currentTask = value; }
        }



        public void SetOpenView(ViewModelBase openView)
        {
            OpenedView = openView;
            RaisePropertyChanged(() => OpenedView);
            // The time properties read _currentTask, so they are raised together with the view
            // that shows them.
            RaisePropertyChanged(() => EstimatedTime_Hour);
            RaisePropertyChanged(() => EstimatedTime_Mins);
            RaisePropertyChanged(() => Spent_Hour);
            RaisePropertyChanged(() => Spent_Mins);
        }



        /// <summary>
        /// 当前位置：总数
        /// </summary>
        public string ItemPosAndCount
        {
            get { return _itemPosAndCount; }
            set
            {
                _itemPosAndCount = value;
                RaisePropertyChanged(() => ItemPosAndCount);
            }
        }


        /// <summary>
        /// This and the next three properties pass through to the current task's fields: the getter
        /// gives 0 when there is no task, and the setter does nothing and raises nothing in that
        /// case.
        /// </summary>
        public int EstimatedTime_Hour
        {
            get
            {
                if (_currentTask != null)
                {
                    return _currentTask.EstimatedTime_Hour;
                }
                return 0;
            }
            set
            {
                if (_currentTask != null)
                {
                    _currentTask.EstimatedTime_Hour = value;
                    RaisePropertyChanged(() => EstimatedTime_Hour);
                }
            }
        }


        public int EstimatedTime_Mins
        {
            get
            {
                if (_currentTask != null)
                {
                    return _currentTask.EstimatedTime_Min;
                }
                return 0;
            }
            set
            {
                if (_currentTask != null)
                {
                    _currentTask.EstimatedTime_Min = value;
                    RaisePropertyChanged(() => EstimatedTime_Mins);
                }
            }
        }


        public int Spent_Hour
        {
            get
            {
                if (_currentTask != null)
                {
                    return _currentTask.Spent_Hour;
                }
                return 0;
            }
            set
            {
                if (_currentTask != null)
                {
                    _currentTask.Spent_Hour = value;
                    RaisePropertyChanged(() => Spent_Hour);
                }
            }
        }

        public int Spent_Mins
        {
            get
            {
                if (_currentTask != null)
                {
                    return _currentTask.Spent_Min;
                }
                return 0;
            }
            set
            {
                if (_currentTask != null)
                {
                    _currentTask.Spent_Min = value;
                    RaisePropertyChanged(() => Spent_Mins);
                }
            }
        }


        protected DailyReviewViewModel(DateTime reviewDate)
        {
            // Registers the message handler before any date is set; the date is also set again by
            // CreateInstance.
            InitMessages();
            _reviewDate = reviewDate;
        }

        /// <summary>
        /// Single shared instance; LoadData writes _instance.OpenedView, so it must be assigned
        /// before LoadData runs.
        /// </summary>
        private static DailyReviewViewModel _instance;

        private void LoadData()
        {
            //获取复盘当天的24时对应的毫秒数
            long startOfTomorrowMills = _reviewDate.AddDays(1).TotalMilliseconds();

            //当天已经完成的任务
            _oriTasks = (from t in MainViewModel.PelrovelCache.AllCompletedTasks
                         where DateUtils.ConvertToDateTime(t.CompletedAt).Date == _reviewDate
                         orderby t.CompletedAt
                         select t).ToList();

            
             // Open tasks count if they are active, non-repeating plan tasks of type "task"
             // starting before the next day, or waiting tasks sent on the review day. Both date
             // tests compare against _reviewDate as given, so it should carry no time of day.
             var notCompletedTasksInReviewdate= (from task in MainViewModel.PelrovelCache.AllLivedTasks
                where (task.Attribute == "plan" && task.Actived && task.DataType.Equals("task") && task.RepeatMode == null && task.StartAt < startOfTomorrowMills) || (task.Attribute == "waiting" && task.SentAt != null && Pelrovel.DataAccess.Util.DateUtils.ConvertToDateTime((long)task.SentAt).Date == _reviewDate)
                select task).ToList();

             //移除父项目已经完结的子项的 task
             for (int i = notCompletedTasksInReviewdate.Count() - 1; i >= 0; i--)
             {
                 // Goes backwards so that RemoveAt never shifts an entry that has not been checked
                 // yet; tasks with no project are kept.
                 if (!String.IsNullOrWhiteSpace(notCompletedTasksInReviewdate[i].ProjectId))
                 {
                     var parentProject = MainViewModel.PelrovelCache.AllProjects.FirstOrDefault(p => p.UUID == notCompletedTasksInReviewdate[i].ProjectId);
                     if (parentProject != null && parentProject.Status == Default.INACTIVE)
                     {
                         notCompletedTasksInReviewdate.RemoveAt(i);
                     }
                 }
             }
           // Open tasks go after the completed ones, so the order is completed first, then
           // unfinished.
           _oriTasks.AddRange(notCompletedTasksInReviewdate);

            // The stored review is looked up by the date in yyyyMMdd form.
            var review = Business.Service.GetDailyReviewByDate(_reviewDate.ToString("yyyyMMdd"));

            // The summary is shown when a review already exists for the day or when there is
            // nothing to review, so the detail branch always has at least one task.
            if (review != null || (_oriTasks != null && _oriTasks.Count == 0))
            {
                //已经作了复盘，进入summary
                IsSummaryView = true;
                // With no current task, a later "previous" move finds index -1 and returns without
                // opening anything.
                _currentTask = null;

                _instance.OpenedView = DailyReviewSummaryViewModel.CreateInstance(_reviewDate, _oriTasks);
            }
            else
            {
                // On the first load there is no current task yet, so it starts at the first item.
                if (_oriTasks != null && _oriTasks.Count > 0 && _currentTask == null)//当前日期的任务列表有值 而当前的任务却是空的 这种情况直接给当前任务赋值
                {
                    _currentTask = _oriTasks[0];
                }

                //复盘中的Task列表刷新后当前用户选中的task要变为listtask前的task
                _currentTask = _oriTasks.FirstOrDefault(p => p.Id == _currentTask.Id);

                //当前用户选中的task如果已经不在列表中了 就直接设置task的第一项给当前task
                if (_currentTask == null)
                {
                    // Falls back to the first item when the earlier choice is no longer in the
                    // reloaded list.
                    _currentTask = _oriTasks[0];
                }


                //当前位置：总数
                ItemPosAndCount = string.Format("{0}/{1}", (_oriTasks.IndexOf(_currentTask) + 1).ToString(), _oriTasks.Count.ToString());

                if (_currentTask != null)
                {
                     _instance.OpenedView = new TaskDetailViewForReviewViewModel(_instance, _currentTask);
                }
                IsSummaryView = false;
            }



        }

        public static DailyReviewViewModel CreateInstance(DateTime reviewDate)
        {
            if (_instance == null)
            {
                _instance = new DailyReviewViewModel(reviewDate);
            }
            // Reusing the instance keeps _currentTask, so reopening the same day tries to return
            // to the task that was shown before.
            _instance._reviewDate = reviewDate;
            _instance.LoadData();
            return _instance;
        }


        /// <summary>
        /// 删除某条task
        /// </summary>
        /// <param name="aimTask"></param>
        public void HandlerRemoveTask(Task aimTask)
        {
            // Steps back to the predecessor so that MoveToTargetTask(true) lands on the item after
            // the removed one. Example: A,B,C with B removed gives current A, list A,C, then move
            // to C, shown as "2/2". Removing the first item sets current to null, IndexOf gives
            // -1, and the move opens the new first item.
            int idx = _oriTasks.IndexOf(aimTask) - 1;
            _currentTask = idx < 0 ? null : _oriTasks[idx];
            _oriTasks.Remove(aimTask);
            MoveToTargetTask(true);
        }

        /// <summary>
        /// 转天删除Task操作
        /// </summary>
        /// <param name="aimTask"></param>
        public void HandlerRemoveTaskForTmr(Task aimTask)
        {
            // Keeps the index of the current task; once that task is removed, the same index holds
            // the one that followed it. Example: A,B,C with current B removed leaves A,C and index
            // 1 now holds C, shown as "2/2".
            int idx = _oriTasks.IndexOf(_currentTask);
            _oriTasks.Remove(aimTask);

            if (idx < _oriTasks.Count)
            {
                _currentTask = _oriTasks[idx];
                ItemPosAndCount = string.Format("{0}/{1}", (idx + 1).ToString(), _oriTasks.Count.ToString());
                _instance.OpenedView = new TaskDetailViewForReviewViewModel(_instance, _currentTask);
                RaisePropertyChanged(() => OpenedView);
            }
            else
            {
                // The index ran past the end, so the review goes to the summary.
                IsSummaryView = true;
                _instance.OpenedView = DailyReviewSummaryViewModel.CreateInstance(_reviewDate, _oriTasks);
                RaisePropertyChanged(() => OpenedView);
            }
        }


        public void Open(BoxTypes box, ViewModelBase parent = null, Task task = null)
        {
            if (box == BoxTypes.TaskDetail)
            {
                // Only the TaskDetail box creates a view; other box types just raise OpenedView
                // again. If parent is not a DailyReviewViewModel, null is passed on.
                OpenedView = new TaskDetailViewForReviewViewModel(parent as DailyReviewViewModel, task);
            }
            RaisePropertyChanged(() => OpenedView);
        }

        private void InitMessages()
        {
            // When an EstimedTimeMessage arrives, the position text is raised again.
            Messenger.Default.Register<EstimedTimeMessage>(this, m => RaisePropertyChanged(() => ItemPosAndCount));
        }


        private bool _isSummaryView;



        public ICommand CollapseExpandGroupCommand
        {
            get
            {
                if (_collapseExpandGroupCommand == null)
                {
                    // Created once and cached; it passes the group header to the summary, so it
                    // relies on the summary view being open.
                    _collapseExpandGroupCommand = new RelayCommand<TaskGroupHeaderItem>(group =>
                    {
                        (_instance.OpenedView as DailyReviewSummaryViewModel).HanlderGroupHeader(group);
                    });
                }
                return _collapseExpandGroupCommand;
            }
        }

        public ICommand CloseWindowCommand
        {
            get
            {
                if (_closeWindowCommand == null)
                {
                    _closeWindowCommand = new RelayCommand(() =>
                    {
                        //关闭时检查一下当前view是否为总结界面
                        if ((this.OpenedView) is DailyReviewSummaryViewModel)
                        {
                            var summaryModel = OpenedView as DailyReviewSummaryViewModel;
                            // An empty summary text blocks closing and shows the alert instead.
                            if (String.IsNullOrEmpty(summaryModel.CurrSummaryInfo))
                            {
                                summaryModel.IsAlertMsgVisible = true;
                                return;
                            }
                            else
                            {
                                // Clears the text before sending the close message, so the next
                                // visit starts empty.
                                summaryModel.CurrSummaryInfo = string.Empty;
                                Messenger.Default.Send(new CloseReviewViewMessage { ReviewDate = summaryModel.ReviewDate });
                            }
                        }
                        else
                        {
                            // DateTime.MinValue marks a close from the detail view rather than
                            // from the summary.
                            Messenger.Default.Send(new CloseReviewViewMessage { ReviewDate = DateTime.MinValue });
                        }
                    });
                }
                return _closeWindowCommand;
            }
        }

        public ICommand TranshTaskCommand
        {
            get
            {
                if (_transhTaskCommand == null)
                {
                    _transhTaskCommand = new RelayCommand<object>(obj =>
                    {
                        // Same predecessor-then-next pattern as HandlerRemoveTask: after removal
                        // and MoveToTargetTask(true), the item that followed the trashed task is
                        // shown, or the summary if none is left.
                        Task taskWillRemove = _currentTask;
                        int idx = _oriTasks.IndexOf(_currentTask) - 1;
                        if (idx < 0)
                        {
                            _currentTask = null;
                        }
                        else if (idx < _oriTasks.Count)
                        {
                            _currentTask = _oriTasks[idx];
                        }
                        else
                        {
                            _currentTask = _oriTasks[_oriTasks.Count - 1];
                        }
                        _oriTasks.Remove(taskWillRemove);
                        // Removes the task from the shared cache as well, not only from this
                        // review's list.
                        MainViewModel.PelrovelCache.TrashedTask(taskWillRemove);

                        MoveToTargetTask(true);

                        //通知Today界面关闭
                        Messenger.Default.Send(new CloseDailyPlanMessage());
                    });
                }
                return _transhTaskCommand;
            }
        }

        public ICommand CompleteSummaryTaskCommand
        {
            get
            {
                // A new command object is made on each read, and its parameter is ignored.
                return new RelayCommand<Task>(t =>
                {
                    (_instance.OpenedView as DailyReviewSummaryViewModel).CompleteTargetTask(t);
                });
            }
        }

        public ICommand GoToNextTaskCommand
        {
            get
            {
                return new RelayCommand<Task>(t =>
                {
                    MoveToTargetTask(true);
                });
            }
        }

        private void MoveToTargetTask(bool isNext)
        {
            // Next adds 1. Previous subtracts 1 from a detail view but adds 0 from the summary,
            // because moving past the end leaves _currentTask on the last item. Example: 3 tasks
            // at index 2: next gives 3, which opens the summary; previous then gives 2, which
            // shows the third task again as "3/3".
            int idx = _oriTasks.IndexOf(_currentTask) + (isNext ? 1 : OpenedView is DailyReviewSummaryViewModel ? 0 : -1);
            if (idx < 0)
            {
                // Already at the first item, or no current task: nothing changes and nothing is
                // raised.
                return;
            }
            if (idx < _oriTasks.Count)
            {
                _currentTask = _oriTasks[idx];
                ItemPosAndCount = string.Format("{0}/{1}", (_oriTasks.IndexOf(_currentTask) + 1).ToString(), _oriTasks.Count.ToString());
                _instance.OpenedView = new TaskDetailViewForReviewViewModel(_instance, _currentTask);
                RaisePropertyChanged(() => OpenedView);
            }
            else
            {
                IsSummaryView = true;
                _instance.OpenedView = DailyReviewSummaryViewModel.CreateInstance(_reviewDate, _oriTasks);
                RaisePropertyChanged(() => OpenedView);
            }
            // The new current task changes what the four time properties return, so they are
            // raised after every move that gets this far.
            RaisePropertyChanged(() => EstimatedTime_Hour);
            RaisePropertyChanged(() => EstimatedTime_Mins);
            RaisePropertyChanged(() => Spent_Hour);
            RaisePropertyChanged(() => Spent_Mins);
            RaisePropertyChanged(() => CurrentTask);
        }

        public bool IsSummaryView
        {
            get { return _isSummaryView; }
            set
            {
                // Switches between the summary and the task-by-task detail layout.
                _isSummaryView = value;
                RaisePropertyChanged(() => IsSummaryView);
            }
        }



        private ICommand _collapseExpandGroupCommand;
        private ICommand _closeWindowCommand;
        private ICommand _transhTaskCommand;

        public ICommand GoToPreviousTaskCommand
        {
            get
            {
                // Like GoToNextTaskCommand, a new command is made on each read and its parameter
                // is ignored.
                return new RelayCommand<Task>(t =>
                {
                    MoveToTargetTask(false);
                });
            }
        }
    }



}
