/*
 * Backs the daily review summary screen for one date. It loads the stored score and notes for that
 * date, splits the given tasks into uncompleted and completed groups, and flattens them with group
 * headers into AllTaskList for display. CreateInstance is the entry point: it keeps one shared
 * instance per date and reruns LoadData on every call. A score change is written to storage at
 * once through SaveSummary, while notes are saved through SaveSummaryInfoCommand. Toggling a task
 * moves it between the two group lists, rebuilds the flat list and informs the shared cache in
 * MainViewModel, and ReviewCommand clears the day's record and restarts the step-by-step review at
 * the first task.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;
using Pelrovel.DataAccess;
using GalaSoft.MvvmLight.Command;
using Pelrovel.im.Model;
using Pelrovel.Business;
using Pelrovel.DataAccess.Util;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// Extends PelrovelViewModelBase, whose _groupCacheDic, AllTaskList, collapse state and Service
    /// this class fills and reads. The constructor is protected, so callers go through
    /// CreateInstance.
    /// </summary>
    public class DailyReviewSummaryViewModel : PelrovelViewModelBase
    {
        #region Private Variable
        // source task list
        private List<Task> _oriTasks;

        //Filter by task status:1. Uncompleted
        private List<Task> _uncompletedTaskList;
        //Filter by task status:2. Completed
        private List<Task> _completedTaskList;

        // 评分
        private int _score;
        // 评分理由
        private string _notes;
        /// <summary>
        /// 没有评分的提示是否显示
        /// </summary>
        private bool _isAlertMsgVisible;
        /// <summary>
        /// 当前评分理由
        /// </summary>
        private string _currSummaryInfo;
        /// <summary>
        /// 是否已经改变（只有输入评分或评分理由才会触发保存按钮）
        /// </summary>
        private bool _isChanged;
        /// <summary>
        /// 当日日期
        /// </summary>
        private DateTime _reviewdate;

        /// <summary>
        /// Holds the one shared view model; CreateInstance replaces it only when a different review
        /// date is requested.
        /// </summary>
        private static DailyReviewSummaryViewModel _instance;
        #endregion

        #region Public Properties
        /// <summary>
        /// 评分
        /// </summary>
        public int Score
        {
            get
            {
                return _score;
            }
            set
            {
                if (_score != value)
                {
                    _score = value;
                    // A new score marks the form changed and hides the missing-score alert before
                    // it is saved.
                    IsChanged = true;
                    IsAlertMsgVisible = false;
                    RaisePropertyChanged(() => Score);
                    // Every real change is saved right away, pairing the new score with whatever
                    // Notes holds now; setting the same value saves nothing.
                    SaveSummary(new List<string>() { Notes, Score.ToString() });
                }
            }
        }
        /// <summary>
        /// 评分理由
        /// </summary>
        public string Notes
        {
            get
            {
                return _notes;
            }
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    // Unlike Score, a notes change only marks the form changed; storage is written
                    // later by SaveSummaryInfoCommand.
                    IsChanged = true;
                    RaisePropertyChanged(() => Notes);
                }
            }
        }
        /// <summary>
        /// 没有评分的提示是否显示
        /// </summary>
        public bool IsAlertMsgVisible
        {
            get
            {
                return _isAlertMsgVisible;
            }
            set
            {
                if (_isAlertMsgVisible != value)
                {
                    _isAlertMsgVisible = value;
                    RaisePropertyChanged(() => IsAlertMsgVisible);
                }
            }
        }
        /// <summary>
        /// 当前评分理由
        /// </summary>
        public string CurrSummaryInfo
        {
            get
            {
                return _currSummaryInfo;
            }
            set
            {
                if (_currSummaryInfo != value)
                {
                    _currSummaryInfo = value;
                    IsChanged = true;
                    RaisePropertyChanged(() => CurrSummaryInfo);
                }
            }
        }
        /// <summary>
        /// 是否已经改变（只有输入评分或评分理由才会触发保存按钮）
        /// </summary>
        public bool IsChanged
        {
            get
            {
                // Example: Score 0 with a blank or null CurrSummaryInfo gives false whatever
                // _isChanged holds, so the save button stays off until a score or some summary
                // text exists.
                if (Score <= 0 && string.IsNullOrWhiteSpace(this.CurrSummaryInfo))
                    return false;
                return _isChanged;
            }
            set
            {
                // The setter stores the value and notifies without an equality check.
                _isChanged = value;
                RaisePropertyChanged("IsChanged");
            }
        }
        /// <summary>
        /// 当日日期
        /// </summary>
        public DateTime ReviewDate
        {
            // The date is fixed in the constructor; a different date needs a new instance from
            // CreateInstance.
            get
            {
                return _reviewdate;
            }
        }
        #endregion

        #region 构造函数

        protected DailyReviewSummaryViewModel(DateTime reviewdate)
        {
            _reviewdate = reviewdate;
        }
        #endregion

        #region 根据参数传进的数据 加载界面内容
        /// <summary>
        /// 根据参数传进的数据 加载界面内容
        /// </summary>
        /// <param name="taskList"></param>
        private void LoadData(List<Task> taskList)
        {
            // The stored review is looked up by the date formatted yyyyMMdd, the same key
            // SaveSummary and ReviewCommand use.
            DailyReview drModel = Service.GetDailyReviewByDate(_reviewdate.ToString("yyyyMMdd"));
            if (drModel != null)
            {
                // Notes and CurrSummaryInfo go through their setters, so they notify the view and
                // mark _isChanged.
                Notes = drModel.Notes;
                // The score goes into the field directly so the Score setter, which would save it
                // back to storage, is skipped; the change is then announced by hand.
                _score = drModel.Rate;
                RaisePropertyChanged(() => Score);
                CurrSummaryInfo = drModel.Notes;
            }
            else
            {
                // With no stored review the form resets to score 0 and empty text, which makes
                // IsChanged read false.
                _score = 0;
                RaisePropertyChanged(() => Score);
                Notes = string.Empty;
                CurrSummaryInfo = string.Empty;
            }
            _oriTasks = taskList;
            // 完成 Tasks
            _completedTaskList = _oriTasks.Where(p => p.CompletedAt != 0).ToList();
            // A CompletedAt of zero marks a task as not done and any other value counts as
            // completed, so each task lands in exactly one of the two lists.
            _uncompletedTaskList = _oriTasks.Where(p => p.CompletedAt == 0).ToList();
            // The group dictionary is rebuilt from scratch, keyed by the localized header texts.
            // The uncompleted group is always present even when empty, while the completed group
            // is added only if it has tasks.
            this._groupCacheDic = new Dictionary<string, List<Task>>();
            this._groupCacheDic[App.Message("Advanced_Status_Uncompleted")] = this._uncompletedTaskList;
            if (_completedTaskList != null && _completedTaskList.Count != 0)
            {
                this._groupCacheDic[App.Message("Completed")] = this._completedTaskList;
            }
            // Each group yields a header carrying its task count, followed by its tasks unless
            // that header is collapsed.
            AllTaskList.Clear();
            //Cycle dictionary add header and tasks
            foreach (KeyValuePair<string, List<Task>> kv in this._groupCacheDic)
            {
                // A group is shown folded only when collapsing is on and its header text is in
                // _collapsedHeaders; then only the header goes in. Example: 5 tasks with 2
                // completed and the completed group folded gives header(3), three tasks,
                // header(2): five entries instead of seven.
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    AllTaskList.Add(new TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        IsCollapse = true,
                        GroupNumber = kv.Value.Count()
                    });
                    continue;
                }
                var v = new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() };
                AllTaskList.Add(v);
                kv.Value.ForEach(t => AllTaskList.Add(t));
            }
        }
        #endregion

        #region 为了View统一  需要实现此方法
        /// <summary>
        /// 为了View统一  需要实现此方法
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            // Search is required by the base class; this view offers none and returns an empty
            // result.
            return new Dictionary<string, List<Task>>();
        }
        #endregion

        #region 根据参数传进的数据 实例化 DailyReviewSummaryViewModel
        /// <summary>
        /// 实例化 DailyReviewSummaryViewModel
        /// </summary>
        /// <param name="reviewdate"></param>
        /// <param name="taskList"></param>
        /// <returns></returns>
        public static DailyReviewSummaryViewModel CreateInstance(DateTime reviewdate, List<Task> taskList)
        {
            // For the same date the existing instance is reused and its collapse state kept; a
            // first call or a different date builds a fresh one.
            if (_instance == null || _instance._reviewdate != reviewdate)
                _instance = new DailyReviewSummaryViewModel(reviewdate);
            // LoadData runs on every call, so stored review values and task groups are refreshed
            // from the given list each time.
            _instance.LoadData(taskList);
            return _instance;
        }
        #endregion

        #region Handler Group Header

        /// <summary>
        /// Handler Group Header
        /// </summary>
        /// <param name="groupHeader">Current click groupHeader</param>
        public void HanlderGroupHeader(TaskGroupHeaderItem groupHeader)
        {
            // The header's IsCollapse flag picks the action: false expands the named group, true
            // collapses it.
            if (!groupHeader.IsCollapse)
            {
                this.ExpandGroup(groupHeader.GroupHeaderName);
                return;
            }
            this.CollapseGroup(groupHeader.GroupHeaderName);
        }

        #endregion

        #region Complete Target task
        /// <summary>
        /// Complete Target task
        /// <param name="aimTask">coped task</param>
        /// </summary>
        public void CompleteTargetTask(Task aimTask)
        {

            // A CompletedAt of zero means the task is open, so this branch moves it to the
            // completed group. The lists are edited in place.
            if (aimTask.CompletedAt == 0)
            {
                this._uncompletedTaskList.Remove(aimTask);
                this._completedTaskList.Add(aimTask);
                // The groups and flat list are rebuilt with the same rules as in LoadData,
                // including collapsed headers.
                this._groupCacheDic = new Dictionary<string, List<Task>>();
                this._groupCacheDic[App.Message("Advanced_Status_Uncompleted")] = this._uncompletedTaskList;
                if (this._completedTaskList != null && this._completedTaskList.Count != 0)
                {
                    this._groupCacheDic[App.Message("Completed")] = this._completedTaskList;
                }
                AllTaskList.Clear();
                //Cycle dictionary add header and tasks
                foreach (KeyValuePair<string, List<Task>> kv in this._groupCacheDic)
                {
                    if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                    {
                        AllTaskList.Add(new TaskGroupHeaderItem()
                        {
                            GroupHeaderName = kv.Key,
                            IsCollapse = true,
                            GroupNumber = kv.Value.Count()
                        });
                        continue;
                    }
                    var v = new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() };
                    AllTaskList.Add(v);
                    kv.Value.ForEach(t => AllTaskList.Add(t));
                }
                // The shared cache records the completion; the task's own CompletedAt is not
                // changed in this method.
                MainViewModel.PelrovelCache.CompleteTask(aimTask);
                return;
            }
            // Otherwise the task goes back to the uncompleted group.
            this._completedTaskList.Remove(aimTask);
            this._uncompletedTaskList.Add(aimTask);
            this._groupCacheDic = new Dictionary<string, List<Task>>();
            this._groupCacheDic[App.Message("Advanced_Status_Uncompleted")] = this._uncompletedTaskList;
            // Here the completed group is added even when empty, so unmarking the last completed
            // task still leaves a Completed header with count 0.
            this._groupCacheDic[App.Message("Completed")] = this._completedTaskList;
            AllTaskList.Clear();
            //Cycle dictionary add header and tasks
            foreach (KeyValuePair<string, List<Task>> kv in this._groupCacheDic)
            {
                if (_isCollapsed && _collapsedHeaders.Any(h => h == kv.Key))
                {
                    AllTaskList.Add(new TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        IsCollapse = true,
                        GroupNumber = kv.Value.Count()
                    });
                    continue;
                }
                var v = new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() };
                AllTaskList.Add(v);
                kv.Value.ForEach(t => AllTaskList.Add(t));
            }
            // The shared cache is told the task is open again.
            MainViewModel.PelrovelCache.UnCompletedTask(aimTask);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// 保存评分总结
        /// </summary>
        /// <param name="param"></param>
        private void SaveSummary(List<string> param)
        {
            // The date key finds the day's record; when none exists one is created instead of
            // updated.
            var allDateModel = Service.GetDailyReviewByDate(_reviewdate.ToString("yyyyMMdd"));

            // A new record uses the yyyyMMdd date as both UUID and Date, a fresh Guid as Id, and
            // the current time for Created and Updated.
            if (allDateModel == null)
                Service.SaveDailyReview(new DailyReview()
                {
                    Id = System.Guid.NewGuid(),
                    UUID = _reviewdate.ToString("yyyyMMdd"),
                    Date = _reviewdate.ToString("yyyyMMdd"),
                    Rate = Convert.ToInt32(param[1]),
                    Notes = param[0],
                    Created = DateUtils.Now(),
                    Updated = DateUtils.Now()
                });
            else
            {
                allDateModel.Updated = DateUtils.Now();
                allDateModel.Notes = param[0];
                // param[0] is the notes and param[1] the score as text; Convert.ToInt32 turns null
                // into 0 and throws FormatException on non-numeric text.
                allDateModel.Rate = Convert.ToInt32(param[1]);
                Service.UpdateDailyReview(allDateModel, false);
            }
        }
        #endregion

        #region Command
        /// <summary>
        /// 保存评分总结
        /// </summary>
        public ICommand SaveSummaryInfoCommand
        {
            get
            {
                // A new command object is built on each read, and with no canExecute delegate it
                // is always enabled. Order matters: assigning Notes marks the form changed, so
                // IsChanged is cleared after it.
                return new RelayCommand<List<string>>(
                    (param) => { this.SaveSummary(param); this.Notes = param[0]; this.IsChanged = false; },
                    null);
            }
        }

        public ICommand ReviewCommand
        {
            get
            {
                return new RelayCommand<Object>(
                    (param) =>
                    {
                        // With no tasks the command does nothing; otherwise the day's stored
                        // review is deleted first and the walk-through starts over.
                        if (_oriTasks != null && _oriTasks.Count != 0)
                        {
                            //clear days review records
                            Service.DeleteDailryReviewByDate(_reviewdate.ToString("yyyyMMdd"));
                            // The review view model for the same date is prepared at the first
                            // task.
                            DailyReviewViewModel drvm = DailyReviewViewModel.CreateInstance(_reviewdate);
                            drvm.CurrentTask = _oriTasks[0];
                            // The position text is one-based: with 4 tasks it reads 1/4.
                            drvm.ItemPosAndCount = string.Format("{0}/{1}", 1, _oriTasks.Count.ToString());
                            // IsSummaryView is set false before the detail view for the first task
                            // opens.
                            drvm.IsSummaryView = false;
                            drvm.SetOpenView(new TaskDetailViewForReviewViewModel(drvm, _oriTasks[0]));
                        }
                    },
                    null);
            }
        }
        #endregion
    }
}
