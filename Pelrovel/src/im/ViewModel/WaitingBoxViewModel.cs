/*
 * Builds the "waiting" box view: it pulls active tasks marked waiting from the shared cache, drops
 * those whose project is inactive, and loads assignees for tasks that have them. Group then splits
 * them by contact, deadline, context, project or priority into labelled lists and flattens them
 * into AllTaskList as header items followed by their tasks. Search reuses whichever grouping
 * function Group last chose, so Group must run before Search. Most state is static (contact list,
 * group labels, last search result), so every instance shares it.
 */
using Pelrovel.Business;
using Pelrovel.Business.Util;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Ralvinia.Resources.Controls;
using NLog;
using System.Threading;

namespace Pelrovel.im.ViewModel
{
    public class WaitingBoxViewModel : PelrovelViewModelBase
    {
        #region Constructor
        /// <summary>
        /// Lazily created shared instance; the public constructor still allows other instances,
        /// which see the same static fields.
        /// </summary>
        private static WaitingBoxViewModel _instance = null;
        public static WaitingBoxViewModel CreateInstance()
        {
            if (_instance == null)
            {
                _instance = new WaitingBoxViewModel();
            }
            return _instance;
        }

        public WaitingBoxViewModel()
        {
        }

        /// <summary>
        /// Must run before any grouping, because it fills the static _contactList that
        /// GroupByContact walks and the _tasks list every grouping reads.
        /// </summary>
        private void LoadData()
        {
            _contactList = MainViewModel.PelrovelCache.AllContact;
            TasksGroups.Clear();
            // Keeps only tasks whose Attribute is "waiting" and that are active; ToList gives a
            // private list that the loop below can shrink without touching the cache.
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(t => t.Attribute == "waiting" && t.Actived).ToList();
            // Walks backwards so RemoveAt does not shift the entries still to be checked.
            for (int i = _tasks.Count() - 1; i >= 0; i--)
            {
                if (!string.IsNullOrWhiteSpace(_tasks[i].ProjectId))
                {
                    Pelrovel.DataAccess.Task task = MainViewModel.PelrovelCache.AllProjects.FirstOrDefault(p => p.UUID == _tasks[i].ProjectId);
                    // A task is dropped only when its project is found and inactive; a project id
                    // with no matching project keeps the task.
                    if (task != null && task.Status == Default.INACTIVE)
                    {
                        _tasks.RemoveAt(i);
                    }
                }
            }
            _tasks.ForEach(t =>
            {
                // Assignees are fetched only when the count is nonzero; other tasks keep whatever
                // AssignmentItems they already hold, which GroupByContact reads.
                if (t.AssignmentCount != 0)
                {
                    t.AssignmentItems = Service.GetAssignmentItemsByTask(t.UUID, t.RepeatNo);
                }
            });
            Sort();
        }

        #endregion


