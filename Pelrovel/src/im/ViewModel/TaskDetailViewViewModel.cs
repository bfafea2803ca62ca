/*
 * Backs the detail page for one task by loading its subtasks, comments, project and goal names,
 * reminders and tags through Pelrovel.Business.Service and the shared MainViewModel.PelrovelCache,
 * and exposing them as bindable properties. The constructor registers Messenger.Default handlers
 * first, so later save, trash, edit-complete and plan-close notifications can call RefreshView or
 * navigate back to the parent view. User actions arrive through RelayCommands that are created on
 * first read; they call the service, reload the affected list and broadcast results as messages.
 * Several getters also set visibility flags as a side effect, so reading a value can change what
 * the view shows. RefreshView re-resolves CurrentTask from the cache and raises change
 * notification for the derived properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application;
using Pelrovel.im.Application.DateHelper;
using Pelrovel.im.Messages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Documents;
using Pelrovel.im.Utility;
using Pelrovel.im.Model;
using Pelrovel.Business.Model;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Pelrovel.im;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// Parent is the list view model that opened this page; its type decides which actions are
    /// blocked. The estimate and spent-time properties of the base class are overridden here so
    /// they read and write the current task directly.
    /// </summary>
    public class TaskDetailViewViewModel : PelrovelViewModelBase
    {
        private int _currTaskIndex = 0;
        /// <summary>
        /// Maps project UUID to project title. LoadContextsAndProjects fills it first, then
        /// LoadLiveAndCompletedProject replaces it, and EditCommand hands it to LoadExtraAttribute.
        /// </summary>
        private Hashtable ps;
        /// <summary>
        /// Maps context UUID to context name. It is rebuilt by LoadContextsAndProjects each time
        /// EditCommand runs.
        /// </summary>
        private Hashtable cs;
        /// <summary>
        /// Contacts fetched once in the constructor. GetCommentListByTask searches this list by
        /// UserID to turn comment authors into display names.
        /// </summary>
        private List<Contact> _contacts;
        /// <summary>
        /// The signed-in user taken from the cache. Its UserId decides which comments are shown
        /// under the localized "Me" label.
        /// </summary>
        private DUser _user;

        /// <summary>
        /// Taken from the optional mainViewModel argument, not from parentViewModel, so it can be
        /// null; ConvertToPrjCommand updates the navigation caches only when it is set.
        /// </summary>
        private MainViewModel _parentViewModel;

        /// <summary>
        /// A single instance that the ReminderList getter clears and refills, so a binding that
        /// already holds it sees the new entries.
        /// </summary>
        private ObservableCollection<string> _reminderList = new ObservableCollection<string>();
        /// <summary>
        /// Refilled by the CurrTagList getter and replaced by RefreshView.
        /// </summary>
        private ObservableCollection<string> _currTagList = new ObservableCollection<string>();
        private bool _isAutoComplete;
        /// <summary>
        /// Computed in the constructor from the parent box type and the task's assignment and
        /// project data.
        /// </summary>
        private bool _isBlockFunctionButton;
        private bool _isCompleteOrTransh;

        // 存储界面元数据的变量
        private bool _isContextNameVisible;
        /// <summary>
        /// Set to true by the ReminderList getter when the task has reminders.
        /// </summary>
        private bool _isReminderVisible;
        /// <summary>
        /// Set to true by the ParentProject getter when a project name is found.
        /// </summary>
        private bool _isProjectVisible;
        /// <summary>
        /// Set on every read of CurrentGoalString, depending on whether the goal id still resolves.
        /// </summary>
        private bool _isGoalStringVisible;
        private string _currentGoalString;
        private bool _isRepeatVisible;
        /// <summary>
        /// Exposed through IsDesiredTimeSpanVisible; the shown code only reads and writes it
        /// through that property.
        /// </summary>
        private bool _isDesiredTimeSpanVisible;



        /// <summary>
        /// The unfiltered contact list. It stays null when the service returns no list, which makes
        /// HasContact false and stops SearchContactCommand early.
        /// </summary>
        private ObservableCollection<Contact> _oriContactList;

        /// <summary>
        /// The list the view currently displays: either _oriContactList itself or a filtered copy
        /// built by SearchContactCommand.
        /// </summary>
        private ObservableCollection<Contact> _contactList;
        private Task _currentTask;
        /// <summary>
        /// Typed as object because it comes straight from a view selection. SendTask and
        /// SendTaskCommand act only when it is a Contact.
        /// </summary>
        private object _selectedContact;
        private ObservableCollection<Pelrovel.im.Model.Comment> _commentsList;
        private ObservableCollection<SubTask> _subtaskList;


        /// <summary>
        /// Changing it through ContactVisible sends a bottom-bar message before raising the
        /// property change.
        /// </summary>
        private Visibility _contactVisible;



        /// <summary>
        /// Initializes a new instance of the TaskDetailViewViewModel class.
        /// </summary>
        public TaskDetailViewViewModel(PelrovelViewModelBase parentViewModel, Task currTask, MainViewModel mainViewModel = null)
        {
            // Registered before anything else, so no message sent while the constructor runs is
            // missed.
            InitMessages();
            _parentViewModel = mainViewModel;
            _isAutoComplete = true;
            this.Parent = parentViewModel;
            _user = MainViewModel.PelrovelCache.UserInfo;
            // CommentsList must exist before GetCommentListByTask, which clears it.
            CommentsList = new ObservableCollection<Pelrovel.im.Model.Comment>();
            _contacts = Pelrovel.Business.Service.GetAllPassedContacts();
            if (_contacts != null)
            {
                _oriContactList = new ObservableCollection<Contact>(_contacts);
            }
            // When the service returned null, ContactList stays null as well.
            ContactList = _oriContactList;

            // Must be set before the three calls below, which all read the task's UUID, RepeatNo,
            // ProjectId and GoalId.
            CurrentTask = currTask;
            LoadSubtask();

            GetCommentListByTask();
            GetProjectAndGoalInfo();

            // Scheduled, completed and trash boxes, or a view whose own parent is the completed or
            // trash box, show the task with its function buttons blocked.
            if (parentViewModel is ScheduledBoxViewModel ||
                parentViewModel is CompletedBoxViewModel ||
                parentViewModel is TrashBoxViewModel ||
                parentViewModel.Parent is TrashBoxViewModel ||
                parentViewModel.Parent is CompletedBoxViewModel)
            {
                IsBlockFunctionButton = true;
            }
            else
            {
                IsBlockFunctionButton = false;
            }

            // The same test without the scheduled box. A scheduled task is therefore blocked but
            // not marked as completed or trashed.
            if (parentViewModel is CompletedBoxViewModel ||
                parentViewModel is TrashBoxViewModel ||
                parentViewModel.Parent is TrashBoxViewModel ||
                parentViewModel.Parent is CompletedBoxViewModel)
            {
                IsCompleteOrTransh = true;
            }
            else
            {
                IsCompleteOrTransh = false;
            }

            // A task that carries assignment or forwarding data but has HasForwardBy false is
            // blocked as well. The early return skips only the project test below, which could do
            // no more than set the same flag again.
            if (!IsBlockFunctionButton &&
                currTask.HasAssignToOrForwardBy &&
                !currTask.HasForwardBy)
            {
                IsBlockFunctionButton = true;
                return;
            }

            // Tasks that belong to a project are blocked too. For example, an Inbox task with a
            // ProjectId fails the first three tests and is blocked here.
            if (!IsBlockFunctionButton &&
                !string.IsNullOrEmpty(currTask.ProjectId))
            {
                IsBlockFunctionButton = true;
            }
        }

        #region Commons

        /// <summary>
        /// Copies the project title and goal name onto CurrentTask by looking them up by UUID. A
        /// blank id or a failed lookup leaves the existing name on the task unchanged. It runs once
        /// in the constructor and again on every read of ParentProject.
        /// </summary>
        private void GetProjectAndGoalInfo()
        {


            if (!string.IsNullOrWhiteSpace(CurrentTask.ProjectId))
            {

                var project = Pelrovel.Business.Service.GetProjectByUUID(CurrentTask.ProjectId);
                if (project != null)
                {
                    CurrentTask.ProjectName = project.Title;
                }
            }



            if (!string.IsNullOrWhiteSpace(CurrentTask.GoalId))
            {
                var Goal = Pelrovel.Business.Service.GetGoalByUUID(CurrentTask.GoalId);
                if (Goal != null)
                {
                    CurrentTask.GoalName = Goal.Name;
                }
            }

        }

        ///GetCommentListByTask
        private void GetCommentListByTask()
        {

            // Cleared first so that repeated calls do not duplicate entries.
            CommentsList.Clear();
            // Comments are fetched for the pair of task UUID and RepeatNo, the same key that
            // LoadSubtask and PostCommentCommand use.
            var tcomments = Pelrovel.Business.Service.GetCommentsByTask(CurrentTask.UUID, CurrentTask.RepeatNo);
            foreach (var comment in tcomments)
            {
                // Uses Author, or AuthorEmail when Author is null. The resulting value is compared
                // with the user's UserId to decide whether the comment is shown as the user's own.
                string param = comment.Author == null ? comment.AuthorEmail : comment.Author;
                if (param == this._user.UserId)
                {
                    // The user's own comments get the localized "Me" label, and their Author is
                    // set to the user's id.
                    CommentsList.Add(new Pelrovel.im.Model.Comment
                {

                    Name = Pelrovel.im.Utility.ResourceHandler.GetMessage("Me"),
                    Content = comment.Content,
                    DateTime = DateUtils.ConvertToDateTime(comment.UpdatedAt),
                    Author = _user.UserId

                });
                }
                else
                {
                // Other authors are looked up by UserID. When no contact matches, the raw id or
                // email is shown as the name. Author keeps comment.Author, which can be null when
                // only an email was stored.
                var contact = _contacts.FirstOrDefault((Contact p) => p.UserID == param);
                    CommentsList.Add(new Pelrovel.im.Model.Comment
                    {
                        Name = ((contact == null) ? param : contact.Name),
                        Content = comment.Content,
                        DateTime = DateUtils.ConvertToDateTime(comment.UpdatedAt),
                        Author = comment.Author
                    });
                }
            }

            
        }


        #endregion

        #region 与View交互的属性

        /// <summary>
        /// Handlers are registered on Messenger.Default with this instance as recipient, so any
        /// detail view model still registered receives the same broadcasts. GoToInboxView then
        /// limits navigation to the view that is currently open.
        /// </summary>
        private void InitMessages()
        {
            Messenger.Default.Register<TaskEditDialogMessage>(this, (m) =>
            {
                // A save from the edit dialog navigates back, but only when GoToInboxView's
                // conditions hold.
                if (m.param == "save")
                {
                    this.GoToInboxView(false);
                }
            });

            Messenger.Default.Register<BottomBarMessage>(this, (m) =>
            {
                // Both "transh" and "goto" call GoToInboxView. Its condition requires isGoTo to be
                // false, so "goto" never sends GoBackToParentMessage.
                if (m.param == "transh")
                {
                    this.GoToInboxView(false);
                }
                else if (m.param == "goto")
                {
                    this.GoToInboxView(true);
                }
            });

            Messenger.Default.Register<TaskEditCompleteMessage>(this, (m) =>
            {
                // Edits change the cached task, so the view re-reads it from the cache.
                this.RefreshView();
            });

            Messenger.Default.Register<Pelrovel.im.Application.Messages.PlanMessages.CloseDailyPlanMessage>(this, (m) =>
            {
                // Closing the daily plan can change the task's schedule, so the view is refreshed
                // here too.
                this.RefreshView();
            });
        }

        public bool HasContact
        {
            get
            {
                // Based on the unfiltered list, so a search that matches no contacts still counts
                // as having contacts.
                return _oriContactList != null && _oriContactList.Count != 0;
            }
        }

        public bool HasComments
        {
            get
            {
                return CommentsList != null && CommentsList.Count != 0;
            }
        }

        public bool IsAutoComplete
        {
            get { return _isAutoComplete; }
            set
            {
                _isAutoComplete = value;
                this.RaisePropertyChanged("IsAutoComplete");
            }
        }

        public override bool ShowCpltEstLabel
        {
            get
            {
                // A CompletedAt or TrashedAt of 0 is treated as unset. A completed task that is
                // not trashed shows the completed-estimate label, and a trashed task shows neither
                // label.
                if (_currentTask.CompletedAt != 0 && _currentTask.TrashedAt == 0)
                {
                    return true;
                }


                return false;
            }

        }

        public override bool ShowUncpltEstLabel
        {
            get
            {
                // Neither completed nor trashed means the task is still open, so the
                // uncompleted-estimate label is shown.
                if (_currentTask.CompletedAt == 0 && _currentTask.TrashedAt == 0)
                {
                    return true;
                }

                return false;
            }

        }

        public override int EstimatedTime_Hour
        {
            get
            {
                // Reads and writes go straight to the task. With no task the base value is
                // returned and writes are dropped. No change notification is raised here;
                // RefreshView raises it for both estimate properties.
                if (_currentTask != null)
                {
                    return _currentTask.EstimatedTime_Hour;
                }
                else
                {
                    return base.EstimatedTime_Hour;
                }
            }

            set
            {
                if (_currentTask != null)
                {
                    _currentTask.EstimatedTime_Hour = value;
                }
            }
        }

        public override int EstimatedTime_Mins
        {
            get
            {
                // The property name is EstimatedTime_Mins, but the task field it maps to is
                // EstimatedTime_Min.
                if (_currentTask != null)
                {
                    return _currentTask.EstimatedTime_Min;
                }
                else
                {
                    return base.EstimatedTime_Mins;
                }
            }

            set
            {
                if (_currentTask != null)
                {
                    _currentTask.EstimatedTime_Min = value;
                }
            }
        }
        public override int Spent_Hour
        {
            get
            {
                // Same pass-through as the estimate properties. RefreshView does not raise change
                // notification for Spent_Hour or Spent_Mins.
                if (_currentTask != null)
                {
                    return _currentTask.Spent_Hour;
                }
                else
                {
                    return base.Spent_Hour;
                }
            }

            set
            {
                if (_currentTask != null)
                {
                    _currentTask.Spent_Hour = value;
                }
            }
        }

        public override int Spent_Mins
        {
            get
            {
                // Maps to the task's Spent_Min field.
                if (_currentTask != null)
                {
                    return _currentTask.Spent_Min;
                }
                else
                {
                    return base.Spent_Mins;
                }
            }

            set
            {
                if (_currentTask != null)
                {
                    _currentTask.Spent_Min = value;
                }
            }
        }

        public bool IsBlockFunctionButton
        {
            get
            {
                // Bound by the view to disable the function buttons; the constructor decides its
                // value.
                return _isBlockFunctionButton;
            }
            set
            {
                _isBlockFunctionButton = value;
                this.RaisePropertyChanged("IsBlockFunctionButton");
            }
        }

        public bool IsCompleteOrTransh
        {
            get
            {
                // True only for the completed and trash boxes, either directly or through the
                // parent's parent.
                return _isCompleteOrTransh;
            }
            set
            {
                _isCompleteOrTransh = value;
                this.RaisePropertyChanged("IsCompleteOrTransh");
            }
        }

        #region 存储界面元数据的属性

        /// <summary>
        /// 获取指派任务的发起人名称
        /// </summary>
        public string ForwardContactorName
        {
            get
            {

                // There are two mirrored branches. Without HasForwardBy the name comes from the
                // first assignment item's email; with it, the name comes from SenderEmail. A
                // matching contact yields its Name, or its Email when the name is empty, and no
                // match yields the localized unknown-contact title.
                if (!CurrentTask.HasForwardBy)
                {
                    // The contact lookup needs a non-empty contact list and assignment or forward
                    // data. Otherwise only ForwardedBy is checked: empty gives the unknown title,
                    // and anything else gives an empty string.
                    if (this._oriContactList != null && this._oriContactList.Count != 0 && CurrentTask.HasAssignToOrForwardBy)
                    {
                        if (CurrentTask.AssignmentItems != null && CurrentTask.AssignmentItems.Count != 0)
                        {
                            // Only the first assignment item is considered, even when there are
                            // several.
                            TAssignmentItem currAssign = CurrentTask.AssignmentItems[0];


                            // string.Equals here is ordinal and case-sensitive, so an email that
                            // differs only in letter case does not match a contact.
                            Contact contact = _oriContactList.FirstOrDefault((Contact P) => P.Email.Equals(currAssign.Email));
                            if (contact != null)
                            {
                                if (!string.IsNullOrEmpty(contact.Name))
                                {
                                    return contact.Name;
                                }
                                else
                                {
                                    return contact.Email;
                                }

                            }
                            else
                            {
                                return App.Message("GroupTitleUnknownContact");
                            }

                        }
                        else
                        {
                            // With no assignment items the answer again depends only on whether
                            // ForwardedBy is empty.
                            if (string.IsNullOrEmpty(CurrentTask.ForwardedBy))
                            {
                                return App.Message("GroupTitleUnknownContact");
                            }
                            return string.Empty;
                        }
                        
                    }

                    else
                    {
                        if (string.IsNullOrEmpty(CurrentTask.ForwardedBy))
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                        return string.Empty;


                    }


                }
                else
                {
                    // Mirrors the branch above but matches contacts by SenderEmail, not by an
                    // assignment item.
                    if (this._oriContactList != null && this._oriContactList.Count != 0 && CurrentTask.HasAssignToOrForwardBy)
                    {
                        if (!string.IsNullOrEmpty(CurrentTask.SenderEmail))
                        {
                            // Uses the same ordinal, case-sensitive email match as the assignment
                            // branch.
                            Contact contact = _oriContactList.FirstOrDefault((Contact P) => P.Email.Equals(CurrentTask.SenderEmail));
                            if (contact != null)
                            {
                                if (!string.IsNullOrEmpty(contact.Name))
                                {
                                    return contact.Name;
                                }
                                else
                                {
                                    return contact.Email;
                                }

                            }
                            else
                            {
                                return App.Message("GroupTitleUnknownContact");
                            }
                        }
                        else
                        {
                            // SenderEmail has already tested empty to reach this branch, so it
                            // returns the unknown-contact title.
                            if(string.IsNullOrEmpty(CurrentTask.SenderEmail))
                            {
                                return App.Message("GroupTitleUnknownContact");
                            }
                            return string.Empty;
                        }

                    }

                    else
                    {
                        // Without a usable contact list, an empty SenderEmail gives the unknown
                        // title and anything else gives an empty string.
                        if (string.IsNullOrEmpty(CurrentTask.SenderEmail))
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                        return string.Empty;


                    }


                }



            }
        }

        public bool IsContextNameVisible
        {
            get
            {
                // The ContextName getter sets this only to true, never back to false.
                return _isContextNameVisible;
            }
            set
            {
                _isContextNameVisible = value;
                this.RaisePropertyChanged("IsContextNameVisible");
            }
        }

        public bool IsReminderVisible
        {
            get
            {
                // The ReminderList getter sets this only to true.
                return _isReminderVisible;
            }
            set
            {
                _isReminderVisible = value;
                this.RaisePropertyChanged("IsReminderVisible");
            }
        }

        public bool IsProjectVisible
        {
            get
            {
                // The ParentProject getter sets this only to true.
                return _isProjectVisible;
            }
            set
            {
                _isProjectVisible = value;
                this.RaisePropertyChanged("IsProjectVisible");
            }
        }

        public bool IsGoalStringVisible
        {
            get
            {
                // Recomputed on every read of CurrentGoalString.
                return _isGoalStringVisible;
            }
            set
            {
                _isGoalStringVisible = value;
                this.RaisePropertyChanged("IsGoalStringVisible");
            }
        }
        public string CurrentGoalString
        {
            get
            {
                // Loads every goal on each read and matches by UUID against GoalId, then copies
                // the goal's name onto the task.
                Goal currentGoal = Pelrovel.Business.Service.GetAllGoals().FirstOrDefault((Goal P) => P.UUID == CurrentTask.GoalId);
                if (currentGoal != null)
                {
                    CurrentTask.GoalName = currentGoal.Name;
                    IsGoalStringVisible = true;
                }
                else
                {
                    IsGoalStringVisible = false;
                }

                // The marker and name are returned even when the goal is not found. A stale
                // GoalName such as "Fitness" still yields "◎ Fitness", but IsGoalStringVisible has
                // been set to false.
                return "◎ " + CurrentTask.GoalName;

            }
            set
            {
                _currentGoalString = value;
                this.RaisePropertyChanged("CurrentGoalString");
            }

        }


        public bool IsRepeatVisible
        {
            get
            {
                // Visibility follows the task's HasRepeat flag directly.
                return _currentTask.HasRepeat;
            }
            set
            {
                _isRepeatVisible = value;
                this.RaisePropertyChanged("IsRepeatVisible");
            }
        }
        public bool IsDesiredTimeSpanVisible
        {
            get
            {
                return _isDesiredTimeSpanVisible;
            }
            set
            {
                _isDesiredTimeSpanVisible = value;
                this.RaisePropertyChanged("IsDesiredTimeSpanVisible");
            }
        }

        public bool IsPriorityVisible
        {
            get
            {

                // Priority 0 hides the priority indicator, and every other value shows it.
                if (_currentTask.Priority == 0)
                {
                    return false;
                }
                return true;
            }
        }

        #endregion


        /// <summary>
        /// 任务开始时间
        /// </summary>
        public string TaskTimeScope
        {
            get
            {
                // Empty when there is no task or no detail time string, so the view shows nothing
                // instead of null.
                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.TimeStringForDetail))
                {
                    return _currentTask.TimeStringForDetail;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取所在的Context名称
        /// </summary>
        public string ContextName
        {
            get
            {

                // Reading a non-empty context name also makes the context row visible.
                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.ContextName))
                {
                    IsContextNameVisible = true;
                    return _currentTask.ContextName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取父项目名称
        /// </summary>
        public string ParentProject
        {
            get
            {
                // Queries the service again on each read, so the name follows project renames once
                // RefreshView raises ParentProject.
                GetProjectAndGoalInfo();

                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.ProjectName))
                {
                    IsProjectVisible = true;
                    return _currentTask.ProjectName;
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// 提醒次数
        /// </summary>
        public string ReminderCount
        {
            get
            {
                // Reading ReminderList rebuilds the list as a side effect. A task without
                // reminders gives "0".
                return ReminderList.Count.ToString();
            }
        }

        /// <summary>
        /// 多长时间内处理完成
        /// </summary>
        public string DesiredTimeSpan
        {
            get
            {
                return "30 mins";
            }
        }


        /// <summary>
        /// 提醒列表
        /// </summary>
        public ObservableCollection<string> ReminderList
        {
            get
            {

                // The list is rebuilt only when ReminderCount is non-zero and Reminders is not
                // null. Otherwise a fresh empty collection is returned, _reminderList is left as
                // it was, and IsReminderVisible is not changed.
                if (_currentTask != null && _currentTask.ReminderCount != 0 && _currentTask.Reminders != null)
                {
                    IsReminderVisible = true;
                    _reminderList.Clear();
                    foreach (TReminder reminder in _currentTask.Reminders)
                    {
                        // A relative reminder is shown as its offset before the start time. For
                        // example, a start at 10:00 and a reminder at 09:45 give a 15-minute span
                        // for CreateRelativeReminder.
                        if (reminder.View == "relative")
                        {
                            TimeSpan span = DateUtils.ConvertToDateTime(this._currentTask.StartAt) - DateUtils.ConvertToDateTime(reminder.Time);
                            _reminderList.Add(string.Format("{0}", Reminder.CreateRelativeReminder(span).Name));
                        }
                        else if (reminder.View == "absolute")
                        {
                            // An absolute reminder shows its own formatted date and time.
                            // Reminders with any other View value are skipped.
                            _reminderList.Add(string.Format("{0}", DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(reminder.Time))));
                        }
                    }
                    return _reminderList;
                }

                return new ObservableCollection<string>();
            }
        }

        public ObservableCollection<string> CurrTagList
        {
            get
            {

                // Copies TagList into the shared collection on each read. A null or empty TagList
                // returns a fresh empty collection without touching _currTagList.
                if (_currentTask != null && _currentTask.TagList != null && _currentTask.TagList.Count != 0)
                {
                    _currTagList.Clear();
                    foreach (string item in _currentTask.TagList)
                    {
                        _currTagList.Add(item);
                    }
                    return _currTagList;
                }

                return new ObservableCollection<string>();
            }
            set
            {
                _currTagList = value;
                this.RaisePropertyChanged("CurrTagList");
            }

        }


        public ObservableCollection<Contact> ContactList
        {
            get
            {
                // May hold _oriContactList itself or a filtered copy, depending on the last
                // search.
                return _contactList;
            }
            set
            {
                _contactList = value;
                this.RaisePropertyChanged("ContactList");
            }
        }

        public Task CurrentTask
        {
            get
            {
                // The setter raises only CurrentTask; the derived properties refresh when
                // RefreshView raises them by name.
                return _currentTask;
            }
            set
            {
                _currentTask = value;
                this.RaisePropertyChanged("CurrentTask");
            }
        }

        public object SelectedContact
        {
            get
            {
                // Holds whatever the view selected; SendTask acts only when it is a Contact.
                return _selectedContact;

            }
            set
            {
                _selectedContact = value;
                this.RaisePropertyChanged("SelectedContact");
            }
        }

        public ObservableCollection<Pelrovel.im.Model.Comment> CommentsList
        {
            get
            {
                return _commentsList;
            }
            set
            {
                // Notification fires only when the instance changes. Items added to the collection
                // raise their own collection events.
                if (_commentsList != value)
                {
                    _commentsList = value;
                    this.RaisePropertyChanged("CommentsList");
                }
            }
        }

        public ObservableCollection<SubTask> SubTaskList
        {
            get
            {
                return _subtaskList;
            }
            set
            {
                // LoadSubtask keeps one instance and refills it, so this setter runs only on first
                // creation.
                if (_subtaskList != value)
                {
                    _subtaskList = value;
                    this.RaisePropertyChanged(() => SubTaskList);
                }
            }
        }

        public Visibility ContactVisible
        {
            get { return _contactVisible; }
            set
            {
                // Runs only on a real change, and sends the bottom-bar message before
                // PropertyChanged.
                if (value != _contactVisible)
                {
                    _contactVisible = value;
                    OnContactVisibleChanged();
                    this.RaisePropertyChanged(() => ContactVisible);
                }
            }
        }

        #endregion

        #region Comand

        private ICommand _goToNextTaskCommand;

        public ICommand GoToNextTaskCommand
        {
            get
            {
                // Created on first read and cached, so every binding receives the same command
                // instance.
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
                    // Built by CreatePostCommentCommand on first read and then reused.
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
                    // Asks the shell, through OpenBoxMessage, to open the Inbox box.
                    _gotoInboxView = new RelayCommand(() =>
                        {
                         Messenger.Default.Send<OpenBoxMessage>(new OpenBoxMessage()
                         {
                             boxType = DataAccess.Common.BoxTypes.Inbox
                         });
                        }
                        );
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
                    // Re-reads the task by Id so the editor starts from stored values, not from
                    // the in-memory CurrentTask. The order matters: cs and ps must be filled
                    // before LoadExtraAttribute, and LoadLiveAndCompletedProject then replaces the
                    // project map with live and completed projects only.
                    _editCommand = new RelayCommand(() =>
                    { 
                        // 重新从数据库读一下task
                        Task task = Pelrovel.Business.Service.GetTaskById(CurrentTask.Id);
                        this.LoadContextsAndProjects();
                        this.LoadLiveAndCompletedProject();
                        ViewModelHelper.Extensions.LoadExtraAttribute(task, cs, ps);
                        // Runs before NewTaskViewModel.Create, so the created model is built from
                        // the task as UnHandleBoxType leaves it.
                        NewTaskViewModel.UnHandleBoxType(task);

                        var model = NewTaskViewModel.Create(task);
                        // IsOpen is set before the model is broadcast, so the receiving view gets
                        // it already open.
                        model.IsOpen = true;
                       
                        // open the new Task View and let view to edit
                        Messenger.Default.Send<NewTaskViewModel>(model);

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
                // Nothing here creates this command; it stays null until something assigns it
                // through the setter.
                return _gotoParentView;
            }
            set
            {
                if (_gotoParentView != value)
                {
                    _gotoParentView = value;
                    this.RaisePropertyChanged(() => GotoParentViewCommand);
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
                    // Created on first read by CreateCompleteTaskCommand.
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
                    // Created on first read; the command's parameter is the SubTask to toggle.
                    CreateCompleteSubtaskCommand();
                }
                return _completeSubtaskCommand;
            }
        }

        private ICommand _addSubTaskCommand;
        public ICommand AddSubTaskCommand
        {
            get
            {
                if (_addSubTaskCommand == null)
                {
                    // Created on first read; the command's parameter is the new subtask's title.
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
                    // Created on first read; the command's parameter is the edited SubTask.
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
                    // Created on first read; the command's parameter is the SubTask to delete.
                    CreateDeleteSubtaskCommand();
                }
                return _deleteSubtaskCommand;
            }
        }



        #endregion

        private void CreateGoToNextTaskCommand()
        {
            _goToNextTaskCommand = new RelayCommand(() =>
            {
            });
        }

        private void GoToInboxView(bool isGoTo)
        {
            // GoBackToParentMessage is sent only when this view has a grandparent, isGoTo is
            // false, and this instance is the view currently opened in the main view model. That
            // last check stops other registered detail view models from navigating on the same
            // broadcast.
            if (Parent != null && Parent.Parent != null && !isGoTo && ViewModelLocator.MainStatic.OpenedView == this)
            {
                Messenger.Default.Send<GoBackToParentMessage>(new GoBackToParentMessage());

            }
        }

        private void CreatePostCommentCommand()
        {
            _postCommentCommand = new RelayCommand<string>((string para) =>
            {
                // A null or empty parameter is ignored.
                if (para != null && !string.IsNullOrEmpty(para))
                {
                    // One timestamp feeds both the stored UpdatedAt in milliseconds and the
                    // displayed DateTime, so the two agree.
                    DateTime now = System.DateTime.Now;
                    TComment comment = new TComment();

                    comment.UserID = _user.UserId;
                    comment.Content = para.Trim();
                    comment.RepeatNo = CurrentTask.RepeatNo;
                    comment.TaskUuid = CurrentTask.UUID;
                    comment.UpdatedAt = DateUtils.TotalMilliseconds(now);
                    // Two separate GUIDs are generated: UUID as a string and Id as a Guid.
                    comment.UUID = Guid.NewGuid().ToString();

                    comment.Id = Guid.NewGuid();
                    comment.Author = _user.UserId;
                    comment.AuthorEmail =_user.Email;
                    

                    // The comment is added locally at once, without re-querying the service.
                    CommentsList.Add(new Pelrovel.im.Model.Comment
                    {

                        DateTime = now,
                        Name = Pelrovel.im.Utility.ResourceHandler.GetMessage("Me"),
                        Content = para.Trim(),
                        Author = _user.UserId
                    });
                    // 通知 TaskDetailView view 评论添加成功
                    Messenger.Default.Send<TComment>(comment);
                }
            });
        }

        private void CreateCompleteTaskCommand()
        {
            _completeTaskCommand = new RelayCommand(() =>
            {
                // Completion goes through the cache, and the view then returns to its parent under
                // GoToInboxView's conditions.
                MainViewModel.PelrovelCache.CompleteTask(CurrentTask);
                GoToInboxView(false);
            });
        }

        private void CreateCompleteSubtaskCommand()
        {
            _completeSubtaskCommand = new RelayCommand<SubTask>((SubTask s) =>
            {
                // Toggles completion: a CompletedAt of 0 completes the subtask, and any other
                // value reopens it. Both paths reload the list afterwards.
                if (s.CompletedAt == 0)
                {
                    Pelrovel.Business.Service.CompleteSubtask(s.Id);
                }
                else
                {
                    Pelrovel.Business.Service.UnCompleteSubtask(s.Id);
                }
                LoadSubtask();
            });
        }

        private void CreateAddSubtaskCommand()
        {
            _addSubTaskCommand = new RelayCommand<string>((string title) =>
            {
                // Every numeric field is created as zero, then ids and timestamps are filled in.
                // Task_Id links the subtask to the task's UUID rather than its Id, together with
                // RepeatNo.
                SubTask sub = SubTask.CreateSubTask(Guid.NewGuid(), 0L, 0L, 0L, 0L, 0L, 0L, 0L, 0L);
                sub.UUID = Guid.NewGuid().ToString();
                sub.CreateAt = DateUtils.Now();
                sub.UpdatedAt = DateUtils.Now();
                sub.Title = title;
                sub.Task_Id = CurrentTask.UUID;
                sub.Repeat_No = CurrentTask.RepeatNo;
                // Pos is derived from the subtasks currently displayed, so SubTaskList must
                // already be loaded.
                sub.Pos = new PosHelperForSubtask().Append(SubTaskList.ToList<SubTask>());
                Pelrovel.Business.Service.SaveNewSubtask(sub);
                // The list is reloaded from the service first, and the cache receives the same
                // subtask object afterwards.
                LoadSubtask();
                MainViewModel.PelrovelCache.AddSubTask(sub);
            });
        }

        private void CreateUpdateSubtaskCommand()
        {
            _updateSubtaskCommand = new RelayCommand<SubTask>((SubTask s) =>
            {
                // An edit to a subtask that is already deleted is dropped silently.
                if (Pelrovel.Business.Service.SubtaskIsDeleted(s))
                {
                    return;
                }
                // A blank title is not saved; reloading puts the stored title back in the list.
                if (string.IsNullOrWhiteSpace(s.Title))
                {
                    this.LoadSubtask();
                    return;
                }
                Pelrovel.Business.Service.UpdateSubtask(s, false);
                this.LoadSubtask();
            });
        }

        private void CreateDeleteSubtaskCommand()
        {
            _deleteSubtaskCommand = new RelayCommand<SubTask>((SubTask s) =>
            {
                // Deleted by Id, and the list is then reloaded from the service.
                Pelrovel.Business.Service.DeleteSubtask(s.Id);
                LoadSubtask();

            });
        }

        private void LoadContextsAndProjects()
        {
            // Null UUIDs and repeats are skipped because Hashtable.Add throws on a null or
            // duplicate key, so the first name seen for each UUID wins.
            List<TContext> l1 = Pelrovel.Business.Service.GetContexts();
            List<Task> l2 = Pelrovel.Business.Service.GetProjects();
            cs = new Hashtable();
            foreach (TContext c in l1)
            {
                if (c.UUID != null && !this.cs.ContainsKey(c.UUID))
                {
                    this.cs.Add(c.UUID, c.Name);
                }
            }
            // The project map is replaced with a new table rather than merged into.
            this.ps = new Hashtable();
            foreach (Task p in l2)
            {
                if (p.UUID != null && !this.ps.ContainsKey(p.UUID))
                {
                    this.ps.Add(p.UUID, p.Title);
                }
            }
        }


        private void LoadLiveAndCompletedProject()
        {
            // Replaces ps entirely. It also skips null entries and empty UUIDs, and keeps the
            // first title when a UUID repeats.
            List<Task> l2 = Pelrovel.Business.Service.GetAllLiveOrCompleteProjects();
            this.ps = new Hashtable();
            foreach (Task p in l2)
            {
                if (p != null && !string.IsNullOrEmpty(p.UUID) && !this.ps.ContainsKey(p.UUID))
                {
                    this.ps.Add(p.UUID, p.Title);
                }
            }
        }


        private void LoadSubtask()
        {
            // The collection is created once and then cleared and refilled, so the view's binding
            // stays attached to the same instance.
            if (SubTaskList == null)
            {
                SubTaskList = new ObservableCollection<SubTask>();
            }

            SubTaskList.Clear();
            // Sorted by Pos, with UpdatedAt breaking ties. For example, (Pos 2, updated 5), (1, 9)
            // and (1, 3) are listed as (1, 3), (1, 9), (2, 5).
            List<SubTask> subtaskList = Pelrovel.Business.Service.GetSubtasksByTaskUUID(CurrentTask.UUID, CurrentTask.RepeatNo).OrderBy(p => p.Pos).ThenBy(p => p.UpdatedAt).ToList();
            subtaskList.ForEach((SubTask s) =>
                {
                    SubTaskList.Add(s);

                });
        }

        private void OnContactVisibleChanged()
        {
            // Visible is announced only when there are contacts to show. Any other Visibility
            // value sends Contact_Collapsed.
            if (_contactVisible == Visibility.Visible)
            {
                if (ContactList != null && ContactList.Count != 0)
                {
                    Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage
                    {
                        param = "Contact_Visible"
                    });
                }
            }
            else
            {
                Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage
                {
                    param = "Contact_Collapsed"
                });
            }
        }



        private void SendTask()
        {
            // Assignment fields are changed only when a Contact is selected and there is a task.
            Contact selectedContact = this.SelectedContact as Contact;
            if (selectedContact != null && this.CurrentTask != null)
            {
                // A task that already has assignments is replaced by the result of
                // Task.CreateTaskForAssign, with its assignment data reset before the new
                // assignment is written.
                if (this.CurrentTask.AssignmentCount != 0)
                {
                    this.CurrentTask = Task.CreateTaskForAssign(this.CurrentTask);
                    this.CurrentTask.AssignmentCount = 0;
                    this.CurrentTask.AssignmentItems = new List<TAssignmentItem>();
                }
                // Writes exactly one assignment item for the selected contact and moves the task
                // to the Waiting box with attribute "waiting".
                this.CurrentTask.AssignmentCount = 1;
                this.CurrentTask.AssignmentAttribute = "inbox";
                this.CurrentTask.Attribute = "waiting";
                this.CurrentTask.BoxType = DataAccess.Common.BoxTypes.Waiting;
                this.CurrentTask.AssignmentAutoComplete = "ACAAC";
                this.CurrentTask.AssignmentItems = new List<TAssignmentItem>
				{
					new TAssignmentItem
					{
						ContactEmail = selectedContact.Email,
						Email = selectedContact.Email,
						UserId = selectedContact.UserID
					}
				};
            }
            // The task is broadcast as a Task message for subscribers to act on.
            Messenger.Default.Send<Task>(this.CurrentTask);
        }
        #region Commands

        private ICommand _convertToPrjCommand;
        public ICommand ConvertToPrjCommand
        {
            get
            {
                if (_convertToPrjCommand == null)
                {
                    _convertToPrjCommand = new RelayCommand(() =>
                    {
                        List<Task> allLiveOrCompletedProjects = Pelrovel.Business.Service.GetAllLiveOrCompleteProjects();
                        // The title must not match any live or completed project exactly; the
                        // comparison is case-sensitive. On a clash an alert string is sent and
                        // nothing is changed.
                        if (allLiveOrCompletedProjects.Any((Task p) => p.Title == this.CurrentTask.Title))
                        {
                            Messenger.Default.Send<string>(App.Message("alert_msg_project_same_name_exists"));
                            return;
                        }
                        List<Contact> allContact = Pelrovel.Business.Service.GetAllPassedContacts();
                        // DataType and Attribute are changed on the in-memory task. Inbox and
                        // waiting items become "next".
                        this.CurrentTask.DataType = DataType.project.ToString();
                        if (this.CurrentTask.Attribute == "inbox" || this.CurrentTask.Attribute == "waiting")
                        {
                            this.CurrentTask.Attribute = "next";
                        }
                        // Existing comments are folded into the task's note, which the new project
                        // then copies.
                        List<TComment> commentList1 = Pelrovel.Business.Service.GetCommentsByTask(this.CurrentTask.UUID, null);
                        if (commentList1.Count > 0)
                        {
                            foreach (TComment comment in commentList1)
                            {
                                // 找到对应的联系人
                                Contact contact = allContact.FirstOrDefault(c => c.UserID == comment.UserID);
                                string userName = (contact != null) ? contact.Name : (comment.UserID == _user.UserId ? App.Message("Me") : comment.UserID);
                                // Each entry is the name, a space and the date, then a newline and
                                // the content, for example "Me <date>\nCall back".
                                string commentString = string.Format("{2} {0}\n{1}",
                                    DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(comment.UpdatedAt)), comment.Content, userName);
                                this.CurrentTask.Note += (string.IsNullOrEmpty(commentString) ? "" : commentString);
                                // Entries are joined with CRLF, with no separator after the last
                                // entry.
                                if (commentList1.IndexOf(comment) != commentList1.Count - 1)
                                {
                                    this.CurrentTask.Note += "\r\n";
                                }
                            }
                        }
                        // A new project with fresh Id and UUID copies the task's title, note,
                        // goal, attribute, dates and context.
                        Task newProject = Task.CreateProject(Guid.NewGuid());
                        newProject.UUID = Guid.NewGuid().ToString();
                        newProject.Title = this.CurrentTask.Title;
                        newProject.Note = this.CurrentTask.Note;
                        newProject.GoalId = this.CurrentTask.GoalId;
                        newProject.GoalName = this.CurrentTask.GoalName;
                        newProject.Attribute = this.CurrentTask.Attribute;
                        newProject.StartAt = this.CurrentTask.StartAt;
                        newProject.EndAt = this.CurrentTask.EndAt;
                        newProject.ContextId = this.CurrentTask.ContextId;
                        // FromTask records the source task. A repeating task adds its RepeatNo, so
                        // UUID "abc" with RepeatNo "3" gives "abc_3".
                        if (string.IsNullOrWhiteSpace(this.CurrentTask.RepeatNo))
                        {
                            newProject.FromTask = this.CurrentTask.UUID;
                        }
                        else
                        {
                            newProject.FromTask = this.CurrentTask.UUID + "_" + this.CurrentTask.RepeatNo;
                        }

                        newProject.ContextName = this.CurrentTask.ContextName;
                        // The project is active when it is next, when it is planned to start
                        // before tomorrow, or when the original attribute was inbox. A plan
                        // starting today is therefore active, and one starting next week is
                        // inactive.
                        if (newProject.Attribute == "next" || (newProject.Attribute == "plan" && newProject.StartAt < DateUtils.StartOfTomorrowMills()) ||
                            "inbox".Equals(this.CurrentTask.Attribute))
                        {
                            newProject.Status = Pelrovel.DataAccess.Default.ACTIVE;
                        }
                        else
                        {
                            newProject.Status = Pelrovel.DataAccess.Default.INACTIVE;
                        }

                        // The order is: add the project to the cache, hide the old task by
                        // stamping HiddenAt in the database, remove the old task from the caches,
                        // then save the project.
                        if (this._parentViewModel != null)
                        {
                            this._parentViewModel.AddTaskToCacheList(newProject);
                        }
                        Task oldtask = Pelrovel.Business.Service.GetTaskById(this.CurrentTask.Id);
                        if (oldtask != null)
                        {
                            oldtask.HiddenAt = DateUtils.Now();
                            Pelrovel.Business.Service.UpdateTask(oldtask, false);
                        }


                        if (this._parentViewModel != null)
                        {
                            this._parentViewModel.RemoveTaskFromCacheList(this.CurrentTask);
                        }
                        MainViewModel.PelrovelCache.AllLivedTasks.RemoveAll((Task t) => t.UUID == this.CurrentTask.UUID);
                        Pelrovel.Business.Service.SaveNewProject(newProject, false);
                        List<SubTask> taskSubTasks;
                        // Subtasks come from the cache. For a repeating task, RepeatNo must match
                        // as well as the task UUID.
                        if (string.IsNullOrWhiteSpace(this.CurrentTask.RepeatNo))
                        {
                            taskSubTasks = MainViewModel.PelrovelCache.AllSubtasks.Where((SubTask p) => p.Task_Id == this.CurrentTask.UUID).ToList<SubTask>();
                        }
                        else
                        {
                            taskSubTasks = MainViewModel.PelrovelCache.AllSubtasks.Where((SubTask p) => p.Task_Id == this.CurrentTask.UUID && p.Repeat_No == this.CurrentTask.RepeatNo).ToList<SubTask>();
                        }

                        if (taskSubTasks != null && taskSubTasks.Count > 0)
                        {
                            taskSubTasks.ForEach((SubTask sub) =>
                            {
                                // Each subtask becomes a new Task in the Next box, linked to the
                                // project by UUID and title, and is broadcast as a Task message.
                                Task subTask1 = new Task
                                {
                                    Id = Guid.NewGuid(),
                                    Title = sub.Title,
                                    BoxType = DataAccess.Common.BoxTypes.Next,
                                    DataType = DataType.task.ToString(),
                                    ProjectId = newProject.UUID,
                                    ProjectName = newProject.Title
                                };
                                // FromSubtask uses the same UUID or UUID_RepeatNo scheme as
                                // FromTask.
                                if (string.IsNullOrWhiteSpace(sub.Repeat_No))
                                {
                                    subTask1.FromSubtask = sub.UUID;
                                }
                                else
                                {
                                    subTask1.FromSubtask = sub.UUID + "_" + sub.Repeat_No;
                                }
                                Messenger.Default.Send<Task>(subTask1);
                            });
                        }
                        // Navigation data and counts are reloaded only when the main view model
                        // was supplied.
                        if (this._parentViewModel != null)
                        {
                            this._parentViewModel.LoadNavigateBoxData();
                            this._parentViewModel.ResetCount();
                        }
                        // Hands the new project to the inbox-processing view.
                        Messenger.Default.Send<InboxProcessViewMessage>(new InboxProcessViewMessage
                        {
                            CurrentTask = newProject
                        });

                    });
                }
                return _convertToPrjCommand;
            }
        }
        #endregion
        private ICommand _sendTaskCommand;
        public ICommand SendTaskCommand
        {
            get
            {
                if (_sendTaskCommand == null)
                {
                    _sendTaskCommand = new RelayCommand(() =>
                    {
                        Contact selectedContact = this.SelectedContact as Contact;

                        // Does nothing until a Contact is selected.
                        if (selectedContact == null)
                        {
                            return;
                        }
                        SendTask();
                        // 发送消息通知跳转回 inbox View
                        Messenger.Default.Send<GoBackToParentMessage>(new GoBackToParentMessage());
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
                    _searchContactCommand = new RelayCommand<string>(
                    (param) =>
                    {
                        // With no contacts at all the filter is skipped.
                        if (!HasContact)
                        {
                            return;
                        }

                        string searchText = param;
                        if (string.IsNullOrEmpty(searchText))
                        {
                            // Empty search text restores the unfiltered list instance.
                            ContactList = _oriContactList;
                            return;
                        }
                        // Matches names by prefix, culture-aware and ignoring case. For example,
                        // "ab" matches "Abc" but not "Cab", and contacts with null names never
                        // match.
                        ContactList = new ObservableCollection<Contact>(_oriContactList.Where((Contact P) => P.Name != null && P.Name.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase)));

                    });

                }
                return _searchContactCommand;
            }
        }

        public override Dictionary<string, List<Task>> Search(string key)
        {
            // Search is delegated to the parent list view model.
            return Parent.Search(key);
        }

        public override void RefreshView()
        {
            // Re-resolves CurrentTask from the cache list that matches its box, by UUID together
            // with RepeatNo. In the completed and trash branches the result can be null when no
            // cached task matches.
            if (CurrentTask != null)
            {
                // A completed-box parent with a task whose CompletedAt is 0 falls through to the
                // live-task branch below.
                if (Parent is CompletedBoxViewModel && CurrentTask.CompletedAt != 0)
                {
                    CurrentTask = MainViewModel.PelrovelCache.AllCompletedTasks.FirstOrDefault(t => t.UUID == CurrentTask.UUID && t.RepeatNo == CurrentTask.RepeatNo);
                }
                else if (Parent is TrashBoxViewModel)
                {
                    CurrentTask = MainViewModel.PelrovelCache.AllTrashedTasks.FirstOrDefault(t => t.UUID == CurrentTask.UUID && t.RepeatNo == CurrentTask.RepeatNo);
                }
                else
                {
                    // Keeps the old instance, because CurrentTask is overwritten before the
                    // fallback lookups need its keys.
                    Task bakTask = CurrentTask;
                    CurrentTask = MainViewModel.PelrovelCache.AllLivedTasks.FirstOrDefault(t => t.UUID == CurrentTask.UUID && t.RepeatNo == CurrentTask.RepeatNo);
                    if (CurrentTask == null)
                    {
                        CurrentTask = MainViewModel.PelrovelCache.AllTrashedTasks.FirstOrDefault(t => t.UUID == bakTask.UUID && t.RepeatNo == bakTask.RepeatNo);
                    }
                    // When the task is in neither the live nor the trashed cache, the old instance
                    // is kept.
                    if (CurrentTask == null)
                    {
                        CurrentTask = bakTask;
                    }
                }
            }



            // The derived getters compute their values on read, so raising their names makes the
            // view read them again; several of those reads also set visibility flags.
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
            this.RaisePropertyChanged("IsRepeatVisible");
            this.RaisePropertyChanged("EstimatedTime_Hour");
            this.RaisePropertyChanged("EstimatedTime_Mins");

            // Builds a fresh collection and assigns it through the CurrTagList setter, so the
            // instance change raises notification.
            _currTagList = new ObservableCollection<string>();
            if (_currentTask != null && _currentTask.TagList != null && _currentTask.TagList.Count != 0)
            {
                _currTagList.Clear();
                foreach (string item in _currentTask.TagList)
                {
                    _currTagList.Add(item);
                }
            }
            this.CurrTagList = _currTagList;
        }
    }
}
