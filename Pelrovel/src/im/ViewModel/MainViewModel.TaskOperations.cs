/*
 * Handles the task lifecycle and the list layout for the main view model: completing, reopening
 * and trashing tasks and projects, recounting box badges, and grouping the flat task list into
 * headed sections. Each change of state updates the Task object, the in-memory lists _taskList,
 * _completedTaskList and _trashTaskList, and the Service layer. It then calls InitTasksCollection
 * and ResetCount so the visible list and the badge counts follow the new state. Project operations
 * also touch the navigation view model, either removing the project's entries or reloading box
 * data. The GroupBy methods share tempTaskList and sortedTasks, moving tasks out of the first into
 * the second, mostly behind TaskGroupItem headers.
 */
namespace Pelrovel.im.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Pelrovel.DataAccess;
    using Pelrovel.DataAccess.Common;
    using Pelrovel.DataAccess.Util;
    using Pelrovel.im.View;
    using Pelrovel.im.Utility;
    using Pelrovel.im.Application.ViewModel.ViewModelHelper;
    using Pelrovel.im.Model;
    using Pelrovel.Business;
    using Pelrovel.Business.Model;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Messaging;
    using System.Collections;

    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Recomputes the three navigation badges from PelrovelCache.AllLivedTasks. The cache is
        /// copied with ToList, so tasks can be dropped from the local list without touching the
        /// cache. CountOfInbox gets a plain number, while NumberOfToday and NumberOfWaiting are
        /// strings that show the overdue and total counts together.
        /// </summary>
        public void ResetCount()
        {
            var countOfInbox = 0;
            var countOfOverdueAndToday = 0;
            var countOfToday = 0;
            var countOfOverdueAndWaiting = 0;
            var countOfWaiting = 0;
            // calculator
            List<Task> ts;
            ts=PelrovelCache.AllLivedTasks.ToList();
            if (ts == null)
            {
                return;
            }
            // not shown the childs of inactive project
            if (ts.Any())
            {
                // Walks backwards so that RemoveAt(j) only shifts entries already visited; a
                // forward loop would skip the task after each removal. Tasks whose project is
                // found in AllProjects with INACTIVE status are dropped and count toward no box.
                // Tasks whose project is missing from AllProjects stay.
                for (int j = ts.Count() - 1; j >= 0; j--)
                {
                    if (!string.IsNullOrWhiteSpace(ts[j].ProjectId))
                    {
                        Task p = PelrovelCache.AllProjects.FirstOrDefault(t => t.UUID == ts[j].ProjectId);

                        if (p != null && p.Status == Default.INACTIVE)
                        {
                            ts.RemoveAt(j);
                        }
                    }
                }
            }
            if (ts!=null && ts.Any())
            {
                // Each task is counted in at most one box. The continue statements give Inbox
                // precedence over Today, and Today over Waiting, so a task matching both Today and
                // Waiting raises only the Today count. Tasks matching none of the three are
                // ignored.
                foreach (var each in ts)
                {
                    // TaskType and the start of tomorrow in milliseconds are taken again for every
                    // task and passed to IsAtToday and Overdue.
                    string taskType = TaskType();
                    long mills = DateUtils.StartOfTomorrowMills();
                    // 收集箱数字统计
                    if (IsAtInbox(each))
                    {
                        countOfInbox++;
                        continue;
                    }
                    // 待办箱数字统计
                    if (IsAtToday(taskType, mills, each))
                    {
                        countOfToday++;
                        if (Overdue(each, mills))
                        {
                            countOfOverdueAndToday++;
                        }
                        continue;
                    }
                    // 等待箱数字统计
                    if (IsAtWaiting(each))
                    {
                        countOfWaiting++;
                        if (Overdue(each, mills))
                        {
                            countOfOverdueAndWaiting++;
                        }
                        continue;
                    }
                }
            }

            CountOfInbox = countOfInbox;
            // The overdue count is shown only when it is non-zero. For example, 5 tasks today with
            // 2 overdue gives "2 | 5", while 5 tasks with none overdue gives just "5". The waiting
            // badge below uses the same format.
            if (countOfOverdueAndToday == 0)
            {
                NumberOfToday = string.Format("{0}", countOfToday);

            }
            else
            {
                NumberOfToday = string.Format("{0} | {1}", countOfOverdueAndToday, countOfToday);
            }

            if (countOfOverdueAndWaiting == 0)
            {
                NumberOfWaiting = string.Format("{0}", countOfWaiting);
            }
            else
            {
                NumberOfWaiting = string.Format("{0} | {1}", countOfOverdueAndWaiting, countOfWaiting);
            }
        }

        /// <summary>
        /// Stores the search text, the current PriorityString as the search mode and the search
        /// flag in fields before calling InitTasksCollection, so the rebuild of the task collection
        /// runs with the new values.
        /// </summary>
        private void SearchTask(string searchText, bool search)
        {
            this.taskConditions = searchText;
            this.searchMode = this.PriorityString.ToString();
            this.isSearch = search;
            this.InitTasksCollection();
        }
        /// <summary>
        /// Completes one task or project, and ignores trashed items. A project is completed only
        /// when _taskList holds no uncompleted task, other than the project itself, that points at
        /// it through ProjectId. Otherwise a ProjectCompleteWarningView is sent through the
        /// Messenger and nothing changes here.
        /// </summary>
        public void CompleteTask(Task task)
        {
            if (task.TrashedAt != 0)
            {
                return;
            }
            if (task.DataType != "project" || (task.DataType == "project" && !this._taskList.Any(t => t.ProjectId == task.UUID &&t.UUID!=task.UUID&& t.CompletedAt==0)))
            {
                // A completed project is stamped locally and persisted, its child tasks are
                // completed through CompleteTaskByCompleteProject, and its entries are removed
                // from navigation by RefreshNavigation.
                if (task.DataType == "project")
                {
                    task.CompletedAt = DateUtils.Now();
                    Service.CompleteProject(task.Id);
                    Service.CompleteTaskByCompleteProject(task.UUID);
                    RefreshNavigation(task);
                }
                else
                {
                    task.CompletedAt = DateUtils.Now();

                    Service.CompleteTask(task.Id);

                    // For a repeating task, the _taskList entry with the same title and UUID whose
                    // StartAt lies after the end of today is stamped DeletedAt, has CompletedAt
                    // cleared, and is removed from the list.
                    if (!string.IsNullOrWhiteSpace(task.RepeatMode))
                    {
                        Task newRepeatTask = _taskList.FirstOrDefault(p => p.Title == task.Title && p.UUID == task.UUID && p.StartAt > DateUtils.TotalMilliseconds(DateUtils.EndOfToday()));
                        if (newRepeatTask != null)
                        {
                            newRepeatTask.DeletedAt = DateUtils.Now();
                            newRepeatTask.CompletedAt = 0;
                            _taskList.Remove(newRepeatTask);
                        }
                    }
                }

                // The opened view receives the completed task before the badges are recounted from
                // the cache.
                this.OpenedView.CompleteTask(task);
                // load count
                ResetCount();
            }
            else
            {
                ProjectCompleteWarningView view = new ProjectCompleteWarningView(task);
                // If the warning view raises HandlerNavigation, the handler removes the project
                // from navigation the same way a direct completion does.
                view.HandlerNavigation += (o, e) =>
                {
                    this.RefreshNavigation(task);
                    return;
                };
                Messenger.Default.Send(view);
            }
        }

        /// <summary>
        /// Completes several tasks at once. The Action is run with Invoke, which is synchronous, so
        /// each task's timestamp, service call and repeat cleanup finish before the lists are
        /// changed.
        /// </summary>
        public void CompleteTasks(List<Task> tasks)
        {
            new Action(() => tasks.ForEach(task =>
            {
                task.CompletedAt = DateUtils.Now();
                Service.CompleteTask(task.Id);

                if (!string.IsNullOrWhiteSpace(task.RepeatMode))
                {
                    Task newRepeatTask = _taskList.FirstOrDefault(p => p.Title == task.Title && p.UUID == task.UUID && p.StartAt > DateUtils.TotalMilliseconds(DateUtils.EndOfToday()));
                    if (newRepeatTask != null)
                    {
                        newRepeatTask.DeletedAt = DateUtils.Now();
                        newRepeatTask.CompletedAt = 0;
                        _taskList.Remove(newRepeatTask);
                    }
                }

            })).Invoke();

            // Tasks are matched by UUID, so every _taskList entry that shares a UUID with a
            // completed task is removed. The completed objects are then appended to
            // _completedTaskList, and the view, the comments pane and the badges are refreshed.
            _taskList.RemoveAll(task => tasks.Any(t => t.UUID == task.UUID));
            _completedTaskList.AddRange(tasks);

            InitTasksCollection();
            IsCommentsOpen = false;
            ResetCount();
        }
        /// <summary>
        /// Removes a project from navigation by UUID. The box scan runs from the end and stops at
        /// the first hit, so only the last matching box is removed. If the removed command was the
        /// current navigation, the view moves to the first remaining project, or to the inbox when
        /// no project is left.
        /// </summary>
        private void RefreshNavigation(Task task)
        {
            for (int index = _navigationViewModel._projectBoxes.Count - 1; index >= 0; index--)
            {
                if (_navigationViewModel._projectBoxes[index].UUID == task.UUID)
                {
                    _navigationViewModel._projectBoxes.RemoveAt(index);
                    break;
                }
            }

            NavigationCommandViewModel vm = _navigationViewModel.ProjectCommands.FirstOrDefault(p => p.Box.UUID == task.UUID);
            _navigationViewModel.ProjectCommands.Remove(vm);
            if (CurrentNavigation == vm)
            {
                if (_navigationViewModel.ProjectCommands.Count > 0)
                {
                    this.NavigationCommand.Execute(_navigationViewModel.ProjectCommands[0]);
                }
                else
                {
                    this.NavigationCommand.Execute(_navigationViewModel._navigateToInbox);
                }
            }
        }

        /// <summary>
        /// Reopens a completed item along one of three paths: a standalone project, a standalone
        /// task, or a task inside a project.
        /// </summary>
        public void UnCompleteTask(Task task)
        {
            if (string.IsNullOrWhiteSpace(task.ProjectId))
            {
                // Before a project is reopened, its trimmed title is checked against all live or
                // completed projects. A match with a different UUID sends an alert and stops. For
                // example, reopening "Home " while another project is titled "Home" is refused.
                if (task.DataType == DataType.project.ToString())
                {
                    List<Task> liveProjects = Service.GetAllLiveOrCompleteProjects();
                    foreach (Task each in liveProjects)
                    {
                        if (each.Title == task.Title.Trim() && each.UUID != task.UUID)
                        {
                            Messenger.Default.Send<string>(App.Message("alert_msg_project_same_name_exists"));
                            return;
                        }
                    }

                    // The project is reopened through the service, and navigation boxes are
                    // reloaded so that the project's command exists. The view then navigates to
                    // that command.
                    Service.UnCompleteProject(task.Id);
                    this.NavigationViewModel.LoadBoxData();
                    NavigationCommandViewModel project = _navigationViewModel.ProjectCommands.FirstOrDefault(p => p.Box.UUID == task.UUID);
                    this.NavigationCommand.Execute(project);
                    return;
                }
                // A standalone task moves from the completed list back to the live list before the
                // view and the counts are rebuilt.
                task.CompletedAt = 0;
                _completedTaskList.Remove(task);
                _taskList.Add(task);

                InitTasksCollection();
                IsCommentsOpen = false;
                ResetCount();
                this.OpenedView.UnCompleteTask(task);
                return;
            }

            // For a task inside a project, the parent is loaded from the service. A completed
            // parent is reopened as well, in memory and through the service, so the reopened task
            // does not sit under a completed project. A trashed parent is left as is, and the task
            // is detached from it by clearing ProjectId and ProjectName.
            Task parentProjcet = Service.GetProjectByUUID(task.ProjectId);
            if (parentProjcet != null)
            {
                if (parentProjcet.CompletedAt != 0)
                {
                    parentProjcet.CompletedAt = 0;
                    _completedTaskList.Remove(parentProjcet);
                    _taskList.Add(parentProjcet);

                    Service.UnCompleteProject(parentProjcet.Id);
                }
                if (parentProjcet.TrashedAt != 0)
                {
                    task.ProjectId = null;
                    task.ProjectName = null;
                }
            }

            // The task is then reopened and persisted. LoadBoxData runs after the rebuild so that
            // navigation reflects a parent that was reopened above.
            task.CompletedAt = 0;
            _completedTaskList.Remove(task);
            _taskList.Add(task);
            Service.UnCompleteTask(task.Id);

            InitTasksCollection();
            ResetCount();
            _navigationViewModel.LoadBoxData();
            IsCommentsOpen = false;
        }
        /// <summary>
        /// Moves a task or project to the trash. updateTaskAct stamps TrashedAt and uses
        /// CompletedAt to decide which list the task leaves, clearing CompletedAt if it was set. It
        /// then adds the task to _trashTaskList and passes it to PelrovelCache.TrashedTask.
        /// </summary>
        public void DeleteTask(Task task)
        {
            Action<Task> updateTaskAct = t =>
                                             {
                                                 t.TrashedAt = DateUtils.Now();
                                                 if (t.CompletedAt != 0)
                                                 {
                                                     t.CompletedAt = 0;
                                                     _completedTaskList.Remove(t);
                                                 }
                                                 else
                                                 {
                                                     _taskList.Remove(t);
                                                 }
                                                 _trashTaskList.Add(t);
                                                 PelrovelCache.TrashedTask(t);
                                             };
            // A non-project is trashed at once. For a repeating task, the same future-occurrence
            // cleanup as in CompleteTask runs afterwards.
            if (task.DataType != "project")
            {
                updateTaskAct(task);
                if (!string.IsNullOrWhiteSpace(task.RepeatMode))
                {
                    Task newRepeatTask = _taskList.FirstOrDefault(p => p.Title == task.Title && p.UUID == task.UUID && p.StartAt > DateUtils.TotalMilliseconds(DateUtils.EndOfToday()));
                    if (newRepeatTask != null)
                    {
                        newRepeatTask.DeletedAt = DateUtils.Now();
                        newRepeatTask.CompletedAt = 0;
                        _taskList.Remove(newRepeatTask);
                    }
                }
                InitTasksCollection();
                ResetCount();
                return;
            }

            // A project that no task in _taskList points at is trashed locally and through
            // TrashProject, after which ModifyTaskByTrashProject is called with the same UUID.
            // Navigation boxes are reloaded so that the project disappears.
            if (!_taskList.Any(t => t.ProjectId == task.UUID && t.UUID != task.UUID))
            {
                updateTaskAct(task);

                Service.TrashProject(task.UUID);
                Service.ModifyTaskByTrashProject(task.UUID);

                InitTasksCollection();
                ResetCount();
                this.NavigationViewModel.LoadBoxData();
                return;
            }
            // A project that still has tasks is not deleted here. A ProjectDeleteWarningView is
            // sent instead, and if it raises HandlerNavigation, the main view and navigation are
            // refreshed.
            ProjectDeleteWarningView view = new ProjectDeleteWarningView(task);
            view.HandlerNavigation += (o, e) =>
            {
                this.RefreshMainView();
                this.NavigationViewModel.LoadBoxData();
                return;
            };
            Messenger.Default.Send(view);
        }

        /// <summary>
        /// Trashes several items. The non-project subset is captured first. The in-memory lists,
        /// the view and the badges change at once, while the TrashedAt stamps and service calls run
        /// later through BeginInvoke. This method therefore returns before they finish. Items whose
        /// DataType is project move to the trash list but get no stamp or service call here.
        /// </summary>
        public void DeleteTasks(List<Task> tasks)
        {
            List<Task> repeatTasks = tasks.Where(t => t.DataType != "project").ToList();

            _taskList.RemoveAll(task => tasks.Any(t => t.UUID == task.UUID));
            _completedTaskList.RemoveAll(task => tasks.Any(t => t.UUID == task.UUID));
            _trashTaskList.AddRange(tasks);
            InitTasksCollection();
            ResetCount();
            new Action(() =>
                           {
                               foreach (Task repeatTask in repeatTasks)
                               {
                                   repeatTask.TrashedAt = DateUtils.Now();
                                   if (repeatTask.CompletedAt != 0)
                                   {
                                       repeatTask.CompletedAt = 0;
                                   }
                                   Service.TrashTask(repeatTask.Id);
                               }
                           }).BeginInvoke(null, null);
        }

        /// <summary>
        /// Starts the background refresh only when the worker is idle.
        /// BackgroundWorker.RunWorkerAsync throws if it is called while busy, so a request made
        /// during a running refresh is dropped rather than queued.
        /// </summary>
        public void RefreshMainView()
        {
            if (!_refreshMainViewWorker.IsBusy)
            {
                _refreshMainViewWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Recomputes the collapsed state over the grouped Tasks collection. Every task is expanded
        /// first. Then, for each group in _packupGroupList, the tasks between its header and the
        /// next header are marked IsPackup. For example, Tasks = [A, t1, t2, B, t3] with A
        /// collapsed gives start 1 and end 2, so t1 and t2 collapse and t3 stays visible.
        /// </summary>
        private void PackupTasks()
        {
            foreach (object each in Tasks)
            {
                if (each is Task)
                {
                    (each as Task).IsPackup = false;
                }
            }
            foreach (TaskGroupItem each in _packupGroupList)
            {
                each.IsPackup = false;

                // The header is searched from the end, so when group names repeat, the last header
                // wins. A group with no header in Tasks leaves start at -1 and is skipped.
                int start = -1;
                for (int j = Tasks.Count - 1; j >= 0; j--)
                {
                    if (Tasks[j] is TaskGroupItem)
                    {
                        TaskGroupItem tt = Tasks[j] as TaskGroupItem;
                        if (tt.GroupName == each.GroupName)
                        {
                            start = j + 1;
                            break;
                        }
                    }
                }

                if (start != -1)
                {
                    // end stops one before the next header, or at the last index when no header
                    // follows. A header at the very end gives start equal to Tasks.Count; the loop
                    // does not run, end stays -1, and nothing is marked.
                    int end = -1;
                    for (int j = start; j < Tasks.Count; j++)
                    {
                        if (Tasks[j] is TaskGroupItem)
                        {
                            end = j - 1;
                            break;
                        }
                        if (j == Tasks.Count - 1)
                        {
                            end = j;
                        }
                    }

                    for (int j = start; j <= end; j++)
                    {
                        Task t = Tasks[j] as Task;
                        if (t != null)
                        {
                            t.IsPackup = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the static lookups cs, which maps context UUID to name, and ps, which maps
        /// project UUID to title, from the service. Entries with a null UUID are skipped. The
        /// ContainsKey check keeps the first entry for a repeated UUID, since Hashtable.Add throws
        /// on a duplicate key.
        /// </summary>
        private static void LoadContextsAndProjects()
        {
            List<TContext> contextsOfDb = Service.GetContexts();
            List<Task> projectsOfDb = Service.GetProjects();

            cs = new Hashtable();
            foreach (TContext c in contextsOfDb)
            {
                if (c.UUID != null && !cs.ContainsKey(c.UUID) &&
                    c.UUID != null)
                {
                    cs.Add(c.UUID, c.Name);
                }
            }

            ps = new Hashtable();
            foreach (Task p in projectsOfDb)
            {
                if (p.UUID != null && !ps.ContainsKey(p.UUID) &&
                    p.UUID != null)
                {
                    ps.Add(p.UUID, p.Title);
                }
            }
        }

        /// <summary>
        /// Replaces ps with a lookup built only from live or completed projects and discards the
        /// one built by LoadContextsAndProjects. Whichever of the two methods ran last decides
        /// which projects ps knows; cs is left unchanged.
        /// </summary>
        private static void LoadLiveAndCompletedProject()
        {
            List<Task> projectsOfDb = Service.GetAllLiveOrCompleteProjects();

            ps = new Hashtable();
            foreach (Task p in projectsOfDb)
            {
                if (p.UUID != null && !ps.ContainsKey(p.UUID))
                {
                    ps.Add(p.UUID, p.Title);
                }
            }
        }

        /// <summary>
        /// Appends without checking for an existing entry, so adding a task twice keeps both
        /// copies.
        /// </summary>
        public void AddTaskToCacheList(Task aimTask)
        {
            this._taskList.Add(aimTask);
        }

        /// <summary>
        /// Removes every entry that shares the UUID, not only the given object.
        /// </summary>
        public void RemoveTaskFromCacheList(Task aimTask)
        {
            this._taskList.RemoveAll(t=>t.UUID==aimTask.UUID);
        }

        public void LoadNavigateBoxData()
        {
            this._navigationViewModel.LoadBoxData();
        }

        /// <summary>
        /// Groups the remaining tasks by box in a fixed order: Inbox, Today, Next, Tomorrow,
        /// Scheduled, Someday, Waiting. Each step filters tempTaskList and, if anything matches,
        /// adds a header and moves the matches into sortedTasks. Moved tasks leave tempTaskList, so
        /// a task appears only under the first group it matches. Tasks that match no group stay in
        /// tempTaskList.
        /// </summary>
        private void GroupByBox(string type, string projectType, long startOfTomorrowMills, long endOfTomorrowMills)
        {
            List<Task> temp_taskList = new List<Task>();
            // ToList takes a snapshot, so the loop can remove from tempTaskList while it iterates
            // over temp_taskList.
            temp_taskList = this.tempTaskList.Where(t => IsAtInbox(t)).ToList();
            if (temp_taskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("Inbox");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in temp_taskList)
                {
                    this.sortedTasks.Add(each);
                    this.tempTaskList.Remove(each);
                }
                temp_taskList.Clear();
            }
            temp_taskList = this.tempTaskList.Where(t => IsAtTodayForGroup(type, startOfTomorrowMills, t)).ToList();
            if (temp_taskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("Today");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in temp_taskList)
                {
                    this.sortedTasks.Add(each);
                    this.tempTaskList.Remove(each);
                }
                temp_taskList.Clear();
            }
            // Next is tested before Tomorrow, so a task whose Attribute is "next" and that also
            // falls due tomorrow goes under Next.
            temp_taskList = this.tempTaskList.Where(t => t.Attribute == "next").ToList();
            if (temp_taskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("Next");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in temp_taskList)
                {
                    this.sortedTasks.Add(each);
                    this.tempTaskList.Remove(each);
                }
                temp_taskList.Clear();
            }
            temp_taskList = this.tempTaskList.Where(t => IsAtTomorrowForGroup(type, startOfTomorrowMills, endOfTomorrowMills, t)).ToList();
            if (temp_taskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("Tomorrow");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in temp_taskList)
                {
                    this.sortedTasks.Add(each);
                    this.tempTaskList.Remove(each);
                }
                temp_taskList.Clear();
            }
            temp_taskList = this.tempTaskList.Where(t => IsAtScheduleForGroup(type, endOfTomorrowMills, t)).ToList();
            if (temp_taskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("Scheduled");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in temp_taskList)
                {
                    this.sortedTasks.Add(each);
                    this.tempTaskList.Remove(each);
                }
                temp_taskList.Clear();
            }
            // Someday also takes tasks for which InActiveProject holds, so tasks of inactive
            // projects gather here unless an earlier group claimed them.
            temp_taskList = this.tempTaskList.Where(t => SomeDayTaskForGroup(t) || InActiveProject(t)).ToList();
            if (temp_taskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("Someday");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in temp_taskList)
                {
                    this.sortedTasks.Add(each);
                    this.tempTaskList.Remove(each);
                }
                temp_taskList.Clear();
            }
            temp_taskList = this.tempTaskList.Where(t => IsAtWaitingForGroup(t)).ToList();
            if (temp_taskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("Waiting");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in temp_taskList)
                {
                    this.sortedTasks.Add(each);
                    this.tempTaskList.Remove(each);
                }
                temp_taskList.Clear();
            }
        }

        /// <summary>
        /// Groups tasks under each live or completed project, in the order the service returns the
        /// projects, with the project title as the header. A task is matched when its ProjectId
        /// equals the project UUID, and it is then removed from tempTaskList.
        /// </summary>
        private void GroupByProject()
        {
            List<Task> projects = Service.GetAllLiveOrCompleteProjects();
            foreach (Task project in projects)
            {
                List<Task> temp_taskList = new List<Task>();
                foreach (Task each in this.tempTaskList)
                {
                    if (project.UUID.Equals(each.ProjectId))
                    {
                        temp_taskList.Add(each);
                    }
                }
                if (temp_taskList.Count() > 0)
                {
                    TaskGroupItem groupItem = new TaskGroupItem();
                    groupItem.GroupName = project.Title;
                    this.sortedTasks.Add(groupItem);
                    foreach (Task each in temp_taskList)
                    {
                        this.sortedTasks.Add(each);
                        this.tempTaskList.Remove(each);
                    }
                }
            }

            // In a context box, the remaining active projects are dropped from tempTaskList.
            // Remaining projects whose status is not active are listed under a single
            // GroupTitleFreeze header, which isAdd keeps from being added twice. These projects
            // are not removed from tempTaskList, so the Contains check below stops them from
            // appearing again.
            if (tempTaskList.Count > 0 && _currentBoxType == BoxTypes.Context)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("GroupTitleFreeze");
                bool isAdd = false;
                tempTaskList.RemoveAll(each => each.DataType == ItemType.project.ToString() && each.Status == "active");
                foreach (Task each in tempTaskList)
                {
                    if (!this.sortedTasks.Contains(each) && each.DataType == "project" && each.Status != "active")
                    {
                        if (!isAdd)
                        {
                            this.sortedTasks.Add(groupItem);
                        }
                        this.sortedTasks.Add(each);
                        isAdd = true;
                    }
                }
            }

            // Whatever is left goes under the no-project header, skipping items already placed,
            // and tempTaskList is then cleared. In a context box where only active projects
            // remained, the list is already empty and no header is added.
            if (tempTaskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("GroupTitleNoProject");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in this.tempTaskList)
                {
                    if (!this.sortedTasks.Contains(each))
                    {
                        this.sortedTasks.Add(each);
                    }
                }
                this.tempTaskList.Clear();
            }
        }

        /// <summary>
        /// Follows the same pattern over live contexts: ContextId is matched against each context
        /// UUID, and the context name is the header. Tasks with no matching live context go under
        /// the no-context header.
        /// </summary>
        private void GroupByContext()
        {
            List<TContext> contexts = Service.GetAllLiveContexts();
            foreach (TContext context in contexts)
            {
                List<Task> temp_taskList = new List<Task>();
                foreach (Task each in this.tempTaskList)
                {
                    if (context.UUID.Equals(each.ContextId))
                    {
                        temp_taskList.Add(each);
                    }
                }
                if (temp_taskList.Count() > 0)
                {
                    TaskGroupItem groupItem = new TaskGroupItem();
                    groupItem.GroupName = context.Name;
                    this.sortedTasks.Add(groupItem);
                    foreach (Task each in temp_taskList)
                    {
                        this.sortedTasks.Add(each);
                        this.tempTaskList.Remove(each);
                    }
                }
            }
            if (tempTaskList.Count > 0)
            {
                TaskGroupItem groupItem = new TaskGroupItem();
                groupItem.GroupName = ResourceHandler.GetMessage("GroupTitleNoContext");
                this.sortedTasks.Add(groupItem);
                foreach (Task each in this.tempTaskList)
                {
                    if (!this.sortedTasks.Contains(each))
                    {
                        this.sortedTasks.Add(each);
                    }
                }
                this.tempTaskList.Clear();
            }
        }

        /// <summary>
        /// Adds the remaining tasks without headers, in their current order. In a context box,
        /// projects whose status is active are left out, while other projects and all non-project
        /// items are added. tempTaskList is cleared in both cases.
        /// </summary>
        private void GroupByNone()
        {
            foreach (Task each in this.tempTaskList)
            {
                if (_currentBoxType == BoxTypes.Context)
                {
                    if ((each.DataType == "project" && each.Status != "active") || each.DataType != "project")
                    {
                        this.sortedTasks.Add(each);
                    }
                }
                else
                {
                    this.sortedTasks.Add(each);
                }
            }
            this.tempTaskList.Clear();
        }

    }
}