        /// <summary>
        /// Case-insensitive substring match on Title, or on Note when it is not null; for example
        /// key "rep" matches a title "Weekly Report". The matches are grouped with the function
        /// Group last set, and the result is also kept in the static _oriDic.
        /// </summary>
        public override Dictionary<string, List<Pelrovel.DataAccess.Task>> Search(string key)
        {
            List<Pelrovel.DataAccess.Task> _searchList = _tasks.Where(P => (P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower())))).ToList();
            _oriDic = _currentGroupByFunc(_searchList);
            return _oriDic;

        }

        #region Overrides

        /// <summary>
        /// Reloads from the cache before the base refresh, so the base class works on the freshly
        /// filtered task list.
        /// </summary>
        public override void RefreshView()
        {
            LoadData();
            base.RefreshView();
        }

        public override void SaveGroupBy(string groupBy)
        {
            // Stored under the "waiting" box type, the same key GetGroupByCommand looks up.
            ActualSaveGroupBy("waiting", groupBy);

        }

        /// <summary>
        /// Reads the grouping saved on the cached "waiting" box; with no such box an empty command
        /// is returned.
        /// </summary>
        protected override PopupCommand GetGroupByCommand()
        {
            DataAccess.Box box = MainViewModel.PelrovelCache.Boxes.FirstOrDefault(b => b.Type == "waiting");
            if (box == null)
            {
                return new PopupCommand();
            }
            string group = box.GroupBy;
            PopupCommand groupByCommand = ConvertToGroupByCommand(group);
            return groupByCommand;
        }

        /// <summary>
        /// Sets both the function Search will reuse and the cached groups; any name not in the list
        /// below falls back to grouping by contact.
        /// </summary>
        public override void Group(string groupName)
        {
            CurrentGroupby = groupName;
            if (groupName == "contact")
            {
                _currentGroupByFunc = GroupByContact;
                _groupCacheDic = GroupByContact(_tasks);
            }
            else if (groupName == "endtime")
            {
                _currentGroupByFunc = GroupByEndTime;
                _groupCacheDic = GroupByEndTime(_tasks);
            }
            else if (groupName == "context")
            {
                _currentGroupByFunc = GroupByContext;
                _groupCacheDic = GroupByContext(_tasks);
            }
            else if (groupName == "project")
            {
                _currentGroupByFunc = GroupByProject;
                _groupCacheDic = GroupByProject(_tasks);
            }
            else if (groupName == "priority")
            {
                _currentGroupByFunc = GroupByPriority;
                _groupCacheDic = GroupByPriority(_tasks);
            }
            else
            {
                //默认
                _currentGroupByFunc = GroupByContact;
                _groupCacheDic = GroupByContact(_tasks);
            }

            // Flattens the groups into one list: a header item carrying the group name and task
            // count, then that group's tasks.
            this.AllTaskList.Clear();
            foreach (KeyValuePair<string, List<Task>> kv in _groupCacheDic)
            {
                // A header is collapsed only when collapsing is on and its name is in
                // _collapsedHeaders; its tasks are skipped, but the header still shows their
                // count.
                if (this._isCollapsed && this._collapsedHeaders.Any(h => h == kv.Key))
                {
                    this.AllTaskList.Add(new Pelrovel.im.Model.TaskGroupHeaderItem() { GroupHeaderName = kv.Key, IsCollapse = true, GroupNumber = kv.Value.Count() });
                    continue;
                }
                else
                {
                    this.AllTaskList.Add(new Pelrovel.im.Model.TaskGroupHeaderItem() { GroupHeaderName = kv.Key, GroupNumber = kv.Value.Count() });
                }

                kv.Value.ForEach(t =>
                {
                    AllTaskList.Add(t);
                });
            }

        }

        public override IEnumerable<PopupCommand> GetGroups()
        {
            // The No values match the names Group accepts; contact starts checked, matching
            // Group's fallback.
            return new List<PopupCommand>() { 
                   new PopupCommand(){No="contact",Txt= App.Message("GroupContact"),IsChecked=true}, 
                 new PopupCommand(){No="endtime", Txt= App.Message("GroupDeadline"),IsChecked=false},
                  new PopupCommand(){No="context", Txt= App.Message("GroupContext"),IsChecked=false}, 
                 new PopupCommand(){No="project", Txt= App.Message("GroupProject"),IsChecked=false}, 
                 new PopupCommand(){No="priority", Txt= App.Message("GroupPriority"),IsChecked=false} 
           };
        }
        #endregion

        #region Private
        /// <summary>
        /// Last search result; static, so it is shared across instances.
        /// </summary>
        private static Dictionary<string, List<DataAccess.Task>> _oriDic = null;

        private static List<DataAccess.Contact> _contactList;

        /// <summary>
        /// These hide base members with new and are static, so each label is resolved from
        /// App.Message once, when the type is first used.
        /// </summary>
        private new static string _beforeToday = App.Message("GroupTitleBeforeToday");
        private new static string _today = App.Message("GroupTitleToday");
        private new static string _tommorrow = App.Message("GroupTitleTomorrow");
        private new static string _thisWeek = App.Message("GroupTitleThisWeek");
        private new static string _nextWeek = App.Message("GroupTitleNextWeek");
        private new static string _thisMonth = App.Message("GroupTitleThisMonth");
        private new static string _nextMonthandLater = App.Message("GroupTitleNextMonthAndLater");
        private new static string _noStartTime = App.Message("GroupTitleNoStartTime");
        private new static string _noEndTime = App.Message("GroupTitleDeadlineNoDeadline");
        private new static string _overdue = App.Message("GroupTitleDeadlineOverdue");

        private new static string _high = App.Message("High");
        private new static string _medium = App.Message("Medium");
        private new static string _low = App.Message("Low");
        private new static string _nopriority = App.Message("GroupTitlePriorityNone");
        private new static string _noProject = App.Message("GroupTitleNoProject");
        private new static string _noContext = App.Message("GroupTitleNoContext");
        private new static string _allday = App.Message("GroupTitleAllday");
        private new static string _am = App.Message("GroupTitleAM");
        private new static string _pm = App.Message("GroupTitlePM");
        private new static string _ungrouped = App.Message("GroupTitleUngrouped");

        /// <summary>
        /// Builds groups in three passes over a shrinking copy of the input: known contacts, then
        /// delegates not in the contact list, then the rest. Each pass removes its tasks from
        /// _allLeft, so a task shows up in one group only.
        /// </summary>
        private static Dictionary<string, List<DataAccess.Task>> GroupByContact(List<DataAccess.Task> tasks)
        {
            Dictionary<string, List<DataAccess.Task>> result = new Dictionary<string, List<DataAccess.Task>>();
            List<DataAccess.Task> _allLeft = new List<DataAccess.Task>(tasks);
            List<DataAccess.Task> currentList;
            // Contacts are visited in _contactList order; a task assigned to several known
            // contacts lands under the first of them.
            foreach (Pelrovel.DataAccess.Contact contact in _contactList)
            {
                currentList = new List<DataAccess.Task>();
                foreach (DataAccess.Task t in _allLeft)
                {
                    if (t.AssignmentItems != null)
                    {
                        // A single assignee must match exactly; with several assignees any match
                        // counts.
                        if (t.AssignmentItems.Count == 1 && t.AssignmentItems[0].Email == contact.Email)
                        {
                            currentList.Add(t);
                        }
                        else if (t.AssignmentItems.Count > 1 && t.AssignmentItems.Any(p => p.Email == contact.Email))
                        {
                            currentList.Add(t);
                        }
                    }
                }
                if (currentList.Count > 0)
                {
                    // The registry language wins; without it the current thread culture name is
                    // used.
                    string language = RegistryUtils.GetLanguage() == null ? System.Threading.Thread.CurrentThread.CurrentCulture.Name : RegistryUtils.GetLanguage();
                    string key;
                    // Japanese puts the label after the name, e.g. "Name(mail) <label>" instead of
                    // "<label> Name(mail)".
                    if (language == "ja-JP")
                    {
                        key = string.Format("{1}({2}) {0}", App.Message("GroupTitleSendTo"), contact.Name, contact.Email);
                    }
                    else
                    {
                        key = string.Format("{0} {1}({2})", App.Message("GroupTitleSendTo"), contact.Name, contact.Email);
                    }
                    // Highest priority first, then earliest EndAt, then oldest UpdatedAt.
                    currentList = currentList.OrderByDescending(t => t.Priority).ThenBy(t => t.EndAt).ThenBy(t => t.UpdatedAt).ToList();
                    result[key] = currentList;
                    foreach (Pelrovel.DataAccess.Task t in currentList)
                    {
                        _allLeft.Remove(t);
                    }
                }
            }

            // Whatever is left here had no assignee among the known contacts.
            if (_allLeft.Count > 0)
            {
                List<DataAccess.Task> delegateList = new List<DataAccess.Task>();
                foreach (DataAccess.Task t in _allLeft)
                {
                    if (t.AssignmentItems != null && t.AssignmentItems.Count > 0)
                    {
                        delegateList.Add(t);
                    }
                }
                // Leftover delegated tasks are keyed by their first assignee's email; a repeated
                // email rebuilds the same group and writes it to the same key again.
                IEnumerable<string> unknownContactList = delegateList.Select(each => each.AssignmentItems[0].Email);
                foreach (string email in unknownContactList)
                {
                    IEnumerable<DataAccess.Task> tmpList = delegateList.Where(p => p.AssignmentItems[0].Email == email);
                    if (tmpList.Count() >= 1)
                    {

                        string language = RegistryUtils.GetLanguage() == null ? System.Threading.Thread.CurrentThread.CurrentCulture.Name : RegistryUtils.GetLanguage();
                        string indexSecString;
                        // An empty email gets the unknown-contact label instead of the send-to
                        // label.
                        if (string.IsNullOrEmpty(email))
                        {
                            indexSecString = App.Message("GroupTitleUnknownContact");
                        }
                        else
                        {
                            indexSecString = App.Message("GroupTitleSendTo");
                        }
                        string key;
                        if (language == "ja-JP")
                        {
                            key = string.Format("{1} {0}", indexSecString, email);
                        }
                        else
                        {
                            key = string.Format("{0} {1}", indexSecString, email);
                        }
                        tmpList = tmpList.OrderByDescending(t => t.Priority).ThenBy(t => t.EndAt).ThenBy(t => t.UpdatedAt).ToList();
                        // ToList materializes the lazy, sorted query before the removal loop below
                        // changes _allLeft.
                        result[key] = tmpList.ToList();
                        foreach (Pelrovel.DataAccess.Task t in tmpList)
                        {
                            _allLeft.Remove(t);
                        }
                    }
                }
            }

            // After the delegate pass removes every leftover task with assignees, only tasks with
            // null or empty AssignmentItems remain here, grouped under the "my task" label.
            if (_allLeft.Count > 0)
            {
                string key = ResourceHandler.GetMessage("GroupTitleMyTask");
                _allLeft = _allLeft.OrderByDescending(t => t.Priority).ThenBy(t => t.EndAt).ThenBy(t => t.UpdatedAt).ToList();
                result[key] = _allLeft;
            }

            return result;
        }

        /// <summary>
        /// Sorts tasks into deadline buckets by comparing EndAt (milliseconds) against bounds from
        /// DateUtils. Each non-empty bucket is sorted with TaskWaitingComparer and added from
        /// overdue to no-deadline, so headers come in that order.
        /// </summary>
        protected static Dictionary<string, List<DataAccess.Task>> GroupByEndTime(List<DataAccess.Task> tasks)
        {
            List<DataAccess.Task> yesterday = new List<DataAccess.Task>();
            List<DataAccess.Task> today = new List<DataAccess.Task>();
            List<DataAccess.Task> tomorrow = new List<DataAccess.Task>();
            List<DataAccess.Task> thisWeek = new List<DataAccess.Task>();
            List<DataAccess.Task> nextWeek = new List<DataAccess.Task>();
            List<DataAccess.Task> thisMonth = new List<DataAccess.Task>();
            List<DataAccess.Task> nextMonthAndLater = new List<DataAccess.Task>();
            List<DataAccess.Task> noEndTime = new List<DataAccess.Task>();

            Dictionary<string, List<DataAccess.Task>> result = new Dictionary<string, List<DataAccess.Task>>();
            foreach (DataAccess.Task each in tasks)
            {
                // An EndAt of zero means no deadline.
                if (each.EndAt != 0)
                {
                    //超期 
                    if (each.EndAt < DateUtils.StartOfTodayMills())
                    {
                        yesterday.Add(each);
                    }
                    else if (each.EndAt < DateUtils.StartOfTomorrowMills())
                    {
                        today.Add(each);
                    }
                    else if (each.EndAt < DateUtils.StartOfDayAfterTomorrowMills())
                    {
                        tomorrow.Add(each);
                    }
                    else if (each.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(7), System.DayOfWeek.Monday)))
                    {
                        thisWeek.Add(each);
                    }
                    else if (each.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfWeek(DateTime.Now.AddDays(14), System.DayOfWeek.Monday)))
                    {
                        nextWeek.Add(each);
                    }
                    else if (each.EndAt < DateUtils.TotalMilliseconds(DateUtils.StartOfNextMonth(DateTime.Now)))
                    {
                        thisMonth.Add(each);
                    }
                    else
                    {
                        nextMonthAndLater.Add(each);
                    }
                }
                else
                {
                    noEndTime.Add(each);
                }
            }

            if (yesterday.Count > 0)
            {
                yesterday.Sort(TaskWaitingComparer.GetInstance());
                // This bucket is shown under the overdue label.
                result.Add(_overdue, yesterday);
            }

            if (today.Count > 0)
            {
                today.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_today, today);
            }

            if (tomorrow.Count > 0)
            {
                tomorrow.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_tommorrow, tomorrow);
            }

            if (thisWeek.Count > 0)
            {
                thisWeek.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_thisWeek, thisWeek);
            }

            if (nextWeek.Count > 0)
            {
                nextWeek.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_nextWeek, nextWeek);
            }

            if (thisMonth.Count > 0)
            {
                thisMonth.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_thisMonth, thisMonth);
            }

            if (nextMonthAndLater.Count > 0)
            {
                nextMonthAndLater.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_nextMonthandLater, nextMonthAndLater);
            }

            if (noEndTime.Count > 0)
            {
                noEndTime.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_noEndTime, noEndTime);
            }
            return result;
        }

        /// <summary>
        /// One group per cached context, keyed by context name. A task whose ContextId is non-blank
        /// but matches no context appears in no group.
        /// </summary>
        protected static Dictionary<string, List<DataAccess.Task>> GroupByContext(List<DataAccess.Task> tasks)
        {
            Dictionary<string, List<DataAccess.Task>> result = new Dictionary<string, List<DataAccess.Task>>();
            List<TContext> Contexts = MainViewModel.PelrovelCache.AllContexts;
            List<DataAccess.Task> currentList;
            foreach (TContext context in Contexts)
            {
                currentList = tasks.Where(t => t.ContextId == context.UUID).ToList();
                if (currentList.Count > 0)
                {
                    // Two contexts with the same name share a key, so their tasks merge into one
                    // group, which is then sorted again.
                    if (result.ContainsKey(context.Name)) currentList.AddRange(result[context.Name]);
                    currentList.Sort(TaskWaitingComparer.GetInstance());
                    result[context.Name] = currentList;
                }
            }

            // A blank or whitespace ContextId counts as no context.
            List<DataAccess.Task> noContexts = tasks.Where(t => string.IsNullOrWhiteSpace(t.ContextId)).ToList();
            if (noContexts.Count > 0)
            {
                noContexts.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_noContext, noContexts);
            }
            return result;
        }

        /// <summary>
        /// Same scheme as GroupByContext, applied to projects from the cache and keyed by project
        /// title. Tasks whose ProjectId is non-blank but matches no cached project appear in no
        /// group.
        /// </summary>
        protected static Dictionary<string, List<DataAccess.Task>> GroupByProject(List<DataAccess.Task> tasks)
        {

            Dictionary<string, List<DataAccess.Task>> result = new Dictionary<string, List<DataAccess.Task>>();
            List<DataAccess.Task> projectList = MainViewModel.PelrovelCache.AllProjects;
            List<DataAccess.Task> currentList;

            foreach (DataAccess.Task each in projectList)
            {
                currentList = tasks.Where(t => t.ProjectId == each.UUID).ToList();
                if (currentList.Count > 0)
                {
                    // Projects with the same title share one merged, re-sorted group.
                    if (result.ContainsKey(each.Title)) currentList.AddRange(result[each.Title]);
                    currentList.Sort(TaskWaitingComparer.GetInstance());
                    result[each.Title] = currentList;
                }
            }

            List<DataAccess.Task> noProjects = tasks.Where(t => string.IsNullOrWhiteSpace(t.ProjectId)).ToList();
            if (noProjects.Count > 0)
            {
                noProjects.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_noProject, noProjects);
            }
            return result;
        }

        /// <summary>
        /// Priority 3 is high, 2 medium and 1 low; any other value, including zero, goes under no
        /// priority. Groups are added from high to none.
        /// </summary>
        protected static Dictionary<string, List<DataAccess.Task>> GroupByPriority(List<DataAccess.Task> tasks)
        {
            List<DataAccess.Task> low = new List<DataAccess.Task>();
            List<DataAccess.Task> middle = new List<DataAccess.Task>();
            List<DataAccess.Task> high = new List<DataAccess.Task>();
            List<DataAccess.Task> none = new List<DataAccess.Task>();
            Dictionary<string, List<DataAccess.Task>> result = new Dictionary<string, List<DataAccess.Task>>();
            foreach (DataAccess.Task t in tasks)
            {
                if (t.Priority == 3)
                {
                    high.Add(t);
                }
                else if (t.Priority == 2)
                {
                    middle.Add(t);
                }
                else if (t.Priority == 1)
                {
                    low.Add(t);
                }
                else
                {
                    none.Add(t);
                }
            }

            if (high.Count > 0)
            {
                high.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_high, high);
            }
            if (middle.Count > 0)
            {
                middle.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_medium, middle);
            }
            if (low.Count > 0)
            {
                low.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_low, low);
            }
            if (none.Count > 0)
            {
                none.Sort(TaskWaitingComparer.GetInstance());
                result.Add(_nopriority, none);
            }

            return result;
        }

        #endregion
    }
}
