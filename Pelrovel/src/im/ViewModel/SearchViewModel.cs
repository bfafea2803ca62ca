/*
 * Runs task and goal searches for the search view and fills the inherited AllTaskList with group
 * headers, items and a trailing global-search button. One shared instance, created by
 * CreateSearchView, registers on the default Messenger for search-box messages. Each
 * TopSearchBoxMessage updates the quoted summary text and then calls GetTargetTasks. That method
 * either asks the Parent view model to search its own data ("Current" mode), or loads every task,
 * enriches it from MainViewModel.PelrovelCache, filters by title and buckets it with GroupByGlobal
 * ("Global" mode). The IsGlobalSearchVisible flag, set by CreateSearchView and cleared by
 * GlobalSearchCommand, decides which mode incoming messages use.
 */
using Pelrovel.Business;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.ViewModel.ViewModelHelper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ralvinia.Resources.Controls;

namespace Pelrovel.im.ViewModel
{
    public class SearchViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// These group titles are static initializers, so App.Message is called once when the type
        /// is initialized and the localized text is not read again afterwards.
        /// </summary>
        private static string _GH_Inbox = App.Message("Inbox");
        private static string _GH_Today = App.Message("Today");
        private static string _GH_Next = App.Message("Next");
        private static string _GH_Tomorrow = App.Message("Tomorrow");
        private static string _GH_Scheduled = App.Message("Scheduled");
        private static string _GH_Waiting = App.Message("Waiting");
        private static string _GH_Someday = App.Message("Someday");
        private static string _GH_ActPrj = App.Message("GroupActivePrj");
        private static string _GH_InactPrj = App.Message("GroupInactivePrj");
        private static string _GH_Completed = App.Message("GroupTitleCompleted");
        private static string _GH_Archived = App.Message("GroupTitleArchived");
        private static string _GH_Trash = App.Message("Trash");
        private static string _GH_Unknown = App.Message("GroupTitleUnknown");

        /// <summary>
        /// Holds every task loaded by the last global search, already enriched with subtasks, extra
        /// attributes and goals; each global search replaces it.
        /// </summary>
        private List<Pelrovel.DataAccess.Task> _searchRootCache;
        /// <summary>
        /// Last search string received from the search box, reused by GlobalSearchCommand when the
        /// user widens the search.
        /// </summary>
        private string _currSearchString = null;
        private static SearchViewModel _instance = null;
        private ICommand _globalSearchCommand = null;

        /// <summary>
        /// Created lazily on first read and reused. Clearing IsGlobalSearchVisible means later
        /// search-box messages are also forced into global mode, until CreateSearchView sets the
        /// flag again.
        /// </summary>
        public ICommand GlobalSearchCommand {
            get
            {
                if (_globalSearchCommand == null)
                {
                    _globalSearchCommand = new RelayCommand(() =>
                    {
                        IsGlobalSearchVisible = false;
                        GetTargetTasks(new TopSearchBoxMessage() { SearchMode = "Global", SearchString = _currSearchString, PriSearchMode = "Current" });
                    });
                }
                return _globalSearchCommand;
            }
        }

        private string _searchInfoGuide = null;
        public string SearchInfoGuide {
            get
            {
                return _searchInfoGuide;
            }

            set
            {
                _searchInfoGuide = value;
                RaisePropertyChanged(() => SearchInfoGuide);
            }
        }

        private string _searchInfoDetail = null;
        public string SearchInfoDetail {
            get
            {
                return _searchInfoDetail;
            }

            set
            {
                _searchInfoDetail = value;
                RaisePropertyChanged(() => SearchInfoDetail);
            }
        }

        /// <summary>
        /// Set to true only when the current thread culture is exactly "en-US", and set on every
        /// search message.
        /// </summary>
        private bool _isUSQueryVisible = false;
        public bool IsUSQueryVisible {
            get
            {
                return _isUSQueryVisible;
            }

            set
            {
                _isUSQueryVisible = value;
                RaisePropertyChanged(() => IsUSQueryVisible);
            }
        }

