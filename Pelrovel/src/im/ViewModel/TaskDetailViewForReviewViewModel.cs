/*
 * Backs a task detail page shown during a daily review. It loads one task together with its
 * subtasks, comments and the user's contacts, and exposes display strings, visibility flags and
 * commands for the view to bind. The parent DailyReviewViewModel supplies the back-navigation
 * command, and it is told to drop the task once the task is delayed or converted to a project.
 * Reads and writes go through Service and the shared MainViewModel.PelrovelCache. Several writes
 * (comments, sent tasks, new project tasks, the edit dialog) are handed to the default Messenger
 * as messages instead of being saved here. Incoming messenger notifications either navigate back
 * to the parent through GoToInboxView, or re-read the task from the cache through RefreshView,
 * which raises change notifications for the computed properties.
 */
namespace Pelrovel.im.ViewModel
{
    using Pelrovel.Business;
    using Pelrovel.Business.Model;
    using Pelrovel.DataAccess;
    using Pelrovel.DataAccess.Common;
    using Pelrovel.DataAccess.Util;
    using Pelrovel.im;
    using Pelrovel.im.Application.DateHelper;
    using Pelrovel.im.Application.ViewModel.ViewModelHelper;
    using Pelrovel.im.Messages;
    using Pelrovel.im.Model;
    using Pelrovel.im.Utility;
    using Pelrovel.im.ViewModel.ViewModelHelper;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// One instance per displayed task. Many getters below compute their value on each read and set
    /// visibility flags as a side effect, so the view sees fresh values only when a change
    /// notification for that property is raised, as RefreshView does.
    /// </summary>
    public class TaskDetailViewForReviewViewModel : ViewModelBase
    {
        private int _currTaskIndex;
        /// <summary>
        /// Reused collection that the CurrTagList getter refills from the task's tags on each read;
        /// RefreshView replaces it with a new instance.
        /// </summary>
        private ObservableCollection<string> _currTagList = new ObservableCollection<string>();
        private DailyReviewViewModel _parentViewModel;
        private bool _isAutoComplete;
        private bool _isGoalStringVisible;
        private string _currentGoalString;
        private bool _isContextNameVisible;
        private bool _isReminderVisible;
        private bool _isProjectVisible;
        private bool _isRepeatVisible;
        private bool _isDesiredTimeSpanVisible;
        /// <summary>
        /// Single collection instance that the ReminderList getter clears and refills whenever the
        /// task has reminders, so bindings to it see the rebuilt entries.
        /// </summary>
        private readonly ObservableCollection<string> _reminderList = new ObservableCollection<string>();
        /// <summary>
        /// ps maps project UUIDs to titles and cs maps context UUIDs to names. Both stay null until
        /// EditCommand fills them, just before the task's extra attributes are loaded from them.
        /// </summary>
        private Hashtable ps;
        private Hashtable cs;
        /// <summary>
        /// _contacts is the raw list used to resolve comment authors. _oriContactList is the full
        /// list behind HasContact, searching and sender lookup. _contactList is what ContactList
        /// exposes, and it may hold a filtered subset after a search. The original list stays null
        /// when the service returns null.
        /// </summary>
        private List<Contact> _contacts = null;
        private ObservableCollection<Contact> _oriContactList = null;
        private ObservableCollection<Contact> _contactList = null;
        private Task _currentTask;
        private object _selectedContact;
        /// <summary>
        /// Order matters here. _user, _contacts and CurrentTask must be set before
        /// GetCommentListByTask, which compares authors to the user id and looks them up in
        /// _contacts. CurrentTask must also be set before LoadSubtask, which queries by its UUID
        /// and repeat number.
        /// </summary>
        public TaskDetailViewForReviewViewModel(DailyReviewViewModel parentViewModel, Task currTask)
        {
            this._parentViewModel = parentViewModel;
            // Back navigation reuses the parent's previous-task command, so GoToInboxView triggers
            // the parent's behaviour rather than logic of its own.
            this.GotoParentViewCommand = parentViewModel.GoToPreviousTaskCommand;
            // 注册消息监听
            this.InitMessages();
            // Auto-complete starts switched on; the IsAutoComplete setter lets the view change it
            // and raises the notification.
            this._isAutoComplete = true;

            this._user = MainViewModel.PelrovelCache.UserInfo;
            this.CommentsList = new ObservableCollection<Comment>();

            // 初始化联系人列表
            this._contacts = Service.GetAllPassedContacts();
            if (_contacts != null)
            {
                _oriContactList = new ObservableCollection<Contact>(_contacts);
            }
            // Until a search is run, ContactList holds the very same instance as _oriContactList.
            this.ContactList = this._oriContactList;

            this.CurrentTask = currTask;
            this.LoadSubtask();

            // 动态
            this.GetCommentListByTask();

            // 联系人显示框
            this.ContactVisible = Visibility.Collapsed;
        }

