/*
 * Backs the inbox screen as one shared view model. Its constructor fills the theme, project,
 * context, tag, priority and box pick lists once, and registers for guide-refresh messages that
 * rebuild the theme list. RegetTask copies inbox tasks from MainViewModel.PelrovelCache into
 * _tasks, which Search and Group then read, and Group copies them into AllTaskList for
 * display. Whether the theme reminder shows comes from CheckShieldUserList, which looks up the
 * current account in a ';'-separated shield list that DeleteReminder appends to.
 */
namespace Pelrovel.im.ViewModel
{
    using Pelrovel.Business;
    using Pelrovel.Business.Util;
    using Pelrovel.DataAccess;
    using Pelrovel.DataAccess.Common;
    using Pelrovel.im.Application.Messages.InboxMessages;
    using Pelrovel.im.Utility;
    using Ralvinia.Resources.Controls;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;

    public class InboxViewModel : PelrovelViewModelBase
    {
        /// <summary>
        /// Both command fields are built lazily on first access of their properties and reused
        /// afterwards.
        /// </summary>
        private ICommand _deleteReminder;
        private ICommand _checkShieldUserList;
        private bool _isThemeReminderOpen;
        /// <summary>
        /// Set on the first read of Instance; the constructor is private, so that property is the
        /// only way to get an instance.
        /// </summary>
        private static InboxViewModel _instance;

        /// <summary>
        /// Holds guide contents keyed from 1 and then one closing entry, or, when there are no
        /// guides, a single NoTheme entry.
        /// </summary>
        public ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo> ThemeList { get; private set; }

        public ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo> ProjectList { get; private set; }

        public ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo> ContextList { get; private set; }

        public ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo> TagList { get; private set; }

        public ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo> PriorityList { get; private set; }

        public ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo> BoxList { get; private set; }

        public System.Windows.Input.ICommand DeleteReminder
        {
            get
            {
                if (_deleteReminder == null)
                {
                    CreateDeleteReminder();
                }
                return _deleteReminder;
            }
        }

        /// <summary>
        /// The command only records the account; it does not change IsThemeReminderOpen, so the
        /// reminder's state follows this only the next time CheckShieldUserList runs.
        /// </summary>
        private void CreateDeleteReminder()
        {
            _deleteReminder = new RelayCommand(
                () =>
                {
                    var userInfo = MainViewModel.PelrovelCache.UserInfo;
                    string account = userInfo.Account;
                    // An empty or null stored list means no account is shielded yet, so the
                    // account alone becomes the new list.
                    var shieldUserString = RegistryUtils.GetShieldUserList();
                    if (string.IsNullOrEmpty(shieldUserString))
                    {
                        RegistryUtils.SetShieldUserList(account);
                        return;
                    }
                    string[] shieldUsers = shieldUserString.Split(new char[]{';'});
                    if (shieldUsers.Length == 0)
                    {
                        RegistryUtils.SetShieldUserList(account);
                        return;
                    }
                    // Matching is an exact, case-sensitive comparison against each ';'-separated
                    // entry, so an account already listed is not added twice; for stored "a;b" and
                    // account "c" the list passed on is "a;b;c".
                    if (!shieldUsers.Contains(account))
                    {
                        RegistryUtils.SetShieldUserList((shieldUserString + ";" + account));
                    }
                    return;
                    
                });
        }
        
        public ICommand CheckShieldUserList
        {
            get
            {
                if (_checkShieldUserList == null)
                {
                    CreateCheckShieldUserList();
                }
                return _checkShieldUserList;
            }
        }

        /// <summary>
        /// A new RelayCommand is returned on every read, and its string parameter is the text typed
        /// for the new task.
        /// </summary>
        public ICommand AddTaskCommand
        {
            get
            {
                return new RelayCommand<string>(AddATask);
            }
        }

