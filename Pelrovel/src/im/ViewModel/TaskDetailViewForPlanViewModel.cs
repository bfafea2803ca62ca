/*
 * Backs the task detail panel shown inside the daily plan. It holds one Task, fills comments,
 * subtasks and contacts from Service, and exposes bindable display properties and lazily built
 * commands. Many getters recompute from the current task on every read and also set a matching
 * visibility flag, so RefreshView swaps in the cached copy of the task and raises those names to
 * make the view read them again. Subtask edits go straight to Service and end with LoadSubtask.
 * New comments, assignments and converted subtasks leave as messages on the MvvmLight default
 * messenger, and back-navigation reuses the parent plan view model's command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.Business;
using Pelrovel.Business.Model;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using DateHelper = Pelrovel.im.Application.DateHelper;
using DateTimeFormater = Pelrovel.im.Application.DateHelper.DateTimeFormater;
using PlanMessages = Pelrovel.im.Application.Messages.PlanMessages;
using PosHelperForSubtask = Pelrovel.im.Application.ViewModel.ViewModelHelper.PosHelperForSubtask;

namespace Pelrovel.im.ViewModel
{

    /// <summary>
    /// Takes the owning DailyPlanViewModel and the task to show. The parent supplies the
    /// back-navigation command, and it receives the converted task when ConvertToPrjCommand
    /// finishes.
    /// </summary>
    public class TaskDetailViewForPlanViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept only so ConvertToPrjCommand can call Open on the parent once a project has been
        /// built.
        /// </summary>
        private DailyPlanViewModel _parentViewModel;

        /// <summary>
        /// Order matters here: contacts must be loaded before comments, because comment authors are
        /// looked up in them, and CurrentTask must be set before subtasks and comments, because
        /// both queries use its UUID and RepeatNo.
        /// </summary>
        public TaskDetailViewForPlanViewModel(DailyPlanViewModel parentViewModel, Task currTask)
        {

            _parentViewModel = parentViewModel;
            // The parent's command is copied once; GoToInboxView runs it, so every "go back" path
            // in this class returns to whatever that command opens.
            GotoParentViewCommand = parentViewModel.GoToParentCommand;
            // Handlers are registered before CurrentTask is assigned; RefreshView checks for a
            // null task, so an early TaskEditCompleteMessage does nothing harmful.
            InitMessages();

            _isAutoComplete = true;

            _user = MainViewModel.PelrovelCache.UserInfo;

            CommentsList = new ObservableCollection<Comment>();
            // _contacts is the list that GetCommentListByTask searches by UserID to name the
            // authors of comments.
            _contacts = Service.GetAllPassedContacts();

            // When the service returns null, _oriContactList stays null, so ContactList is null
            // and HasContact is false.
            if (_contacts != null)
            {
                _oriContactList = new ObservableCollection<Contact>(_contacts);
            }

            ContactList = _oriContactList;

            CurrentTask = currTask;
            LoadSubtask();

            GetCommentListByTask();
        }

        /// <summary>
        /// Rebuilds CommentsList from Service in the order returned. The author id is Author when
        /// set and AuthorEmail otherwise. Ids equal to the signed-in user's UserId are shown as the
        /// localized "Me", other ids as the matching contact's Name, and unknown ids are shown raw.
        /// For example, a comment whose Author is null and whose AuthorEmail matches no contact is
        /// listed under that email text.
        /// </summary>
        private void GetCommentListByTask()
        {
            // Cleared in place rather than replaced, so a view bound to this collection keeps the
            // same instance and only sees the items change.
            CommentsList.Clear();

            List<TComment> clist = Service.GetCommentsByTask(CurrentTask.UUID, CurrentTask.RepeatNo);
            foreach (var cmt in clist)
            {
                string maybeEmail = cmt.Author == null ? cmt.AuthorEmail : cmt.Author;
                if (maybeEmail == _user.UserId)
                {
                    CommentsList.Add(new Comment
                    {
                        Name = ResourceHandler.GetMessage("Me"),
                        Content = cmt.Content,
                        DateTime = DateUtils.ConvertToDateTime(cmt.UpdatedAt),
                        Author = _user.UserId
                    });
                }
                else
                {
                    // Contacts are matched on UserID here, while ForwardContactorName matches the
                    // same list on Email.
                    Contact contact = _contacts.FirstOrDefault(p => p.UserID == maybeEmail);
                    CommentsList.Add(new Comment
                    {
                        Name = contact == null ? maybeEmail : contact.Name,
                        Content = cmt.Content,
                        DateTime = DateUtils.ConvertToDateTime(cmt.UpdatedAt),
                        Author = maybeEmail
                    });
                }
            }
        }

        /// <summary>
        /// Registers this instance with the default messenger. The edit dialog's "save", the bottom
        /// bar's "transh" and "goto", and the end of an edit are the only signals this view reacts
        /// to.
        /// </summary>
        private void InitMessages()
        {
            Messenger.Default.Register<TaskEditDialogMessage>(this, m =>
            {
                // Only the "save" result leaves the view; any other dialog parameter is ignored.
                if (m.param == "save")
                {
                    GoToInboxView();
                }
            });

            Messenger.Default.Register<BottomBarMessage>(this, (m) =>
            {
                // Both bottom bar actions end the same way, by running the parent's back command
                // through GoToInboxView.
                if (m.param == "transh")
                {
                    GoToInboxView();
                }
                else if (m.param == "goto")
                {
                    GoToInboxView();
                }
            });

            //刷新评论尝试
            Messenger.Default.Register<TaskEditCompleteMessage>(this, m =>
            {
                // After an edit, the task is reread from the shared cache and the derived
                // properties are raised again.
                RefreshView();
            });

        }

        /// <summary>
        /// Starts true in the constructor; nothing else in this class changes it except the
        /// property setter.
        /// </summary>
        private bool _isAutoComplete;
        /// <summary>
        /// Checks the unfiltered list, so a search that matches nobody still leaves HasContact
        /// true.
        /// </summary>
        public bool HasContact
        {
            get
            {
                return _oriContactList != null && _oriContactList.Count != 0;
            }
        }

        public bool IsAutoComplete
        {
            get
            {
                return _isAutoComplete;
            }
            set
            {

                _isAutoComplete = value;
                RaisePropertyChanged("IsAutoComplete");
            }
        }

        /// <summary>
        /// Three cases give the name. When contacts exist, the task has an assign or forward mark,
        /// and ForwardedBy is set, the contact whose Email equals ForwardedBy gives its Name,
        /// otherwise the raw ForwardedBy is returned. An empty ForwardedBy yields an empty string.
        /// In every other case the raw ForwardedBy is returned. For example, with no contacts
        /// loaded and ForwardedBy set, the email itself is shown.
        /// </summary>
        public string ForwardContactorName
        {
            get
            {
                if(_oriContactList != null && _oriContactList.Count != 0 && CurrentTask.HasAssignToOrForwardBy && !string.IsNullOrEmpty(CurrentTask.ForwardedBy))
                {
                    // Equals is called on each contact's Email, so the comparison is exact and
                    // case-sensitive.
                    Contact forwardContact = _oriContactList.FirstOrDefault(P => P.Email.Equals(CurrentTask.ForwardedBy));
                    if (forwardContact != null)
                    {
                        return forwardContact.Name;
                    }
                    return CurrentTask.ForwardedBy;

                }else if (string.IsNullOrEmpty(CurrentTask.ForwardedBy))
                {
                    return string.Empty;
                }else
                {
                    return CurrentTask.ForwardedBy;
                }
            }
        }

        bool _isContextNameVisible;
        public bool IsContextNameVisible
        {
            get
            {
                return _isContextNameVisible;
            }
            set
            {
                _isContextNameVisible = value;
                RaisePropertyChanged("IsContextNameVisible");
            }
        }

        bool _isGoalStringVisible;
        public bool IsGoalStringVisible
        {
            get
            {
                return _isGoalStringVisible;
            }
            set
            {
                _isGoalStringVisible = value;
                RaisePropertyChanged("IsGoalStringVisible");
            }
        }

        /// <summary>
        /// The getter below never reads this field; it always recomputes from the task, and the
        /// setter only stores the value and raises the change.
        /// </summary>
        string _currentGoalString;
        public string CurrentGoalString
        {
            get
            {

                // All live goals are fetched on every read. A match by GoalId copies its name onto
                // the task, so the value returned below comes from the goal rather than from
                // whatever name the task held before.
                Goal g = Service.GetAllLiveGoals().FirstOrDefault(P => P.UUID == CurrentTask.GoalId);
                if (g != null)
                {
                    CurrentTask.GoalName = g.Name;
                    IsGoalStringVisible = true; //api中设置了goalName状态
                }else
                {
                    IsGoalStringVisible = false;
                }

                // The prefix is returned even when no goal matched; in that case
                // IsGoalStringVisible has just been set to false and the task's existing GoalName
                // is used as it stands.
                return "◎ " + CurrentTask.GoalName;
                    
            }
            set
            {
                _currentGoalString = value;
                RaisePropertyChanged("CurrentGoalString");
            }
        }

        /// <summary>
        /// One collection is reused and refilled on each read while the task has reminders, so a
        /// binding holding it sees the new items.
        /// </summary>
        ObservableCollection<string> _reminderList = new ObservableCollection<string>();
        public ObservableCollection<string> ReminderList
        {
            get
            {
                // Reminders show only when the task exists, ReminderCount is nonzero and the
                // Reminders list is present; anything else returns a fresh empty collection and
                // hides the section.
                if(_currentTask != null && _currentTask.ReminderCount != 0 && _currentTask.Reminders != null)
                {
                    IsReminderVisible = true; //api中设置了reminders状态
                    _reminderList.Clear();
                    foreach(var r in _currentTask.Reminders)
                    {
                        // A relative reminder is shown as an offset from the task start. For
                        // example, StartAt at 10:00 and a reminder Time at 9:45 give a 15-minute
                        // span, which Reminder.CreateRelativeReminder turns into its display Name.
                        if(r.View == "relative")
                        {
                            TimeSpan deltaSpan =  DateUtils.ConvertToDateTime(this._currentTask.StartAt) - DateUtils.ConvertToDateTime(r.Time);
                            _reminderList.Add(string.Format("{0}",Reminder.CreateRelativeReminder(deltaSpan).Name));
                        }else if (r.View == "absolute")
                        {
                            _reminderList.Add(string.Format("{0}",DateHelper.DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(r.Time))));
                        }
                    }

                    return _reminderList;

                }

                IsReminderVisible = false;
                return new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Same pattern as ReminderList: the backing collection is refilled from TagList while the
        /// task has tags, and an empty new collection is returned otherwise.
        /// </summary>
        private ObservableCollection<string> _currTagList = new ObservableCollection<string>();
        public ObservableCollection<string> CurrTagList
        {
            get
            {
                if(_currentTask != null && _currentTask.TagList != null && _currentTask.TagList.Count != 0)
                {
                    _currTagList.Clear();
                    foreach(string tagname in _currentTask.TagList)
                    {
                        _currTagList.Add(tagname);
                    }
                    
                    return _currTagList;
                }
                return new ObservableCollection<string>();
            }
            set
            {
                _currTagList = value;
                RaisePropertyChanged("CurrTagList");
            }
        }

        #region Handlers

        private void CreateGoToNextTaskCommand()
        {
            _goToNextTaskCommand = new RelayCommand(() =>
            {

            });
        }

        #endregion

        #region Commands

        /// <summary>
        /// The command takes the text box contents. Null or empty text is ignored, and other text
        /// is trimmed before it is both stored and displayed.
        /// </summary>
        private void CreatePostCommentCommand()
        {
            _postCommentCommand = new RelayCommand<string>((para) =>
            {
                if (para != null && !string.IsNullOrEmpty(para))
                {
                    DateTime now = DateTime.Now;

                    // Two new GUIDs are made, one as the string UUID and one as the Guid Id.
                    // UpdatedAt is the same moment that the displayed entry uses, so the local
                    // list and the stored comment agree.
                    TComment c1 = new TComment
                    {
                        UserID = _user.UserId,
                        Content = para.Trim(),
                        RepeatNo = CurrentTask.RepeatNo,
                        TaskUuid = CurrentTask.UUID,
                        UpdatedAt = DateUtils.TotalMilliseconds(now),
                        UUID = Guid.NewGuid().ToString(),
                        Id = Guid.NewGuid(),
                        Author = _user.UserId,
                        AuthorEmail = _user.Email
                    };

                    // The comment is shown at once under "Me" without reloading from Service.
                    CommentsList.Add(new Comment { DateTime = now, Name = ResourceHandler.GetMessage("Me"), Content = para.Trim(), Author = _user.UserId });


                    // Saving the comment is left to whatever receives TComment messages; this
                    // class only broadcasts it.
                    Messenger.Default.Send<TComment>(c1);
                }
            });
        }

        /// <summary>
        /// Navigates back first, then marks the task complete in the shared cache, and raises
        /// CompletedAt so bindings reread CurrentTask.CompletedAt.
        /// </summary>
        private void CreateCompleteTaskCommand()
        {
            _completeTaskCommand = new RelayCommand(() =>
            {
                GoToInboxView();
                MainViewModel.PelrovelCache.CompleteTask(CurrentTask);
                RaisePropertyChanged("CompletedAt");

            });
        }

        private void CreateCompleteSubtaskCommand()
        {

            _completeSubtaskCommand = new RelayCommand<SubTask>((SubTask s) =>
            {
                // A CompletedAt of zero means open, so the command toggles: an open subtask is
                // completed and a completed one is reopened.
                if (s.CompletedAt == 0)
                {
                    Service.CompleteSubtask(s.Id);
                }
                else
                {
                    Service.UnCompleteSubtask(s.Id);
                }

                // Reloaded from Service so the list shows the stored state rather than the clicked
                // item.
                LoadSubtask();
            });
        }

        private void CreateAddSubtaskCommand()
        {
            // Builds a new subtask under CurrentTask with the given title. It takes fresh ids and
            // current timestamps, then is saved, reloaded and added to the shared cache.
            _addSubTaskCommand = new RelayCommand<string>((string title) =>
            {
                SubTask st = SubTask.CreateSubTask(
                  Guid.NewGuid(),
                  0, 0, 0, 0, 0, 0, 0, 0);

                // The string UUID is separate from the Guid Id passed to CreateSubTask; both are
                // fresh.
                st.UUID = Guid.NewGuid().ToString();
                st.CreateAt = DateUtils.Now();
                st.UpdatedAt = DateUtils.Now();

                st.Title = title;
                st.Task_Id = CurrentTask.UUID;
                // The position is computed from the subtasks currently displayed, so SubTaskList
                // has to be loaded first, which the constructor ensures.
                st.Pos = new PosHelperForSubtask().Append(SubTaskList.ToList());

                Service.SaveNewSubtask(st);

                LoadSubtask();
                // Adding to the cache as well keeps AllSubtasks in step, which ConvertToPrjCommand
                // reads when turning subtasks into tasks.
                MainViewModel.PelrovelCache.AddSubTask(st);

            });
        }

        private void CreateUpdateSubtaskCommand()
        {
            // Runs after a subtask is edited in place.
            _updateSubtaskCommand = new RelayCommand<SubTask>((SubTask s) =>
            {

                // A subtask already deleted is neither saved nor reloaded.
                if (Service.SubtaskIsDeleted(s))
                {
                    return;
                }

                // A blank title is not saved; reloading puts the stored title back into the list
                // and discards the edit.
                if (string.IsNullOrWhiteSpace(s.Title))
                {
                    LoadSubtask();
                    return;
                }

                Service.UpdateSubtask(s, false);

                LoadSubtask();
            });
        }

        private void CreateDeleteSubtaskCommand()
        {
            // Deletes by Id and reloads, so the list no longer holds the removed item.
            _deleteSubtaskCommand = new RelayCommand<SubTask>((SubTask s) =>
            {
                Service.DeleteSubtask(s.Id);
                LoadSubtask();
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Despite its name, this runs the parent's back command, which the constructor copied;
        /// when none was given it does nothing.
        /// </summary>
        private void GoToInboxView()
        {
            if (GotoParentViewCommand != null)
                GotoParentViewCommand.Execute(null);
        }

        /// <summary>
        /// Builds lookup tables for EditCommand: cs maps context UUID to Name and ps maps project
        /// UUID to Title.
        /// </summary>
        private void LoadContextsAndProjects()
        {

            List<TContext> contexts = Service.GetContexts();

            List<Task> projects = Service.GetProjects();

            cs = new Hashtable();

            foreach (TContext c in contexts)
            {
                // Hashtable.Add throws on a repeated key, so the check keeps the first entry for
                // any duplicate UUID.
                if (!cs.ContainsKey(c.UUID))
                {
                    cs.Add(c.UUID, c.Name);
                }
            }

            ps = new Hashtable();

            foreach (Task p in projects)
            {
                if (!ps.ContainsKey(p.UUID))
                {
                    ps.Add(p.UUID, p.Title);
                }
            }
        }

        /// <summary>
        /// Replaces ps entirely with live-or-completed projects, keyed by UUID with the first
        /// duplicate kept.
        /// </summary>
        private void LoadLiveAndCompletedProject()
        {
            List<Task> projects = Service.GetAllLiveOrCompleteProjects();
            ps = new Hashtable();

            foreach (Task p in projects)
            {
                if (!ps.ContainsKey(p.UUID))
                {
                    ps.Add(p.UUID, p.Title);
                }
            }
        }

        /// <summary>
        /// Refills SubTaskList in place. The collection is created only on the first call, and
        /// after that the same instance stays bound.
        /// </summary>
        private void LoadSubtask()
        {
            if (SubTaskList == null)
                SubTaskList = new ObservableCollection<SubTask>();

            SubTaskList.Clear();
            // Sorted by Pos, then by UpdatedAt for ties. For example, two subtasks with equal Pos
            // appear with the earlier-updated one first.
            List<SubTask> subTasks = Service.GetSubtasksByTaskUUID(CurrentTask.UUID, CurrentTask.RepeatNo).OrderBy(p => p.Pos).ThenBy(p => p.UpdatedAt).ToList();

            subTasks.ForEach(s =>
            {
                SubTaskList.Add(s);
            });

        }

        #endregion

        /// <summary>
        /// Both tables are filled only inside EditCommand, just before LoadExtraAttribute reads
        /// them.
        /// </summary>
        private Hashtable ps;
        private Hashtable cs;

        #region Email Contact

        /// <summary>
        /// The full contact list as loaded in the constructor; searching filters from it and an
        /// empty search restores it.
        /// </summary>
        private ObservableCollection<Contact> _oriContactList;

        /// <summary>
        /// What the view shows; SearchContactCommand replaces it with filtered copies.
        /// </summary>
        ObservableCollection<Contact> _contactList;
        public ObservableCollection<Contact> ContactList
        {
            get
            {
                return _contactList;
            }
            set
            {
                _contactList = value;
                RaisePropertyChanged("ContactList");
            }
        }

        List<Contact> _contacts;
        DUser _user;
        private int _currTaskIndex;

        #endregion

        #region Private Methods

        /// <summary>
        /// Tells the bottom bar whether the contact picker is open. Opening with no contacts to
        /// show sends nothing, while closing always sends "Contact_Collapsed".
        /// </summary>
        private void OnContactVisibleChanged()
        {
            if (ContactVisible == System.Windows.Visibility.Visible)
            {
                if (ContactList == null || ContactList.Count == 0)
                {
                    return;
                }

                Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage { param = "Contact_Visible" });
            }
            else
            {
                Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage { param = "Contact_Collapsed" });
            }

        }

        /// <summary>
        /// Turns the current task into an assignment to the selected contact and broadcasts the
        /// task.
        /// </summary>
        private void SendTask()
        {
            Contact contact = SelectedContact as Contact;

            if (contact != null && CurrentTask != null)
            {
                // A task that already has assignments is replaced by a copy from
                // CreateTaskForAssign with its assignments cleared, so the one built below stands
                // alone on the copy.
                if (CurrentTask.AssignmentCount != 0)
                {
                    CurrentTask = Task.CreateTaskForAssign(CurrentTask);
                    CurrentTask.AssignmentCount = 0;
                    CurrentTask.AssignmentItems = new List<TAssignmentItem>();
                }

                // The task becomes a single assignment to the chosen contact and is moved to the
                // waiting box.
                CurrentTask.AssignmentCount = 1;
                CurrentTask.AssignmentAttribute = "inbox";
                CurrentTask.Attribute = "waiting";
                CurrentTask.BoxType = BoxTypes.Waiting;
                CurrentTask.AssignmentAutoComplete = "ACAAC";
                CurrentTask.AssignmentItems = new List<TAssignmentItem>
                {
                    new TAssignmentItem { ContactEmail = contact.Email,Email = contact.Email, UserId = contact.UserID }
                };
            }

            // Sent even without a contact; SendTaskCommand checks the contact first, so through
            // that command the task always carries the new assignment.
            Messenger.Default.Send<Task>(CurrentTask);
        }

        #endregion

        #region Commands

        private ICommand _goToNextTaskCommand;
        /// <summary>
        /// Every command property here follows the same pattern: it is built on first read and the
        /// same instance is returned afterwards.
        /// </summary>
        public ICommand GoToNextTaskCommand
        {
            get
            {
                if (_goToNextTaskCommand == null)
                {
                    CreateGoToNextTaskCommand();
                }
                return _goToNextTaskCommand;
            }
        }

        private ICommand _postCommentCommand;
        public ICommand PostCommentCommand
        {
            get
            {
                if (_postCommentCommand == null)
                {
                    CreatePostCommentCommand();
                }
                return _postCommentCommand;
            }
        }

        private ICommand _gotoInboxView;
        public ICommand GotoInboxViewCommand
        {
            get
            {
                if (_gotoInboxView == null)
                {
                    // Unlike GoToInboxView, this opens the inbox box by message instead of running
                    // the parent's back command.
                    _gotoInboxView = new RelayCommand(() =>
                    {
                        Messenger.Default.Send<OpenBoxMessage>(new OpenBoxMessage { boxType = BoxTypes.Inbox });
                    });
                }
                return _gotoInboxView;
            }
        }

        private ICommand _editCommand;
        public ICommand EditCommand
        {
            get
            {

                if (_editCommand == null)
                {
                    // Opens the editor on a fresh copy of the task read from Service by Id, not on
                    // CurrentTask.
                    _editCommand = new RelayCommand(() =>
                    {
                        Task currentTask = Service.GetTaskById(CurrentTask.Id);
                        // The two loads run in this order, so cs comes from the first and ps ends
                        // up holding the live-or-completed projects from the second.
                        LoadContextsAndProjects();
                        LoadLiveAndCompletedProject();
                        ViewModelHelper.Extensions.LoadExtraAttribute(currentTask, cs, ps);
                        NewTaskViewModel.UnHandleBoxType(currentTask);
                        NewTaskViewModel viewModel = NewTaskViewModel.Create(currentTask);
                        viewModel.IsOpen = true;
                        PlanMessages.DailyPlanEditTaskMessage taskMsg = new PlanMessages.DailyPlanEditTaskMessage
                        {
                            VM = viewModel,
                        };
                        // The edit flag is sent before the message carrying the editor view model,
                        // so receivers learn an edit is starting before they get the view model.
                        Messenger.Default.Send<PlanMessages.PlanViewEditTaskMessage>(new PlanMessages.PlanViewEditTaskMessage { IsEdit = true });
                        Messenger.Default.Send<PlanMessages.DailyPlanEditTaskMessage>(taskMsg);
                    });
                }
                return _editCommand;
            }
        }

        private ICommand _gotoParentView;
        public ICommand GotoParentViewCommand
        {
            get
            {
                return _gotoParentView;
            }
            // Raises the change only when a different command is assigned.
            set
            {
                if (_gotoParentView != value)
                {
                    _gotoParentView = value;
                    RaisePropertyChanged(() => GotoParentViewCommand);
                }
            }
        }



        private ICommand _completeTaskCommand;
        public ICommand CompleteTaskCommand
        {
            get
            {
                if (_completeTaskCommand == null)
                {
                    CreateCompleteTaskCommand();
                }
                return _completeTaskCommand;
            }
        }

        private ICommand _completeSubtaskCommand;
        public ICommand CompleteSubtaskCommand
        {
            get
            {
                if (_completeSubtaskCommand == null)
                {
                    CreateCompleteSubtaskCommand();
                }
                return _completeSubtaskCommand;
            }
        }


        #region Subtask Commands

        private ICommand _addSubTaskCommand;
        public ICommand AddSubTaskCommand
        {
            get
            {
                if (_addSubTaskCommand == null)
                {
                    CreateAddSubtaskCommand();
                }
                return _addSubTaskCommand;
            }
        }

        private ICommand _updateSubtaskCommand;
        public ICommand UpdateSubtaskCommand
        {
            get
            {
                if (_updateSubtaskCommand == null)
                {
                    CreateUpdateSubtaskCommand();
                }
                return _updateSubtaskCommand;
            }
        }

        private ICommand _deleteSubtaskCommand;
        public ICommand DeleteSubtaskCommand
        {
            get
            {
                if (_deleteSubtaskCommand == null)
                {
                    CreateDeleteSubtaskCommand();
                }
                return _deleteSubtaskCommand;
            }
        }

        #endregion

        private ICommand _convertToPrjCommand;
        public ICommand ConvertToPrjCommand
        {
            get
            {
                if (_convertToPrjCommand == null)
                {
                    // Turns the current task into a project. It refuses a duplicate title, folds
                    // the task's comments into the note, hides the original, saves the project,
                    // sends each subtask as a new task inside it, and lets the parent open the
                    // result.
                    _convertToPrjCommand = new RelayCommand(() =>
                    {

                        List<Task> prjs = Service.GetAllLiveOrCompleteProjects();
                        // String == is an exact, case-sensitive match, so titles differing only in
                        // case do not block the conversion.
                        if (prjs.Any(p => p.Title == CurrentTask.Title))
                        {
                            Messenger.Default.Send<string>(App.Message("alert_msg_project_same_name_exists"));
                            return;
                        }


                        List<Contact> contacts = Service.GetAllPassedContacts();
                        CurrentTask.DataType = DataType.project.ToString();
                        // Inbox and waiting tasks become "next" before their attribute is copied
                        // onto the project.
                        if (CurrentTask.Attribute == "inbox" || CurrentTask.Attribute == "waiting")
                        {
                            CurrentTask.Attribute = "next";
                        }


                        //避免跟repeatnotask 原来评论产生冲突
                        List<TComment> comments = Service.GetCommentsByTask(CurrentTask.UUID, null);
                        // Each comment is appended to Note as "name time", a newline, then the
                        // content, with "\r\n" between entries but none after the last. For
                        // example, two comments give "name time\ncontent\r\nname time\ncontent"
                        // after any existing note.
                        if (comments.Count > 0)
                        {
                            foreach (var comment in comments)
                            {
                                Contact c = contacts.FirstOrDefault(c1 => c1.UserID == comment.UserID);
                                // The name comes from a contact matched on the comment's UserID,
                                // then "Me" for the signed-in user, then the raw UserID.
                                var contactName = c != null ? c.Name : (comment.UserID == _user.UserId ? App.Message("Me") : comment.UserID);
                                var format = string.Format("{2} {0}\n{1}",
                                    DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(comment.UpdatedAt)),
                                    comment.Content, contactName);

                                CurrentTask.Note += string.IsNullOrEmpty(format) ? "" : format;

                                if (comments.IndexOf(comment) != comments.Count - 1)
                                    CurrentTask.Note += "\r\n";
                            }
                        }


                        // The project gets fresh ids and copies title, note, attribute, dates and
                        // context from the task.
                        Task newProject = Task.CreateProject(Guid.NewGuid());
                        newProject.UUID = Guid.NewGuid().ToString();
                        newProject.Title = CurrentTask.Title;
                        newProject.Note = CurrentTask.Note;
                        newProject.Attribute = CurrentTask.Attribute;
                        newProject.StartAt = CurrentTask.StartAt;
                        newProject.EndAt = CurrentTask.EndAt;
                        newProject.ContextId = CurrentTask.ContextId;
                        // Repeating tasks are marked with the instance too. For example, UUID
                        // "abc" with RepeatNo "3" gives FromTask "abc_3".
                        if (string.IsNullOrWhiteSpace(CurrentTask.RepeatNo))
                        {
                            newProject.FromTask = CurrentTask.UUID;
                        }
                        else
                        {
                            newProject.FromTask = string.Format("{0}_{1}", CurrentTask.UUID, CurrentTask.RepeatNo);
                        }
                        newProject.ContextName = CurrentTask.ContextName;
                        // Active when the attribute is "next", or "plan" with a start before
                        // tomorrow, or the task's attribute is "inbox". Since inbox and waiting
                        // were already rewritten to "next" above, those reach the check as "next".
                        // For example, "plan" starting next week gives INACTIVE.
                        if (newProject.Attribute == "next" || (newProject.Attribute == "plan" && newProject.StartAt < DateUtils.StartOfTomorrowMills() || "inbox".Equals(CurrentTask.Attribute)))
                        {
                            newProject.Status = Default.ACTIVE;
                        }
                        else
                        {
                            newProject.Status = Default.INACTIVE;
                        }


                        // The original is reread by Id and hidden by setting HiddenAt, so it drops
                        // out of task lists instead of being deleted.
                        Task task = Service.GetTaskById(CurrentTask.Id);
                        if (task != null)
                        {
                            task.HiddenAt = DateUtils.Now();
                            Service.UpdateTask(task, false);
                        }
                        Service.SaveNewProject(newProject,false);

                        //加载任务中的备忘录
                        List<SubTask> subtaskList = null;
                        // For a repeating task only the subtasks of this repeat number are taken
                        // from the cache; otherwise every subtask with this task's UUID is used.
                        if (string.IsNullOrWhiteSpace(CurrentTask.RepeatNo))
                        {
                            subtaskList = MainViewModel.PelrovelCache.AllSubtasks.Where(p => p.Task_Id == CurrentTask.UUID).ToList();
                        }
                        else
                        {
                            subtaskList = MainViewModel.PelrovelCache.AllSubtasks.Where(p => p.Task_Id == CurrentTask.UUID && p.Repeat_No == CurrentTask.RepeatNo).ToList();
                        }


                        if (subtaskList != null && subtaskList.Count > 0)
                        {
                            subtaskList.ForEach(sub => {
                                // Each subtask becomes a "next" task inside the new project and is
                                // broadcast; its title carries over.
                                Task miny = new Task()
                                {
                                    Id = Guid.NewGuid(),
                                    Title = sub.Title,
                                    BoxType = BoxTypes.Next,
                                    DataType = "task",
                                    ProjectId = newProject.UUID,
                                    ProjectName = newProject.Title
                                };
                                // Uses the same id-plus-repeat-number form as FromTask above.
                                if(string.IsNullOrWhiteSpace(sub.Repeat_No))
                                {
                                    miny.FromSubtask = sub.UUID;
                                }
                                else
                                {
                                    miny.FromSubtask = string.Format("{0}_{1}", sub.UUID, sub.Repeat_No);
                                }


                                Messenger.Default.Send(miny);
                            });
                        }

                        _parentViewModel.Open(BoxTypes.CvtProject, null, CurrentTask);

                    });
                }
                return _convertToPrjCommand;
            }
        }


        private ICommand _sendTaskCommand;
        public ICommand SendTaskCommand
        {
            get
            {
                if (_sendTaskCommand == null)
                {
                    // Does nothing when no contact is selected; otherwise it assigns the task and
                    // goes back.
                    _sendTaskCommand = new RelayCommand(() =>
                    {
                        Contact contact = SelectedContact as Contact;
                        if (contact == null)
                        {
                            return;
                        }

                        SendTask();
                        GoToInboxView();
                    });
                }
                return _sendTaskCommand;
            }
        }

        private ICommand _searchContactCommand;
        public ICommand SearchContactCommand
        {
            get
            {
                if (_searchContactCommand == null)
                {
                    _searchContactCommand = new RelayCommand<string>((param) =>
                    {
                        // Without any loaded contacts the search does nothing.
                        if (HasContact)
                        {
                            String searchText = param as string;
                            if (string.IsNullOrEmpty(searchText))
                            {
                                ContactList = _oriContactList;
                                return;
                            }
                            // Matches names by prefix, ignoring case in the current culture. For
                            // example, "an" matches "Anna" but not "Dan"; contacts without a name
                            // are skipped.
                            ContactList = new ObservableCollection<Contact>(_oriContactList.Where(P => P.Name != null && P.Name.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase)));
                        }
                    });
                }
                return _searchContactCommand;
            }
        }

        private ICommand _transhTaskCommand;
        public ICommand TranshTaskCommand
        {
            get
            {
                if (_transhTaskCommand == null)
                {
                    _transhTaskCommand = new RelayCommand<object>((obj) =>
                    {

                        // Only items whose DataType is "task" are trashed; anything else leaves
                        // the command doing nothing.
                        if (CurrentTask.DataType == "task")
                        {
                            MainViewModel.PelrovelCache.TrashedTask(CurrentTask);
                            RaisePropertyChanged("TrashedAt");
                        }

                    });
                }

                return _transhTaskCommand;
            }
        }

        #endregion

        #region Task properties

        private bool _isReminderVisible;
        public bool IsReminderVisible
        {
            get
            {
                return _isReminderVisible;
            }
            set
            {
                _isReminderVisible = value;
                RaisePropertyChanged("IsReminderVisible");
            }
        }

        private bool _isProjectVisible;
        public bool IsProjectVisible
        {
            get
            {
                return _isProjectVisible;
            }
            set
            {
                _isProjectVisible = value;
                RaisePropertyChanged("IsProjectVisible");
            }
        }

        /// <summary>
        /// These three setters ignore the value passed in and only raise the change; the getters
        /// always read CurrentTask.
        /// </summary>
        public long TrashedAt
        {
            get
            {
                return CurrentTask.TrashedAt;
            }
            set
            {
                RaisePropertyChanged("TrashedAt");
            }
        }

        public long ArchivedAt
        {
            get
            {
                return CurrentTask.ArchivedAt;
            }
            set
            {
                RaisePropertyChanged("ArchivedAt");
            }
        }

        public long CompletedAt
        {
            get
            {
                return CurrentTask.CompletedAt;
            }
            set
            {
                RaisePropertyChanged("CompletedAt");
            }
        }

        bool _isRepeatVisible;
        public bool IsRepeatVisible
        {
            // Reads HasRepeat from the task; the setter's stored field is not used by this getter.
            get
            {
                return _currentTask.HasRepeat;
            }
            set
            {
                _isRepeatVisible = value;
                RaisePropertyChanged("IsRepeatVisible");
            }
        }

        bool _isDesiredTimeSpanVisible;
        public bool IsDesiredTimeSpanVisible
        {
            get
            {
                return _isDesiredTimeSpanVisible;
            }
            set
            {
                _isDesiredTimeSpanVisible = value;
                RaisePropertyChanged("IsDesiredTimeSpanVisible");
            }
        }

        /// <summary>
        /// Any nonzero priority shows the priority row.
        /// </summary>
        public bool IsPriorityVisible
        {
            get
            {
                if (_currentTask.Priority == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public string TaskTimeScope
        {
            get
            {
                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.TimeStringForDetail))
                {
                    return _currentTask.TimeStringForDetail;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Reading this also sets IsContextNameVisible, so the flag follows the last value the view
        /// read.
        /// </summary>
        public string ContextName
        {
            get
            {
                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.ContextName))
                {
                    IsContextNameVisible = true;
                    return _currentTask.ContextName;
                }
                IsContextNameVisible = false;
                return string.Empty;
            }
        }

        /// <summary>
        /// Like ContextName, reading this sets IsProjectVisible to match whether a project name
        /// exists.
        /// </summary>
        public string ParentProject
        {
            get
            {
                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.ProjectName))
                {
                    IsProjectVisible = true;
                    return _currentTask.ProjectName;
                }
                IsProjectVisible = false;
                return string.Empty;
            }
        }


        public string ReminderCount
        {
            get
            {

                // Reading the count rebuilds ReminderList and resets IsReminderVisible as a side
                // effect.
                return ReminderList.Count.ToString();
            }
        }

        public string DesiredTimeSpan
        {
            get
            {
                // A fixed text, not taken from the task.
                return "30 mins";
            }
        }

        private Task _currentTask;
        public Task CurrentTask
        {
            get
            {
                return _currentTask;
            }
            // Only CurrentTask itself is raised here; the derived properties refresh when
            // RefreshView raises them by name.
            set
            {
                _currentTask = value;
                RaisePropertyChanged("CurrentTask");
            }
        }

        private object _selectedContact;

        /// <summary>
        /// Held as object and cast to Contact where used; any other type behaves like no selection.
        /// </summary>
        public object SelectedContact
        {
            get
            {
                return _selectedContact;
            }
            set
            {
                _selectedContact = value;
                RaisePropertyChanged("SelectedContact");
            }

        }




        private ObservableCollection<Comment> _commentsList;
        public ObservableCollection<Comment> CommentsList
        {
            get { return _commentsList; }
            set
            {
                if (_commentsList != value)
                {
                    _commentsList = value;
                    RaisePropertyChanged("CommentsList");
                }
            }
        }

        public bool HasComments
        {
            get
            {
                // A null or empty list both count as having no comments.
                return CommentsList != null && CommentsList.Count != 0;
            }
        }

        private ObservableCollection<SubTask> _subtaskList;
        public ObservableCollection<SubTask> SubTaskList
        {
            get { return _subtaskList; }
            set
            {
                if (_subtaskList != value)
                {
                    _subtaskList = value;
                    RaisePropertyChanged(() => SubTaskList);
                }
            }
        }

        #endregion

        #region Contact

        private Visibility _contactVisible;
        public Visibility ContactVisible
        {
            get { return _contactVisible; }
            // Changes only on a real transition; the bottom bar message is sent before the
            // property change is raised.
            set
            {
                if (value != _contactVisible)
                {
                    _contactVisible = value;
                    OnContactVisibleChanged();
                    RaisePropertyChanged(() => ContactVisible);
                }
            }
        }

        #endregion

        #region EstimatedTime and Spent

        /// <summary>
        /// Together with ShowUncpltEstLabel this picks one label. For example, completed and not
        /// trashed shows this one, open and not trashed shows the other, and a trashed task shows
        /// neither.
        /// </summary>
        public bool ShowCpltEstLabel
        {
            get
            {
                if (_currentTask.CompletedAt != 0 && _currentTask.TrashedAt == 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ShowUncpltEstLabel
        {
            get
            {
                if (_currentTask.CompletedAt == 0 && _currentTask.TrashedAt == 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// These four pass straight through to the task without change notification and give 0 when
        /// there is no task.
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
                }
            }
        }

        #endregion

        /// <summary>
        /// Rereads the task from the cache's live tasks by UUID and keeps the current one if it is
        /// not found there. It then raises each derived property so its getter runs again and
        /// updates its visibility flag.
        /// </summary>
        public void RefreshView()
        {
            if (CurrentTask == null)
            {
                return;
            }

            Task refreshedTask = MainViewModel.PelrovelCache.AllLivedTasks.FirstOrDefault(t => t.UUID == CurrentTask.UUID);
            if (refreshedTask != null)
            {
                CurrentTask = refreshedTask;
            }
            RaisePropertyChanged("TaskTimeScope");
            RaisePropertyChanged("ForwardContactorName");
            RaisePropertyChanged("ContextName");
            RaisePropertyChanged("ParentProject");
            RaisePropertyChanged("ReminderCount");
            RaisePropertyChanged("DesiredTimeSpan");
            RaisePropertyChanged("ReminderList");
            RaisePropertyChanged("ContactList");
            RaisePropertyChanged("SubTaskList");
            RaisePropertyChanged("CurrentGoalString");

            // A new collection is built and assigned through the setter so the binding receives a
            // fresh instance and a change notice, unlike the getter, which refills the old one.
            _currTagList = new ObservableCollection<string>();
            if(_currentTask != null && _currentTask.TagList != null && _currentTask.TagList.Count != 0)
            {
                _currTagList.Clear();
                    
                foreach(string tagname in _currentTask.TagList)
                {
                    _currTagList.Add(tagname);
                }
            }

            CurrTagList = _currTagList;
        }
    }
}
