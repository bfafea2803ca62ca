/*
 * Backs the screen for creating or editing a project, kept as a Task whose StartAt and EndAt are
 * millisecond values where 0 means unset. Create first derives the Task's box from its Status and
 * StartAt, then attaches the Task and fills the box and context option lists; every property reads
 * Task, so Create must run before binding. Date edits go through SetTaskStartAt, SetTaskEndAt and
 * the Tmp* picker properties, which keep EndAt no earlier than StartAt and re-derive the box. The
 * BoxType setter goes the other way, rewriting Status and StartAt through HandlerBoxType_project.
 * Saving rejects blank or duplicate titles and hands the Task to Messenger.
 */
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Common;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Application.DateHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Pelrovel.im.ViewModel
{
    public class NewProjectViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so it is filled once for the type and shared by every instance; the save command
        /// reloads it with live and completed projects before its duplicate-title check.
        /// </summary>
        private static List<Task> AllProjects = Business.Service.GetAllLiveProjects();
        /// <summary>
        /// Protected so that instances come from Create, which attaches a Task; properties used
        /// before that would dereference a null Task.
        /// </summary>
        protected NewProjectViewModel()
        {
        }
        #region Public methods

        /// <summary>
        /// The box is derived from Status and StartAt before the Task is attached, so the first
        /// BoxType read shows the stored dates. InitData runs last because it only builds option
        /// lists.
        /// </summary>
        public static NewProjectViewModel Create(Task task)
        {
            NewProjectViewModel viewModel = new NewProjectViewModel();

            UnHandlerBoxType_project(task);
            viewModel.Task = task;
            viewModel.InitData();
            return viewModel;
        }

        #endregion // #region Public methods

        #region Private methods

        #region SetTaskStartTime
        private void SetTaskStartAt(DateTime datetime)
        {
            // StartAt keeps only what DateUtils.GetYMD returns for the picked value, unlike
            // TmpStartAtTime, which stores the full time.
            Task.StartAt = DateUtils.TotalMilliseconds(DateUtils.GetYMD(datetime));

            // EndAt 0 means no end date, so the end is only pulled up to the new start when one is
            // set.
            if (Task.EndAt != 0 && Task.StartAt > Task.EndAt)
            {
                Task.EndAt = Task.StartAt;

                RaisePropertyChanged(() => EndAtTime);
                RaisePropertyChanged(() => EndAtString);
            }

            // The box follows the new start. Anything before tomorrow becomes an active Today
            // item, tomorrow's range becomes Tomorrow, and any later non-zero start becomes an
            // inactive Scheduled item.
            if (Task.StartAt < DateUtils.StartOfTomorrowMills())
            {
                // Written to Task directly rather than through the BoxType setter, so
                // HandlerBoxType_project does not overwrite the chosen date with the start of
                // today.
                Task.BoxType = BoxTypes.Today;
                Task.Status = "active";

                RaisePropertyChanged(() => BoxType);
            }
            else if (Task.StartAt >= DateUtils.StartOfTomorrowMills() && Task.StartAt < DateUtils.StartOfDayAfterTomorrowMills())
            {
                // Goes through the setter, which only acts when the box actually changes. In that
                // case HandlerBoxType_project resets StartAt to the start of tomorrow and Status
                // to inactive.
                BoxType = BoxTypes.Tomorrow;
            }
            else if (Task.StartAt > 0)
            {
                Task.BoxType = BoxTypes.Scheduled;
                Task.Status = "inactive";

                RaisePropertyChanged(() => BoxType);
            }

            RaisePropertyChanged(() => StartAtString);
            RaisePropertyChanged(() => StartAtTime);

            // AllDay is always true, so picking a start date closes an open start popup.
            if (IsStartTimeOpen && AllDay)
            {
                IsStartTimeOpen = false;
            }
        }
        #endregion // SetTaskStartTime

        #region SetTaskEndTime
        /// <summary>
        /// With AllDay true, the picked day becomes the end. A start later than that day is moved
        /// back to it, and an end before tomorrow with no start gives the task a start of today.
        /// </summary>
        private void SetTaskEndAt(DateTime dt)
        {
            if (AllDay)
            {
                // The end is stored as the GetYMD value of the picked day, while the comparison
                // below uses the unreduced dt.
                Task.EndAt = DateUtils.TotalMilliseconds(DateUtils.GetYMD(dt));

                if (DateUtils.TotalMilliseconds(dt) < Task.StartAt)
                {
                    Task.StartAt = DateUtils.TotalMilliseconds(dt);
                }

                if (Task.StartAt == 0 && Task.EndAt < DateUtils.StartOfTomorrowMills())
                {
                    Task.StartAt = DateUtils.StartOfTodayMills();
                }
            }
            else
            {
                // Carries over the hour and minute last set through TmpEndAtTime onto the picked
                // day.
                dt = dt.AddHours(_tmpEndAtTime.Hour);
                dt = dt.AddMinutes(_tmpEndAtTime.Minute);

                if (DateUtils.TotalMilliseconds(dt) < Task.StartAt)
                {
                    // An end before the start is replaced by the start plus one hour.
                    dt = DateUtils.ConvertToDateTime(Task.StartAt).AddHours(1);
                }

                Task.EndAt = DateUtils.TotalMilliseconds(dt);
            }

            RaisePropertyChanged(() => EndAtString);
            RaisePropertyChanged(() => StartAtString);

            if (IsEndAtTimeOpen && AllDay)
            {
                IsEndAtTimeOpen = false;
            }
        }
        #endregion // SetTaskEndTime

        #region HandlerBoxType
        /// <summary>
        /// Maps a box choice to Status and StartAt. For example, Tomorrow gives inactive and the
        /// start of tomorrow, and Someday gives inactive with StartAt 0. Boxes not listed, such as
        /// Waiting or None, leave the project unchanged.
        /// </summary>
        internal static void HandlerBoxType_project(Task project)
        {
            if (BoxTypes.Today.Equals(project.BoxType))
            {
                project.Status = "active";
                project.StartAt = DateUtils.StartOfTodayMills();
            }
            else if (BoxTypes.Tomorrow.Equals(project.BoxType))
            {
                project.Status = "inactive";
                project.StartAt = DateUtils.StartOfTomorrowMills();
            }
            else if (BoxTypes.Scheduled.Equals(project.BoxType))
            {
                project.Status = "inactive";
                project.StartAt = DateUtils.StartOfDayAfterTomorrowMills();
            }
            else if (BoxTypes.Someday.Equals(project.BoxType))
            {
                project.Status = "inactive";
                project.StartAt = 0;
            }
            else if (BoxTypes.Next.Equals(project.BoxType))
            {
                project.Status = "active";
                project.StartAt = 0;
            }
        }
        #endregion // HandlerBoxType

        #region UnHandlerBoxType
        /// <summary>
        /// Reverse of HandlerBoxType_project; branches are tried in order. An active task with a
        /// non-zero start at or before the start of today is Today. An inactive task starting
        /// exactly at the start of tomorrow is Tomorrow, and one millisecond later it is Scheduled.
        /// Combinations not matched, such as another Status, keep their current BoxType.
        /// </summary>
        internal static void UnHandlerBoxType_project(Task project)
        {
            if (project.Status == "active" && project.StartAt <= DateUtils.StartOfTodayMills() && project.StartAt != 0)
            {
                project.BoxType = BoxTypes.Today;
            }
            else if (project.Status == "active" && project.StartAt == 0)
            {
                project.BoxType = BoxTypes.Next;
            }
            else if (project.Status == "inactive" && project.StartAt == 0)
            {
                project.BoxType = BoxTypes.Someday;
            }
            else if (project.Status == "inactive" && project.StartAt <= DateUtils.StartOfTomorrowMills())
            {
                project.BoxType = BoxTypes.Tomorrow;
            }
            else if (project.Status == "inactive" && project.StartAt > DateUtils.StartOfTomorrowMills())
            {
                project.BoxType = BoxTypes.Scheduled;
            }
        }
        #endregion // UnHandlerBoxType

        #region DateTimeToString
        private string DateTimeToString(DateTime dt)
        {
            return DateTimeFormater.ToDateString(dt);
        }
        #endregion // DateTimeToString

        #region ChangeEndAtByStartAt
        /// <summary>
        /// Sets the end to one hour after the start. When that hour crosses into the next calendar
        /// day, the end's hour-of-day and then one minute are subtracted from it.
        /// </summary>
        private void ChangeEndAtByStartAt()
        {
            var startDateTime = DateUtils.ConvertToDateTime(Task.StartAt);
            var endDateTime = startDateTime.AddHours(1);

            if (endDateTime.Date > startDateTime.Date)
            {
                endDateTime = endDateTime.AddHours(-endDateTime.Hour);
                endDateTime = endDateTime.AddMinutes(-1);
            }

            Task.EndAt = DateUtils.TotalMilliseconds(endDateTime);

            RaisePropertyChanged(() => EndAtString);
            RaisePropertyChanged(() => EndAtTime);
        }
        #endregion // ChangeEndAtByStartAt

        #endregion // #region Private methods

        #region HideAllPopups
        /// <summary>
        /// Used by the popup commands before opening one, so only one popup is open at a time.
        /// Closing the end popup here also runs the close-side logic in IsEndAtTimeOpen.
        /// </summary>
        public void HideAllPopups()
        {
            IsStartTimeOpen = false;
            IsEndAtTimeOpen = false;
            IsContextOpen = false;
        }
        #endregion // HideAllPopups

        #region Init

        private void InitData()
        {
            InitBoxItems();
            InitContexts();
        }

        /// <summary>
        /// Offers four boxes in a fixed order; Someday is not among them even though the box
        /// handlers accept it.
        /// </summary>
        private void InitBoxItems()
        {
            BoxItems = new ObservableCollection<BoxTypeOption>();
            BoxItems.Add(new BoxTypeOption { BoxType = BoxTypes.Today });
            BoxItems.Add(new BoxTypeOption { BoxType = BoxTypes.Next });
            BoxItems.Add(new BoxTypeOption { BoxType = BoxTypes.Tomorrow });
            BoxItems.Add(new BoxTypeOption { BoxType = BoxTypes.Scheduled });
        }

        private void InitContexts()
        {
            // The projection is lazy, and Count() runs it a second time. IsSelected is therefore
            // set through Contexts[0], the object actually held in the collection.
            var list = Business.Service.GetContexts().Select(p => new ProjectContextTagOption
            {
                Name = p.Name
            });
            Contexts = new ObservableCollection<ProjectContextTagOption>(list);

            if (list.Count() > 0)
            {
                // The first context is only marked selected; ContextName on the Task is not
                // changed.
                Contexts[0].IsSelected = true;
            }
        }

        public ObservableCollection<BoxTypeOption> BoxItems { get; set; }
        public ObservableCollection<ProjectContextTagOption> Contexts { get; set; }

        #endregion // Init

        #region Data

        private Task _task;
        public Task Task
        {
            get
            {
                return _task;
            }
            set
            {
                // Assigns and notifies when there was no Task yet or the new value is not Equal to
                // the current one. Re-setting an equal Task raises nothing.
                if (_task == null || (_task != null && !_task.Equals(value)))
                {
                    _task = value;

                    RaisePropertyChanged("Task");
                }
            }
        }

        /// <summary>
        /// Fixed at true, so the date-only branches are the ones taken in SetTaskEndAt and
        /// IsEndAtTimeOpen.
        /// </summary>
        public bool AllDay
        {
            get
            {
                return true;
            }
        }

        public DateTime StartAtTime
        {
            get
            {
                return DateUtils.ConvertToDateTime(Task.StartAt);
            }
            set
            {
                // All start-date picks from the calendar run through SetTaskStartAt, which also
                // re-derives the box.
                SetTaskStartAt(value);
            }
        }

        private DateTime _tmpStartAtTime;
        /// <summary>
        /// The getter reads Task.StartAt, but the setter compares against the backing field.
        /// Re-seeding with the same time as the previous pick is therefore ignored, even if StartAt
        /// has changed since.
        /// </summary>
        public DateTime TmpStartAtTime
        {
            get
            {
                return DateUtils.ConvertToDateTime(Task.StartAt);
            }
            set
            {
                if (_tmpStartAtTime != value)
                {
                    _tmpStartAtTime = value;
                    // Stores the full date and time. If that passes a set end,
                    // ChangeEndAtByStartAt moves the end to one hour after the start.
                    Task.StartAt = DateUtils.TotalMilliseconds(_tmpStartAtTime);

                    if ((Task.EndAt != 0) && Task.StartAt > Task.EndAt)
                    {
                        ChangeEndAtByStartAt();
                    }

                    RaisePropertyChanged(() => StartAtTime);
                    RaisePropertyChanged(() => StartAtString);
                    RaisePropertyChanged(() => TmpStartAtTime);
                }
            }
        }

        private DateTime _tmpEndAtTime;
        /// <summary>
        /// The backing field also supplies the hour and minute that SetTaskEndAt adds in its timed
        /// branch.
        /// </summary>
        public DateTime TmpEndAtTime
        {
            get
            {
                return DateUtils.ConvertToDateTime(Task.EndAt);
            }
            set
            {
                if (_tmpEndAtTime != value)
                {
                    _tmpEndAtTime = value;

                    // An end earlier than the start is replaced by the start plus one hour before
                    // being stored.
                    if (DateUtils.TotalMilliseconds(_tmpEndAtTime) < Task.StartAt)
                    {
                        var dt = DateUtils.ConvertToDateTime(Task.StartAt);

                        _tmpEndAtTime = dt.AddHours(1);
                    }

                    Task.EndAt = DateUtils.TotalMilliseconds(_tmpEndAtTime);

                    RaisePropertyChanged(() => EndAtTime);
                    RaisePropertyChanged(() => EndAtString);
                    RaisePropertyChanged(() => TmpEndAtTime);
                }
            }
        }

        public DateTime EndAtTime
        {
            get
            {
                return DateUtils.ConvertToDateTime(Task.EndAt);
            }
            set
            {
                SetTaskEndAt(value);
            }
        }

        public string EndAtString
        {
            get
            {
                // Returns null for an unset end so the bound text shows nothing.
                if (Task.EndAt == 0)
                {
                    return null;
                }

                var dt = DateUtils.ConvertToDateTime(Task.EndAt);

                return DateTimeToString(dt);
            }
        }

        public string StartAtString
        {
            get
            {
                // Returns null for an unset start so the bound text shows nothing.
                if (Task.StartAt == 0)
                {
                    return null;
                }

                var dt = DateUtils.ConvertToDateTime(Task.StartAt);

                return DateTimeToString(dt);
            }
        }

        /// <summary>
        /// Unlike StartAtString, there is no check for 0, so an unset start is still converted and
        /// formatted.
        /// </summary>
        public string StartDate
        {
            get
            {
                var dt = DateUtils.ConvertToDateTime(Task.StartAt);

                return DateTimeFormater.ToDateString(dt);
            }
        }

        public BoxTypes BoxType
        {
            get
            {
                // A task with no box reads as Next. The setter compares against the raw
                // Task.BoxType, so choosing Next on a None task still counts as a change.
                if (Task.BoxType != BoxTypes.None)
                {
                    return Task.BoxType;
                }

                return BoxTypes.Next;
            }
            set
            {
                if (Task.BoxType != value)
                {
                    Task.BoxType = value;
                    // When moving to Someday, an end before the start of tomorrow is cleared.
                    // HandlerBoxType_project then rewrites Status and StartAt for the new box.
                    if (BoxType == BoxTypes.Someday && TmpEndAtTime <= DateUtils.StartOfTomorrow())
                    {
                        Task.EndAt = 0;
                    }

                    HandlerBoxType_project(Task);

                    RaisePropertyChanged("StartAtString");
                    RaisePropertyChanged("StartAtTime");
                    RaisePropertyChanged(() => EndAtString);

                    RaisePropertyChanged("BoxType");
                }
            }
        }

        public string Note
        {
            get
            {
                return Task.Note;
            }
            set
            {
                if (Task.Note != value)
                {
                    // Over-long notes are cut to 9999 characters, so a 10001-character note is
                    // stored as 9999.
                    if (value.Length > 10000)
                    {
                        value = value.Substring(0, 9999);
                    }
                    Task.Note = value;

                    RaisePropertyChanged(() => Note);
                }
            }
        }

        public string Title
        {
            get
            {
                return Task.Title;
            }
            set
            {
                if (Task.Title != value)
                {
                    // Titles are capped at 255 characters, and the save command is asked to
                    // re-check its can-execute state because it depends on Title.
                    if (value.Length > 255)
                    {
                        value = value.Substring(0, 255);
                    }
                    Task.Title = value;

                    ((RelayCommand)SaveCommand).RaiseCanExecuteChanged();

                    RaisePropertyChanged(() => Title);
                }
            }
        }

        private bool _isStartTimeOpen;
        public bool IsStartTimeOpen
        {
            get
            {
                return _isStartTimeOpen;
            }
            set
            {
                if (_isStartTimeOpen != value)
                {
                    _isStartTimeOpen = value;

                    // Opening the popup seeds the picker from the current start. The
                    // TmpStartAtTime setter may write the same value back to StartAt and raise its
                    // notifications.
                    if (_isStartTimeOpen)
                    {
                        TmpStartAtTime = DateUtils.ConvertToDateTime(Task.StartAt);
                    }

                    RaisePropertyChanged("IsStartTimeOpen");
                }
            }
        }

        private bool _isEndAtTimeOpen;
        public bool IsEndAtTimeOpen
        {
            get
            {
                return _isEndAtTimeOpen;
            }
            set
            {
                if (_isEndAtTimeOpen != value)
                {
                    _isEndAtTimeOpen = value;

                    if (_isEndAtTimeOpen)
                    {
                        // With AllDay true, a missing end becomes the start, or the start of today
                        // when there is no start either.
                        if (Task.EndAt == 0) // 以前是空，然后重新打开
                        {
                            if (AllDay)
                            {
                                if (Task.StartAt == 0)
                                {
                                    Task.EndAt = DateUtils.StartOfTodayMills();
                                }
                                else
                                {
                                    Task.EndAt = Task.StartAt;
                                }
                            }
                            else
                            {
                                if (Task.StartAt == 0)
                                {
                                    // Without a start, the end defaults to two hours from now. A
                                    // current hour of 22 triggers the same next-day adjustment as
                                    // ChangeEndAtByStartAt.
                                    var dt = DateTime.Now.ToLocalTime();
                                    var enddt = dt.AddHours(2);
                                    if (dt.Hour == 22)
                                    {
                                        enddt = enddt.AddHours(-enddt.Hour);
                                        enddt = enddt.AddMinutes(-1);
                                    }
                                    Task.EndAt = DateUtils.TotalMilliseconds(enddt);
                                }
                                else
                                {
                                    ChangeEndAtByStartAt();
                                }
                            }
                        }

                        // The picker is seeded after any default end is filled in, so it never
                        // starts from 0 when it opens.
                        TmpEndAtTime = DateUtils.ConvertToDateTime(Task.EndAt);
                    }

                    // Reads the property just assigned, so this block runs only when the popup is
                    // closing.
                    if (!IsEndAtTimeOpen)
                    {
                        if (BoxType == BoxTypes.Someday || BoxType == BoxTypes.Next)
                        {
                            // 如果原先是Someday箱的，可以变，原先是Next箱的，移动到了Today箱
                            if (TmpEndAtTime < DateUtils.StartOfTomorrow())
                            {
                                // Setting BoxType runs HandlerBoxType_project, which makes the
                                // task active with the start of today. StartAtTime then routes the
                                // same day through SetTaskStartAt.
                                BoxType = BoxTypes.Today;
                                StartAtTime = DateUtils.StartOfToday();
                                RaisePropertyChanged(() => StartAtString);
                                RaisePropertyChanged(() => BoxType);
                            }
                        }
                    }

                    RaisePropertyChanged("EndAtTime");
                    RaisePropertyChanged("EndAtString");
                    RaisePropertyChanged("IsEndAtTimeOpen");
                }
            }
        }

        private bool _isContextOpen;
        public bool IsContextOpen
        {
            get
            {
                return _isContextOpen;
            }
            set
            {
                if (_isContextOpen != value)
                {
                    _isContextOpen = value;

                    RaisePropertyChanged("IsContextOpen");
                }
            }
        }

        public string ContextName
        {
            get
            {
                return Task.ContextName;
            }
            set
            {
                if (Task.ContextName != value)
                {
                    // Context names longer than 30 characters are cut to 29, so a 31-character
                    // name keeps its first 29.
                    if (value.Length > 30)
                    {
                        value = value.Substring(0, 29);
                    }
                    Task.ContextName = value;
                    RaisePropertyChanged("ContextName");
                }
            }
        }
        #endregion // Data

        #region Commands

        #region SaveCommand
        private ICommand _SaveCommand;
        public ICommand SaveCommand
        {
            get
            {
                // Built lazily on first read, so the view and the Title setter share one command
                // instance.
                if (_SaveCommand == null)
                    this.CreateSaveCommand();
                return _SaveCommand;
            }
        }
        #endregion // SaveCommand

        #region PopupStartTimeCommand

        private ICommand _popupStartTimeCommand;
        public ICommand PopupStartTimeCommand
        {
            get
            {
                if (_popupStartTimeCommand == null)
                {
                    // Closes the other popups first through HideAllPopups, then opens the start
                    // picker.
                    _popupStartTimeCommand = new RelayCommand(() =>
                    {
                        HideAllPopups();
                        IsStartTimeOpen = true;
                    });
                }
                return _popupStartTimeCommand;
            }
        }
        #endregion // PopupStartTimeCommand

        #region StartTimeClickBoxCommand
        ICommand _startTimeClickBoxCommand;
        public ICommand StartTimeClickBoxCommand
        {
            get
            {
                if (_startTimeClickBoxCommand == null)
                {
                    CreateStartTimeClickBoxCommad();
                }
                return _startTimeClickBoxCommand;
            }
        }
        #endregion // StartTimeClickBoxCommand

        #region PopupDeadlineCommand
        ICommand _popupDeadlineCommand;
        public ICommand PopupDeadlineCommand
        {
            get
            {
                if (_popupDeadlineCommand == null)
                {
                    CreateDeadlineCommand();
                }
                return _popupDeadlineCommand;
            }
        }
        #endregion // PopupDeadlineCommand

        #region DeadlineRemoveCommand
        private ICommand _deadlineRemoveCommand;
        public ICommand DeadlineRemoveCommand
        {
            get
            {
                if (_deadlineRemoveCommand == null)
                {
                    _deadlineRemoveCommand = new RelayCommand(() =>
                    {
                        // Clearing the end sets EndAt to 0, which makes EndAtString return null.
                        Task.EndAt = 0;
                        RaisePropertyChanged("EndAtString");
                    });
                }
                return _deadlineRemoveCommand;
            }
        }
        #endregion // DeadlineRemoveCommand

        #region ContextClickCommand
        private ICommand _contextClickCommand;
        public ICommand ContextClickCommand
        {
            get
            {
                if (_contextClickCommand == null)
                {
                    _contextClickCommand = new RelayCommand<string>(arg =>
                    {
                        // Goes through the ContextName setter, so the 30-character limit applies
                        // to picked names too.
                        ContextName = arg;
                        IsContextOpen = false;
                    });
                }
                return _contextClickCommand;
            }
        }
        #endregion // ContextClickCommand

        #region ContextRemoveCommand

        ICommand _contextRemoveCommand;
        public ICommand ContextRemoveCommand
        {
            get
            {
                if (_contextRemoveCommand == null)
                {
                    _contextRemoveCommand = new RelayCommand(() =>
                    {
                        // Clears the context with an empty string rather than null, which keeps
                        // the setter's Length check working.
                        ContextName = string.Empty;
                    });
                }
                return _contextRemoveCommand;
            }
        }
        #endregion // ContextRemoveCommand

        #region private CreateSaveCommand

        /// <summary>
        /// A whitespace-only title passes the can-execute check but makes the action return without
        /// saving or alerting.
        /// </summary>
        void CreateSaveCommand()
        {
            _SaveCommand = new RelayCommand(() =>
            {
                if (string.IsNullOrWhiteSpace(Task.Title))
                {
                    return;
                }

                // 不能有相同名字的Project
                AllProjects = Business.Service.GetAllLiveOrCompleteProjects();
                // The trimmed title is compared exactly against each stored title. The task's own
                // record is skipped by UUID, so renaming a saved project to its current name is
                // allowed.
                foreach (Task p in AllProjects)
                {
                    if (p.Title == Task.Title.Trim() && p.UUID != Task.UUID)
                    {
                        // On a duplicate, an alert message is sent through Messenger and the Task
                        // is not sent.
                        Messenger.Default.Send(App.Message("alert_msg_project_same_name_exists"));
                        return;
                    }
                }

                // Every save marks the Task as a project, whatever DataType it had before.
                Task.DataType = "project";

                var allProjects = MainViewModel.PelrovelCache.AllProjects;
                // Only a Task without a UUID gets a position. It is 1000 when the cache holds no
                // projects, otherwise 1000 above the highest; for example, a highest Pos of 3000
                // gives 4000.
                if (string.IsNullOrWhiteSpace(Task.UUID))
                {
                    if (allProjects == null || allProjects.Count == 0)
                    {
                        Task.Pos = 1000;
                    }
                    else
                    {
                        var maxPos = allProjects.Max(p => p.Pos);
                        Task.Pos = maxPos + 1000;
                    }
                }

                // The Task itself is the message, so whichever recipient is registered for Task
                // handles it from here.
                Messenger.Default.Send(Task);
            }, () =>
            {
                // Can be Save if Title is not Empty.
                return !string.IsNullOrEmpty(Title);
            });
        }

        #endregion

        #region private CreateStartTimeClickBoxCommad

        void CreateStartTimeClickBoxCommad()
        {
            _startTimeClickBoxCommand = new RelayCommand<string>(arg =>
            {
                // The argument must name a BoxTypes member exactly, since case is not ignored. The
                // setter runs HandlerBoxType_project before the date adjustments below.
                BoxType = (BoxTypes)Enum.Parse(typeof(BoxTypes), arg, false);

                if (BoxType == BoxTypes.Today)
                {
                    // Today and Tomorrow then get a start through SetTaskStartAt, with now or now
                    // plus one day.
                    SetTaskStartAt(DateTime.Now);
                }

                if (BoxType == BoxTypes.Tomorrow)
                {
                    SetTaskStartAt(DateTime.Now.AddDays(1));
                }

                // These boxes need no date picking, so the start popup is closed. Any other box,
                // such as Scheduled, opens it so a date can be chosen.
                if ((BoxType == BoxTypes.None)
                      || BoxType == BoxTypes.Next
                      || BoxType == BoxTypes.Someday
                      || BoxType == BoxTypes.Waiting
                      || BoxType == BoxTypes.Tomorrow
                      || BoxType == BoxTypes.Today
                      )
                {
                    IsStartTimeOpen = false;
                    return;
                }

                IsStartTimeOpen = true;
            });
        }

        #endregion

        #region private CreateDeadlineCommand

        void CreateDeadlineCommand()
        {
            // Hides every popup, including a running end popup whose close-side logic may move the
            // box, before opening the end picker.
            _popupDeadlineCommand = new RelayCommand(() =>
            {
                HideAllPopups();
                IsEndAtTimeOpen = true;
            });
        }


        #endregion
        #endregion
    }
}