        public bool IsThemeReminderOpen
        {
            get
            {
                return _isThemeReminderOpen;
            }

            set
            {
                // PropertyChanged is raised only on a real change, so repeated runs of
                // CheckShieldUserList with the same outcome do not notify the view.
                if (_isThemeReminderOpen != value)
                {
                    _isThemeReminderOpen = value;
                    base.RaisePropertyChanged(() => IsThemeReminderOpen);
                }
            }
        }
        /// <summary>
        /// The reminder is hidden only when user info exists, the stored list is non-empty and it
        /// contains the account; every other path opens it. With stored "a;b", account "b" gives
        /// false and account "c" gives true.
        /// </summary>
        private void CreateCheckShieldUserList()
        {
            _checkShieldUserList = new RelayCommand(
                () =>
                {
                    var userInfo = MainViewModel.PelrovelCache.UserInfo;
                    if (userInfo != null)
                    {
                        var shieldUserString = RegistryUtils.GetShieldUserList();
                        if (!string.IsNullOrEmpty(shieldUserString))
                        {
                            string[] shieldUsers = shieldUserString.Split(new char[]{';'});
                            if (shieldUsers.Length != 0 && shieldUsers.Contains(userInfo.Account))
                            {
                                IsThemeReminderOpen = false;
                                return;
                            }
                        }
                    }
                    IsThemeReminderOpen = true;
                    return;
                    
                });
        }

        public static InboxViewModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InboxViewModel();
                }