        /// <summary>
        /// When true, incoming search messages run with their own SearchMode. When false, they are
        /// rewritten to global mode.
        /// </summary>
        private bool _isGlobalSearchVisible = false;
        public bool IsGlobalSearchVisible {
            get
            {
                return _isGlobalSearchVisible;
            }

            set
            {
                _isGlobalSearchVisible = value;
                RaisePropertyChanged(() => IsGlobalSearchVisible);
            }
        }

        /// <summary>
        /// Private, so the only instance comes from CreateSearchView; the Messenger registrations
        /// below therefore happen once per process.
        /// </summary>
        private SearchViewModel()
        {
            Messenger.Default.Register<TopSearchBoxMessage>(this, (para) =>
            {
                var nCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // Non-US cultures get the search string wrapped in curly quotation marks and US
                // English gets straight quotes. For example, "milk" becomes “milk” in any other
                // culture.
                if (nCulture.Name != "en-US")
                {
                    IsUSQueryVisible = false;
                    SearchInfoDetail = string.Format("“{0}”", para.SearchString);
                }
                else
                {
                    IsUSQueryVisible = true;
                    SearchInfoDetail = string.Format("\"{0}\"", para.SearchString);
                }
                _currSearchString = para.SearchString;
                SearchInfoGuide = App.Message("SearcView_SearchInfo");
                // With the flag set, the message's own SearchMode is honored; otherwise a new
                // global-mode message with the same string replaces it.
                if (_isGlobalSearchVisible)
                {
                    GetTargetTasks(para);
                }
                else
                {
                    GetTargetTasks(new TopSearchBoxMessage() { SearchMode = "Global", SearchString = para.SearchString, PriSearchMode = "Current" });
                }
            });

            // Clearing the box does not touch AllTaskList here. It asks listeners to refresh the
            // content view for the Search box type, passing Parent as the view model.
            Messenger.Default.Register<ClearSearchBoxMessage>(this, (para) =>
            {
                Messenger.Default.Send<RefreshContantViewMessage>(new RefreshContantViewMessage() { CurrentBox = Pelrovel.DataAccess.Common.BoxTypes.Search, CurrentVM = this.Parent });
            });
        }

        /// <summary>
        /// 获得一个SearchViewModel类实例
        /// </summary>
        /// <returns>SearchViewModel类实例</returns>
        public static SearchViewModel CreateSearchView()
        {
            // Every call resets IsGlobalSearchVisible to true, so a reopened search view starts by
            // honoring each message's SearchMode again.
            if (_instance == null)
            {
                _instance = new SearchViewModel();
            }
            _instance.IsGlobalSearchVisible = true;
            return _instance;
        }

