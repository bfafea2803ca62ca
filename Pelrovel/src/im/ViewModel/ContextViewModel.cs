/*
 * Builds the grouped task list for one context. Group filters the cached live tasks down to the
 * current context's open ones and passes them to GroupByBox, which sorts them into named box
 * groups. It then flattens those groups into AllTaskList, with each group's header item followed
 * by its tasks. Search regroups the subset of _tasks left by the last Group call that matches a
 * keyword. A single shared instance is reused, and CreateInstance swaps its CurrContext on every
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using System;
using Ralvinia.Resources.Controls;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// Pairs a long Completed value with an untyped object.
    /// </summary>
    public class TaskOrGoalforComplete
    {
        public long Completed { get; set; }
        public Object obj{get;set;}
    }
    /// <summary>
    /// 上下文数据模型
    /// </summary>
    public class ContextViewModel : PelrovelViewModelBase
    {
        #region instance
        /// <summary>
        /// Private so that instances come only through CreateInstance.
        /// </summary>
        private ContextViewModel() { }
        public TContext CurrContext { get; set; }
        /// <summary>
        /// Group titles are read once, when the class is first used, and become both the dictionary
        /// keys in GroupByBox and the header names that collapsed headers are matched against.
        /// </summary>
        private static string inbox = App.Message("Inbox");
        private static string today = App.Message("Today");
        private static string next = App.Message("Next");
        private static string tmr = App.Message("Tomorrow");
        private static string scheduled = App.Message("Scheduled");
        private static string someday = App.Message("Someday");
        private static string waiting = App.Message("Waiting");
        private static string repeat = App.Message("GroupTitleRepeated");
        private static string inactivePrj = App.Message("GroupTitleFrorzenProject");
        private static ContextViewModel _instance = null;

        /// <summary>
        /// The instance is created on the first call and then reused, so each call overwrites
        /// CurrContext for every holder of the instance.
        /// </summary>
        public static ContextViewModel CreateInstance(TContext context)
        {
            if (_instance == null)
            {
                _instance = new ContextViewModel();
            }
             _instance.CurrContext=context;
            return _instance;
        }
        #endregion
        
        #region Implement: PelrovelViewModelBase
        /// <summary>
        /// 分组
        /// </summary>
        /// <param name="groupName">根据哪个字段进行分组</param>
        public override void Group(string groupName)
        {
            // Zero in each timestamp is treated as not set: a task with a nonzero CompletedAt,
            // ArchivedAt, DeletedAt or TrashedAt is dropped, as is any item whose DataType is not
            // "task".
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(t => t.ContextId == CurrContext.UUID && t.CompletedAt == 0 && t.ArchivedAt == 0 && t.DeletedAt == 0 && t.TrashedAt == 0 && t.DataType == "task").ToList();
            _tasks.ForEach(t => t.CurrGroupBy = "context");
            _groupCacheDic = GroupByBox(_tasks);
            // Cleared before refilling so that repeated calls do not append duplicate headers and
            // tasks.
            AllTaskList.Clear();
            if (_groupCacheDic != null && _groupCacheDic.Count > 0)
            {
                foreach (var kv in _groupCacheDic)
                {
                    TaskGroupHeaderItem obj;
                    //假如某个标题为折叠状态
                    if (_isCollapsed)
                    {
                        // A collapsed group adds only its header, but GroupNumber still carries
                        // the full task count, so the count stays visible while the tasks are
                        // hidden.
                        if (_collapsedHeaders.Any(h => h == kv.Key))
                        {
                            obj = new TaskGroupHeaderItem()
                            {
                                GroupHeaderName = kv.Key,
                                IsCollapse = true,
                                GroupNumber = kv.Value.Count()
                            };
                            AllTaskList.Add(obj);
                            continue;
                        }
                    }
                    obj = new TaskGroupHeaderItem()
                    {
                        GroupHeaderName = kv.Key,
                        GroupNumber = kv.Value.Count()
                    };

                    AllTaskList.Add(obj);

                    // An expanded group's tasks follow its header in the order GroupByBox sorted
                    // them.
                    kv.Value.ForEach(t =>
                    {
                        AllTaskList.Add(t);
                    });
                }
            }
        }

        /// <summary>
        /// 按集合进行分组
        /// 分组逻辑为：
        /// 1.对默认分组进行分组
        /// 2.对重复任务进行分组
        /// 3.对每个分组内的任务进行排序
        /// 4.把多个分组注入字典中
        /// 5.返回分组字典
        /// </summary>
        /// <param name="tasks">任务数据集合</param>
        protected static Dictionary<string, List<Task>> GroupByBox(List<Task> tasks)
        {
            //默认分组
            var inboxList = new List<Task>();
            var todayList = new List<Task>();
            var nextList = new List<Task>();
            var tmrList = new List<Task>();
            var scheduledList = new List<Task>();
            var somedayList = new List<Task>();
            var waitingList = new List<Task>();
            //非默认分组
            var repeatList = new List<Task>();
            //循环分组结果
            var myGroup = new Dictionary<string, List<Task>>();
            // Each task lands in at most one group, checked in order: repeat mode first, then
            // inbox, today, next, tomorrow, scheduled, someday and waiting. A task flagged for
            // both today and next goes only to today, and a task with none of these flags appears
            // in no group.
            foreach (var tk in tasks)
            {
                // A RepeatMode that is null, empty or whitespace counts as non-repeating.
                if (!string.IsNullOrWhiteSpace(tk.RepeatMode))
                {
                    repeatList.Add(tk);
                    continue;
                }
                if (tk.IsInInboxBox)
                {
                    inboxList.Add(tk);
                    continue;
                }
                if (tk.IsInTodayBox)
                {
                    todayList.Add(tk);
                    continue;
                }
                if (tk.IsInNextBox)
                {
                    nextList.Add(tk);
                    continue;
                }
                if (tk.IsInTomorrowBox)
                {
                    tmrList.Add(tk);
                    continue;
                }
                if (tk.IsInScheduledBox)
                {
                    scheduledList.Add(tk);
                    continue;
                }
                if (tk.IsInSomeDayBox)
                {
                    somedayList.Add(tk);
                    continue;
                }
                if (tk.IsInWaitBox)
                {
                    waitingList.Add(tk);
                    continue;
                }
            }
            //对分得的每个组里面的数据进行默认排序操作
            if (inboxList.Count > 0)
            {
                // Empty groups are skipped throughout, so no header with a count of zero is
                // produced. Inbox is ordered newest UpdatedAt first.
                inboxList = inboxList.OrderByDescending(t => t.UpdatedAt).ToList();
                myGroup.Add(inbox, inboxList);
            }
            if (todayList.Count > 0)
            {
                todayList.Sort(TaskProjectTodayBoxComparer.GetInstance());
                myGroup.Add(today, todayList);
            }
            if (nextList.Count > 0)
            {
                // Next is ordered by Pos, ascending.
                nextList = nextList.OrderBy(t => t.Pos).ToList();
                myGroup.Add(next, nextList);
            }
            if (tmrList.Count > 0)
            {
                tmrList.Sort(TaskProjectTodayBoxComparer.GetInstance());
                myGroup.Add(tmr, tmrList);
            }
            if (scheduledList.Count > 0)
            {
                scheduledList.Sort(TaskProjectSchduleComparer.GetInstance());
                myGroup.Add(scheduled, scheduledList);
            }
            if (somedayList.Count > 0)
            {
                somedayList.Sort(TaskProjectSomadayComparer.GetInstance());
                myGroup.Add(someday, somedayList);
            }
            if (waitingList.Count > 0)
            {
                // Waiting is split: tasks with HasAssignToOrForwardBy come first. Each half is
                // sorted by Priority descending, then EndAt via TaskEndAtComparer, then SentAt,
                // then UpdatedAt.
                var watingLeft = waitingList.Where(t => !t.HasAssignToOrForwardBy);
                var watingRight = waitingList.Where(t => t.HasAssignToOrForwardBy);
                watingRight = watingRight.OrderByDescending(t => t.Priority).ThenBy(t => t.EndAt, new TaskEndAtComparer()).ThenBy(t => t.SentAt).ThenBy(t => t.UpdatedAt).ToList();
                watingLeft = watingLeft.OrderByDescending(t => t.Priority).ThenBy(t => t.EndAt, new TaskEndAtComparer()).ThenBy(t => t.SentAt).ThenBy(t => t.UpdatedAt).ToList();
                // The ToList calls above have already copied both halves. The Where queries read
                // waitingList lazily, so without those calls the halves would be empty once the
                // list is cleared here.
                waitingList.Clear();
                waitingList.AddRange(watingRight);
                waitingList.AddRange(watingLeft);
                myGroup.Add(waiting, waitingList);
            }
            if (repeatList.Count > 0)
            {
                repeatList.Sort(TaskProjectRepeatComparer.GetInstance());
                myGroup.Add(repeat, repeatList);
            }
            // Groups are added in the fixed order above, and Group enumerates this dictionary to
            // lay out its headers. Empty input returns an empty dictionary.
            return myGroup;
        }


        /// <summary>
        /// 刷新视图
        /// </summary>
        public override void RefreshView()
        {
            // LoadData only calls Sort, which runs before the base refresh.
            LoadData();
            base.RefreshView();
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="key">关键字</param>
        /// <returns>搜索分组结果</returns>
        public override Dictionary<string, List<Task>> Search(string key)
        {
            //得到所有符合搜索条件的任务
            var searchedTask = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
            //得到与正常界面分组结果相同的分组数据
            var tasksGroupDic = GroupByBox(searchedTask);
            // A task matches when the key is a case-insensitive substring of its Title or of a
            // non-null Note. For example, "Mail" matches the title "send mail". Matches are
            // regrouped by the same rules as the main view.
            return tasksGroupDic;
        }

        #endregion Implement: PelrovelViewModelBase

        #region Load Data

        /// <summary>
        /// Delegates to the base class's Sort.
        /// </summary>
        private void LoadData()
        {
            Sort();
        }
        #endregion
    }
}