                return _instance;
            }
        }

        private InboxViewModel()
        {
            /*主题*/
            ThemeList = new ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo>();
            // Guide keys count from 1 in cache order, and the closing Theme_End message is added
            // after them with the next key after the last guide's.
            List<Pelrovel.DataAccess.Guide> guideList = MainViewModel.PelrovelCache.AllGuides;
            if (guideList.Count != 0)
            {
                int index = 1;
                foreach (Pelrovel.DataAccess.Guide guide in guideList)
                {
                    ThemeList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Key = index, Value = guide.Content });
                    index++;
                }
                string theme = "Theme_", end = "End";
                string themeEnd = ResourceHandler.GetMessage(theme + end);

                ThemeList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = themeEnd, Key = index });
                // Runs only when guides exist, because with no guides the reminder is forced
                // closed below instead.
                CheckShieldUserList.Execute(null);
            }
            else
            {
                string noTheme = ResourceHandler.GetMessage("NoTheme");
                // The list is empty here, so this entry gets key 0.
                ThemeList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = noTheme, Key = (ThemeList.Count) });
                IsThemeReminderOpen = false;
            }

            /*任务项*/
            var projects = Service.GetProjects();
            ProjectList = new ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo>();
            foreach (var p in projects)
            {
                // Keys are the zero-based positions that IndexOf reports in the fetched list;
                // contexts and tags below follow the same pattern.
                ProjectList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Key = projects.IndexOf(p), Value = p.Title });
            }

            var contexts = Service.GetContexts();
            ContextList = new ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo>();
            foreach (var c in contexts)
            {
                ContextList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Key = contexts.IndexOf(c), Value = c.Name });
            }

            var tags = Service.GetTags();
            TagList = new ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo>();
            foreach (var t in tags)
            {
                TagList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Key = tags.IndexOf(t), Value = t.Name });
            }

            #region PriorityList & BoxList

            // No Key is assigned to these entries, so they are told apart only by order (None,
            // Low, Medium, High) and their localized Value.
            PriorityList = new ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo>();
            PriorityList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.None)) });
            PriorityList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.Low)) });
            PriorityList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.Medium)) });
            PriorityList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(PriorityEnum), PriorityEnum.High)) });

            BoxList = new ObservableCollection<Ralvinia.Resources.Controls.StringContentInfo>();
            // Box keys are fixed per entry rather than positional and are not consecutive: 1, 2,
            // 3, 5, 6.
            BoxList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Today)), Key = 1 });
            BoxList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Next)), Key = 2 });
            BoxList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Tomorrow)), Key = 3 });
            BoxList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Someday)), Key = 5 });
            BoxList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = App.Message(Enum.GetName(typeof(BoxTypes), BoxTypes.Waiting)), Key = 6 });

            #endregion

            #region event

            // Repeats the constructor's theme building after clearing, so a guide refresh fully
            // replaces ThemeList and re-evaluates the reminder; after Clear, a NoTheme entry again
            // gets key 0.
            Messenger.Default.Register<GuideRefreshMessage>(this, (m) =>
            {
                ThemeList.Clear();
                List<Pelrovel.DataAccess.Guide> refreshedGuides = MainViewModel.PelrovelCache.AllGuides;
                if (refreshedGuides.Count != 0)
                {
                    int index = 1;
                    foreach (Pelrovel.DataAccess.Guide guide in refreshedGuides)
                    {
                        ThemeList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Key = index, Value = guide.Content });
                        index++;
                    }
                    string theme = "Theme_", end = "End";
                    string themeEnd = ResourceHandler.GetMessage(theme + end);

                    ThemeList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = themeEnd, Key = index });
                    CheckShieldUserList.Execute(null);
                }
                else
                {
                    string noTheme = ResourceHandler.GetMessage("NoTheme");
                    ThemeList.Add(new Ralvinia.Resources.Controls.StringContentInfo() { Value = noTheme, Key = (ThemeList.Count) });
                    IsThemeReminderOpen = false;
                }

            });
            #endregion
        }

        /// <summary>
        /// Keeps non-project tasks whose Attribute is "inbox", puts the most recently updated
        /// first, and only then calls Sort, so Sort always sees the newest-first list.
        /// </summary>
        public void RegetTask()
        {
            _tasks = MainViewModel.PelrovelCache.AllLivedTasks.Where(p => p.DataType != "project" && p.Attribute == "inbox").ToList();

            _tasks = _tasks.OrderByDescending(p => p.UpdatedAt).ToList();

            Sort();
        }

        /// <summary>
        /// Replaces the displayed tasks with the given ones in their given order, without touching
        /// _tasks.
        /// </summary>
        public void SetTasks(IList<Pelrovel.DataAccess.Task> tasks)
        {
            this.AllTaskList.Clear();
            foreach (Pelrovel.DataAccess.Task task in tasks)
                this.AllTaskList.Add(task);
        }

        public override void CompleteTask(Pelrovel.DataAccess.Task task)
        {
            // Matches by UUID rather than by reference, so a task object that came from elsewhere
            // still removes its displayed copy.
            object t = AllTaskList.FirstOrDefault(p => p is Pelrovel.DataAccess.Task && (p as Pelrovel.DataAccess.Task).UUID == task.UUID);
            AllTaskList.Remove(t);

            MainViewModel.PelrovelCache.CompleteTask(task);

            // Raised after both the list and the cache change, so the view re-reads CanProcess
            // against the updated state.
            base.RaisePropertyChanged(() => CanProcess);
        }

        public override Dictionary<string, List<Pelrovel.DataAccess.Task>> Search(string key)
        {
            // Case-insensitive substring match on Title, or on Note where Note is not null, over
            // _tasks as last filled by RegetTask.
            List<Pelrovel.DataAccess.Task> t = _tasks.Where(P => P.Title.ToLower().Contains(key.ToLower()) || (P.Note != null && P.Note.ToLower().Contains(key.ToLower()))).ToList();
            Dictionary<string, List<Pelrovel.DataAccess.Task>> dictionaryResult = new Dictionary<string, List<Pelrovel.DataAccess.Task>>();
            // Returns an empty dictionary when nothing matches; otherwise all hits go under one
            // localized "GroupTitleUngrouped" key.
            if (t != null && t.Count != 0)
            {
                dictionaryResult.Add(App.Message("GroupTitleUngrouped"), t);
            }
            return dictionaryResult;
        }

        /// <summary>
        /// groupName is not used: the inbox always shows _tasks as one flat list in their
        /// current order.
        /// </summary>
        public override void Group(string groupName)
        {
            this.AllTaskList.Clear();

            _tasks.ForEach(t => this.AllTaskList.Add(t));
        }

        public override void RefreshView()
        {
            // Reloads from the cache before notifying, so CanProcess and the base refresh see the
            // newly fetched tasks.
            RegetTask();

            base.RaisePropertyChanged(() => CanProcess);
            base.RefreshView();
        }

        public override void TagFilter(List<string> tags, bool showALL = false, bool showUnTag = false)
        {
            // Returns at once, so tag filtering has no effect on this view.
            return;
        }

        private void AddATask(string taskString)
        {
            var task = DataAccess.Task.CreateTask(taskString);
            // Text that yields a blank title adds nothing, sends no message and raises no
            // notification.
            if (!string.IsNullOrWhiteSpace(task.Title))
            {
                NewTaskViewModel.HandleBoxType(task);
                // Inserting at index 0 keeps the new task on top, in line with the newest-first
                // order that RegetTask produces.
                this.AllTaskList.Insert(0, task);

                // Broadcasts the task to every recipient registered for DataAccess.Task messages
                // through the default Messenger.
                Messenger.Default.Send<DataAccess.Task>(task);

                base.RaisePropertyChanged(() => CanProcess);
            }
        }
    }
}
