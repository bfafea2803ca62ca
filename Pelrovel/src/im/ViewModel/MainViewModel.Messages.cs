/*
 * Registers the main view model's Messenger handlers and holds the back-navigation, search and
 * tag-filter logic. Most handlers take a message, change tasks through PelrovelCache or Service,
 * then refresh OpenedView and reset the counts. The handler for a single Task is the save path. It
 * assigns ids, creates missing contexts, projects and tags by name, settles box, reminder and
 * assignment data, and adds the task to _taskList or _completedTaskList. SearchString's setter
 * calls OnSearched, which either runs a search or restores the current navigation view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using Pelrovel.DataAccess;
using Pelrovel.Business;
using Pelrovel.DataAccess.Common;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Messages;
using System.Windows.Threading;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using Hardcodet.Wpf.TaskbarNotification;
using System.Runtime.InteropServices;
using Pelrovel.im.Application.Messages;
using Ralvinia.Resources.Helpers;
using Ralvinia.Resources.Helpers.InboxPrcViewDragDrop;


namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Every registration uses this view model as the recipient and is keyed by the message's
        /// type.
        /// </summary>
        private void InitMessenger()
        {
            // Handles a task sent for saving from an add or edit dialog.
            Messenger.Default.Register<Pelrovel.DataAccess.Task>(this, (task) =>
            {
                // Resolves ContextName to a context UUID, creating and saving the context when
                // none exists with that name. A blank name clears ContextId.
                Action saveContext = delegate
                    {
                        if (!string.IsNullOrWhiteSpace(task.ContextName))
                        {
                            TContext newContext = Service.GetContextByName(task.ContextName);
                            if (newContext == null)
                            {
                                newContext = TContext.CreateTContext(System.Guid.NewGuid());
                                newContext.Name = task.ContextName;
                                newContext.UUID = System.Guid.NewGuid().ToString();
                                newContext.UpdatedAt = DateUtils.Now();
                                // A new context takes its grouping from the first entry of
                                // GROUPBYS_CONTEXT.
                                newContext.GroupBy = GROUPBYS_CONTEXT[0].ToString();
                                Service.SaveNewContext(newContext, false);
                                NavigationViewModel.AddContext(newContext);
                            }
                            task.ContextId = newContext.UUID;
                        }
                        else
                        {
                            task.ContextId = null;
                        }
                    };

                // Projects are stamped, given ids and a context, then handed to
                // _projectsTaskHandlerWorker. If that worker is busy, this save is not run here.
                if (task.DataType == "project") //For Project View
                {
                    task.UpdatedAt = DateUtils.Now();
                    if (string.IsNullOrWhiteSpace(task.UUID))
                    {
                        task.UUID = Guid.NewGuid().ToString();
                        task.IsNew = true;
                    }
                    else
                    {
                        task.IsNew = false;
                    }
                    saveContext();
                    task.Actived = true;

                    if (!_projectsTaskHandlerWorker.IsBusy)
                    {
                        _projectsTaskHandlerWorker.RunWorkerAsync(task);
                    }
                    return;
                }

                DateTime st = DateTime.Now;

                // A non-repeating task due before the start of tomorrow, overdue ones included,
                // becomes a Today plan. Example: EndAt today at 17:00 with StartAt 0 gives StartAt
                // 17:00 and BoxType Today.
                if (task.EndAt < DateUtils.StartOfTomorrowMills()
                    && task.EndAt != 0 && string.IsNullOrWhiteSpace(task.RepeatMode)) //Today Process
                {
                    if (task.StartAt == 0)
                    {
                        task.StartAt = task.EndAt;
                    }
                    task.Attribute = Pelrovel.DataAccess.Common.Attributes.plan.ToString();
                    task.BoxType = BoxTypes.Today;
                }



                task.UpdatedAt = DateUtils.Now();
                // A blank UUID marks the task as new.
                if (string.IsNullOrWhiteSpace(task.UUID))
                {
                    task.UUID = Guid.NewGuid().ToString();
                    task.IsNew = true;
                }
                else
                {
                    task.IsNew = false;
                }
                saveContext();

                task.Actived = true;

                // Links the task to a non-trashed project by name, creating one if missing. The
                // new Pos is the highest existing Pos plus 10000, or 10000 when there are none.
                // Example: existing 20000 and 35000 give 45000. Tasks in an inactive project are
                // not Actived.
                if (!string.IsNullOrWhiteSpace(task.ProjectName))
                {
                    Pelrovel.DataAccess.Task newTask = Service.GetUnTrashProjectByName(task.ProjectName);
                    if (newTask == null)
                    {
                        newTask = Pelrovel.DataAccess.Task.CreateProject(Guid.NewGuid());
                        newTask.UUID = Guid.NewGuid().ToString();
                        newTask.Title = task.ProjectName;
                        newTask.GroupBy = "box";
                        newTask.UpdatedAt = DateUtils.Now();
                        newTask.Status = Default.ACTIVE;
                        newTask.Pos = PelrovelCache.AllProjects.Select(p => p.Pos).DefaultIfEmpty(0).Max() + 10000;
                        PelrovelCache.AddProject(newTask);
                        NavigationViewModel.AddProject(newTask);
                    }
                    if (Default.INACTIVE.Equals(newTask.Status))
                    {
                        task.Actived = false;
                    }
                    task.ProjectId = newTask.UUID;
                }

                // Tag names are compared case-sensitively with the existing tags, and each name
                // with no exact match is saved as a new tag.
                if (task.TagList != null && task.TagList.Count > 0)
                {
                    List<Tag> tags = Service.GetTags();
                    foreach (string tagName in task.TagList)
                    {
                        bool isExist = false;
                        foreach (Tag teag in tags)
                        {
                            if (teag.Name.Equals(tagName))
                            {
                                isExist = true;
                            }
                        }

                        if (!isExist)
                        {
                            var tag = Tag.CreateTag(Guid.NewGuid());
                            tag.Name = tagName;
                            tag.UpdatedAt = DateUtils.Now();
                            tag.UUID = Guid.NewGuid().ToString();
                            Service.SaveNewTag(tag, false);
                        }
                    }
                }

                #region ReminderHandle For Add And Edit
                // ReminderCount mirrors the list, and each reminder is tied to this task's UUID
                // and RepeatNo.
                if (task.Reminders != null && task.Reminders.Count > 0)
                {
                    task.ReminderCount = task.Reminders.Count;
                    foreach (var reminder in task.Reminders)
                    {
                        reminder.TaskUuid = task.UUID;
                        reminder.RepeatNo = task.RepeatNo;
                    }
                }
                else
                {
                    task.ReminderCount = 0;
                }
                #endregion


                #region AssignmentHandle For Add And Edit
                // Any assignment forces the task into the Waiting box with SentAt set now.
                // RepeatNo is copied to assignments only when it is set.
                if (task.AssignmentItems != null && task.AssignmentItems.Count > 0)
                {
                    task.AssignmentCount = task.AssignmentItems.Count;
                    task.AssignmentAttribute = "inbox";
                    task.Attribute = "waiting";
                    task.BoxType = BoxTypes.Waiting;
                    task.SentAt = DateUtils.Now();

                    foreach (var assignment in task.AssignmentItems)
                    {
                        assignment.TaskUuid = task.UUID;
                        if (!string.IsNullOrWhiteSpace(task.RepeatNo))
                        {
                            assignment.RepeatNo = task.RepeatNo;
                        }
                    }
                }

                #endregion
                
                // Runs after the assignment step, so the final box adjustment sees the Waiting box
                // set above.
                NewTaskViewModel.HandleBoxType(task);


                if (task.CompletedAt == 0)
                {
                    _taskList.Add(task);
                }
                else
                {
                    _completedTaskList.Add(task);
                }

                // New tasks are added to the cache. For an edited repeating task, its repeat
                // instances whose StartAt is not today are destroyed.
                if (task.IsNew)
                {
                    task.UpdatedAt = DateUtils.Now();
                    PelrovelCache.AddTask(task);
                }
                else
                {
                    PelrovelCache.UpdateTask(task);
                    if (task.HasRepeat)
                    {
                        List<Task> repeatedTask = Service.GetRepeatTasks(task.UUID);
                        repeatedTask.ForEach(p =>
                        {
                            if (!DateUtils.IsToday(DateUtils.ConvertToDateTime(p.StartAt)))
                            {
                                Service.DestroyTask(p.Id);
                            }
                        });
                    }
                }

                // Repeating or assigned tasks trigger a server fetch, counted as not a real click,
                // and return before the view refresh and tag reload below.
                if (task.HasRepeat || (task.AssignmentItems != null && task.AssignmentItems.Count > 0))
                {
                    FetchDataFromServer(null, EventArgs.Empty);
                    return;
                }

                System.Console.WriteLine(string.Format("Save task : {0}", DateTime.Now - st));
                // The view refresh happens before tags are reloaded.
                OpenedView.RefreshWithRemb();
                ReloadTags(true);
            });

            Messenger.Default.Register<RefreshProjectMessage>(this, (m) =>
                {
                    // Only the project entries of the navigation pane are reloaded.
                    NavigationViewModel.LoadProjectData();
                });

            Messenger.Default.Register<RefreshContantViewMessage>(this, (p) =>
            {
                // Search and Project boxes adopt the view carried by the message, and Goal builds
                // a new goals view. For other boxes the current view is kept, and whichever view
                // results is refreshed.
                if (p.CurrentBox == BoxTypes.Search)
                {
                    OpenedView = p.CurrentVM;
                }
                else if (p.CurrentBox == BoxTypes.Goal)
                {
                    OpenedView = AllGoalViewModel.CreateInstance();
                }
                else if (p.CurrentBox == BoxTypes.Project)
                {
                    OpenedView = p.CurrentVM;
                }

                OpenedView.RefreshView();
            });

            // Replaces tasks by UUID, then appends them. Example: _taskList A, B and a message
            // with B', C give A, B', C. An empty list does nothing.
            Messenger.Default.Register<List<Pelrovel.DataAccess.Task>>(this, (tasks) =>
            {
                if (tasks.Count == 0)
                {
                    return;
                }

                _taskList.RemoveAll(t => tasks.Any(task => task.UUID == t.UUID));
                _taskList.AddRange(tasks);

                InitTasksCollection();
                ResetCount();

                // The worker gets its own copy. While it is busy, the tasks are queued in
                // _refreshPendingTasks instead of starting another run.
                List<Task> tempTask = new List<Task>(tasks);
                if (_RefreshOpenedViewWorker.IsBusy)
                {
                    _refreshPendingTasks.AddRange(tempTask);
                    return;
                }
                _RefreshOpenedViewWorker.RunWorkerAsync(tempTask);
            });

            // Receives messages sent as plain object; the payload must be a Task for the cast. If
            // the worker is busy, the message is not handled.
            Messenger.Default.Register<object>(this, (task) =>
                {
                    if (!_projectsTaskFrezeeHandlerWorker.IsBusy)
                    {
                        _projectsTaskFrezeeHandlerWorker.RunWorkerAsync((Pelrovel.DataAccess.Task)task);
                    }
                });

            Messenger.Default.Register<GoBackToParentMessage>(this, param => GoBackToParent());

            Messenger.Default.Register<TComment>(this, comment =>
            {

                Service.SaveComment(comment);
                // Comments from the current user show as "Me". Others show the contact's name, or
                // the raw UserID when no contact matches. _user must be set.
                if (comment.UserID == _user.UserId)
                {
                    Comments.Add(new Comment
                    {
                        Name = ResourceHandler.GetMessage("Me"),
                        Content = comment.Content,
                        DateTime = DateUtils.ConvertToDateTime(comment.UpdatedAt)
                    });
                }
                else
                {
                    Comments.Add(new Comment
                    {
                        Name = _contacts.Where(p => p.UserID == comment.UserID).Select(p => p.Name).FirstOrDefault() ?? comment.UserID,
                        Content = comment.Content,
                        DateTime = DateUtils.ConvertToDateTime(comment.UpdatedAt)
                    });
                }
            });




            // A box with a blank UUID is saved as a new context, and otherwise the existing
            // context is renamed.
            Messenger.Default.Register<Pelrovel.im.Model.Box>(this, (b) =>
                {
                    DateTime dt = DateTime.Now;

                    if (string.IsNullOrWhiteSpace(b.UUID))
                    {
                        Service.SaveNewContext(
                            new TContext
                            {
                                Name = b.Name,
                                UpdatedAt = Pelrovel.DataAccess.Util.DateUtils.Now(),
                                UUID = Guid.NewGuid().ToString(),
                                Id = Guid.NewGuid(),
                                GroupBy = b.GroupBy
                            }, false);
                    }
                    else
                    {
                        Service.UpdateContext(b.UUID, b.Name);
                    }
                    var deltaTime = DateTime.Now - dt;
                    System.Console.WriteLine(deltaTime.TotalMilliseconds);
                    // The reload is queued at Background priority on the calling thread's
                    // dispatcher, so it runs after this handler returns.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                            {
                                NavigationViewModel.LoadBoxData();
                                LoadTaskData();
                                InitTasksCollection();
                            }), DispatcherPriority.Background);
                    System.Console.WriteLine((DateTime.Now - dt).TotalMilliseconds);
                });

            Messenger.Default.Register<Pelrovel.im.Application.Messages.PlanMessages.CloseDailyPlanMessage>(this, m => OpenedView.RefreshView());

            Messenger.Default.Register<Pelrovel.DataAccess.Box>(this, (b) =>
                {
                    // Only the navigation boxes are reloaded for this message.
                    NavigationViewModel.LoadBoxData();
                });
            Messenger.Default.Register<BottomBarButtonMessage>(this, m =>
                {
                    // Parameters are compared as exact strings, and unknown values are ignored.
                    // Hiding the contact panel brings the Next button back only for an
                    // inbox-process task that has HasForwardBy.
                    if (m.param == "Contact_Visible")
                    {
                        ShowSend = true;
                        ShowNextBtn = false;
                    }
                    else if (m.param == "Contact_Collapsed")
                    {
                        ShowSend = false;
                        if (OpenedView is InboxProcessViewModel)
                        {
                            var inboxProcessViewModel = OpenedView as InboxProcessViewModel;
                            if (inboxProcessViewModel.CurrentTask.HasForwardBy)
                            {
                                ShowNextBtn = true;
                            }
                        }
                    }
                    else if (m.param == "Next_Visible")
                    {
                        ShowNextBtn = true;
                    }
                    else if (m.param == "Next_Collapsed")
                    {
                        ShowNextBtn = false;
                    }
                });

            Messenger.Default.Register<InboxProcessViewMessage>(this, para =>
                {
                    // Opens a ProjectViewModel for the message's task, with true as its second
                    // argument, and refreshes it.
                    OpenedView = ProjectViewModel.CreateInstance(para.CurrentTask, true);
                    OpenedView.RefreshView();
                });

            Messenger.Default.Register<TopBarMessage>(this, m =>
                {
                    // A zero count clears the top text. Counts are reset only while Today, Inbox
                    // or Waiting is open.
                    if (m.count == 0)
                    {
                        TopText = string.Empty;
                    }
                    else
                    {
                        TopText = m.TopText;
                    }
                    if (OpenedView is TodayViewModel
                        || OpenedView is InboxViewModel
                        || OpenedView is WaitingBoxViewModel
                       )
                        ResetCount();
                });
            // Handles a task dropped on a navigation box. Both the task and the target box must be
            // of the expected types, or nothing happens.
            Messenger.Default.Register<InboxPrcDragDropMessage>(this, m =>
                {
                    Task task = m.Task as Task;
                    NavigationCommandViewModel boxCommand = m.Box as NavigationCommandViewModel;
                    if (task == null || boxCommand == null)
                    {
                        return;
                    }

                    Pelrovel.im.Model.Box box = boxCommand.Box;


                    if (box.BoxType == BoxTypes.Completed)
                    {
                        // Completed and Trash drops go through the cache's own complete and trash
                        // methods.
                        PelrovelCache.CompleteTask(task);
                    }
                    else if (box.BoxType == BoxTypes.Trash)
                    {
                        PelrovelCache.TrashedTask(task);
                    }
                    else if (box.BoxType == BoxTypes.Project)
                    {
                        task.ProjectId = box.UUID;
                        // Moving an inbox task into a project or goal promotes it to next and
                        // clears its start time.
                        if (task.Attribute == Pelrovel.DataAccess.Common.Attributes.inbox.ToString())
                        {
                            task.Attribute = Pelrovel.DataAccess.Common.Attributes.next.ToString();
                            task.StartAt = 0;
                        }
                        task.ProjectName = box.Name;
                        PelrovelCache.UpdateTask(task);
                    }
                    else if (box.BoxType == BoxTypes.Goal)
                    {
                        task.GoalId = box.UUID;
                        //handle project/task move to goal
                        if (task.DataType == "task")
                        {
                            if (task.Attribute == Pelrovel.DataAccess.Common.Attributes.inbox.ToString())
                            {
                                task.Attribute = Pelrovel.DataAccess.Common.Attributes.next.ToString();
                                task.StartAt = 0;
                            }
                            PelrovelCache.UpdateTask(task);
                        }
                        else
                        {
                            PelrovelCache.UpdateProject(task);
                        }
                    }
                    else if (box.BoxType == BoxTypes.Context)
                    {
                        task.ContextId = box.UUID;
                        task.ContextName = box.Name;
                        PelrovelCache.UpdateTask(task);
                    }
                    else if (box.BoxType == BoxTypes.Scheduled)
                    {
                        // A Scheduled drop saves nothing here; it opens schedule settings for this
                        // one task.
                        IsDraggingToSchedule = true;
                        ScheduleSettingVm = new ScheduleSettingViewModel(new List<Task>() {task});
                    }
                    else
                    {
                        // Keeps the time of day across the box change. Example: a 14:30 task whose
                        // StartAt SetTaskBox leaves at midnight of the new day ends at 14:30 that
                        // day. All-day tasks skip this.
                        var oldTime = task.StartAtDateTime.TimeOfDay;
                        task.SetTaskBox(box);
                        //reset time of start at
                        if (!task.AllDay)
                            task.StartAt = DateUtils.TotalMilliseconds(
                                task.StartAtDateTime.Add(oldTime));
                        PelrovelCache.UpdateTask(task);
                    }

                    // A detail view returns to its parent, inbox processing moves to the next
                    // item, and any other view refreshes. The counts are reset in every case.
                    if (OpenedView is TaskDetailViewViewModel)
                    {
                        OpenedView = OpenedView.Parent;
                        OpenedView.RefreshWithRemb();
                    }
                    else if (OpenedView is InboxProcessViewModel)
                    {
                        (OpenedView as InboxProcessViewModel).GoToNext();
                    }
                    else
                    {
                        OpenedView.RefreshWithRemb();
                    }

                    ResetCount();
                });

            Messenger.Default.Register<GroupByMessage>(this,
                                                       m =>
                                                           {
                                                               // The grouping request is passed straight to
                                                               // GroupCommand.
                                                               GroupCommand.Execute(m.GroupBy);
                                                           });

            // The handler runs on a thread-pool thread through delegate BeginInvoke, so the
            // messenger call returns at once.
            Messenger.Default.Register<NextBoxDropMessage>(this, m => new Action(() =>
            {
                new NextBoxDropHandler { message = m }.Run();
            }).BeginInvoke(null, null));


            // Goals, contexts and subtasks may always be reordered within a group. Tasks may be
            // reordered only when open and marked Now, when open and in Next, or when they are
            // projects. Other items get no callback.
            Messenger.Default.Register<DragDropIsAllowInsideGroupMessage>(this, m =>
                {
                    var dragItem = m.item;
                    if (dragItem is Goal)
                    {
                        m.callback(true);
                        return;
                    }
                    if (dragItem is TContext)
                    {
                        m.callback(true);
                        return;
                    }

                    if (dragItem is Pelrovel.DataAccess.SubTask)
                    {
                        m.callback(true);
                        return;
                    }

                    if (dragItem is Task)
                    {
                        Task task = dragItem as Task;
                        if (task.Now && task.CompletedAt==0&&task.TrashedAt==0)
                        {
                            m.callback(true);
                            return;
                        }
                        //inbox.next , 允许目标orderable组内操作
                        if (((task.IsInNextBox && task.CompletedAt == 0 && task.TrashedAt == 0)||task.DataType=="project"))
                        {
                            m.callback(true);
                            return;
                        }
                        m.callback(false);
                        return;
                    }
                });



            // Finds the index range of the group holding the dragged item. For a task it scans the
            // view's list around its position for group headers.
            Messenger.Default.Register<DragDropCalcGroupIndex>(this, m => {
                if (m.item is Task)
                {
                    var mitem = m.item as Task;
                    var sIndex = 0;
                    var eIndex = 0;
                    List<Object> result = OpenedView.AllTaskList.ToList();
                    // Tasks are matched by UUID. An item not found in the list gets no callback.
                    int pos = result.FindIndex(p =>
                    {
                        if (p is Task)
                        {
                            var t = p as Task;
                            if (mitem.UUID == t.UUID)
                                return true;
                        }
                        return false;
                    });
                    if (mitem != null && pos != -1)
                    {
                        // Example: in [H, a, b, H, c], dragging b (index 2) gives (0, 3), and
                        // dragging c (index 4) finds no later header, giving (3, 5). An eIndex of
                        // 0 can only mean no header was found, because index pos holds a task.
                        for (int i = pos; i < result.Count(); i++)
                        {
                            var p = result[i];
                            if (p is TaskGroupHeaderItem)
                            {
                                eIndex = i;
                                break;
                            }

                        }

                        if (eIndex == 0)
                            eIndex = result.Count();

                        for (int i = pos; i >= 0; i--)
                        {
                            var p = result[i];
                            if (p is TaskGroupHeaderItem)
                            {
                                sIndex = i;
                                break;
                            }
                        }
                        m.callback(new KeyValuePair<int, int>(sIndex, eIndex));
                    }
                }
                else if (m.item is Goal || m.item is SubTask)
                {
                    if (m.item is Goal)
                    {
                        // Goals span the whole view list.
                        var list = OpenedView.AllTaskList.ToList();
                        var sIndex = 0;
                        var eIndex = list.Count();
                        m.callback(new KeyValuePair<int, int>(sIndex, eIndex));
                    }
                    if (m.item is SubTask)
                    {

                        // Subtasks, like contexts below, span from 0 to the number of items in the
                        // message's list.
                        var sIndex = 0;
                        var eIndex = 0;
                        var lists = m.list;
                        foreach (var item in lists)
                        {
                            eIndex++;
                        }
                        m.callback(new KeyValuePair<int, int>(sIndex, eIndex));  
                    }
                }

                else if(m.item is TContext)
                {
                    var sIndex = 0;
                    var eIndex = 0;
                    var lists = m.list;
                    foreach (var item in lists)
                    {
                        eIndex++;
                    }
                    m.callback(new KeyValuePair<int, int>(sIndex, eIndex));  
                }

            });

            // Opens the box by type alone, with no item and no UUID.
            Messenger.Default.Register<OpenBoxMessage>(this, m => Open(m.boxType, null, null));

            // Answers true only for a Task with no assignments. A null message gets no callback.
            Messenger.Default.Register<DragDropIsWaitingTaskMessage>(this, m => {

                if (m == null)
                {
                    return;
                }

                var task = m.item as Task;
                if (task == null)
                {
                    m.callback(false);
                    return;
                }

                if (task.AssignmentCount != 0)
                {
                    m.callback(false);
                    return;
                }
                m.callback(true);
           });

            Messenger.Default.Register<SubTaskDropMessage>(this,(m)=>{
                // Positions are reassigned in the message's order, each appended after the ones
                // already placed, and every subtask is saved. Every item must be a SubTask.
                var posHelperForStubTask = new PosHelperForSubtask();
                var list= new List<SubTask>();
               foreach (var item in m.Items)
               {
                   var stask = item as SubTask;
                   stask.Pos = posHelperForStubTask.Append(list);
                   list.Add(stask);
                   Service.UpdateSubtask(stask,false);
               }
            });

            Messenger.Default.Register<RefreshMainViewMessage>(this,(m)=>{
                // Does nothing while no view is open.
                if(OpenedView!=null)
                OpenedView.RefreshWithRemb();
            });

            Messenger.Default.Register<RefreshUserAvatarMessage>(this, (m) =>{
                if (_user != null)
                {
                // The avatar is a relative path named after the user id, and nothing changes
                // without a user.
                UserAvatar = @"TEMP\" + _user.UserId + ".ico";
            }
            });

            // Contact avatars are read from their files when the task rows are built, so the rows
            // are built again once the downloaded files are in place.
            Messenger.Default.Register<RefreshContactAvatarMessage>(this, (m) => DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (OpenedView != null)
                    OpenedView.RefreshWithRemb();
            }));

            Messenger.Default.Register<TaskChangedMessage>(this, (m) =>
            {
                new Action(() =>
                {
                }).BeginInvoke(null, null);
            });
        }
        private void NotifyOpenedViewChanged()
        {
            // The bottom bar is told about the change before the OpenedView binding updates.
            Messenger.Default.Send<BottomBarMessage>(new BottomBarMessage { param = "goto" });
            RaisePropertyChanged(() => OpenedView);

        }

        /// <summary>
        /// Priority order: close settings first, then an open project, then step back to the parent
        /// view.
        /// </summary>
        private void NavigateBack()
        {
            if (IsSetting)
            {
                IsSetting = false;
            }
            else if (IsProjectOpen)
            {
                IsProjectOpen = false;
                IsProjectBackBtnShow = false;
                IsCommentsOpen = false;
                // Box type is restored from the navigation before InitGroups, which groups by
                // _currentBoxType.
                _currentBoxType = CurrentNavigation.Box.BoxType;
                InitGroups();
                InitTasksCollection();
            }
            else if (OpenedView != null)
            {
                // The search box description is cleared even when there is no parent to return to.
                if (OpenedView is SearchViewModel)
                {
                    Messenger.Default.Send<ClearSearchBoxDescMessage>(new ClearSearchBoxDescMessage());
                }
                if (OpenedView.Parent != null)
                {
                    OpenedView = OpenedView.Parent;
                    OpenedView.RefreshView();
                    ReloadGroups();
                    RaisePropertyChanged(() => IsBackable);
                }
            }
        }

        /// <summary>
        /// Created on first use. Clearing goes through the SearchString setter, which runs
        /// OnSearched.
        /// </summary>
        public ICommand ClearSearchCommand
        {
            get
            {
                if (_clearSearchCommand == null)
                {
                    _clearSearchCommand = new RelayCommand(() =>
                        {
                            SearchString = string.Empty;
                        });
                }
                return _clearSearchCommand;
            }
        }

        public string SearchString
        {
            get
            {
                return _searchString;
            }
            set
            {
                // Only a real change raises the notification and searches, so setting the same
                // text again does nothing.
                if (_searchString != value)
                {
                    _searchString = value;
                    RaisePropertyChanged(() => SearchString);
                    OnSearched();
                }
            }
        }

        /// <summary>
        /// Non-blank text runs a search. Outside Area mode, searching from a project box first
        /// closes the open project.
        /// </summary>
        private void OnSearched()
        {
            SetEmptyBoxTips();

            if (!string.IsNullOrWhiteSpace(SearchString))
            {
                if (_searchMode != SearchMode.Area && CurrentBoxType == BoxTypes.Project)
                {
                    IsProjectOpen = false;
                    ProjectTask = null;
                }

                CurrentNavigation.IsSelected = false;
                SearchTask(SearchString, true);
            }
            else
            {
                // Blank text restores the current navigation and its groups, unless the clear came
                // from navigation. In that case the flag is consumed once.
                if (!_clearSearchByNavigation)
                {
                    NavigationCommand.Execute(CurrentNavigation);
                    CurrentNavigation.IsSelected = true;

                    taskConditions = string.Empty;
                    isSearch = false;
                    InitGroups();
                    SearchTask(string.Empty, false);
                }
                else
                {
                    _clearSearchByNavigation = false;
                }
            }
        }

        /// <summary>
        /// "All" and "UnTagged" are exclusive choices, and other tags toggle in and out. Example:
        /// {All} plus "work" gives {work}; picking "work" again empties the set, which falls back
        /// to {All}. The labels come from ResourceHandler, so comparisons use the localized
        /// strings.
        /// </summary>
        private void SelectTag(string tag)
        {
            IsTagPop = false;
            //如果是选择的全部和未标记，清掉当前选择的标签
            if (tag == ResourceHandler.GetMessage("All"))
            {
                CurrentSelTags.Clear();
                CurrentSelTags.Add(ResourceHandler.GetMessage("All"));
            }
            else if (tag == ResourceHandler.GetMessage("UnTagged"))
            {
                CurrentSelTags.Clear();
                CurrentSelTags.Add(ResourceHandler.GetMessage("UnTagged"));
            }
            //如果是选择其他标签，把全部和未标记清理掉
            else
            {
                CurrentSelTags.Remove(ResourceHandler.GetMessage("All"));
                CurrentSelTags.Remove(ResourceHandler.GetMessage("UnTagged"));

                if (CurrentSelTags.Contains(tag))
                {
                    CurrentSelTags.Remove(tag);
                    if (CurrentSelTags.Count == 0)
                    {
                        CurrentSelTags.Add(ResourceHandler.GetMessage("All"));
                    }
                }
                else
                {
                    CurrentSelTags.Add(tag);
                }

            }
            RaisePropertyChanged(() => CurrentSelTags);
            InitTasksCollection();
        }
    }
}