        /// <summary>
        /// Rebuilds AllTaskList for one search. "Current" delegates to the Parent view model and
        /// "Global" searches all tasks and goals. The two checks are separate, so a mode matching
        /// neither leaves the list unchanged.
        /// </summary>
        private void GetTargetTasks(TopSearchBoxMessage para)
        {
            var tmp = new List<Pelrovel.DataAccess.Task>();
            if (para.SearchMode == "Current")
            {
                //若当前界面为AllGoalsView
                if (Parent is AllGoalViewModel)
                {
                    // The goal view is searched through AllGoalViewModel.CreateInstance rather
                    // than through Parent, and its matches are listed without group headers.
                    var p = AllGoalViewModel.CreateInstance();
                    var result = p.SearchGoal(para.SearchString);

                    AllTaskList.Clear();
                    foreach (var g in result)
                    {
                        AllTaskList.Add(g);
                    }
                    // Every "Current" branch ends with a GlobalSearchButton item, so the user can
                    // always widen the search from the results list.
                    AllTaskList.Add(new GlobalSearchButton() { Command = GlobalSearchCommand });
                }
                else if (Parent is InboxViewModel)
                {
                    AllTaskList.Clear();
                    // Inbox results are flattened: tasks from all groups are listed in dictionary
                    // order with no group headers.
                    _groupCacheDic = Parent.Search(para.SearchString);

                    // A null result from Parent.Search leaves the list holding only the
                    // global-search button.
                    if (_groupCacheDic == null)
                    {
                        AllTaskList.Add(new GlobalSearchButton() { Command = GlobalSearchCommand });
                        return;
                    }

                    foreach (List<Pelrovel.DataAccess.Task> t in _groupCacheDic.Values)
                    {
                        foreach (Pelrovel.DataAccess.Task tt in t)
                        {
                            AllTaskList.Add(tt);
                        }
                    }
                    AllTaskList.Add(new GlobalSearchButton() { Command = GlobalSearchCommand });
                }
                else
                {
                    AllTaskList.Clear();
                    _groupCacheDic = Parent.Search(para.SearchString);

                    if (_groupCacheDic == null)
                    {
                        AllTaskList.Add(new GlobalSearchButton() { Command = GlobalSearchCommand });
                        return;
                    }

                    foreach (KeyValuePair<string, List<Pelrovel.DataAccess.Task>> kv in _groupCacheDic)
                    {
                        // A group counts as collapsed when collapsing is on and its key is among
                        // the collapsed headers. It then shows only a header marked IsCollapse
                        // with the group size, and its tasks are omitted.
                        if (_isCollapsed && (_collapsedHeaders != null && _collapsedHeaders.Count != 0) && _collapsedHeaders.Any(h => h == kv.Key))
                        {
                            
                            // The "Ungrouped" key never gets a header, so when it is collapsed
                            // nothing at all is shown for it.
                            if (kv.Key.Equals("Ungrouped"))
                            {
                                continue;
                            }
                            AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, IsCollapse = true, GroupNumber = kv.Value.Count() });
                            continue;
                        }
                        if (!kv.Key.Equals("Ungrouped"))
                        {
                            AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() });
                        }
                        kv.Value.ForEach(t =>
                        {
                            AllTaskList.Add(t);
                        });
                    }
                    AllTaskList.Add(new GlobalSearchButton() { Command = GlobalSearchCommand });
                }
            }

            // Global mode adds no GlobalSearchButton, since the search is already global.
            if (para.SearchMode == "Global")
            {
                AllTaskList.Clear();
                // The full task list is loaded fresh from the business service on each global
                // search. It is then filled in from the shared cache, so its subtasks, extra
                // attributes and goals match what the main view holds.
                _searchRootCache = Pelrovel.Business.Service.GetAllTasks();
                _searchRootCache.LoadSubtasksForTaskList(MainViewModel.PelrovelCache.AllSubtasks);
                _searchRootCache.LoadExtraAttributeForTaskList(MainViewModel.PelrovelCache.cs,MainViewModel.PelrovelCache.ps);
                _searchRootCache.LoadGoalForTaskList(MainViewModel.PelrovelCache.AllGoals);

                //筛选标题中含有关键字的任务
                tmp = _searchRootCache.Where(P => P.Title.ToLower().Contains(para.SearchString.ToLower())).ToList();
                // Tasks (by Title) and goals (by Name) are matched the same way, as a
                // case-insensitive substring after ToLower on both sides. For example, "Rep"
                // matches "Quarterly report".
                var goals = MainViewModel.PelrovelCache.AllGoals.Where(p => p.Name.ToLower().Contains(para.SearchString.ToLower())).ToList();

                // With no matching tasks, an empty dictionary is used so matching goals can still
                // be added below.
                if (tmp != null && tmp.Count != 0)
                {
                    _groupCacheDic = GroupByGlobal(tmp);
                }
                else
                {
                    _groupCacheDic = new Dictionary<string, List<Pelrovel.DataAccess.Task>>();
                }

                foreach (KeyValuePair<string, List<Pelrovel.DataAccess.Task>> kv in _groupCacheDic)
                {
                    // "Ungrouped" gets no header here either, although GroupByGlobal only produces
                    // localized group titles.
                    if (!kv.Key.Equals("Ungrouped"))
                    {
                        AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() });
                    }
                    
                    kv.Value.ForEach(t =>
                    {
                        AllTaskList.Add(t);
                    });
                }
                // Goals are recorded in _groupCacheDic under the localized "Goal" title and also
                // appended after all task groups, with their own header and count.
                if (goals.Count != 0)
                {
                    // Dictionary.Add throws if the key already exists, so this relies on no task
                    // group title being equal to the localized "Goal" text.
                    _groupCacheDic.Add(App.Message("Goal"), new List<Pelrovel.DataAccess.Task>());
                    goals.ForEach(p => { _groupCacheDic[App.Message("Goal")].Add(p); });
                    AllTaskList.Add(new TaskGroupHeaderItem() { GroupHeaderName = App.Message("Goal"), GroupNumber = goals.Count() });
                    goals.ForEach(t =>
                    {
                        AllTaskList.Add(t);
                    });
                }
            }
        }

        /// <summary>
        /// True only for a task whose Attribute is "plan", that is Actived, has the given DataType,
        /// has no RepeatMode and starts before the given start-of-tomorrow value.
        /// </summary>
        private static bool IsAtToday(string type, long startOfTomorrowMills, Pelrovel.DataAccess.Task each)
        {
            return ("plan".Equals(each.Attribute) && each.Actived == true && each.DataType.Equals(type) && each.RepeatMode == null && each.StartAt < startOfTomorrowMills);
        }

        /// <summary>
        /// Splits tasks into Overdue, All-day, AM and PM buckets, checked in that order. Each pass
        /// removes its matches from the caller's list, so a task lands in one bucket at most, and
        /// the caller's list is modified. Empty buckets are not added.
        /// </summary>
        private static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByStartTime(List<Pelrovel.DataAccess.Task> tasks)
        {
            var tmpTasks = new List<Pelrovel.DataAccess.Task>();
            var taskGroup = new Dictionary<string, List<Pelrovel.DataAccess.Task>>();
            var startOfTodayMills = Pelrovel.DataAccess.Util.DateUtils.StartOfTodayMills();
            foreach (Pelrovel.DataAccess.Task each in tasks)
            {
                // Anything starting before the start of today is Overdue regardless of its time of
                // day, so a task from yesterday at 00:00 is not All-day.
                if (each.StartAt < startOfTodayMills)
                {
                    tmpTasks.Add(each);
                }
            }

            if (tmpTasks.Count > 0)
            {
                taskGroup.Add("Overdue", tmpTasks);
                foreach (Pelrovel.DataAccess.Task each in tmpTasks)
                {
                    tasks.Remove(each);
                }
            }

            // All-day
            tmpTasks = new List<Pelrovel.DataAccess.Task>();
            foreach (Pelrovel.DataAccess.Task each in tasks)
            {
                var d = Pelrovel.DataAccess.Util.DateUtils.ConvertToDateTime(each.StartAt);
                // A start time of exactly midnight marks an all-day task; for example, today at
                // 00:00 goes here, not to AM.
                if (d.TimeOfDay.Equals(new TimeSpan(0, 0, 0)))
                {
                    tmpTasks.Add(each);
                }
            }
            if (tmpTasks.Count > 0)
            {
                taskGroup.Add("All-day", tmpTasks);

                foreach (Pelrovel.DataAccess.Task each in tmpTasks)
                {
                    tasks.Remove(each);
                }
            }

            // AM
            tmpTasks = new List<Pelrovel.DataAccess.Task>();
            foreach (Pelrovel.DataAccess.Task each in tasks)
            {
                var d =  Pelrovel.DataAccess.Util.DateUtils.ConvertToDateTime(each.StartAt);
                // Strictly before noon: 09:30 goes to AM.
                if (d.TimeOfDay < new TimeSpan(12, 0, 0))
                {
                    tmpTasks.Add(each);
                }
            }
            if (tmpTasks.Count > 0)
            {
                taskGroup.Add("AM", tmpTasks);

                foreach (Pelrovel.DataAccess.Task each in tmpTasks)
                {
                    tasks.Remove(each);
                }
            }

            // PM
            tmpTasks = new List<Pelrovel.DataAccess.Task>();
            foreach (Pelrovel.DataAccess.Task each in tasks)
            {
                var d =  Pelrovel.DataAccess.Util.DateUtils.ConvertToDateTime(each.StartAt);
                // Strictly after noon, so a task starting at exactly 12:00:00 matches neither AM
                // nor PM. It stays in the caller's list and is not in the returned groups.
                if (d.TimeOfDay > new TimeSpan(12, 0, 0))
                {
                    tmpTasks.Add(each);
                }
            }
            if (tmpTasks.Count > 0)
            {
                taskGroup.Add("PM", tmpTasks);

                foreach (Pelrovel.DataAccess.Task each in tmpTasks)
                {
                    tasks.Remove(each);
                }
            }

            tmpTasks = new List<Pelrovel.DataAccess.Task>();
            //rest group has no time specified
            return taskGroup;
        }

        /// <summary>
        /// Puts each task in exactly one bucket by the first matching rule below, then returns only
        /// the non-empty buckets keyed by their localized titles.
        /// </summary>
        private static Dictionary<string, List<Pelrovel.DataAccess.Task>> GroupByGlobal(List<Pelrovel.DataAccess.Task> tasks)
        {
            var tmpTasks = new List<Pelrovel.DataAccess.Task>();
            var eInbox = new List<Pelrovel.DataAccess.Task>();
            var eNext = new List<Pelrovel.DataAccess.Task>();
            var eToday = new List<Pelrovel.DataAccess.Task>();
            var eTomorrow = new List<Pelrovel.DataAccess.Task>();
            var eScheduled = new List<Pelrovel.DataAccess.Task>();
            var eWaiting = new List<Pelrovel.DataAccess.Task>();
            var eRest = new List<Pelrovel.DataAccess.Task>();
            var eAct = new List<Pelrovel.DataAccess.Task>();
            var eInAct = new List<Pelrovel.DataAccess.Task>();
            var eCompleted = new List<Pelrovel.DataAccess.Task>();
            var eArchived = new List<Pelrovel.DataAccess.Task>();
            var eTrash = new List<Pelrovel.DataAccess.Task>();
            var eSomeday = new List<Pelrovel.DataAccess.Task>();

            var taskGroup = new Dictionary<string, List<Pelrovel.DataAccess.Task>>();
            var startOfTomorrow = Pelrovel.DataAccess.Util.DateUtils.StartOfTomorrowMills();
            var startOfDayAfterTomorrow = Pelrovel.DataAccess.Util.DateUtils.StartOfDayAfterTomorrowMills();

            foreach (Pelrovel.DataAccess.Task each in tasks)
            {
                // Archived, completed and trashed are checked before any attribute or date. For
                // example, a completed task with Attribute "next" goes to Completed, not Next.
                if (each.ArchivedAt != 0)
                {
                    eArchived.Add(each);
                    continue;
                }
                if (each.CompletedAt != 0)
                {
                    eCompleted.Add(each);
                    continue;
                }
                if (each.TrashedAt != 0)
                {
                    eTrash.Add(each);
                    continue;
                }
                // Projects are grouped by Status. A project whose Status is neither "active" nor
                // "inactive" falls through to the remaining rules.
                if (each.DataType == Pelrovel.Business.Model.DataType.project.ToString() && each.Status == "active")
                {
                    eAct.Add(each);
                    continue;
                }
                if (each.DataType == Pelrovel.Business.Model.DataType.project.ToString() && each.Status == "inactive")
                {
                    eInAct.Add(each);
                    continue;
                }
                // Inbox needs both the Inbox box type and the "inbox" attribute; "noplan" maps to
                // the Someday group.
                if (each.BoxType == Pelrovel.DataAccess.Common.BoxTypes.Inbox && each.Attribute == "inbox")
                {
                    eInbox.Add(each);
                    continue;
                }
                if (each.Attribute == "noplan")
                {
                    eSomeday.Add(each);
                    continue;
                }
                if (each.Attribute == "waiting")
                {
                    eWaiting.Add(each);
                    continue;
                }
                if (each.Attribute == "next")
                {
                    eNext.Add(each);
                    continue;
                }
                // Only the upper bound is checked, so an overdue task (StartAt before today) is
                // also grouped under Today. It must have DataType "task" and not be in the
                // scheduled box.
                if (each.StartAt < startOfTomorrow && each.DataType == "task" && !each.IsInScheduledBox)
                {
                    eToday.Add(each);
                    continue;
                }
                // Covers the one-day window from the start of tomorrow up to, but not including,
                // the start of the day after. A StartAt equal to the start of tomorrow lands here.
                if (each.StartAt >= startOfTomorrow && each.StartAt < startOfDayAfterTomorrow)
                {
                    eTomorrow.Add(each);
                    continue;
                }
                // Items in the scheduled box or with a repeat mode that matched no earlier rule go
                // to Scheduled; for example, a scheduled task for next week.
                if (each.IsInScheduledBox || each.RepeatMode != null)
                {
                    eScheduled.Add(each);
                    continue;
                }
                // Whatever matches none of the rules is shown under the "unknown" group title.
                eRest.Add(each);
            }

            // Groups are added in this fixed sequence: Inbox, Today, Next, Tomorrow, Scheduled,
            // Someday, Waiting, active and inactive projects, Completed, Archived, Trash, then the
            // unknown group.
            if (eInbox.Count > 0)
            {
                taskGroup.Add(_GH_Inbox, eInbox);
            }
            if (eToday.Count > 0)
            {
                taskGroup.Add(_GH_Today, eToday);
            }
            if (eNext.Count > 0)
            {
                taskGroup.Add(_GH_Next, eNext);
            }
            if (eTomorrow.Count > 0)
            {
                taskGroup.Add(_GH_Tomorrow, eTomorrow);
            }
            if (eScheduled.Count > 0)
            {
                taskGroup.Add(_GH_Scheduled, eScheduled);
            }
            if (eSomeday.Count > 0)
            {
                taskGroup.Add(_GH_Someday, eSomeday);
            }
            if (eWaiting.Count > 0)
            {
                taskGroup.Add(_GH_Waiting, eWaiting);
            }
            if (eAct.Count > 0)
            {
                taskGroup.Add(_GH_ActPrj, eAct);
            }
            if (eInAct.Count > 0)
            {
                taskGroup.Add(_GH_InactPrj, eInAct);
            }
            if (eCompleted.Count > 0)
            {
                taskGroup.Add(_GH_Completed, eCompleted);
            }
            if (eArchived.Count > 0)
            {
                taskGroup.Add(_GH_Archived, eArchived);
            }
            if (eTrash.Count > 0)
            {
                taskGroup.Add(_GH_Trash, eTrash);
            }
            if (eRest.Count > 0)
            {
                taskGroup.Add(_GH_Unknown, eRest);
            }
            return taskGroup;
        }

        /// <summary>
        /// Always returns an empty dictionary; the search view's own results come from
        /// GetTargetTasks.
        /// </summary>
        public override Dictionary<string, List<Pelrovel.DataAccess.Task>> Search(string key)
        {
            return new Dictionary<string, List<Pelrovel.DataAccess.Task>>();
        }

        /// <summary>
        /// Intentionally empty; the list is rebuilt only by GetTargetTasks.
        /// </summary>
        public override void RefreshView()
        {
            
        }

    }
}
