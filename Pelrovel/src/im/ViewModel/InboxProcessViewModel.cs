/*
 * Steps through inbox tasks one at a time. StartProcess takes every live non-project task whose
 * attribute is inbox, sorts them oldest update first and shows the first one. GoToNext walks that
 * list and returns to the inbox view when it runs out. For the task on screen it loads subtasks
 * and comments, resolves contact names, and offers commands to comment, complete, edit, assign to
 * a contact or turn the task into a project. Most results leave as MvvmLight messages.
 * CreateInstance hands out one shared instance, so the task list and index persist between
 * openings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.Business;
using Pelrovel.Business.Model;
using Pelrovel.im.Messages;
using Pelrovel.im.Model;
using Pelrovel.im.Utility;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Ralvinia.Resources.Controls;
using Pelrovel.im.ViewModel.ViewModelHelper;
using Pelrovel.im.Application.ViewModel.ViewModelHelper;
using Pelrovel.im.Application.DateHelper;

namespace Pelrovel.im.ViewModel
{
    public class InboxProcessViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// One-based position of the shown task within LivedTaskList, or 0 before the first task or
        /// after the list is exhausted; each move increments it and then reads
        /// LivedTaskList[_currTaskIndex - 1].
        /// </summary>
        private int _currTaskIndex;
        /// <summary>
        /// Project UUID to title, rebuilt by LoadContextsAndProjects and then
        /// LoadLiveAndCompletedProject; EditCommand passes it with cs to LoadExtraAttribute.
        /// </summary>
        private Hashtable ps;
        /// <summary>
        /// Context UUID to context name, built by LoadContextsAndProjects; when UUIDs repeat, the
        /// first name seen is kept.
        /// </summary>
        private Hashtable cs;
        /// <summary>
        /// Contacts fetched once in the constructor; GetCommentListByTask matches comment authors
        /// against them by UserID.
        /// </summary>
        private List<Contact> _contacts;
        private DUser _user;

        #region [Property]

        /// <summary>
        /// Static, so the task snapshot and index survive each time the process view is opened
        /// again.
        /// </summary>
        private static InboxProcessViewModel _instance;
        private MainViewModel _parentViewModel;

        /// <summary>
        /// Only the first call constructs the view model, so a MainViewModel passed on later calls
        /// is ignored and the first one stays in _parentViewModel.
        /// </summary>
        public static InboxProcessViewModel CreateInstance(MainViewModel mainViewModel)
        {
            if (_instance == null)
            {
                _instance = new InboxProcessViewModel(mainViewModel);

            }
            return _instance;
        }

        private string _inputComment;
        /// <summary>
        /// 新留言
        /// </summary>
        public string InputComment
        {
            get
            {
                return _inputComment;
            }
            set
            {
                _inputComment = value;
                RaisePropertyChanged("InputComment");
            }
	    }

        /// <summary>
        /// Reads the unfiltered _oriContactList, so a search that narrows ContactList to nothing
        /// still reports true; SearchContactCommand checks this before filtering, so the next query
        /// still runs.
        /// </summary>
        public bool HasContact
        {
            get
            {
                return _oriContactList != null && _oriContactList.Count != 0;
            }
        }

        /// <summary>
        /// The value is always derived from CommentsList; the setter ignores its argument and only
        /// raises the change, so assigning any value just makes bindings re-read it.
        /// </summary>
        public bool HasComments
        {
            get
            {
                return CommentsList != null && CommentsList.Count != 0;
            }

            set
            {
                RaisePropertyChanged("HasComments");
            }
        }

        /// <summary>
        /// The inbox tasks being processed, kept in the base's task list (this class hides _tasks
        /// with its own collection).
        /// </summary>
        private List<Task> LivedTaskList
        {
            get { return base._tasks; }
            set { base._tasks = value; }
        }

        public int CountOfTasks
        {
            // Size of the snapshot, shown as the total in the top bar; this class rebuilds the
            // snapshot only in StartProcess, so completing or sending a task does not lower the
            // count.
            get { return LivedTaskList == null ? 0 : LivedTaskList.Count(); }        
        }

        public String TaskTimeScope
        {
            get
            {
                // Empty when no task is shown or it has no start text; TaskEditCompleteMessage
                // raises this name so an edited start time shows again.
                if ((_currentTask != null) && !string.IsNullOrEmpty(_currentTask.StartAtString))
                {
                    return _currentTask.StartAtString;
                }
                return string.Empty;
            }
        }

        public int CurrTaskIndex
        {
            // Used as the first format argument of the Topbar_Processing text next to
            // CountOfTasks, e.g. 2 and 5 while showing the second of five tasks.
            get { return _currTaskIndex; }
        }

        private bool _isContextNameVisible;
        /// <summary>
        /// 情境是否可以视图
        /// </summary>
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

        /// <summary>
        /// 情境名称
        /// </summary>
        public String ContextName
        {
            get
            {
                // Reading a non-empty context name also switches IsContextNameVisible on as a side
                // effect; this getter never sets it back to false.
                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.ContextName))
                {
                    IsContextNameVisible = true;
                    return _currentTask.ContextName;
                }
                return string.Empty;
            }
        }

        private ObservableCollection<string> _currTagList = new ObservableCollection<string>();
        public ObservableCollection<string> CurrTagList
        {
            get
            {
                // Each read refills the cached _currTagList from the task's tags. When the task
                // has no tags, a new empty collection is returned and the cached one keeps its old
                // contents. GoToNext raises this property after every move.
                if (_currentTask != null && _currentTask.TagList != null && _currentTask.TagList.Count != 0)
                {
                    _currTagList.Clear();
                    foreach (string tag in _currentTask.TagList)
                    {
                        _currTagList.Add(tag);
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

        private bool _isProjectVisible;
        /// <summary>
        /// 项目是否可以可视
        /// </summary>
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
        /// 父项目
        /// </summary>
        public string ParentProject
        {
            get
            {
                // Like ContextName, a non-empty project name turns IsProjectVisible on while it is
                // being read; this getter never turns it off.
                if (_currentTask != null && !string.IsNullOrEmpty(_currentTask.ProjectName))
                {
                    IsProjectVisible = true;
                    return _currentTask.ProjectName;
                }
                return string.Empty;
            }
        }


        private bool _isAutoComplete;
        /// <summary>
        /// 任务是否是自动完成
        /// </summary>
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
        /// 转发人联系人
        /// </summary>
        public string ForwardContactorName
        {
            get
            {
                // For a forwarded task the sender email is matched; otherwise the first assignment
                // item's email is. The match is exact against _oriContactList. A found contact
                // yields its name, or its email when the name is empty, and no match yields the
                // unknown-contact text. When the list is empty or HasAssignToOrForwardBy is false,
                // the unknown text appears only if SenderEmail (forwarded) or ForwardedBy
                // (assigned) is empty; otherwise the result is an empty string.
                if (CurrentTask.HasForwardBy)
                {
                    if (_oriContactList != null && _oriContactList.Count != 0 && CurrentTask.HasAssignToOrForwardBy && !string.IsNullOrEmpty(CurrentTask.SenderEmail))
                    {
                        // Email.Equals is case-sensitive, so an address that differs only in
                        // letter case is reported as unknown.
                        Contact contact = _oriContactList.FirstOrDefault(P => P.Email.Equals(CurrentTask.SenderEmail));
                        if (contact != null)
                        {
                            if (!string.IsNullOrEmpty(contact.Name))
                            {
                                return contact.Name;
                            }
                            return contact.Email;
                        }
                        else
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(CurrentTask.SenderEmail))
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                    }
                    return string.Empty;
                }
                else //被指派
                {
                    if (_oriContactList != null && _oriContactList.Count != 0 && CurrentTask.HasAssignToOrForwardBy && CurrentTask.AssignmentItems != null && CurrentTask.AssignmentItems.Count != 0)
                    {
                        TAssignmentItem currAssign = CurrentTask.AssignmentItems[0];
                        Contact contact = _oriContactList.FirstOrDefault(P => P.Email.Equals(currAssign.Email));
                        if (contact != null)
                        {
                            if (!string.IsNullOrEmpty(contact.Name))
                            {
                                return contact.Name;
                            }
                            return contact.Email;
                        }
                        else
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(CurrentTask.ForwardedBy))
                        {
                            return App.Message("GroupTitleUnknownContact");
                        }
                    }
                    return string.Empty;
                }
            }
        }

        private ObservableCollection<Contact> _contactList;
        public ObservableCollection<Contact> ContactList
        {
            get
            {
                // A null or empty list is returned as stored. Otherwise every read returns a new
                // collection sorted by Name, so changes made to the returned collection do not
                // reach _contactList.
                if (_contactList == null || _contactList.Count == 0)
                {
                    return _contactList;
                }

                return new ObservableCollection<Contact>(_contactList.OrderBy(P => P.Name));
			}
            set
            {
                _contactList = value;
                RaisePropertyChanged("ContactList");
            }
        }
        /// <summary>
        /// Full unfiltered contact list. ContactList is reset to it when the search text is cleared
        /// and filtered from it otherwise.
        /// </summary>
        private ObservableCollection<Contact> _oriContactList;
        private Task _currentTask;
        public Task CurrentTask
        {
            get
            {
                return _currentTask;
            }
            set
            {
                // Only CurrentTask is notified here; dependent getters such as
                // ForwardContactorName are raised separately by GoToNext or the edit-complete
                // handler.
                _currentTask = value;

                RaisePropertyChanged("CurrentTask");
            }
        }

        private Object _selectedContact;
        /// <summary>
        /// 选中的联系人
        /// </summary>
        public object SelectedContact
        {
            get { return _selectedContact; }
            set
            {
                _selectedContact = value;
                RaisePropertyChanged("SelectedContact");
            }
        }

        private ObservableCollection<Object> _tasks;
        public ObservableCollection<Object> Tasks
        {
            get { return _tasks; }
            set
            {
                if (_tasks != value)
                {
                    _tasks = value;
                    RaisePropertyChanged("Tasks");
                }
            }
        }

        private ObservableCollection<Comment> _commentsList;
        public ObservableCollection<Comment> CommentsList
        {
            get
            {
                return _commentsList;
            }
            set
            {
                if (_commentsList != value)
                {
                    _commentsList = value;
                    RaisePropertyChanged("CommentsList");
                }
            }
        }

        private ObservableCollection<SubTask> _subtaskList;
        public ObservableCollection<SubTask> SubTaskList
        {
            get
            {
                return _subtaskList;
            }
            set
            {
                if (_subtaskList != value)
                {
                    _subtaskList = value;
                    RaisePropertyChanged(() => this.SubTaskList);
                }
            }
        }

        private Visibility _contactVisible;
        /// <summary>
        /// 是否显示联系人
        /// </summary>
        public Visibility ContactVisible
        {
            get
            {
                return _contactVisible;
            }
            set
            {
                // Side effects run only on a real change, so GoToNext setting Collapsed again
                // sends no second Contact_Collapsed message.
                if (value != _contactVisible)
                {
                    _contactVisible = value;
                    OnContactVisibleChanged();
                    RaisePropertyChanged(() => this.ContactVisible);
                }
            }
        }
        #endregion

        private InboxProcessViewModel(MainViewModel mainViewModel)
        {
            // InitMessages runs first, so the handlers are registered before any state is set. If
            // the service returns no contacts, _oriContactList and ContactList stay null and
            // HasContact is false. The CollectionChanged subscription keeps HasComments in step
            // with every Add and Clear on CommentsList.
            InitMessages();
            _parentViewModel = mainViewModel;
            _isAutoComplete = true;
            _user = MainViewModel.PelrovelCache.UserInfo;
            this.CommentsList = new ObservableCollection<Comment>();
            this.CommentsList.CollectionChanged += CommentsList_CollectionChanged;
            _contacts = Service.GetAllPassedContacts();
            if (_contacts != null)
            {
                _oriContactList = new ObservableCollection<Contact>(_contacts);
			}
            ContactList = _oriContactList;
            this.Tasks = new ObservableCollection<object>();
        }

        private void CommentsList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HasComments");
        }

        private void GetCommentListByTask()
        {
            // Rebuilds CommentsList for the current task UUID and repeat number. Clearing and each
            // Add raise HasComments through the collection handler.
            CommentsList.Clear();
            List<TComment> commentList = Service.GetCommentsByTask(CurrentTask.UUID, CurrentTask.RepeatNo);
            foreach (TComment tComment in commentList)
            {
                // The author key is Author, falling back to AuthorEmail when Author is null. A key
                // equal to the signed-in user's id is labelled Me; any other key takes the name of
                // the contact with that UserID, or the raw key when none matches.
                string author = tComment.Author==null?tComment.AuthorEmail:tComment.Author;
                if (author == _user.UserId)
                {
                    CommentsList.Add(new Comment()
                    {
                        Name = ResourceHandler.GetMessage("Me"),
                        Content = tComment.Content,
                        DateTime = DateUtils.ConvertToDateTime(tComment.UpdatedAt),
                        Author = _user.UserId
                    });
                }
                else
                {
                    // Only raises the HasComments change; the value stays derived from
                    // CommentsList.
                    HasComments = false;
                    Contact author_contact = _contacts.FirstOrDefault<Contact>(p => p.UserID == author);
                    string author_name = (author_contact == null) ? author : author_contact.Name;
                    CommentsList.Add(new Comment()
                    {
                        Name = author_name,
                        Content = tComment.Content,
                        DateTime = DateUtils.ConvertToDateTime(tComment.UpdatedAt),
                        Author = tComment.Author
                    });
                }
            }
        }

        private void InitMessages()
        {
            //新窗口任务详情编辑 -> 单独窗口
            Messenger.Default.Register<TaskEditDialogMessage>(this, m =>
            {
                // The dialog's goto advances only when a parent view model was supplied at
                // creation; the bottom bar's goto below has no such check.
                if (m.param == "goto" && _parentViewModel != null)
                {
                    GoToNext();
                }
            });

            //新窗口任务详情编辑 -> 移到底部组件
            Messenger.Default.Register<BottomBarMessage>(this, m =>
            {
                // transh and goto both advance the same way; other parameters are ignored.
                if (m.param == "transh")
                {
                    this.GoToNext();
                }
                else if(m.param == "goto")
                {
                    this.GoToNext();
                }
            });

            Messenger.Default.Register<TaskEditCompleteMessage>(this, m => {
                // An edit may change CurrentTask in place, so these names are raised to make the
                // computed getters re-read it; CurrentTask itself is raised last.
                RaisePropertyChanged("TaskTimeScope");
                RaisePropertyChanged("ForwardContactorName");
                RaisePropertyChanged("ContextName");
                RaisePropertyChanged("ParentProject");
                RaisePropertyChanged("ReminderCount");
                RaisePropertyChanged("DesiredTimeSpan");
                RaisePropertyChanged("ReminderList");
                RaisePropertyChanged("ContactList");
                RaisePropertyChanged("SubTaskList");
                RaisePropertyChanged("CurrentTask");
            });
        }

        #region [Command]

        #region [命令]

        /// <summary>
        /// Commands are built on first read and cached; each Create method only assigns the backing
        /// field.
        /// </summary>
        private ICommand _goToNextTaskCommand;
        public ICommand GoToNextTaskCommand
        {
            get { if (_goToNextTaskCommand == null) CreateGoToNextTaskCommand(); return _goToNextTaskCommand; }
        }

        private ICommand _postCommentCommand;
        public ICommand PostCommentCommand
        {
            get { if (_postCommentCommand == null) CreatePostCommentCommand(); return _postCommentCommand; }
        }

        private ICommand _editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    _editCommand = new RelayCommand(() =>
                    {
                        // Reloads the task by Id, so the editor gets a stored copy rather than the
                        // displayed object. Both Load calls must run before LoadExtraAttribute,
                        // which reads cs and ps, and the second replaces ps with live or completed
                        // projects only. The editor opens through a message carrying the
                        // NewTaskViewModel flagged as an inbox process.
                        var task = Service.GetTaskById(CurrentTask.Id);
                        LoadContextsAndProjects();
                        LoadLiveAndCompletedProject();
                        ViewModelHelper.Extensions.LoadExtraAttribute(task,cs,ps);
                        NewTaskViewModel.UnHandleBoxType(task);
                        NewTaskViewModel newTaskViewModel = NewTaskViewModel.Create(task);
                        newTaskViewModel.IsInboxProcess = true;
                        newTaskViewModel.IsOpen = true;
                        Messenger.Default.Send(newTaskViewModel);
                    });
                }
                return _editCommand;
            }
        }

        private ICommand _gotoInboxView;
        public ICommand GotoInboxViewCommand
        {
            get
            {
                if (_gotoInboxView == null)
                {
                    _gotoInboxView = new RelayCommand(() =>
                    {
                        // GoToNext executes this when the snapshot is exhausted.
                        Messenger.Default.Send(new OpenBoxMessage() { boxType = BoxTypes.Inbox });
                    }); 
                }
                return _gotoInboxView;
            }
        }

        private ICommand _completeTaskCommand;
        public ICommand CompleteTaskCommand
        {
            get { if (_completeTaskCommand == null) CreateCompleteTaskCommand(); return _completeTaskCommand; }
        }

        private ICommand _completeSubtaskCommand;
        public ICommand CompleteSubtaskCommand
        {
            get { if (_completeSubtaskCommand == null) CreateCompleteSubtaskCommand(); return _completeSubtaskCommand; }
        }

        private ICommand _addSubTaskCommand;
        public ICommand AddSubTaskCommand
        {
            get { if (_addSubTaskCommand == null) CreateAddSubtaskCommand(); return _addSubTaskCommand; }
        }

        private ICommand _updateSubtaskCommand;
        public ICommand UpdateSubtaskCommand
        {
            get { if (_updateSubtaskCommand == null) CreateUpdateSubtaskCommand(); return _updateSubtaskCommand; }
        }

        private ICommand _deleteSubtaskCommand;
        public ICommand DeleteSubtaskCommand
        {
            get { if (_deleteSubtaskCommand == null) CreateDeleteSubtaskCommand(); return _deleteSubtaskCommand; }
        }

        private ICommand _searchContactCommand;
        public ICommand SearchContactCommand
        {
            get
            {
                if (_searchContactCommand == null)
                {
                    _searchContactCommand = new RelayCommand<string>(param =>
                    {
                        // Names are matched by prefix against the full list, ignoring case under
                        // the current culture, and contacts without a name never match. For
                        // example, "ab" keeps names starting with Ab or AB but not names that
                        // contain ab later on. A null or empty query restores the full list, and
                        // with no contacts the command does nothing.
                        if (HasContact)
                        {
                            string searchText = param;
                            if (string.IsNullOrEmpty(searchText))
                            {
                                ContactList = _oriContactList;
                                return;
                            }
                            ContactList = new ObservableCollection<Contact>(_oriContactList.Where(P => P.Name != null && P.Name.StartsWith(searchText, StringComparison.CurrentCultureIgnoreCase)));
                        }
                    });
                }
                return _searchContactCommand;
            }
        }

        private ICommand _convertToPrjCommand;
        public ICommand ConvertToPrjCommand
        {
            get
            {
                if (_convertToPrjCommand == null)
                {
                    _convertToPrjCommand = new RelayCommand(() =>
                    {
                        // Turns the current task into a new project. It refuses when a live or
                        // completed project already has the same title. Otherwise it folds the
                        // comments into the note, creates the project, hides the original task and
                        // copies its subtasks as project tasks. Finally it refreshes navigation
                        // and switches the view to the project.
                        List<Task> allLivedAndCompleteProjects = Service.GetAllLiveOrCompleteProjects();
                        ////check duplicate
                        if (allLivedAndCompleteProjects.Any<Task>(p => p.Title == CurrentTask.Title))
                        {
                            // Titles are compared exactly, so a difference in case is not treated
                            // as a duplicate. On a match only the alert text is sent and nothing
                            // changes.
                            Messenger.Default.Send<string>(App.Message("alert_msg_project_same_name_exists"));
                            return;
                        }

                        List<Contact> passedContacts = Service.GetAllPassedContacts();

                        // Changes the displayed task object itself, turning inbox and waiting
                        // tasks into next before the project copies the attribute.
                        CurrentTask.DataType = DataType.project.ToString();
                        if (CurrentTask.Attribute == "inbox" || CurrentTask.Attribute == "waiting")
                        {
                            CurrentTask.Attribute = "next";
                        }
                        List<TComment> comments = Service.GetCommentsByTask(CurrentTask.UUID, null);
                        if (comments.Count > 0)
                        {
                            foreach (var comment in comments)
                            {
                                Contact commenter = passedContacts.FirstOrDefault(c => c.UserID == comment.UserID);

                                // The name is the contact's name, else Me when the commenter is
                                // the user, else the raw UserID. Each comment becomes "name time",
                                // a line break and the content, appended straight onto the
                                // existing note. \r\n separates comments but does not follow the
                                // last, so two comments add "A t1\nhi\r\nB t2\nok".
                                var contactName = commenter != null ? commenter.Name : (comment.UserID == _user.UserId ? App.Message("Me") : comment.UserID);
                                var tempComment = string.Format("{2} {0}\n{1}", DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(comment.UpdatedAt)), comment.Content, contactName);
                                CurrentTask.Note += string.IsNullOrEmpty(tempComment) ? "" : tempComment;

                                if (comments.IndexOf(comment) != comments.Count - 1)
                                {
                                    CurrentTask.Note += "\r\n";
                                }
                            }
                        }
                        // The project gets fresh ids. FromTask records the source as the task
                        // UUID, or as UUID_RepeatNo for a repeating instance, e.g. abc_3.
                        Task newProject = Task.CreateProject(Guid.NewGuid());
                        newProject.UUID = Guid.NewGuid().ToString();
                        newProject.Title = CurrentTask.Title;
                        newProject.Note = CurrentTask.Note;
                        newProject.Attribute = CurrentTask.Attribute;
                        newProject.StartAt = CurrentTask.StartAt;
                        newProject.EndAt = CurrentTask.EndAt;
                        newProject.ContextId = CurrentTask.ContextId;
                        if (string.IsNullOrWhiteSpace(CurrentTask.RepeatNo))
                        {
                            newProject.FromTask = CurrentTask.UUID;
                        }
                        else
                        {
                            newProject.FromTask = string.Format("{0}_{1}", CurrentTask.UUID, CurrentTask.RepeatNo);
                        }
                        newProject.ContextName = CurrentTask.ContextName;
                        // Active when the attribute is next, when it is plan and StartAt is before
                        // the start of tomorrow, or when CurrentTask's attribute reads inbox;
                        // anything else is inactive. For example, a plan project starting tomorrow
                        // is inactive.
                        if(newProject.Attribute == "next" || (newProject.Attribute == "plan" && (newProject.StartAt < DateUtils.StartOfTomorrowMills()) || "inbox".Equals(CurrentTask.Attribute)))
                        {
                            newProject.Status = Default.ACTIVE;
                        }
                        else
                        {
                            newProject.Status = Default.INACTIVE;
                        }

                        if (_parentViewModel != null) _parentViewModel.AddTaskToCacheList(newProject);

                        // The original is reloaded by Id and hidden by stamping HiddenAt rather
                        // than deleted. The cache swap is done before the project is saved.
                        Task currentTask = Service.GetTaskById(CurrentTask.Id);
                        //trash current task
                        if (currentTask != null)
                        {
                            currentTask.HiddenAt = DateUtils.Now();
                            Service.UpdateTask(currentTask, false);
                        }

                        if (_parentViewModel != null) _parentViewModel.RemoveTaskFromCacheList(CurrentTask);
                        
                        Service.SaveNewProject(newProject, false);
                        //copy subtask to project
                        List<SubTask> subTasks;
                        // Subtasks are read from the cache rather than the service; for a
                        // repeating task only those with the same repeat number are copied.
                        if (string.IsNullOrWhiteSpace(CurrentTask.RepeatNo))
                        {
                            subTasks = MainViewModel.PelrovelCache.AllSubtasks.Where(p => p.Task_Id == CurrentTask.UUID).ToList();
                        }
                        else
                        {
                            subTasks = MainViewModel.PelrovelCache.AllSubtasks.Where(p => p.Task_Id == CurrentTask.UUID && p.Repeat_No == CurrentTask.RepeatNo).ToList();
                        }
                        if (subTasks != null && subTasks.Count > 0)
                        {
                            subTasks.ForEach(sub =>
                            {
                                // Each subtask becomes a plain Next-box task linked to the project
                                // by UUID and title. FromSubtask follows the same UUID or
                                // UUID_RepeatNo rule as FromTask, and the task is handed off as a
                                // Task message rather than saved here.
                                Task task = new Task()
                                {
                                    Id = Guid.NewGuid(),
                                    Title = sub.Title,
                                    BoxType = BoxTypes.Next,
                                    DataType = "task",
                                    ProjectId = newProject.UUID,
                                    ProjectName = newProject.Title
                                };
                                if (string.IsNullOrWhiteSpace(sub.Repeat_No))
                                {
                                    task.FromSubtask = sub.UUID;
                                }
                                else
                                {
                                    task.FromSubtask = string.Format("{0}_{1}", sub.UUID, sub.Repeat_No);
                                }
                                
                                Messenger.Default.Send<Task>(task);
                            });
                        }
                        if (_parentViewModel != null)
                        {
                            // Navigation data and counts are refreshed before the view switches,
                            // so they already reflect the new project and the hidden task.
                            _parentViewModel.LoadNavigateBoxData();
                            _parentViewModel.ResetCount();
                        }
                        Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage() { param = "Next_Visible" });//发送消息,显示下一个按钮
                        Messenger.Default.Send<InboxProcessViewMessage>(new InboxProcessViewMessage() { CurrentTask = newProject });//刷新视图为项目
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
                    _sendTaskCommand = new RelayCommand(() =>
                    {
                        // The send happens before moving on, so the assignment is built from the
                        // task still on screen; GoToNext then replaces CurrentTask.
                        SendTask();
                        GoToNext();
                    });
                }
                return _sendTaskCommand;
            }
        }
        #endregion

        #region [命令-私有]

        private void CreateGoToNextTaskCommand()
        {
            _goToNextTaskCommand = new RelayCommand(() =>
            {
                GoToNext();
            });
        }

        private void CreatePostCommentCommand()
        {
            _postCommentCommand = new RelayCommand<string>((para) =>
            {
                // Null or empty input is ignored. The trimmed text appears at once as a Me entry,
                // and the TComment is sent by message. Both carry the same instant, stored in
                // UpdatedAt as milliseconds, and the comment carries the UUID and repeat number
                // that GetCommentListByTask queries by.
                if (para != null && !string.IsNullOrEmpty(para))
                {
                    DateTime cmtDateTime = DateTime.Now;
                    TComment comment = new TComment()
                    {
                        UserID = _user.UserId,
                        Content = para.Trim(),
                        RepeatNo = CurrentTask.RepeatNo,
                        TaskUuid = CurrentTask.UUID,
                        UpdatedAt = DateUtils.TotalMilliseconds(cmtDateTime),
                        UUID = Guid.NewGuid().ToString(),
                        Id = Guid.NewGuid(),
                        Author = _user.UserId,
                        AuthorEmail = _user.Email
                    };
                    CommentsList.Add(new Comment()
                    {
                        DateTime = cmtDateTime,
                        Name = ResourceHandler.GetMessage("Me"),
                        Content = para.Trim(),
                        Author = _user.UserId
                    });
                    Messenger.Default.Send(comment);
                }
            });
        }

        private void CreateCompleteTaskCommand()
        {
            _completeTaskCommand = new RelayCommand(() =>
            {
                // Completion goes through the shared cache before moving on; the snapshot still
                // holds the completed task, so the count does not change.
                MainViewModel.PelrovelCache.CompleteTask(CurrentTask);
                GoToNext();
            });
        }

        private void CreateCompleteSubtaskCommand() {
            _completeSubtaskCommand = new RelayCommand<SubTask>(s => {
                // A CompletedAt of 0 marks an open subtask, so the command toggles completion
                // either way and then reloads the list from storage.
                if (s.CompletedAt == 0)
                {
                    Service.CompleteSubtask(s.Id);
                    
                }
                else
                {
                    Service.UnCompleteSubtask(s.Id);
                }
                LoadSubtask();
            });

        }

        private void CreateAddSubtaskCommand()
        {
            _addSubTaskCommand = new RelayCommand<string>((title) =>
            {
                // Pos is computed from the current SubTaskList, so the list must already exist;
                // LoadSubtask creates it whenever a task is shown. The subtask is saved and the
                // list reloaded before the cache is updated.
                SubTask subTask = SubTask.CreateSubTask(Guid.NewGuid(), 0, 0, 0, 0, 0, 0, 0, 0);

                subTask.UUID = Guid.NewGuid().ToString();
                subTask.CreateAt = DateUtils.Now();
                subTask.UpdatedAt = DateUtils.Now();
                subTask.Title = title;
                subTask.Task_Id = CurrentTask.UUID;
                subTask.Pos = new PosHelperForSubtask().Append(SubTaskList.ToList());

                Service.SaveNewSubtask(subTask);
                LoadSubtask();
                MainViewModel.PelrovelCache.AddSubTask(subTask);
            });
        }

        private void CreateUpdateSubtaskCommand()
        {
            _updateSubtaskCommand = new RelayCommand<SubTask>(s =>
            {
                // Edits to a subtask that is already deleted are dropped.
                if (Service.SubtaskIsDeleted(s))
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(s.Title))
                {
                    // A blank title is not saved; reloading puts the stored title back in place of
                    // the cleared text.
                    LoadSubtask();
                }
                else
                {
                    Service.UpdateSubtask(s, false);
                    LoadSubtask();
                }
            });
        }

        private void CreateDeleteSubtaskCommand()
        {
            _deleteSubtaskCommand = new RelayCommand<SubTask>(s =>
            {
                // The stored subtask is deleted by Id, then the list is rebuilt from storage.
                Service.DeleteSubtask(s.Id);
                LoadSubtask();

            });
        }

        #endregion

        private void LoadContextsAndProjects()
        {
            // Builds the UUID-to-name lookups for contexts and all projects. Existing keys are
            // skipped, so a repeated UUID keeps its first entry.
            List<TContext> tContexts = Service.GetContexts();
            List<Task> tProjects = Service.GetProjects();

            cs = new Hashtable();
            foreach (TContext cc in tContexts)
            {
                if (!cs.ContainsKey(cc.UUID)) { cs.Add(cc.UUID, cc.Name); }
            }
            ps = new Hashtable();
            foreach (Task cp in tProjects)
            {
                if (!ps.ContainsKey(cp.UUID)) { ps.Add(cp.UUID, cp.Title); }
            }
        }

        private void LoadLiveAndCompletedProject()
        {
            // Replaces ps with live or completed projects only, discarding the project map
            // LoadContextsAndProjects built.
            List<Task> tProjects = Service.GetAllLiveOrCompleteProjects();

            ps = new Hashtable();
            foreach (Task cp in tProjects)
            {
                if (!ps.ContainsKey(cp.UUID)) { ps.Add(cp.UUID, cp.Title); }
            }
        }

        private void LoadSubtask()
        {
            // The same SubTaskList instance is cleared and refilled, so bound controls update
            // without a property change. Subtasks are ordered by Pos, with ties broken by
            // UpdatedAt.
            if (SubTaskList == null)
            {
                SubTaskList = new ObservableCollection<SubTask>();
            }
            SubTaskList.Clear();
            List<SubTask> subTasks = Service.GetSubtasksByTaskUUID(CurrentTask.UUID, CurrentTask.RepeatNo).OrderBy(p => p.Pos).ThenBy(p=>p.UpdatedAt).ToList();
            subTasks.ForEach(s =>
            {
                SubTaskList.Add(s);
            }); 
        }

        private void OnContactVisibleChanged()
        {
            // Showing the contact button needs at least one contact in ContactList; any other
            // visibility, Hidden as well as Collapsed, sends Contact_Collapsed.
            if (_contactVisible == System.Windows.Visibility.Visible)
            {
                if (ContactList != null && ContactList.Count != 0)
                {
                    Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage() { param = "Contact_Visible" });//发送消息,显示联系人
                }
            }
            else
            {
                Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage() { param = "Contact_Collapsed" });//发送消息,隐藏联系人
            }
        }

        private void SendTask()
        {
            Contact contact = SelectedContact as Contact;
            // Assignment fields are set only when SelectedContact is a Contact and a task is
            // current. The task is sent either way, so without a selection it goes out unchanged.
            // The single assignment item uses the contact's address for both ContactEmail and
            // Email.
            if (contact != null && CurrentTask != null)
            {
                CurrentTask.AssignmentCount = 1;
                CurrentTask.AssignmentAttribute = "inbox";
                CurrentTask.Attribute = "waiting";
                CurrentTask.BoxType = BoxTypes.Waiting;
                CurrentTask.AssignmentAutoComplete = "ACAAC";
                CurrentTask.AssignmentItems = new List<TAssignmentItem>()
                {
                    new TAssignmentItem()
                    {
                        ContactEmail = contact.Email,
                        Email = contact.Email,
                        UserId = contact.UserID
                    }
                };
            }
            Messenger.Default.Send(CurrentTask);
        }

        //当前任务有forwardby显示发送，否则隐藏
        private void OnSendNextVisibilityMessage()
        {
            Messenger.Default.Send(new BottomBarButtonMessage() { param = "Next_Visible" });//发送消息,显示发送按钮  
        }

        private void OnSendNextCollapsedMessage()
        {
            Messenger.Default.Send(new BottomBarButtonMessage() { param = "Next_Collapsed" });//发送消息,隐藏发送按钮
        }
        #endregion

        public override Dictionary<String, List<Task>> Search(String key)
        {            
            // Returns an empty dictionary for any key.
            return new Dictionary<String, List<Task>>();
        }

        public override void RefreshView()
        {
        }

        //获取当前的任务
        public void StartProcess()
        {          
            // The snapshot takes non-project tasks whose attribute is inbox, oldest UpdatedAt
            // first. With none, nothing else happens and CurrentTask keeps its earlier value.
            // Otherwise the index becomes 1 and the first task is shown. Unlike GoToNext, this
            // shows the Next button only for forwarded tasks, never sends Next_Collapsed and
            // leaves ContactVisible alone.
            _currTaskIndex = 0;
            //获取所有的任务，且任务属性是“收件箱”
            this.LivedTaskList = MainViewModel.PelrovelCache.AllLivedTasks.Where(p => p.DataType != "project" && p.Attribute == "inbox").ToList<Task>();

            //按照“更新时间”排序
            this.LivedTaskList = this.LivedTaskList.OrderBy(t => t.UpdatedAt).ToList<Task>();

            //如果有收件箱的任务
            if (LivedTaskList.Count() > 0)
            {
                _currTaskIndex = _currTaskIndex + 1;
                // 仅仅是获取第一条数据......
                this.CurrentTask = this.LivedTaskList[_currTaskIndex - 1];
                
                if (CurrentTask.HasForwardBy)
                {
                    OnSendNextVisibilityMessage();
                }

                //发送消息到顶部框
                Messenger.Default.Send(new TopBarMessage()
                {
                    TopText = string.Format(App.Message("Topbar_Processing"), this.CurrTaskIndex, this.CountOfTasks),
                    count = CountOfTasks
                });
                LoadSubtask();
                GetCommentListByTask();
            }

            
        }

        //转到下一个任务
        public void GoToNext()
        {
            InputComment = string.Empty;//重置新增留言

            // The main view model comes from the main window's DataContext, not from
            // _parentViewModel. Without one, the method stops after clearing the comment box;
            // otherwise this view becomes the opened view if another was open.
            MainViewModel mainViewModel = System.Windows.Application.Current.MainWindow.DataContext as MainViewModel;
            if (mainViewModel == null)
            {
                return;
            }
            if (!(mainViewModel.OpenedView is InboxProcessViewModel))
            {
                mainViewModel.OpenedView = this;
            }
            //如果超过，则会回到收件箱的清单
            if (_currTaskIndex >= LivedTaskList.Count)
            {
                // With 3 tasks, StartProcess leaves the index at 1, and two GoToNext calls show
                // tasks 2 and 3. The third call finds 3 >= 3, resets to 0 and returns to the inbox
                // with an encouragement message. The GotoInboxViewCommand getter always creates
                // the command, so this branch always returns.
                _currTaskIndex = 0;
                if (GotoInboxViewCommand != null)
                {
                    Messenger.Default.Send(new ShowEncourageMessage());
                    GotoInboxViewCommand.Execute(null);
                    Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage() { param = "Next_Collapsed" });//隐藏指派按钮
                    return;
                }
            }

            //否则还像后面继续读数据
            _currTaskIndex = _currTaskIndex + 1;
            // The index is incremented before the read, so the one-based index always names the
            // task now shown.
            this.CurrentTask = this.LivedTaskList[_currTaskIndex - 1];

            //如果当前任务有”来自“，显示指派联系人按钮，进来默认隐藏
            if (CurrentTask.HasForwardBy)
            {
                OnSendNextVisibilityMessage();
            }
            else
            {
                OnSendNextCollapsedMessage();
            }
            Messenger.Default.Send<TopBarMessage>(new TopBarMessage()
            {
                TopText = string.Format(App.Message("Topbar_Processing"), this.CurrTaskIndex, this.CountOfTasks),
                count = CountOfTasks
            });
            LoadSubtask();
            GetCommentListByTask();
            // Collapsing the contact panel on each move sends Contact_Collapsed only when the
            // panel was visible. The two raises refresh getters that read CurrentTask.
            ContactVisible = System.Windows.Visibility.Collapsed;
            RaisePropertyChanged(() => this.ForwardContactorName);
            RaisePropertyChanged(() => this.CurrTagList);
        }

        /// <summary>
        /// 重写关闭方法
        /// </summary>
        public override void Close()
        {
            base.Close();
            // Unlike OnContactVisibleChanged, this sends Contact_Visible without checking that any
            // contacts exist.
            Messenger.Default.Send<BottomBarButtonMessage>(new BottomBarButtonMessage() { param = "Contact_Visible" });//显示编辑联系人按钮
        }
    }
}