        //获取特定任务的所有动态信息
        private void GetCommentListByTask()
        {
            // Clearing in place keeps the same collection bound to the view. Each call rebuilds
            // the list from the service for the task's UUID and repeat number.
            this.CommentsList.Clear();

            List<TComment> commentsList = Service.GetCommentsByTask(CurrentTask.UUID, CurrentTask.RepeatNo);
            foreach (TComment comment in commentsList)
            {
                // The author is the Author field, or AuthorEmail when Author is null, and that
                // value is compared with the current user's id. The user's own entries get the
                // localized "Me" label and the user's id as Author.
                string author = comment.Author == null ? comment.AuthorEmail : comment.Author;
                if (author == _user.UserId)
                {
                    CommentsList.Add(new Comment
                    {
                        Name = ResourceHandler.GetMessage("Me"),
                        Content = comment.Content,
                        DateTime = DateUtils.ConvertToDateTime(comment.UpdatedAt),
                        Author = _user.UserId
                    });
                }
                else
                {
                    // Other authors are matched by UserID in the raw contact list, and with no
                    // match the raw author string is shown as the name. Example: author "u42" with
                    // no matching contact is displayed as "u42".
                    Contact c = _contacts.FirstOrDefault(p => p.UserID == author);
                    CommentsList.Add(new Comment
                    {
                        Name = (c == null) ? author : c.Name,
                        Content = comment.Content,
                        DateTime = DateUtils.ConvertToDateTime(comment.UpdatedAt),
                        Author = comment.Author
                    });
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has contact.
        /// </summary>
        /// <value><c>true</c> if this instance has contact; otherwise, <c>false</c>.</value>
        public bool HasContact
        {
            get
            {
                // Based on the unfiltered list, so a search that matches nobody does not turn this
                // false.
                return (_oriContactList != null && _oriContactList.Count > 0);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has comments.
        /// </summary>
        /// <value><c>true</c> if this instance has comments; otherwise, <c>false</c>.</value>
        public bool HasComments
        {
            get
            {
                return (CommentsList != null && CommentsList.Count > 0);
            }
        }

        /// <summary>
        /// Initializes the messages.
        /// </summary>
        private void InitMessages()
        {
            // Each handler is registered with this instance as recipient, so every live detail
            // view model receives these broadcasts. The OpenedView check in GoToInboxView limits
            // navigation to the one being shown.
            Messenger.Default.Register<TaskEditDialogMessage>(this, (m) =>
            {
                // An edit dialog reporting "save" sends the user back to the parent view; other
                // values are ignored.
                if ("save" == m.param)
                {
                    this.GoToInboxView();
                }
            });

            Messenger.Default.Register<BottomBarMessage>(this, (m) =>
            {
                // Both "transh" and "goto" from the bottom bar lead back to the parent; any other
                // value is ignored.
                if ("transh" == m.param)
                {
                    this.GoToInboxView();
                }
                else if ("goto" == m.param)
                {
                    this.GoToInboxView();
                }
            });

            Messenger.Default.Register<TaskEditCompleteMessage>(this, (m) =>
            {
                // After any edit completes, the task is re-read from the cache and the computed
                // properties are re-notified.
                this.RefreshView();
            });
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is auto complete.
        /// </summary>
        /// <value><c>true</c> if this instance is auto complete; otherwise, <c>false</c>.</value>
        public bool IsAutoComplete
        {
            get
            {
                return _isAutoComplete;
            }
            set
            {
                _isAutoComplete = value;
                this.RaisePropertyChanged("IsAutoComplete");
            }
        }

        /// <summary>
        /// Set only by the CurrentGoalString getter, which decides visibility from whether the
        /// task's goal is still live.
        /// </summary>
        public bool IsGoalStringVisible
        {
            get
            {
                return this._isGoalStringVisible;
            }
            set
            {
                this._isGoalStringVisible = value;
                base.RaisePropertyChanged("IsGoalStringVisible");
            }
        }

        public string CurrentGoalString
        {
            get
            {
                // Each read queries all live goals for the one whose UUID equals the task's
                // GoalId. A match also copies the goal's name onto the task and shows the goal
                // line; no match hides it.
                Goal currentGoal = Service.GetAllLiveGoals().FirstOrDefault<Goal>(delegate(Goal P)
                {
                    return P.UUID == this.CurrentTask.GoalId;
                });
                if (currentGoal != null)
                {
                    this.CurrentTask.GoalName = currentGoal.Name;
                    this.IsGoalStringVisible = true;
                }
                else
                {
                    this.IsGoalStringVisible = false;
                }
                // The prefix is added whether or not a goal was found; without a match, whatever
                // GoalName the task already holds is used. Example: a live goal named "Launch"
                // yields "◎ Launch".
                return ("◎ " + this.CurrentTask.GoalName);
            }
            set
            {
                this._currentGoalString = value;
                base.RaisePropertyChanged("CurrentGoalString");
            }
        }

        /// <summary>
        /// 发送者： 委托者邮箱 -> 委托者姓名 -> 委托者昵称
        /// </summary>
        /// <value>The forward contactor name.</value>
        public string ForwardContactorName
        {
            get
            {
                // The displayed name has two sources. Tasks without a forward marker use the first
                // assignment item's email, and forwarded tasks use SenderEmail. In both cases the
                // email is matched exactly (case-sensitive Equals) against the unfiltered contact
                // list. The result is the contact's name, or its email when the name is empty, or
                // the localized unknown-contact label when nothing matches.
                if (!this.CurrentTask.HasForwardBy)
                {
                    if (((this._oriContactList != null) && (this._oriContactList.Count > 0)) && (this.CurrentTask.HasAssignToOrForwardBy && this.CurrentTask.AssignmentItems!=null && this.CurrentTask.AssignmentItems.Count>0))
                    {
                        TAssignmentItem currAssign = this.CurrentTask.AssignmentItems[0];
                        Contact c = this._oriContactList.FirstOrDefault<Contact>(delegate(Contact P)
                        {
                            return P.Email.Equals(currAssign.Email);
                        });
                        if (c != null)
                        {
                            if (!string.IsNullOrEmpty(c.Name))
                            {
                                return c.Name;
                            }
                            else
                            {
                                return c.Email;
                            }
                        }
                        else
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                    }
                    else if (string.IsNullOrEmpty(this.CurrentTask.ForwardedBy))
                    {
                        return App.Message("GroupTitleUnknownContact");
                    }
                    return string.Empty;
                }
                else
                {
                    if (((this._oriContactList != null) && (this._oriContactList.Count > 0)) && (this.CurrentTask.HasAssignToOrForwardBy && !string.IsNullOrEmpty(this.CurrentTask.SenderEmail)))
                    {
                        Contact c = this._oriContactList.FirstOrDefault<Contact>(delegate(Contact P)
                        {
                            return P.Email.Equals(this.CurrentTask.SenderEmail);
                        });
                        if (c != null)
                        {
                            if (!string.IsNullOrEmpty(c.Name))
                            {
                                return c.Name;
                            }
                            else
                            {
                                return c.Email;
                            }
                        }
                        else
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                    }
                    else if (string.IsNullOrEmpty(this.CurrentTask.SenderEmail))
                    {
                        return App.Message("GroupTitleUnknownContact");
                    }
                    return string.Empty;


                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is context name visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is context name visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsContextNameVisible
        {
            get
            {
                return this._isContextNameVisible;
            }
            set
            {
                this._isContextNameVisible = value;
                base.RaisePropertyChanged("IsContextNameVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reminder visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is reminder visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsReminderVisible
        {
            get
            {
                return this._isReminderVisible;
            }
            set
            {
                this._isReminderVisible = value;
                base.RaisePropertyChanged("IsReminderVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is project visible.
        /// </summary>
        /// <value><c>true</c> if this instance is project visible; otherwise, <c>false</c>.</value>
        public bool IsProjectVisible
        {
            get
            {
                return this._isProjectVisible;
            }
            set
            {
                this._isProjectVisible = value;
                base.RaisePropertyChanged("IsProjectVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is repeat visible.
        /// </summary>
        /// <value><c>true</c> if this instance is repeat visible; otherwise, <c>false</c>.</value>
        public bool IsRepeatVisible
        {
            get
            {
                // Derived from the current task's HasRepeat on each read.
                return _currentTask.HasRepeat;
            }
            set
            {
                this._isRepeatVisible = value;
                base.RaisePropertyChanged("IsRepeatVisible");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is desired time span visible.
        /// </summary>
        /// <value><c>true</c> if this instance is desired time span visible; otherwise, <c>false</c>.</value>
        public bool IsDesiredTimeSpanVisible
        {
            get
            {
                return this._isDesiredTimeSpanVisible;
            }
            set
            {
                this._isDesiredTimeSpanVisible = value;
                base.RaisePropertyChanged("IsDesiredTimeSpanVisible");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is Priority visible.
        /// </summary>
        /// <value><c>true</c> if this instance is Priority visible;)</value>
        public bool IsPriorityVisible
        {
            get
            {
                // Any nonzero priority, including a negative one, shows the priority; only 0 hides
                // it.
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

        /// <summary>
        /// Gets the task time scope.
        /// </summary>
        /// <value>The task time scope.</value>
        public string TaskTimeScope
        {
            get
            {
                // Returns an empty string rather than null when there is no task or no time text,
                // so bindings always receive a string.
                if ((_currentTask != null) && !string.IsNullOrEmpty(_currentTask.TimeStringForDetail))
                {
                    return _currentTask.TimeStringForDetail;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the context.
        /// </summary>
        /// <value>The name of the context.</value>
        public string ContextName
        {
            get
            {
                // Side effect: a non-empty name sets IsContextNameVisible to true. A missing or
                // empty name returns an empty string and leaves the flag as it was.
                if ((_currentTask != null) && (!string.IsNullOrEmpty(_currentTask.ContextName)))
                {
                    this.IsContextNameVisible = true;
                    return _currentTask.ContextName;
                }
                return string.Empty;
            }
        }

        public string ParentProject
        {
            get
            {
                // Same pattern as ContextName: a non-empty project name switches IsProjectVisible
                // on, otherwise the flag is left unchanged and an empty string is returned.
                if ((_currentTask != null) && (!string.IsNullOrEmpty(_currentTask.ProjectName)))
                {
                    this.IsProjectVisible = true;
                    return _currentTask.ProjectName;
                }
                return string.Empty;
            }
        }

        public string ReminderCount
        {
            get
            {
                // Reads ReminderList, which rebuilds the list, so this counts the entries actually
                // shown. Reminders whose View is neither "relative" nor "absolute" are not
                // counted. The count is returned as text for direct binding.
                return this.ReminderList.Count.ToString();
            }
        }

        public string DesiredTimeSpan
        {
            get
            {
                // Fixed text; it does not depend on the current task.
                return "30 mins";
            }
        }

        /// <summary>
        /// Gets the reminder list.
        /// </summary>
        /// <value>The reminder list.</value>
        public ObservableCollection<string> ReminderList
        {
            get
            {
                // Rebuilt on every read when the task reports a nonzero reminder count and has a
                // reminder list. Otherwise a new empty collection is returned and
                // IsReminderVisible keeps its previous value.
                if (((this._currentTask != null) && (this._currentTask.ReminderCount != 0)) && (this._currentTask.Reminders != null))
                {
                    this.IsReminderVisible = true;
                    this._reminderList.Clear();
                    foreach (TReminder reminder in this._currentTask.Reminders)
                    {
                        if ("relative" == reminder.View)
                        {
                            // Relative reminders are shown as their offset before the start,
                            // computed as StartAt minus the reminder time. Example: a start of
                            // 10:00 and a reminder at 09:45 give a 15-minute span, which
                            // Reminder.CreateRelativeReminder turns into a display name.
                            TimeSpan span = (DateTime)DateUtils.ConvertToDateTime(this._currentTask.StartAt) - DateUtils.ConvertToDateTime(reminder.Time);
                            this._reminderList.Add(string.Format("{0}", Reminder.CreateRelativeReminder(span).Name));
                        }
                        else if ("absolute" == reminder.View)
                        {

                            // Absolute reminders show the reminder's own date and time, formatted
                            // by DateTimeFormater.
                            this._reminderList.Add(string.Format("{0}", DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(reminder.Time))));
                        }
                    }
                    return this._reminderList;
                }
                return new ObservableCollection<string>();
            }
        }



        /// <summary>
        /// Gets or sets the contact list.
        /// </summary>
        /// <value>The contact list.</value>
        public ObservableCollection<Contact> ContactList
        {
            get
            {
                return this._contactList;
            }

            set
            {
                // Replaced wholesale by SearchContactCommand rather than edited in place; there is
                // no equality check, so every assignment raises the notification.
                this._contactList = value;
                this.RaisePropertyChanged("ContactList");
            }
        }


        /// <summary>
        /// Gets or sets the current task.
        /// </summary>
        /// <value>The current task.</value>
        public Task CurrentTask
        {
            get
            {
                return _currentTask;
            }
            set
            {
                // Setting this only swaps the reference and raises CurrentTask. Computed
                // properties such as ContextName or ReminderList are not re-notified here, which
                // is why RefreshView raises them itself.
                _currentTask = value;
                this.RaisePropertyChanged("CurrentTask");
            }
        }

        /// <summary>
        /// Gets or sets the selected contact.
        /// </summary>
        /// <value>The selected contact.</value>
        public object SelectedContact
        {
            get
            {
                return _selectedContact;
            }
            set
            {
                // Typed as object for binding. Consumers cast it to Contact and treat anything
                // else as no selection.
                _selectedContact = value;
                this.RaisePropertyChanged("SelectedContact");
            }
        }

        /// <summary>
        /// Filled from the cache in the constructor; it supplies the id and email used for comment
        /// authorship and "Me" detection.
        /// </summary>
        private DUser _user = null;

        private ObservableCollection<Comment> _commentsList;
        /// <summary>
        /// Gets or sets the comments list.
        /// </summary>
        /// <value>The comments list.</value>
        public ObservableCollection<Comment> CommentsList
        {
            get
            {
                return _commentsList;
            }

            set
            {
                // Assigning the same instance again raises nothing.
                if (_commentsList != value)
                {
                    _commentsList = value;
                    RaisePropertyChanged("CommentsList");
                }

            }
        }

        private ObservableCollection<SubTask> _subtaskList;

        /// <summary>
        /// Gets or sets the subtask list.
        /// </summary>
        /// <value>The subtask list.</value>
        public ObservableCollection<SubTask> SubTaskList
        {
            get { return _subtaskList; }
            set
            {
                // LoadSubtask assigns this only while it is still null; after that the same
                // collection is edited in place.
                if (_subtaskList != value)
                {
                    _subtaskList = value;
                    RaisePropertyChanged(() => SubTaskList);
                }
            }
        }


        /// <summary>
        /// The default Visibility value is Visible. The constructor's assignment of Collapsed
        /// therefore passes the inequality check, calls OnContactVisibleChanged and sends the
        /// "Contact_Collapsed" bottom-bar message at startup.
        /// </summary>
        private Visibility _contactVisible;
        /// <summary>
        /// Gets or sets the contact visible.
        /// </summary>
        /// <value>The contact visible.</value>
        public Visibility ContactVisible
        {
            get
            {
                return _contactVisible;
            }

            set
            {
                if (value != _contactVisible)
                {
                    _contactVisible = value;
                    // The bottom-bar message goes out before the property notification; setting
                    // the same value again sends nothing.
                    OnContactVisibleChanged();
                    RaisePropertyChanged(() => ContactVisible);
                }
            }
        }


        private ICommand _goToNextTaskCommand;
        /// <summary>
        /// Gets the go to next task command.
        /// </summary>
        /// <value>The go to next task command.</value>
        public ICommand GoToNextTaskCommand
        {
            get
            {
                // Commands are created on first read and cached, so every binding shares one
                // instance.
                if (_goToNextTaskCommand == null)
                {
                    this.CreateGoToNextTaskCommand();
                }
                return _goToNextTaskCommand;
            }
        }

        private ICommand _postCommentCommand;

        /// <summary>
        /// Gets the post comment command.
        /// </summary>
        /// <value>The post comment command.</value>
        public ICommand PostCommentCommand
        {
            get
            {
                if (_postCommentCommand == null)
                {
                    this.CreatePostCommentCommand();
                }
                return _postCommentCommand;
            }
        }

        private ICommand _delayToTomorrowCommand;

        /// <summary>
        /// Gets the delay to tomorrow command.
        /// </summary>
        /// <value>The delay to tomorrow command.</value>
        public ICommand DelayToTomorrowCommand
        {
            get
            {
                if (_delayToTomorrowCommand == null)
                {
                    this.CreateDelayToTomorrowCommand();
                }
                return _delayToTomorrowCommand;
            }
        }

        /// <summary>
        /// Creates the delay to tomorrow command.
        /// </summary>
        private void CreateDelayToTomorrowCommand()
        {
            // Delays the shown task: the shared cache reschedules it for tomorrow, and the parent
            // review then drops it from its list through HandlerRemoveTaskForTmr.
            this._delayToTomorrowCommand = new RelayCommand(() =>
                {
                  // 两个调用需要有先后顺序
                    MainViewModel.PelrovelCache.SetTaskToTomorrow(this.CurrentTask);
                    this._parentViewModel.HandlerRemoveTaskForTmr(this.CurrentTask);
                });

        }

        private ICommand _editCommand;
        /// <summary>
        /// Gets the edit command.
        /// </summary>
        /// <value>The edit command.</value>
        public ICommand EditCommand
        {
            get
            {
                if (this._editCommand == null)
                {
                    this._editCommand = new RelayCommand(() =>
                    {
                        // Loads the task again by Id from Service and hands that object, not
                        // CurrentTask, to the editor.
                        Task currTask = Service.GetTaskById(this.CurrentTask.Id);
                        this.LoadContextsAndProjects();
                        // Runs after LoadContextsAndProjects and replaces the project table that
                        // method built, so ps ends up holding live and completed projects. Both
                        // tables must be filled before LoadExtraAttribute reads them.
                        this.LoadLiveAndCompletedProject();
                        currTask.LoadExtraAttribute(this.cs, this.ps);
                        NewTaskViewModel.UnHandleBoxType(currTask);
                        NewTaskViewModel editVM = NewTaskViewModel.Create(currTask);
                        editVM.IsOpen = true;
                        // The editor view model is marked open and published through the default
                        // Messenger; this class does not show the dialog itself.
                        Messenger.Default.Send<NewTaskViewModel>(editVM);
                    });
                }
                return this._editCommand;
            }
        }

        private ICommand _gotoParentView;

        /// <summary>
        /// Gets the go to parent view command.
        /// </summary>
        /// <value>The go to parent view command.</value>
        public ICommand GotoParentViewCommand
        {
            get
            {
                return _gotoParentView;
            }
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

        /// <summary>
        /// Gets the complete task command.
        /// </summary>
        /// <value>The complete task command.</value>
        public ICommand CompleteTaskCommand
        {
            get
            {
                if (_completeTaskCommand == null)
                {
                    this.CreateCompleteTaskCommand();
                }
                return _completeTaskCommand;
            }
        }

        private ICommand _completeSubtaskCommand;

        /// <summary>
        /// Gets the complete subtask command.
        /// </summary>
        /// <value>The complete subtask command.</value>
        public ICommand CompleteSubtaskCommand
        {
            get
            {
                if (_completeSubtaskCommand == null)
                {
                    this.CreateCompleteSubtaskCommand();
                }
                return _completeSubtaskCommand;
            }
        }

        private ICommand _addSubTaskCommand;

        /// <summary>
        /// Gets the add sub task command.
        /// </summary>
        /// <value>The add sub task command.</value>
        public ICommand AddSubTaskCommand
        {
            get
            {
                if (_addSubTaskCommand == null)
                {
                    this.CreateAddSubtaskCommand();
                }
                return _addSubTaskCommand;
            }
        }

        private ICommand _updateSubtaskCommand;

        /// <summary>
        /// Gets the update subtask command.
        /// </summary>
        /// <value>The update subtask command.</value>
        public ICommand UpdateSubtaskCommand
        {
            get
            {
                if (_updateSubtaskCommand == null)
                {
                    this.CreateUpdateSubtaskCommand();
                }
                return _updateSubtaskCommand;

            }
        }

        private ICommand _deleteSubtaskCommand;

        /// <summary>
        /// Gets the delete subtask command.
        /// </summary>
        /// <value>The delete subtask command.</value>
        public ICommand DeleteSubtaskCommand
        {
            get
            {
                if (_deleteSubtaskCommand == null)
                {
                    this.CreateDeleteSubtaskCommand();
                }

                return _deleteSubtaskCommand;

            }
        }

        private ICommand _convertToPrjCommand;
        public ICommand ConvertToPrjCommand
        {
            get
            {
                if (this._convertToPrjCommand == null)
                {
                    this._convertToPrjCommand = new RelayCommand(() =>
                    {
                        var projects = Service.GetAllLiveOrCompleteProjects();
                        // Stops when any live or completed project already has exactly this title
                        // (case-sensitive comparison), after sending the localized alert text
                        // through the Messenger.
                        if (projects.Any(p => p.Title == this.CurrentTask.Title))
                        {
                            Messenger.Default.Send(App.Message("alert_msg_project_same_name_exists"));
                            return;
                        }

                        List<Contact> contacts = Service.GetAllPassedContacts();
                        // From here on, the current task object itself is changed. Its data type
                        // becomes project, an inbox or waiting attribute becomes next, and its
                        // comments are appended to its note.
                        this.CurrentTask.DataType = DataType.project.ToString();
                        if (this.CurrentTask.Attribute == "inbox" || this.CurrentTask.Attribute == "waiting")
                            this.CurrentTask.Attribute = "next";
                        List<TComment> comments = Service.GetCommentsByTask(this.CurrentTask.UUID, null);
                        if (comments.Count > 0)
                        {
                            foreach (TComment comment in comments)
                            {
                                Contact contact = contacts.FirstOrDefault(c => c.UserID == comment.UserID);
                                // Comment authors are matched by UserID in a freshly loaded
                                // contact list. Unmatched authors are shown as "Me" for the
                                // current user, or otherwise as the raw id.
                                string name = (contact != null) ? contact.Name : (comment.UserID == this._user.UserId ? App.Message("Me") : comment.UserID);
                                // Each comment becomes the name and time on one line, then its
                                // content on the next. Example: the user's own comment "Call back"
                                // gives "Me <formatted time>\nCall back".
                                string commentStr = string.Format("{2} {0}\n{1}", DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(comment.UpdatedAt)), comment.Content, name);
                                this.CurrentTask.Note += string.IsNullOrEmpty(commentStr) ? "" : commentStr;
                                // A CRLF separates consecutive comments, but none is added after
                                // the last one.
                                if (comments.IndexOf(comment) != comments.Count - 1)
                                    this.CurrentTask.Note += "\r\n";
                            }
                        }

                        // The project gets its Id from CreateProject and a separate new UUID. Its
                        // fields are copied from the already modified task, so the converted
                        // attribute and extended note carry over.
                        Task newProject = Task.CreateProject(Guid.NewGuid());
                        newProject.UUID = Guid.NewGuid().ToString();
                        newProject.Title = this.CurrentTask.Title;
                        newProject.Note = this.CurrentTask.Note;
                        newProject.Attribute = this.CurrentTask.Attribute;
                        newProject.StartAt = this.CurrentTask.StartAt;
                        newProject.EndAt = this.CurrentTask.EndAt;
                        newProject.ContextId = this.CurrentTask.ContextId;
                        // FromTask links back to the source: the plain task UUID, or
                        // "UUID_RepeatNo" for a repeating instance. Example: UUID "a1" with
                        // RepeatNo "3" gives "a1_3".
                        if (string.IsNullOrWhiteSpace(CurrentTask.RepeatNo))
                        {
                            newProject.FromTask = this.CurrentTask.UUID;
                        }
                        else
                        {
                            newProject.FromTask = string.Format("{0}_{1}", CurrentTask.UUID, CurrentTask.RepeatNo);
                        }
                        newProject.ContextName = this.CurrentTask.ContextName;                
                        // The project is active when its attribute is next, or when it is plan and
                        // either starts before the beginning of tomorrow or the source attribute
                        // is inbox; every other case is inactive. Example: a plan task starting
                        // next week becomes an inactive project.
                        if ((newProject.Attribute == "next") || (newProject.Attribute == "plan" && (newProject.StartAt < DateUtils.StartOfTomorrowMills() || "inbox".Equals(this.CurrentTask.Attribute))))
                        {
                            newProject.Status = Default.ACTIVE;
                        }
                        else
                        {
                            newProject.Status = Default.INACTIVE;
                        }
                        // The source is hidden rather than deleted: the task reloaded by Id gets
                        // HiddenAt set to now and is updated before the new project is saved.
                        var convertedTask = Service.GetTaskById(this.CurrentTask.Id);
                        if (convertedTask != null)
                        {
                            convertedTask.HiddenAt = DateUtils.Now();
                            Service.UpdateTask(convertedTask, false);
                        }
                        Service.SaveNewProject(newProject, false);

                        List<SubTask> subtasks;
                        if (string.IsNullOrWhiteSpace(CurrentTask.RepeatNo))
                        {
                            // Subtasks come from the shared cache, matched by task UUID and, for a
                            // repeating instance, also by repeat number.
                            subtasks = MainViewModel.PelrovelCache.AllSubtasks.Where(p=>p.Task_Id==CurrentTask.UUID).ToList();
                        }
                        else
                        {
                            subtasks = MainViewModel.PelrovelCache.AllSubtasks.Where(p => p.Task_Id == CurrentTask.UUID && p.Repeat_No == CurrentTask.RepeatNo).ToList();
                        }
                        if (subtasks != null && subtasks.Count > 0)
                        {
                            subtasks.ForEach(sub =>
                            {
                                // Each subtask becomes a new next-box task inside the new project,
                                // with FromSubtask holding its UUID or "UUID_RepeatNo". These
                                // tasks are published through the Messenger rather than saved
                                // here.
                                Task t = new Task
                                {
                                    Id = Guid.NewGuid(),
                                    Title = sub.Title,
                                    BoxType = BoxTypes.Next,
                                    DataType = "task",
                                    ProjectId = newProject.UUID,
                                    ProjectName = newProject.Title
                                };
                                if(string.IsNullOrWhiteSpace(sub.Repeat_No)){
                                    t.FromSubtask = sub.UUID;
                                }
                                else
                                {
                                    t.FromSubtask = string.Format("{0}_{1}",sub.UUID,sub.Repeat_No);
                                }
                                Messenger.Default.Send<Task>(t);
                            });
                        }

                        // Last step: the parent review removes the original task from its list.
                        this._parentViewModel.HandlerRemoveTask(this.CurrentTask);
                    });
                }
                return this._convertToPrjCommand;
            }
        }

        private ICommand _sendTaskCommand;
        public ICommand SendTaskCommand
        {
            get
            {
                if (this._sendTaskCommand == null)
                {
                    this._sendTaskCommand = new RelayCommand(() =>
                    {
                       // Nothing happens unless the selected item is a Contact.
                       Contact currContact = this.SelectedContact as Contact;
                       if (currContact == null)
                       {
                           return;
                       }

                       this.SendTask();
                    });
                }
                return this._sendTaskCommand;
            }
        }

        #region 命令的处理事件

        /// <summary>
        /// Creates the go to next task command.
        /// </summary>
        private void CreateGoToNextTaskCommand()
        {
            _goToNextTaskCommand = new RelayCommand(() =>
            {
            });
        }

        /// <summary>
        /// Creates the post comment command.
        /// </summary>
        private void CreatePostCommentCommand()
        {
            _postCommentCommand = new RelayCommand<string>((para) =>
            {
                // Only null or empty input is ignored; the text is trimmed before it is stored and
                // shown.
                if (para != null && !string.IsNullOrEmpty(para))
                {
                    // One timestamp feeds both the stored comment, as milliseconds, and the
                    // displayed entry, so the two agree.
                    DateTime currTime = DateTime.Now;
                    TComment comment = new TComment()
                    {
                        UserID = this._user.UserId,
                        Content = para.Trim(),
                        RepeatNo = this.CurrentTask.RepeatNo,
                        TaskUuid = CurrentTask.UUID,
                        UpdatedAt = DateUtils.TotalMilliseconds(currTime),
                        UUID = Guid.NewGuid().ToString(),
                        Id = Guid.NewGuid(),
                        Author = this._user.UserId,
                        AuthorEmail = this._user.Email
                    };

                    // The entry appears in the visible list immediately. Persistence is left to
                    // the TComment sent through the Messenger below.
                    this.CommentsList.Add(new Comment
                    {
                        DateTime = currTime,
                        Name = ResourceHandler.GetMessage("Me"),
                        Content = para.Trim(),
                        Author = this._user.UserId
                    });

                    // 操作数据库
                    Messenger.Default.Send(comment);
                }

            });
        }

        /// <summary>
        /// Creates the complete task command.
        /// </summary>
        private void CreateCompleteTaskCommand()
        {
            _completeTaskCommand = new RelayCommand(() =>
            {
                // Toggles completion. A nonzero CompletedAt means the task is done, so the cache
                // un-completes it; zero means it is open, so the cache completes it.
                if (this.CurrentTask.CompletedAt != 0)
                {
                    MainViewModel.PelrovelCache.UnCompletedTask(this.CurrentTask);
                }
                else
                {
                    MainViewModel.PelrovelCache.CompleteTask(this.CurrentTask);
                }
            });
        }

        /// <summary>
        /// Creates the complete subtask command.
        /// </summary>
        private void CreateCompleteSubtaskCommand()
        {
            _completeSubtaskCommand = new RelayCommand<SubTask>((s) =>
            {
                // Same toggle for a subtask, decided by its CompletedAt and done through Service.
                // The list is then reloaded so the view shows the stored state.
                if (s.CompletedAt == 0)
                {
                    Service.CompleteSubtask(s.Id);
                }
                else
                {
                    Service.UnCompleteSubtask(s.Id);
                }
                this.LoadSubtask();
            });
        }

        /// <summary>
        /// Creates the add subtask command.
        /// </summary>
        private void CreateAddSubtaskCommand()
        {
            _addSubTaskCommand = new RelayCommand<string>((title) =>
            {
                // The new subtask gets a fresh Id and UUID, current create and update times, and
                // the task's UUID. Its position comes from PosHelperForSubtask.Append over the
                // currently displayed subtasks, computed before saving.
                SubTask s = SubTask.CreateSubTask(Guid.NewGuid(), 0, 0, 0, 0, 0, 0, 0, 0);
                s.UUID = Guid.NewGuid().ToString();
                s.CreateAt = DateUtils.Now();
                s.UpdatedAt = DateUtils.Now();
                s.Title = title;
                s.Task_Id = CurrentTask.UUID;
                s.Pos = new PosHelperForSubtask().Append(SubTaskList.ToList());
                Service.SaveNewSubtask(s);

                // The list is reloaded from Service before the new subtask is also added to the
                // shared cache.
                this.LoadSubtask();
                MainViewModel.PelrovelCache.AddSubTask(s);
            });
        }

        /// <summary>
        /// Creates the update subtask command.
        /// </summary>
        private void CreateUpdateSubtaskCommand()
        {
            _updateSubtaskCommand = new RelayCommand<SubTask>((s) =>
            {
                // An edit to a subtask that storage already reports as deleted is dropped without
                // reloading.
                if (Service.SubtaskIsDeleted(s))
                {
                    return;
                }

                // A blank title is not saved; reloading puts the stored title back into the view.
                if (string.IsNullOrWhiteSpace(s.Title))
                {
                    this.LoadSubtask();
                    return;
                }
                Service.UpdateSubtask(s, false);

                this.LoadSubtask();
            });
        }

        /// <summary>
        /// Creates the delete subtask command.
        /// </summary>
        private void CreateDeleteSubtaskCommand()
        {
            _deleteSubtaskCommand = new RelayCommand<SubTask>((s) =>
            {
                // Deletes by Id, then reloads so the view matches storage.
                Service.DeleteSubtask(s.Id);

                this.LoadSubtask();
            });
        }
        #endregion

        #region 页面逻辑
        /// <summary>
        /// Go to inbox view.
        /// </summary>
        private void GoToInboxView()
        {
            // Navigation runs only when the parent currently shows this instance, because every
            // live instance receives the same messenger broadcasts. A null back command also skips
            // it.
            if (this.GotoParentViewCommand != null && this._parentViewModel.OpenedView == this)
            {
                this.GotoParentViewCommand.Execute(null);
            }
        }

        /// <summary>
        /// Loads the contexts and projects.
        /// </summary>
        private void LoadContextsAndProjects()
        {
            // Builds UUID-to-name tables from Service. The locals cs and Ps are the service lists,
            // while the fields this.cs and this.ps receive the tables.
            List<TContext> cs = Service.GetContexts();
            List<Task> Ps = Service.GetProjects();

            //将Context放入Hashtable
            this.cs = new Hashtable();
            foreach (TContext c in cs)
            {
                // Duplicate UUIDs keep the first name seen, because Hashtable.Add throws on a
                // repeated key.
                if (!this.cs.ContainsKey(c.UUID))
                    this.cs.Add(c.UUID, c.Name);
            }

            //将Project放入Hashtable
            this.ps = new Hashtable();
            foreach (Task p in Ps)
            {
                if (!this.ps.ContainsKey(p.UUID))
                    this.ps.Add(p.UUID, p.Title);
            }
        }

        private void LoadLiveAndCompletedProject()
        {
            //将Project放入Hashtable
            List<Task> Ps = Service.GetAllLiveOrCompleteProjects();
            // Replaces any earlier project table with one built from live and completed projects,
            // using the same first-wins rule for duplicate UUIDs.
            ps = new Hashtable();
            foreach (Task p in Ps)
            {
                if (!this.ps.ContainsKey(p.UUID))
                    this.ps.Add(p.UUID, p.Title);
            }
        }

        /// <summary>
        /// Loads the subtask.
        /// </summary>
        private void LoadSubtask()
        {
            // The collection is created once, then cleared and refilled in place on every later
            // call.
            if (this.SubTaskList == null)
            {
                this.SubTaskList = new ObservableCollection<SubTask>();
            }

            this.SubTaskList.Clear();
            // Subtasks for this task's UUID and repeat number, ordered by Pos and then by
            // UpdatedAt where positions are equal.
            List<SubTask> subList = Service.GetSubtasksByTaskUUID(this.CurrentTask.UUID,this.CurrentTask.RepeatNo).OrderBy(p => p.Pos).ThenBy(p => p.UpdatedAt).ToList<SubTask>();
            subList.ForEach(delegate(SubTask s)
            {
                this.SubTaskList.Add(s);
            });
        }

        /// <summary>
        /// Called when the contact visibility changes.
        /// </summary>
        private void OnContactVisibleChanged()
        {
            // Showing the contact panel with no contacts sends nothing, although the stored value
            // stays Visible; hiding always sends the collapsed message.
            if (Visibility.Visible == _contactVisible)
            {
                if (ContactList == null || ContactList.Count == 0)
                {
                    return;
                }

                Messenger.Default.Send(new BottomBarButtonMessage
                {
                    param = "Contact_Visible"
                });
            }
            else
            {
                Messenger.Default.Send(new BottomBarButtonMessage
                {
                    param = "Contact_Collapsed"
                });
            }
        }
        #endregion

        private void SendTask()
        {
            Contact currContact = this.SelectedContact as Contact;
            // The assignment fields are set only when a Contact is selected and a task is present.
            if (currContact != null && this.CurrentTask != null)
            {
                //如果之前是委派任务，则新创建
                if (this.CurrentTask.AssignmentCount != 0)
                {
                    // An already assigned task is not reassigned in place. A new task is built
                    // from it by CreateTaskForAssign, and that task's assignment data is reset
                    // first.
                    this.CurrentTask = Task.CreateTaskForAssign(this.CurrentTask);
                    this.CurrentTask.AssignmentCount = 0;
                    this.CurrentTask.AssignmentItems = new List<TAssignmentItem>();
                }

                // The task becomes a waiting task with one assignee: one assignment item with the
                // selected contact's email and user id, assignment attribute inbox and the fixed
                // auto-complete code shown.
                this.CurrentTask.AssignmentCount = 1;
                this.CurrentTask.AssignmentAttribute = "inbox";
                this.CurrentTask.Attribute = "waiting";
                this.CurrentTask.BoxType = BoxTypes.Waiting;
                this.CurrentTask.AssignmentAutoComplete = "ACAAC";

                // The task is then published through the Messenger for storage; this method does
                // not save it itself.
                this.CurrentTask.AssignmentItems = new List<TAssignmentItem>() { 
                    new TAssignmentItem(){ContactEmail=currContact.Email,Email=currContact.Email,UserId=currContact.UserID}
                };
            }

            // 操作数据库
            Messenger.Default.Send(this.CurrentTask);
        }

        private ICommand _searchContactCommand;
        /// <summary>
        /// Gets the search contact command.
        /// </summary>
        /// <value>The search contact command.</value>
        public ICommand SearchContactCommand
        {
            get
            {
                if (this._searchContactCommand == null)
                {
                    this._searchContactCommand = new RelayCommand<string>((param) =>
                    {
                        // Filtering runs only when the unfiltered list has contacts; otherwise the
                        // command does nothing.
                        if (this.HasContact)
                        {
                            String searchText = param;
                            // Empty search text restores the original full list instance.
                            if (string.IsNullOrEmpty(searchText))
                            {
                                this.ContactList = this._oriContactList;
                                return;
                            }

                            // Case-insensitive prefix match on Name in the current culture;
                            // contacts without a name never match. Example: "an" keeps "Anna" and
                            // "andy" but not "Joan".
                            this.ContactList = new ObservableCollection<Contact>(this._oriContactList.Where(
                                P => !string.IsNullOrEmpty(P.Name) && P.Name.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase)));
                        }
                    });
                }

                return _searchContactCommand;
            }
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        public void RefreshView()
        {
            if (this.CurrentTask == null)
            {
                return;
            }

            Task refreshedTask;
            // Looks up the task by UUID in the cache collection that matches its completion state.
            // If it is not found there, the view keeps the task it already has.
            if (this.CurrentTask.CompletedAt == 0)
            {
                refreshedTask = MainViewModel.PelrovelCache.AllLivedTasks.FirstOrDefault(t => t.UUID == this.CurrentTask.UUID);
            }
            else
            {
                refreshedTask = MainViewModel.PelrovelCache.AllCompletedTasks.FirstOrDefault(t => t.UUID == this.CurrentTask.UUID);
            }

            if (refreshedTask == null)
            {
                return;
            }

            this.CurrentTask = refreshedTask;

            // These properties compute their values on read, so raising their names makes bindings
            // re-run the getters. That also refreshes the visibility flags the getters set.
            this.RaisePropertyChanged("TaskTimeScope");
            this.RaisePropertyChanged("ForwardContactorName");
            this.RaisePropertyChanged("ContextName");
            this.RaisePropertyChanged("ParentProject");
            this.RaisePropertyChanged("ReminderCount");
            this.RaisePropertyChanged("DesiredTimeSpan");
            this.RaisePropertyChanged("ReminderList");
            this.RaisePropertyChanged("ContactList");
            this.RaisePropertyChanged("SubTaskList");
            this.RaisePropertyChanged("CurrentGoalString");

            // A new tag collection is filled from the task's tags and assigned through CurrTagList
            // so that its change notification fires.
            this._currTagList = new ObservableCollection<string>();
            if (this._currentTask != null && this._currentTask.TagList != null && this._currentTask.TagList.Count > 0)
            {
                this._currTagList.Clear();
                foreach (string tag in this._currentTask.TagList)
                {
                    this._currTagList.Add(tag);
                }
            }
            this.CurrTagList = this._currTagList;
        }

        /// <summary>
        /// Gets the curr tag list.
        /// </summary>
        /// <value>
        /// The curr tag list.
        /// </value>
        public ObservableCollection<string> CurrTagList
        {
            get
            {
                // Every read clears and refills the stored collection from the task's tags. With
                // no tags, a new empty collection is returned and the stored one is left
                // untouched.
                if (this._currentTask != null && this._currentTask.TagList != null && this._currentTask.TagList.Count > 0)
                {
                    this._currTagList.Clear();
                    foreach (string tag in this._currentTask.TagList)
                    {
                        this._currTagList.Add(tag);
                    }

                    return this._currTagList;
                }

                return new ObservableCollection<string>();
            }

            set
            {
                this._currTagList = value;
                this.RaisePropertyChanged("CurrTagList");
            }
        }

    }
}
