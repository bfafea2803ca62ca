/*
 * Supplies the main view model's task-level commands, each a relay command created on first read
 * of its property and cached in a backing field. The commands work on state the class shares: the
 * visible Tasks collection, the in-memory lists _taskList, _trashTaskList and _completedTaskList,
 * the current box type and the list of now-task identifiers. A typical command changes a task or
 * these lists, saves through Service, then rebuilds the visible collection with
 * InitTasksCollection and refreshes counts with ResetCount or the navigation view model. Editors
 * and dialogs are opened indirectly by sending a message through the default Messenger. Slower
 * saves go to background workers or a delegate run asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Pelrovel.DataAccess;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Linq;
using Pelrovel.im.Utility;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.View;
using Pelrovel.DataAccess.Common;
using Pelrovel.Business;
using Pelrovel.Business.Model;
using Pelrovel.im.Application.DateHelper;
using Pelrovel.im.ViewModel.ViewModelHelper;
using DataType = Pelrovel.Business.Model.DataType;
using Attributes = Pelrovel.DataAccess.Common.Attributes;
using Pelrovel.im.Model;

namespace Pelrovel.im.ViewModel
{
    public partial class MainViewModel : ViewModelBase
    {
        #region 备注面板
        /// <summary>
        /// Toggles the comments panel for the task passed as the command parameter; opening reuses
        /// the Tasks collection as the panel's content.
        /// </summary>
        public ICommand CommentsClickCommand
        {
            get
            {
                if (_commentsClickCommand == null)
                {
                    _commentsClickCommand = new RelayCommand<object>(obj =>
                    {
                        // Any parameter that is not a Task is ignored, and IsCommentsOpen stays as
                        // it was.
                        if (!(obj is Pelrovel.DataAccess.Task))
                            return;

                        // Comments is cleared before either branch, so closing the panel also
                        // empties it.
                        Comments.Clear();
                        if (!IsCommentsOpen)
                        {
                            var task = obj as DataAccess.Task;
                            OpeningCommentTask = task;
                            // Comments are looked up by UUID together with RepeatNo, so each
                            // repetition of a repeating task has its own comment thread.
                            var comments = Service.GetCommentsByTask(task.UUID, task.RepeatNo);
                            foreach (var each in comments)
                            {
                                // The current user's comments are labelled with the localized "Me"
                                // message. Other authors are named from _contacts, and the raw
                                // user id is shown when no contact matches.
                                if (each.UserID == _user.UserId)
                                {
                                    Comments.Add(new Model.Comment()
                                    {
                                        Name = Utility.ResourceHandler.GetMessage("Me"),
                                        Content = each.Content,
                                        DateTime = DateUtils.ConvertToDateTime(each.UpdatedAt)
                                    });
                                }
                                else
                                {
                                    Comments.Add(new Model.Comment()
                                    {
                                        Name = _contacts.Where(p => p.UserID == each.UserID).Select(p => p.Name).FirstOrDefault() ?? each.UserID,
                                        Content = each.Content,
                                        DateTime = DateUtils.ConvertToDateTime(each.UpdatedAt)
                                    });
                                }
                            }
                            // With no comments, the panel does not open. The input dialog is
                            // requested instead, and the early return skips the toggle, so
                            // IsCommentsOpen stays false.
                            if (Comments.Count == 0)
                            {
                                Messenger.Default.Send<CommentInputDialog>(new CommentInputDialog() { Task = task });
                                return;
                            }
                            // The panel view is built by replacing Tasks with exactly two items:
                            // the task itself, followed by the whole comment collection.
                            Tasks.Clear();
                            Tasks.Add(OpeningCommentTask);
                            Tasks.Add(Comments);
                        }
                        else
                        {
                            // Closing rebuilds the normal task list that the panel had replaced.
                            InitTasksCollection();
                        }
                        // The flag flips only after a successful open or a close.
                        IsCommentsOpen = !IsCommentsOpen;
                    }, t => true
                     );
                }
                return _commentsClickCommand;
            }
        }
        #endregion

        #region 搜索面板
        /// <summary>
        /// Holds the options shown in the search-scope popup.
        /// </summary>
        public ObservableCollection<Pelrovel.DataAccess.Common.SearchMode> SearchModel { get; set; }
        /// <summary>
        /// Builds a new collection holding the two search modes, Current and then Total.
        /// </summary>
        private void InitPrioritys()
        {
            SearchModel = new ObservableCollection<Pelrovel.DataAccess.Common.SearchMode>();
            SearchModel.Add(Pelrovel.DataAccess.Common.SearchMode.Current);
            SearchModel.Add(Pelrovel.DataAccess.Common.SearchMode.Total);
        }
        /// <summary>
        /// Holds the selected search mode. A change notification is raised only when the value
        /// actually differs, so picking the mode that is already selected notifies nothing.
        /// </summary>
        public Pelrovel.DataAccess.Common.SearchMode PriorityString
        {
            get
            {
                return _searchMode;
            }
            set
            {
                if (_searchMode != value)
                {
                    _searchMode = value;
                    this.RaisePropertyChanged("PriorityString");
                }
            }
        }
        public ICommand SearchPopupPriorityCommand
        {
            get
            {
                // InitPrioritys runs on every read of this property, before the cache check, so
                // SearchModel is replaced with a fresh two-item collection each time the command
                // is fetched.
                InitPrioritys();
                if (_searchPopupPriorityCommand == null)
                {
                    _searchPopupPriorityCommand = new RelayCommand(() =>
                    {
                        // Other select popups are hidden first. HideSelectPopups only closes the
                        // priority popup, and that popup is then reopened.
                        HideSelectPopups();
                        IsPriorityOpen = true;
                    }
                    );
                }
                return _searchPopupPriorityCommand;
            }
        }

        public ICommand SearchPriorityClickCommand
        {
            get
            {
                if (_searchPriorityClickCommand == null)
                {
                    _searchPriorityClickCommand = new RelayCommand<DataAccess.Common.SearchMode>((arg) =>
                    {
                        // The chosen mode is stored and the popup is closed before OnSearched
                        // reruns the search, so the results use the new mode.
                        PriorityString = arg;
                        IsPriorityOpen = false;
                        OnSearched();
                    });
                }
                return _searchPriorityClickCommand;
            }
        }

        /// <summary>
        /// Closes every selection popup this class manages; at present that is only the priority
        /// popup.
        /// </summary>
        public void HideSelectPopups()
        {
            IsPriorityOpen = false;
        }
        #endregion

        #region 备注命令
        /// <summary>
        /// Opens the comment input dialog for the task whose comments are currently shown in the
        /// panel.
        /// </summary>
        public ICommand AddCommentCommand
        {

            get
            {
                if (_addCommentCommand == null)
                {
                    _addCommentCommand = new RelayCommand(() =>
                    {
                        Messenger.Default.Send<CommentInputDialog>(new CommentInputDialog() { Task = OpeningCommentTask });
                    },
                    () =>
                    {
                        // The command is enabled only while that task is unarchived, which is
                        // marked by an ArchivedAt of 0.
                        return OpeningCommentTask.ArchivedAt == 0;
                    }
                     );
                }
                return _addCommentCommand;
            }
        }
        #endregion

        #region 编辑任务相关

        /// <summary>
        /// Opens the project editor or the task editor for the given task, working on a fresh copy
        /// read from the store.
        /// </summary>
        public ICommand EditTaskCommand
        {
            get
            {
                if (_editTaskCommand == null)
                {
                    _editTaskCommand = new RelayCommand<object>(
                        obj =>
                        {
                            Pelrovel.DataAccess.Task task = obj as Pelrovel.DataAccess.Task;
                            if (task == null) return;
                            // 获取最新数据
                            DataAccess.Task tmpTask = Service.GetTaskById(task.Id);
                            // If the task no longer exists in the store, no editor opens.
                            if (tmpTask == null) return;

                            NewTaskViewModel.UnHandleBoxType(task);

                            // Contexts and projects are reloaded so that cs and ps are current
                            // before LoadExtraAttribute fills the fresh copy's extra attributes
                            // from them.
                            LoadContextsAndProjects();
                            LoadLiveAndCompletedProject();
                            tmpTask.LoadExtraAttribute(cs, ps);

                            try
                            {
                                // Projects go to the project editor and every other data type goes
                                // to the task editor. The receiver of the message is what actually
                                // shows the editor.
                                if (tmpTask.DataType == "project")
                                {
                                    // 编辑项目
                                    NewProjectViewModel pvm = NewProjectViewModel.Create(tmpTask);
                                    Messenger.Default.Send<NewProjectViewModel>(pvm);
                                }
                                else
                                {
                                    // 编辑任务            
                                    NewTaskViewModel.UnHandleBoxType(tmpTask);
                                    NewTaskViewModel vm = NewTaskViewModel.Create(tmpTask);
                                    // IsOpen is set before sending, so the receiver gets a model
                                    // that is already marked open.
                                    vm.IsOpen = true;
                                    Messenger.Default.Send<NewTaskViewModel>(vm);
                                }
                            }
                            catch (Exception ex)
                            {
                                // On failure the task is logged and the exception is thrown again,
                                // so the error still reaches the caller.
                                App.WriteLogForTask(tmpTask);
                                throw ex;
                            }
                        }
                        );
                }
                return _editTaskCommand;
            }
        }
        #endregion

        #region 关闭工程
        /// <summary>
        /// Closing a project view returns to the home box by setting IsHomeBoxOpen.
        /// </summary>
        public ICommand ProjectCloseCommand
        {
            get
            {
                if (_projectCloseCommand == null)
                {
                    _projectCloseCommand = new RelayCommand(() =>
                    {
                        IsHomeBoxOpen = true;
                    }
                    );
                }
                return _projectCloseCommand;
            }
        }

        #endregion

        /// <summary>
        /// An argument of "project" clears IsProjectHold, and any other string sets it.
        /// </summary>
        public ICommand FilterTagCommand
        {

            get
            {
                if (_filterTagCommand == null)
                {
                    _filterTagCommand = new RelayCommand<string>(arg =>
                    {
                        if (arg.Equals("project"))
                            IsProjectHold = false;
                        else
                            IsProjectHold = true;
                    }
                    );
                }
                return _filterTagCommand;
            }
        }

        /// <summary>
        /// Moves a task or project into the Today box. Plain tasks are saved and refreshed right
        /// away; projects are handed to a background worker.
        /// </summary>
        public ICommand AddTaskToTodayBoxCommand
        {
            get
            {
                if (_addTaskToTodayBoxCommand == null)
                {
                    _addTaskToTodayBoxCommand = new RelayCommand<Pelrovel.DataAccess.Task>((task) =>
                    {
                        if (!task.DataType.Equals("project"))
                        {
                            // The previous box is captured before it is overwritten, because the
                            // start time chosen below depends on it.
                            var oldBox = task.BoxType;
                            task.BoxType = Pelrovel.DataAccess.Common.BoxTypes.Today;
                            task.Attribute = Attributes.plan.ToString();

                            DateTime startAt = DateUtils.StartOfToday();
                            // Only timed tasks coming from Tomorrow or Scheduled keep their time
                            // of day. For example, a Scheduled task starting at 15:30 on a later
                            // day now starts today at 15:30. All-day tasks and tasks from other
                            // boxes start at midnight today.
                            if (!task.AllDay)
                            {
                                if (oldBox.Equals(BoxTypes.Tomorrow) ||
                                    oldBox.Equals(BoxTypes.Scheduled))
                                {
                                    DateTime st = DateUtils.ConvertToDateTime(task.StartAt);
                                    startAt = startAt.AddHours(st.Hour);
                                    startAt = startAt.AddMinutes(st.Minute);
                                }
                            }
                            // StartAt is stored as milliseconds, so the DateTime is converted back
                            // before saving.
                            task.StartAt = DateUtils.TotalMilliseconds(startAt);

                            Pelrovel.Business.Service.UpdateTask(task, false);
                            InitTasksCollection();
                            ResetCount();
                        }
                        else
                        {
                            // The project is marked active, started at the start of today and
                            // stamped as updated, and IsNew is cleared.
                            Pelrovel.DataAccess.Task projectTask = task;
                            projectTask.BoxType = Pelrovel.DataAccess.Common.BoxTypes.Today;
                            projectTask.Status = "active";
                            projectTask.StartAt = DateUtils.StartOfTodayMills();
                            projectTask.UpdatedAt = DateUtils.Now();
                            projectTask.IsNew = false;
                            // Saving and refreshing for projects happen in the worker, so this
                            // branch does not rebuild the list itself.
                            _projectToTodayHandlerWorder.RunWorkerAsync(projectTask);
                        }
                    }
                    );
                }
                return _addTaskToTodayBoxCommand;
            }
        }
        /// <summary>
        /// Takes a task out of Today and returns it to Next as an undated, all-day task.
        /// </summary>
        public ICommand RemoveTaskFromTodayCommand
        {
            get
            {
                if (_removeTaskFromTodayCommand == null)
                {
                    _removeTaskFromTodayCommand = new RelayCommand<Pelrovel.DataAccess.Task>((task) =>
                    {
                        task.BoxType = Pelrovel.DataAccess.Common.BoxTypes.Next;
                        task.Attribute = Attributes.next.ToString();
                        task.AllDay = true;
                        // A due date that falls at or before the end of today is cleared, and a
                        // later one is kept. For example, a task due tonight ends with EndAt 0, a
                        // task due next week keeps its date, and an EndAt already at 0 stays 0.
                        if (task.EndAt <= DateUtils.TotalMilliseconds(DateUtils.EndOfToday()))
                        {
                            task.EndAt = 0;
                        }
                        // Clearing the start removes any scheduling, which matches the all-day
                        // Next placement set above.
                        task.StartAt = 0;

                        Service.UpdateTask(task, false);
                        InitTasksCollection();
                        ResetCount();

                    }
                    );
                }
                return _removeTaskFromTodayCommand;
            }
        }

        /// <summary>
        /// Flags a task as a now-task and makes it a plan starting today.
        /// </summary>
        public ICommand AddTaskToPelrovelNowCommand
        {
            get
            {
                if (_addTaskToPelrovelNowCommand == null)
                {
                    _addTaskToPelrovelNowCommand = new RelayCommand<Pelrovel.DataAccess.Task>((task) =>
                    {
                        task.Now = true;
                        task.Attribute = Attributes.plan.ToString();
                        task.StartAt = DateUtils.StartOfTodayMills();
                        Service.UpdateTask(task, false);
                        // The task's NUUID is appended to the shared list, and the whole list is
                        // then saved in one call.
                        _pelrovelNowNUUIDS.Add(task.GetNUUID());
                        Service.UpdatePelrovelNow(_pelrovelNowNUUIDS);
                        InitTasksCollection();
                        ResetCount();

                    }
                    );
                }
                return _addTaskToPelrovelNowCommand;
            }
        }

        /// <summary>
        /// Clears the now flag on the task object and saves the shared now-list without the task's
        /// NUUID.
        /// </summary>
        public ICommand RemoveTaskFromPelrovelNowCommand
        {
            get
            {
                if (_removeTaskFromPelrovelNowCommand == null)
                {
                    _removeTaskFromPelrovelNowCommand = new RelayCommand<Pelrovel.DataAccess.Task>((task) =>
                    {
                        task.Now = false;
                        // List.Remove drops only the first matching NUUID.
                        _pelrovelNowNUUIDS.Remove(task.GetNUUID());
                        Service.UpdatePelrovelNow(_pelrovelNowNUUIDS);
                        InitTasksCollection();
                    }
                    );
                }
                return _removeTaskFromPelrovelNowCommand;
            }
        }

        #region archive , Trash, empty
        /// <summary>
        /// Archives the completed items. The in-memory list is emptied, and the visible list is
        /// emptied too when the Completed box is on screen.
        /// </summary>
        public ICommand ArchiveTaskCommand
        {
            get
            {
                if (_archiveTaskCommand == null)
                {
                    _archiveTaskCommand = new RelayCommand(() =>
                    {
                        _completedTaskList.Clear();

                        // Only when the Completed box is displayed are the visible list and the
                        // counters reset.
                        if (_currentBoxType == BoxTypes.Completed)
                        {
                            Tasks.Clear();
                            CurrBoxNoTask = true;
                            CountOfTasks = 0;
                            // The top-bar text is left alone while the inbox-processing view is
                            // open.
                            if (!(this.OpenedView is InboxProcessViewModel))
                            {
                                if (CountOfTasks == 0)
                                {
                                    TopText = string.Empty;
                                }
                                else
                                {
                                    TopText = string.Format(App.Message("Topbar_NumberOftasks"), CountOfTasks);
                                }
                            }
                        }

                        // The archiving itself is done by the view model returned from
                        // CompletedBoxViewModel.CreateInstance.
                        CompletedBoxViewModel.CreateInstance().Archive();

                    }
                    );
                }
                return _archiveTaskCommand;
            }
        }

        /// <summary>
        /// Empties the trash, using the same pattern as archiving.
        /// </summary>
        public ICommand EmptyTrashCommand
        {
            get
            {
                if (_emptyTrashCommand == null)
                {
                    _emptyTrashCommand = new RelayCommand(() =>
                    {
                        _trashTaskList.Clear();

                        if (_currentBoxType == BoxTypes.Trash)
                        {
                            Tasks.Clear();
                            // The opened view's full list is cleared as well, so no trashed item
                            // stays in the view's backing data.
                            this.OpenedView.AllTaskList.Clear();
                            CurrBoxNoTask = true;
                            CountOfTasks = 0;
                            if (!(this.OpenedView is InboxProcessViewModel))
                            {
                                if (CountOfTasks == 0)
                                {
                                    TopText = string.Empty;
                                }
                                else
                                {
                                    TopText = string.Format(App.Message("Topbar_NumberOftasks"), CountOfTasks);
                                }
                            }
                        }

                        // Deleting the trashed items is left to the view model returned from
                        // TrashBoxViewModel.CreateInstance.
                        TrashBoxViewModel.CreateInstance().EmptyTranshBox();
                    });
                }
                return _emptyTrashCommand;
            }
        }


        #endregion

        /// <summary>
        /// Toggles whether a task group is collapsed: a group already in _packupGroupList is
        /// removed, otherwise it is added. PackupTasks then applies the new set.
        /// </summary>
        public ICommand PackupCommand
        {
            get
            {
                if (_packupCommand == null)
                {
                    _packupCommand = new RelayCommand<TaskGroupItem>((group) =>
                    {
                        if (_packupGroupList.Contains(group))
                        {
                            _packupGroupList.Remove(group);
                        }
                        else
                        {
                            _packupGroupList.Add(group);
                        }
                        PackupTasks();
                    }
                    );
                }
                return _packupCommand;
            }
        }

        /// <summary>
        /// Restores the selected items from the trash. The in-memory lists and views are updated
        /// first, and saving happens in the background afterwards.
        /// </summary>
        public ICommand UnTraskCommand
        {
            get
            {
                if (_unTrashTaskCommand == null)
                {
                    _unTrashTaskCommand = new RelayCommand(() =>
                    {
                        List<Pelrovel.DataAccess.Task> selectedTasks = new List<DataAccess.Task>();
                        // Only Task items whose IsSelected is set are collected; any other kind of
                        // item in Tasks is skipped.
                        foreach (object item in Tasks)
                        {
                            var selected = item as Pelrovel.DataAccess.Task;
                            if (selected != null && selected.IsSelected)
                                selectedTasks.Add(selected);
                        }
                        // With nothing selected the command does nothing.
                        if (selectedTasks.Count < 1)
                            return;

                        List<Pelrovel.DataAccess.Task> toUntrashTasks = new List<DataAccess.Task>();
                        List<Pelrovel.DataAccess.Task> toUntrashProjects = new List<DataAccess.Task>();
                        selectedTasks.ForEach(t =>
                        {
                            // There are three cases: a top-level project, a top-level task, and a
                            // task that belongs to a project.
                            if (string.IsNullOrWhiteSpace(t.ProjectId))
                            {
                                if (t.DataType == DataType.project.ToString())
                                {
                                    // A project is not restored when a live or completed project
                                    // with a different UUID has the same title as its trimmed
                                    // title. For example, a trashed "Home " next to a live "Home"
                                    // triggers the alert and stays in the trash.
                                    var lp = Service.GetAllLiveOrCompleteProjects();
                                    bool isNameDuplicated = false;
                                    foreach (var p in lp)
                                    {
                                        if (p.Title == t.Title.Trim() && p.UUID != t.UUID)
                                        {
                                            Messenger.Default.Send<string>(App.Message("alert_msg_project_same_name_exists"));
                                            isNameDuplicated = true;
                                            break;
                                        }
                                    }
                                    if (!isNameDuplicated)
                                    {
                                        toUntrashProjects.Add(t);
                                        t.UpdatedAt = DateUtils.Now();
                                        t.TrashedAt = 0;
                                    }
                                }
                                else
                                {
                                    toUntrashTasks.Add(t);
                                    t.UpdatedAt = DateUtils.Now();
                                    t.TrashedAt = 0;
                                }
                            }
                            else
                            {
                                // A task inside a project brings its parent back too, when the
                                // parent is found in _completedTaskList by UUID. The task itself
                                // is restored either way.
                                var pp = this._completedTaskList.FirstOrDefault(p => p.UUID == t.ProjectId);
                                if (pp != null)
                                {
                                    pp.TrashedAt = 0;
                                    toUntrashProjects.Add(pp);
                                }
                                t.TrashedAt = 0;
                                toUntrashTasks.Add(t);
                            }
                        });

                        // Restored entries leave the trash list. Tasks are matched by UUID and
                        // RepeatNo, and projects by UUID alone, so every repetition sharing a
                        // restored project's UUID is removed.
                        _trashTaskList.RemoveAll(p => toUntrashTasks.Any(t => t.UUID == p.UUID && t.RepeatNo == p.RepeatNo)
                            || toUntrashProjects.Any(t => t.UUID == p.UUID));
                        // Restored parent projects are also taken out of the completed list.
                        _completedTaskList.RemoveAll(p => toUntrashProjects.Any(proj => proj.UUID == p.UUID));

                        // The restored items are added to the active list before the rebuild, so
                        // the views show them at once, before the background saves finish.
                        this._taskList.AddRange(toUntrashTasks);
                        this._taskList.AddRange(toUntrashProjects);

                        InitTasksCollection();
                        _navigationViewModel.LoadBoxData();
                        ResetCount();

                        // The background work is given its own copies of the two lists.
                        List<Pelrovel.DataAccess.Task> toUntrashTasksTemp = new List<DataAccess.Task>(toUntrashTasks);
                        List<Pelrovel.DataAccess.Task> toUntrashProjectsTemp = new List<DataAccess.Task>(toUntrashProjects);

                        // Projects are saved by the worker. Tasks are saved by a delegate invoked
                        // asynchronously, which makes one UnTrashTask call per task, in list
                        // order.
                        _untrashUncompleteProjectBackWorker.RunWorkerAsync(toUntrashProjectsTemp);

                        Action act = new Action(() =>
                        {
                            toUntrashTasksTemp.ForEach(t =>
                            {
                                Service.UnTrashTask(t.Id);
                            });
                        });
                        act.BeginInvoke(null, null);
                    }
                    );
                }
                return _unTrashTaskCommand;
            }
        }

        /// <summary>
        /// Converts a task into a new project. The original is hidden, its comments are folded into
        /// the note, and its subtasks become the project's tasks.
        /// </summary>
        public ICommand ConvertTaskCommand
        {
            get
            {
                if (_convertTaskCommand == null)
                {
                    _convertTaskCommand = new RelayCommand<Pelrovel.DataAccess.Task>((task) =>
                    {
                        List<Pelrovel.DataAccess.Task> projects = Service.GetAllLiveOrCompleteProjects();
                        // Conversion is blocked when any live or completed project has exactly the
                        // same title; here the title is not trimmed.
                        if (projects.Any(p => p.Title == task.Title))
                        {
                            Messenger.Default.Send<string>(App.Message("alert_msg_project_same_name_exists"));
                            return;
                        }
                        List<Contact> contacts = Service.GetAllPassedContacts();
                        // The passed object is changed in place. Its type becomes project, and an
                        // inbox or waiting attribute becomes next.
                        task.DataType = DataType.project.ToString();
                        if (task.Attribute == "inbox" || task.Attribute == "waiting")
                        {
                            task.Attribute = "next";
                        }
                        // Comments from every repetition are read, because the repeat number
                        // passed is null. Each comment is appended to the note as a blank line,
                        // then the author and date on one line, then the content.
                        var comments = Service.GetCommentsByTask(task.UUID, null);
                        if (comments.Count > 0)
                        {
                            foreach (var comment in comments)
                            {
                                var contact = contacts.FirstOrDefault(c => c.UserID == comment.UserID);
                                // The author is named in this order: a matching contact's name,
                                // then "Me" for the current user, otherwise the raw user id.
                                var memberName = contact != null ? contact.Name : (comment.UserID == PelrovelCache.UserInfo.UserId ? App.Message("Me") : comment.UserID);
                                task.Note += string.Format("\n\n{2} {0}\n{1}", Application.DateHelper.DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(comment.UpdatedAt)), comment.Content, memberName);
                            }
                        }

                        // CreateProject is given one new Guid, and the project's UUID is then set
                        // to a separate new Guid string.
                        DataAccess.Task newProject = DataAccess.Task.CreateProject(Guid.NewGuid());
                        newProject.UUID = Guid.NewGuid().ToString();
                        newProject.Title = task.Title;
                        newProject.Note = task.Note;
                        newProject.Attribute = task.Attribute;
                        newProject.StartAt = task.StartAt;
                        newProject.EndAt = task.EndAt;
                        newProject.ContextId = task.ContextId;
                        // FromTask records where the project came from: the plain UUID, or
                        // "UUID_RepeatNo" for a repeating task, so "abc" with repeat "3" gives
                        // "abc_3".
                        if (string.IsNullOrWhiteSpace(task.RepeatNo))
                        {
                            newProject.FromTask = task.UUID;
                        }
                        else
                        {
                            newProject.FromTask = string.Format("{0}_{1}", task.UUID, task.RepeatNo);
                        }
                        newProject.ContextName = task.ContextName;

                        // The project is active when it is next, or a plan starting before
                        // tomorrow. For example, a plan starting today is active, while one
                        // starting tomorrow at 09:00 is inactive.
                        if (newProject.Attribute == "next" || (newProject.Attribute == "plan" &&
                            newProject.StartAt < DateUtils.StartOfTomorrowMills()) || "inbox".Equals(task.Attribute))
                        {
                            newProject.Status = Default.ACTIVE;
                        }
                        else
                        {
                            newProject.Status = Default.INACTIVE;
                        }
                        // The new project joins the in-memory list. The original is hidden in the
                        // store by stamping HiddenAt rather than being deleted.
                        _taskList.Add(newProject);
                        var dbTask = Service.GetTaskById(task.Id);
                        if (dbTask != null)
                        {
                            dbTask.HiddenAt = DateUtils.Now();
                            Service.UpdateTask(dbTask, false);
                        }
                        // Every in-memory entry with the original UUID is removed, including the
                        // other repetitions of a repeating task.
                        _taskList.RemoveAll(t => t.UUID == task.UUID);

                        // The project is saved only after the original has been hidden.
                        Service.SaveNewProject(newProject, false);
                        List<SubTask> subtasks;
                        // Subtasks come from the shared cache: all of them for a non-repeating
                        // task, or only those of the matching repetition for a repeating one.
                        if (string.IsNullOrWhiteSpace(task.RepeatNo))
                        {
                            subtasks = PelrovelCache.AllSubtasks.Where(p => p.Task_Id == task.UUID).ToList();
                        }
                        else
                        {
                            subtasks = PelrovelCache.AllSubtasks.Where(p => p.Task_Id == task.UUID && p.Repeat_No == task.RepeatNo).ToList();
                        }
                        if (subtasks != null && subtasks.Count > 0)
                        {
                            subtasks.ForEach(sub =>
                            {
                                // Each subtask becomes a new Next-box task linked to the project
                                // by UUID and title. It is sent as a Task message for the receiver
                                // to create.
                                Pelrovel.DataAccess.Task t = new DataAccess.Task()
                                {
                                    Id = Guid.NewGuid(),
                                    Title = sub.Title,
                                    BoxType = BoxTypes.Next,
                                    DataType = "task", // 转换为子任务，子子任务不转换
                                    ProjectId = newProject.UUID,
                                    ProjectName = newProject.Title
                                };
                                // FromSubtask follows the same UUID or UUID_RepeatNo scheme as
                                // FromTask.
                                if (string.IsNullOrWhiteSpace(sub.Repeat_No))
                                {
                                    t.FromSubtask = sub.UUID;

                                }
                                else
                                {
                                    t.FromSubtask = string.Format("{0}_{1}", sub.UUID, sub.Repeat_No);

                                }
                                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Pelrovel.DataAccess.Task>(t);
                            });
                        }

                        // The navigation counts are refreshed, and then the new project is opened
                        // through the double-click command.
                        _navigationViewModel.LoadBoxData();
                        ResetCount();
                        DoubleClickTaskComamnd.Execute(newProject);
                    }
                    );
                }
                return _convertTaskCommand;
            }
        }
        /// <summary>
        /// Starts inbox processing. StartProcess runs on the model before the InboxProcess box is
        /// opened, so the model is ready when the box shows.
        /// </summary>
        public ICommand ProcessTasksCommand
        {
            get
            {
                if (_processTasksCommmand == null)
                {
                    _processTasksCommmand = new RelayCommand(() =>
                    {
                        InboxProcessViewModel model = InboxProcessViewModel.CreateInstance(this);
                        model.StartProcess();
                        Open(BoxTypes.InboxProcess, null, null);
                    }
                    );
                }
                return _processTasksCommmand;
            }
        }
        /// <summary>
        /// Opens the detail view for a task or a project, passing the current view as the one being
        /// left. Any other data type is ignored.
        /// </summary>
        public ICommand ShowTaskDetailViewCommand
        {
            get
            {
                if (_showTaskDetailViewCommand == null)
                {
                    _showTaskDetailViewCommand = new RelayCommand<Pelrovel.DataAccess.Task>((task) =>
                    {

                        if (task.DataType == "task")
                        {
                            Open(Pelrovel.DataAccess.Common.BoxTypes.TaskDetail, OpenedView, task);

                        }
                        else if (task.DataType == "project")
                        {
                            Open(Pelrovel.DataAccess.Common.BoxTypes.ProjectDetail, OpenedView, task);
                        }
                    }
                    );
                }
                return _showTaskDetailViewCommand;
            }
        }
    }
}
