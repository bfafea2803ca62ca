/*
 * Edits one DataAccess.Task inside a dialog by exposing its fields as bindable properties, pop-up
 * flags, option lists and lazily built relay commands. Create is the entry point: it assigns the
 * task, fills the option lists through InitData, normalizes the box type, decodes the stored
 * repeat rule into the editor fields and re-encodes it. Edits write straight into the shared Task,
 * and setters raise notifications for the derived strings so bound text refreshes. Start changes
 * pass through ReSetStartAt so relative reminders keep their distance before the start.
 * SaveCommand copies tags back, commits reminders by closing an open reminder pop-up, and sends
 * the task and a dialog message through the MVVM Light messenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Pelrovel.im.Utility;
using Pelrovel.DataAccess;
using Pelrovel.DataAccess.Util;
using System.Globalization;
using Pelrovel.DataAccess.Common;
using GalaSoft.MvvmLight.Messaging;
using Pelrovel.im.Messages;
using System.Threading;
using Pelrovel.im.Application.DateHelper;

namespace Pelrovel.im.ViewModel
{
    /// <summary>
    /// Holds the task under edit in _task, and nearly every property reads or writes through Task,
    /// so Task must be assigned before any other member is touched; Create does this first, and
    /// otherwise the getters throw a NullReferenceException.
    /// </summary>
    public class NewTaskViewModel : ViewModelBase
    {
        public const String MONTHLYREPEAT_WEEK_THEFIRST = "the first";

        public const String MONTHLYREPEAT_WEEK_THESECOND = "the second";

        public const String MONTHLYREPEAT_WEEK_THETHIRD = "the third";

        public const String MONTHLYREPEAT_WEEK_THEFOURTH = "the fourth";

        public const String MONTHLYREPEAT_WEEK_THELAST = "the last";

        /// <summary>
        /// The seven weekday keys are looked up through App.Message by ConvertIntWeekdayToString.
        /// Their numbering runs from 0 for Sunday to 6 for Saturday, matching the (int)DayOfWeek
        /// values used elsewhere in the class.
        /// </summary>
        public const String MONTHLYREPEAT_WEEK_MON = "Mon";

        public const String MONTHLYREPEAT_WEEK_TUE = "Tue";

        public const String MONTHLYREPEAT_WEEK_WED = "Wed";

        public const String MONTHLYREPEAT_WEEK_THU = "Thu";

        public const String MONTHLYREPEAT_WEEK_FRI = "Fri";

        public const String MONTHLYREPEAT_WEEK_SAT = "Sat";

        public const String MONTHLYREPEAT_WEEK_SUN = "Sun";

        /// <summary>
        /// These are the literal values stored in Task.RepeatMode. Create compares a stored mode
        /// against them to rebuild the repeat editor, and RepeatOkCommand and the Handler methods
        /// write the same literals back, so the spellings must stay in step.
        /// </summary>
        public const String DAILY = "daily";
        public const String WEEKLY = "weekly";
        public const String MONTHLY = "monthly";
        public const String YEARLY = "yearly";

        /// <summary>
        /// Chooses which dialog message SaveCommand sends after the task: "goto" when true, "save"
        /// otherwise.
        /// </summary>
        public bool IsInboxProcess { get { return _isInboxProcess; } set { _isInboxProcess = value; } }

        /// <summary>
        /// Create sets this to false and SpreadCommand sets it to true; the setter notifies only on
        /// a real change.
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set { if (_isOpen != value) { _isOpen = value; RaisePropertyChanged("IsOpen"); } }
        }

        /// <summary>
        /// Backing task for nearly every other property. The setter compares with Equals and
        /// notifies only on a change; while no task is held yet, any value, null included, is
        /// stored.
        /// </summary>
        public DataAccess.Task Task
        {
            get { return _task; }
            set { if (_task == null || !_task.Equals(value)) { _task = value; RaisePropertyChanged("Task"); } }
        }

        /// <summary>
        /// Start as a DateTime, converted from Task.StartAt on every read. The setter treats the
        /// incoming value as a picked date and lets SetTaskStartAt merge it with the cached time of
        /// day and fix the end and the box. It then writes the result back into TmpStartAtTime so
        /// the cache matches. Exceptions are only logged, so a failed conversion leaves whatever
        /// SetTaskStartAt had already written.
        /// </summary>
        public DateTime StartAtTime
        {
            get
            {
                return DateUtils.ConvertToDateTime(Task.StartAt);
            }
            set
            {
                try
                {
                    SetTaskStartAt(value);
                    // Feeding the stored start back through TmpStartAtTime calls ReSetStartAt with
                    // the value already stored. This leaves relative reminders where they are,
                    // because newStart - (start - time) equals time when newStart equals start.
                    TmpStartAtTime = StartAtTime;
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Deadline as a DateTime read from Task.EndAt. The setter delegates to SetTaskEndAt, which
        /// merges the cached end time of day and may move the start, and it logs failures instead
        /// of rethrowing them.
        /// </summary>
        public DateTime EndAtTime
        {
            get
            {
                return DateUtils.ConvertToDateTime(Task.EndAt);
            }
            set
            {
                try
                {
                    SetTaskEndAt(value);
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }

            }
        }

        /// <summary>
        /// Display text for the deadline. A zero EndAt means no deadline and yields null, so the
        /// bound text stays empty. If the conversion throws, the failure is logged and
        /// default(DateTime) is formatted instead; all-day tasks get a date-only string through
        /// DateTimeToString.
        /// </summary>
        public String EndAtString
        {
            get
            {
                if (Task.EndAt == 0)
                {
                    return null;
                }
                else
                {
                    DateTime start = default(DateTime);
                    try
                    {
                        start = DateUtils.ConvertToDateTime(Task.EndAt);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }
                    return DateTimeToString(start);
                }
            }
        }

        /// <summary>
        /// Display text for the start, null when StartAt is zero. Each read that reaches the
        /// formatting branch also raises notifications for StartDate, ReminderString and
        /// TmpStartAtTime, so anything that refreshes this string refreshes those dependents as
        /// well.
        /// </summary>
        public String StartAtString
        {
            get
            {
                if (Task.StartAt == 0)
                {
                    return null;
                }
                else
                {

                    DateTime start = default(DateTime);

                    try
                    {
                        start = DateUtils.ConvertToDateTime(Task.StartAt);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }

                    RaisePropertyChanged(() => StartDate);

                    RaisePropertyChanged(() => ReminderString);

                    RaisePropertyChanged(() => TmpStartAtTime);

                    return DateTimeToString(start);
                }
            }
        }

        /// <summary>
        /// Formats the date alone for all-day tasks and the date with the time otherwise.
        /// StartAtString and EndAtString both use it, so toggling AllDay has to re-raise both
        /// strings.
        /// </summary>
        private String DateTimeToString(DateTime dt)
        {
            if (Task.AllDay)
            {
                return DateTimeFormater.ToDateString(dt);
            }
            else
            {
                return DateTimeFormater.ToDateTimeString(dt);
            }
        }

        /// <summary>
        /// All-day flag. On a change, the setter converts the existing start and end: leaving
        /// all-day gives them a clock time derived from the current hour, and entering all-day cuts
        /// them back to the start of their day. Zero values stay zero, meaning unset. Afterwards
        /// every dependent time and string property is notified so pickers and labels show the
        /// converted values.
        /// </summary>
        public bool AllDay
        {
            get
            {
                return Task.AllDay;
            }
            set
            {
                if (Task.AllDay != value)
                {
                    Task.AllDay = value;

                    if (Task.AllDay == false)
                    {
                        var now = DateTime.Now.ToLocalTime();
                        try
                        {
                            if (Task.StartAt != 0)
                            {
                                DateTime _tmpStartAt = DateUtils.ConvertToDateTime(Task.StartAt);
                                DateTime _StartAt = default(DateTime);
                                // The all-day branch keeps the start at the start of its day, so
                                // adding hours sets the clock time. Example: at 14:20, a start of
                                // 5 June 00:00 becomes 5 June 15:00. At 23:xx it becomes 00:00
                                // plus 23 hours and 59 minutes, 23:59, so it stays on the same day
                                // instead of rolling over.
                                if (now.Hour == 23)
                                {
                                    _StartAt = _tmpStartAt.AddHours(now.Hour);
                                    _StartAt = _StartAt.AddMinutes(59D);
                                }
                                else
                                {
                                    _StartAt = _tmpStartAt.AddHours(now.Hour + 1);
                                }
                                // Goes through ReSetStartAt rather than writing StartAt directly,
                                // so relative reminders keep their offset before the new start.
                                ReSetStartAt(DateUtils.TotalMilliseconds(_StartAt), Task);
                            }
                            if (Task.EndAt != 0)
                            {
                                DateTime _tmpEndAt = DateUtils.ConvertToDateTime(Task.EndAt);
                                // The end gets now.Hour + 2 hours. From hour 22 on this crosses
                                // midnight, so the result's hours and one more minute are
                                // subtracted. At 22:xx, 5 June 00:00 + 24h = 6 June 00:00, which
                                // becomes 5 June 23:59; at 23:xx, 6 June 01:00 becomes 6 June
                                // 00:00 and then 5 June 23:59.
                                DateTime _EndAt = _tmpEndAt.AddHours(now.Hour + 2);
                                if (now.Hour >= 22)
                                {
                                    _EndAt = _EndAt.AddHours(-_EndAt.Hour);
                                    _EndAt = _EndAt.AddMinutes(-1);
                                }
                                Task.EndAt = DateUtils.TotalMilliseconds(_EndAt);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error(ex.Message);
                        }


                    }
                    else
                    {
                        if (Task.StartAt != 0)
                        {
                            // Entering all-day truncates the start to its day through StartOfDate,
                            // again via ReSetStartAt so relative reminders move with it. The end
                            // is truncated with a direct write, because ReSetStartAt only uses the
                            // start.
                            ReSetStartAt(DateUtils.TotalMilliseconds(DateUtils.StartOfDate(DateUtils.ConvertToDateTime(Task.StartAt))), Task);
                        }
                        if (Task.EndAt != 0)
                        {
                            Task.EndAt = DateUtils.TotalMilliseconds(DateUtils.StartOfDate(DateUtils.ConvertToDateTime(Task.EndAt)));
                        }
                    }
                    try
                    {
                        // The notifications for the DateTime properties are wrapped so that any
                        // exception is logged instead of escaping the setter; the string
                        // notifications that follow are unguarded.
                        RaisePropertyChanged(() => this.EndAtTime);
                        RaisePropertyChanged(() => this.StartAtTime);
                        RaisePropertyChanged(() => this.TmpStartAtTime);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }
                    RaisePropertyChanged(() => this.EndAtString);
                    RaisePropertyChanged(() => this.StartAtString);
                    RaisePropertyChanged(() => this.EndAtString);

                    RaisePropertyChanged(() => AllDay);
                }
            }
        }

        /// <summary>
        /// Box the task is filed in; the getter shows Goal as Next. The setter writes Task.BoxType
        /// and lets HandleBoxType set Attribute and a default or cleared start to match. It then
        /// notifies StartAtString, because that start may have changed.
        /// </summary>
        public BoxTypes BoxType
        {
            get
            {
                if (Task.BoxType == BoxTypes.Goal)
                {
                    return BoxTypes.Next;//新建是没有里程碑的类型
                }
                return Task.BoxType;
            }
            set
            {
                if (Task.BoxType != value)
                {
                    Task.BoxType = value;
                    HandleBoxType(Task);

                    RaisePropertyChanged(() => this.StartAtString);
                    RaisePropertyChanged(() => this.BoxType);
                }
            }
        }


        /// <summary>
        /// Maps a box type to the stored Attribute and adjusts StartAt. Inbox, Someday and Next
        /// clear the start through ReSetStartAt, which also drops relative reminders. Today,
        /// Tomorrow and Scheduled keep an existing start and only fill an empty one with the start
        /// of today, tomorrow or the day after. Box types without a branch leave the task
        /// untouched. The method is static so it can be applied to any task, as Create does.
        /// </summary>
        public static void HandleBoxType(Task item)
        {
            if (BoxTypes.Inbox.Equals(item.BoxType))
            {
                item.Attribute = Attributes.inbox.ToString(); //收集箱
                ReSetStartAt(0, item);
            }
            else if (BoxTypes.Today.Equals(item.BoxType))
            {
                item.Attribute = Attributes.plan.ToString(); //设置了开始时间
                if (item.StartAt == 0)
                {
                    ReSetStartAt(DateUtils.StartOfTodayMills(), item);
                }
            }
            else if (BoxTypes.Tomorrow.Equals(item.BoxType))
            {
                item.Attribute = Attributes.plan.ToString(); //设置了开始时间
                if (item.StartAt == 0)
                {
                    ReSetStartAt(DateUtils.StartOfTomorrowMills(), item);
                }
            }
            else if (BoxTypes.Scheduled.Equals(item.BoxType))
            {
                item.Attribute = Attributes.plan.ToString(); //设置了开始时间
                if (item.StartAt == 0)
                {
                    ReSetStartAt(DateUtils.StartOfDayAfterTomorrowMills(), item);
                }
            }
            else if (BoxTypes.Someday.Equals(item.BoxType))
            {
                item.Attribute = Attributes.noplan.ToString();
                ReSetStartAt(0, item);
            }
            else if (BoxTypes.Next.Equals(item.BoxType))
            {
                item.Attribute = Attributes.next.ToString();
                ReSetStartAt(0, item);
            }
            else if (BoxTypes.Waiting.Equals(item.BoxType))
            {
                item.Attribute = Attributes.waiting.ToString();
                // Waiting without assignees is treated like an undated box and loses its start.
                // With assignees, the start is kept and AssignmentAttribute records whether the
                // task has no start (inbox) or has one (plan).
                if (item.AssignmentCount == 0)
                {
                    ReSetStartAt(0, item);
                }
                else
                {
                    if (item.StartAt == 0)
                    {
                        item.AssignmentAttribute = Attributes.inbox.ToString();
                    }
                    else
                    {
                        item.AssignmentAttribute = Attributes.plan.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of HandleBoxType: derives BoxType from Attribute and, for planned tasks, from
        /// where StartAt falls against the day boundaries. Example: a planned start at 10:00
        /// tomorrow gives Tomorrow, while one yesterday or three days ahead gives Scheduled. An
        /// Attribute without a branch leaves BoxType unchanged.
        /// </summary>
        public static void UnHandleBoxType(Task item)
        {
            if (item.Attribute == Attributes.inbox.ToString())
            {
                item.BoxType = BoxTypes.Inbox; //收集箱
            }
            else if (item.Attribute == Attributes.plan.ToString() && item.StartAt >= DateUtils.StartOfTodayMills() && item.StartAt < DateUtils.StartOfTomorrowMills())
            {
                item.BoxType = BoxTypes.Today;
            }
            else if (item.Attribute == Attributes.plan.ToString() && item.StartAt >= DateUtils.StartOfTomorrowMills() && item.StartAt < DateUtils.StartOfDayAfterTomorrowMills())
            {
                item.BoxType = BoxTypes.Tomorrow;
            }
            else if (item.Attribute == Attributes.plan.ToString() && (item.StartAt < DateUtils.StartOfTodayMills() || item.StartAt >= DateUtils.StartOfDayAfterTomorrowMills()))
            {
                item.BoxType = BoxTypes.Scheduled;
            }
            else if (item.Attribute == Attributes.noplan.ToString())
            {
                item.BoxType = BoxTypes.Someday;
            }
            else if (item.Attribute == Attributes.next.ToString())
            {
                item.BoxType = BoxTypes.Next;
            }
            else if (item.Attribute == Attributes.waiting.ToString())
            {
                item.BoxType = BoxTypes.Waiting;
            }
        }

        /// <summary>
        /// Note text, never null to the view. Whitespace-only input is stored as empty, long input
        /// is shortened before it is stored, and a notification is raised on every set even when
        /// nothing changed.
        /// </summary>
        public String Note
        {
            get
            {
                return Task.Note == null ? string.Empty : Task.Note;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    Task.Note = string.Empty;
                }
                else if (Task.Note != value)
                {
                    if (value.Length > 10000)
                    {
                        value = value.Substring(0, 9999);
                    }

                    Task.Note = value;
                }

                RaisePropertyChanged(() => Note);
            }
        }

        /// <summary>
        /// Title, capped at 255 characters. SaveCommand's CanExecute tests Title, so the setter
        /// raises CanExecuteChanged on it after each real change.
        /// </summary>
        public String Title
        {
            get
            {
                return Task.Title;
            }
            set
            {
                if (Task.Title != value)
                {

                    if (value.Length > 255)
                    {
                        value = value.Substring(0, 255);
                    }
                    Task.Title = value;

                    //强制刷新Command状态，解决CommandParameter为空时，CanExecute状态不刷新问题
                    (this.SaveCommand as RelayCommand).RaiseCanExecuteChanged();
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        /// <summary>
        /// Project of the task, capped at 255 characters. A non-blank project moves an Inbox task
        /// to Next, removes the Inbox choice from BoxItems and clears any goal. A blank one
        /// rebuilds the full box list with Inbox selected and stores an empty string instead of
        /// null.
        /// </summary>
        public String ProjectName
        {
            get
            {
                return Task.ProjectName;
            }
            set
            {
                if (Task.ProjectName != value)
                {
                    if (value.Length > 255)
                    {
                        value = value.Substring(0, 255);
                    }

                    Task.ProjectName = value;

                    if (!string.IsNullOrWhiteSpace(Task.ProjectName))
                    {

                        if (Task.BoxType == BoxTypes.Inbox)
                        {
                            Task.BoxType = BoxTypes.Next;

                            RaisePropertyChanged("StartAtString");
                            RaisePropertyChanged("BoxType");
                        }
                        // Every code path that adds Inbox to BoxItems puts it at index 0, so
                        // removing index 0 removes Inbox. The entry that moves up, Today in the
                        // default order, becomes selected.
                        if (BoxItems.Any(p => p.BoxType == BoxTypes.Inbox))
                        {
                            BoxItems.RemoveAt(0);
                            BoxItems[0].IsSelected = true;

                        }

                        Task.GoalId = String.Empty;
                        Task.GoalName = String.Empty;
                    }
                    else
                    {
                        // Recreates the whole list rather than inserting Inbox back, which
                        // restores the default order with Inbox selected; this order has to match
                        // InitBoxItems.
                        BoxItems.Clear();
                        BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Inbox, IsSelected = true });
                        BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Today });
                        BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Next });
                        BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Tomorrow });
                        BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Scheduled });
                        BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Someday });
                        BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Waiting });

                        Task.ProjectName = String.Empty;
                    }


                    RaisePropertyChanged("ProjectName");
                }
            }
        }

        /// <summary>
        /// Context name; over-long input is shortened and blank input is stored as empty. Assigning
        /// a contact also clears the context through this setter, in AddContactToTask.
        /// </summary>
        public String ContextName
        {
            get
            {
                return Task.ContextName;
            }
            set
            {
                if (Task.ContextName != value)
                {
                    if (value.Length > 30)
                    {
                        value = value.Substring(0, 29);
                    }

                    if (string.IsNullOrWhiteSpace(value))
                    {
                        Task.ContextName = string.Empty;
                    }
                    else
                    {
                        Task.ContextName = value;
                    }
                    RaisePropertyChanged("ContextName");
                }
            }
        }

        /// <summary>
        /// Task.Priority is an index into Prioritys, whose order None, Low, Medium, High is fixed
        /// by InitPrioritys. Setting High clears every IsSelected, selects entry 3 and stores 3. A
        /// Task.Priority outside 0 to 3 makes the getter throw.
        /// </summary>
        public PriorityEnum PriorityString
        {
            get
            {
                return Prioritys[this.Task.Priority].Priority;

            }
            set
            {
                if (Prioritys[this.Task.Priority].Priority != value)
                {
                    foreach (var item in Prioritys)
                    {
                        item.IsSelected = false;
                    }

                    for (int i = 0; i < Prioritys.Count; i++)
                    {
                        if (Prioritys[i].Priority.Equals(value))
                        {
                            Prioritys[i].IsSelected = true;
                            Task.Priority = i;
                        }
                    }
                    RaisePropertyChanged("PriorityString");


                }
            }
        }

        public String PreviewTag
        {
            get { return this._previewTag; }
            set
            {
                if (this._previewTag != value)
                {
                    this._previewTag = value;
                    RaisePropertyChanged("PreviewTag");

                }
            }
        }

        public int ReminderCount
        {
            get
            {
                return Task.ReminderCount;
            }
            set
            {
                Task.ReminderCount = value;
            }
        }

        /// <summary>
        /// Reminder time being edited. Each change is mirrored as milliseconds into
        /// _settingReminder.Time and refreshes ReminderString.
        /// </summary>
        public DateTime ReimnderSettingTime
        {
            get { return _reimnderSettingTime; }
            set
            {
                if (_reimnderSettingTime != value)
                {
                    _reimnderSettingTime = value;

                    _settingReminder.Time = DateUtils.TotalMilliseconds(value);

                    RaisePropertyChanged(() => ReimnderSettingTime);
                    RaisePropertyChanged(() => ReminderString);
                }
            }
        }

        /// <summary>
        /// Readable repeat rule, built by RepeatOkCommand from localized formats and reset to null
        /// by ClearTaskRepeat.
        /// </summary>
        public String RepeatString
        {
            get { return _repeatString; }
            set
            {
                if (_repeatString != value)
                {
                    _repeatString = value;
                    RaisePropertyChanged(() => RepeatString);
                }
            }
        }


        #region few
        /// <summary>
        /// Date-only text of the start, whatever AllDay says. Unlike StartAtString it does not test
        /// for zero, so an unset start is formatted from whatever ConvertToDateTime returns for 0.
        /// </summary>
        public String StartDate
        {
            get
            {

                DateTime start = default(DateTime);
                try
                {
                    start = DateUtils.ConvertToDateTime(Task.StartAt);
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                }
                return DateTimeFormater.ToDateString(start);

            }
        }
        #endregion


        #region static lists
        /// <summary>
        /// SelectedTags holds the chosen tags with their display widths. BoxItems, Projects,
        /// Contexts, Prioritys and Tags hold each pop-up's choices and are rebuilt by the Init
        /// methods.
        /// </summary>
        public ObservableCollection<TagShowModel> SelectedTags { get; set; }
        public ObservableCollection<String> ReminderWays { get; set; }
        public ObservableCollection<String> ReminderTimes { get; set; }

        public ObservableCollection<BoxTypeOption> BoxItems { get; set; }
        public ObservableCollection<ProjectContextTagOption> Projects { get; set; }
        public ObservableCollection<ProjectContextTagOption> Contexts { get; set; }
        public ObservableCollection<PriorityOption> Prioritys { get; set; }
        public ObservableCollection<ProjectContextTagOption> Tags { get; set; }
        #endregion

        #region init lists
        /// <summary>
        /// Default box choices, with Inbox first and selected. ProjectName and the start-time
        /// pop-up rely on Inbox being at index 0.
        /// </summary>
        private void InitBoxItems()
        {
            BoxItems = new ObservableCollection<BoxTypeOption>();
            BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Inbox, IsSelected = true });
            BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Today });
            BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Next });
            BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Tomorrow });
            BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Scheduled });
            BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Someday });
            BoxItems.Add(new BoxTypeOption() { BoxType = BoxTypes.Waiting });
        }

        /// <summary>
        /// Builds the context choices from the business service, keeping only their names, and
        /// preselects the first.
        /// </summary>
        private void InitContexts()
        {
            var contexts = Pelrovel.Business.Service.GetContexts().Select(p => new ProjectContextTagOption()
            {
                Name = p.Name
            });

            Contexts = new ObservableCollection<ProjectContextTagOption>(contexts);

            if (contexts.Count() > 0)
            {
                Contexts[0].IsSelected = true;
            }
        }

        /// <summary>
        /// Sorts the projects with ProjectListForEditDialogComparer before their titles become
        /// options, then preselects the first.
        /// </summary>
        private void InitProjects()
        {
            var projects = Pelrovel.Business.Service.GetProjects();
            projects.Sort(ProjectListForEditDialogComparer.GetInstance());
            var items = projects.Select(p => new ProjectContextTagOption()
            {
                Name = p.Title
            });

            Projects = new ObservableCollection<ProjectContextTagOption>(items);

            if (Projects.Count() > 0)
            {
                Projects[0].IsSelected = true;
            }
        }

        /// <summary>
        /// The list position is the value stored in Task.Priority, so this order must not change.
        /// </summary>
        private void InitPrioritys()
        {
            Prioritys = new ObservableCollection<PriorityOption>();
            Prioritys.Add(new PriorityOption() { Priority = PriorityEnum.None, IsSelected = true });
            Prioritys.Add(new PriorityOption() { Priority = PriorityEnum.Low });
            Prioritys.Add(new PriorityOption() { Priority = PriorityEnum.Medium });
            Prioritys.Add(new PriorityOption() { Priority = PriorityEnum.High });
        }

        /// <summary>
        /// Rebuilds SelectedTags from the task's stored tag list, splitting a total width of 510
        /// evenly, and then loads every known tag as a choice. Stored tags are only used when
        /// TagCount is positive and TagList is present. Example: three tags get 170 each; four get
        /// 127, because integer division drops the remainder.
        /// </summary>
        private void InitTags()
        {
            SelectedTags = new ObservableCollection<TagShowModel>();
            if (Task.TagCount > 0 && Task.TagList != null)
            {
                var tagCount = Task.TagList.Count;

                foreach (var t in Task.TagList)
                {
                    SelectedTags.Add(new TagShowModel()
                        {
                            TagWidth = 510 / tagCount,
                            TagName = t
                        });
                }
            }

            var tagOptions = new List<ProjectContextTagOption>();

            var items = Pelrovel.Business.Service.GetTags();

            foreach (var item in items)
            {
                tagOptions.Add(new ProjectContextTagOption() { Name = item.Name });
            }

            Tags = new ObservableCollection<ProjectContextTagOption>(tagOptions);

            if (Tags.Count() > 0)
            {
                Tags[0].IsSelected = true;
            }

        }

        /// <summary>
        /// Each step reads Task or service data, so Task must be assigned first, as Create does.
        /// InitRepeat leaves the repeat editor at its defaults, and Create overwrites them from the
        /// stored rule afterwards.
        /// </summary>
        private void InitData()
        {
            InitBoxItems();
            InitContexts();
            InitProjects();
            InitPrioritys();
            InitTags();
            InitReminder();
            InitContacts();
            InitRepeat();
        }

        #endregion

        /// <summary>
        /// Factory for the dialog. It assigns the task, builds the option lists, maps Completed,
        /// Context, Project, Filter and Trash to Inbox, and reapplies HandleBoxType. It then
        /// decodes the stored repeat rule into the editor fields and runs RepeatOkCommand so Task
        /// and RepeatString are re-encoded from them. Finally it lists the existing assignees whose
        /// email matches a passed contact.
        /// </summary>
        public static NewTaskViewModel Create(DataAccess.Task task)
        {
            NewTaskViewModel newvm = new NewTaskViewModel() { Task = task };
            newvm.InitData();

            var boxType = newvm.BoxType;
            if (boxType.Equals(BoxTypes.Completed) || boxType.Equals(BoxTypes.Context) || boxType.Equals(BoxTypes.Project) || boxType.Equals(BoxTypes.Filter) || boxType.Equals(BoxTypes.Trash))
            {
                boxType = BoxTypes.Inbox;
            }
            else if (boxType.Equals(BoxTypes.Goal))
            {
                boxType = BoxTypes.Next;
            }
            newvm.Task.BoxType = boxType;
            NewTaskViewModel.HandleBoxType(newvm.Task);

            newvm.IsOpen = false;

            // InitContacts already created this collection; replacing it leaves SelectedContacts
            // empty in a newly opened dialog.
            newvm.SelectedContacts = new ObservableCollection<Contact>();

            if (!string.IsNullOrWhiteSpace(task.RepeatMode))
            {
                if (task.RepeatMode == DAILY)
                {
                    newvm.SelectedRepeatMode = RepeatMode.Daily;
                    newvm.RepeatCycle = task.RepeatCycle;
                }
                else if (task.RepeatMode == WEEKLY)
                {
                    // Exactly "1,2,3,4,5" with a cycle of at most one is shown as Weekday mode,
                    // and the weekday collection is replaced outright with Monday to Friday
                    // selected.
                    if (task.RepeatDay == "1,2,3,4,5" && task.RepeatCycle <= 1)
                    {
                        newvm.SelectedRepeatMode = RepeatMode.Weekday;
                        newvm.RepeatCycle = 1;
                        newvm.RepeatWeekdays = new ObservableCollection<RepeatWeekDay>() 
                            {
                                new RepeatWeekDay { Day = 0, IsSelected = false },
                                new RepeatWeekDay { Day = 1, IsSelected = true },
                                new RepeatWeekDay { Day = 2, IsSelected = true },
                                new RepeatWeekDay { Day = 3, IsSelected = true },
                                new RepeatWeekDay { Day = 4, IsSelected = true },
                                new RepeatWeekDay { Day = 5, IsSelected = true },
                                new RepeatWeekDay { Day = 6, IsSelected = false }
                            };
                    }
                    else if (task.RepeatDay != null)
                    {
                        // Stored days are comma-separated DayOfWeek numbers. Example: "1,3"
                        // selects Monday and Wednesday. Entries that fail to parse, or that have
                        // no matching day, are skipped.
                        string[] days = task.RepeatDay.Split(',');
                        foreach (var d in days)
                        {
                            int day = 0;
                            if (int.TryParse(d, out day))
                            {
                                var w = newvm.RepeatWeekdays.FirstOrDefault(p => p.Day == day);
                                if (w != null)
                                {
                                    w.IsSelected = true;
                                }
                            }
                        }
                        // Setting SelectedRepeatMode resets RepeatCycle to 1 and clears
                        // RepeatDeadline, so the cycle is copied after it and the deadline only
                        // after the whole branch. The days are selected first, so the setter's
                        // fallback of selecting today does not fire.
                        newvm.SelectedRepeatMode = RepeatMode.Weekly;
                        newvm.RepeatCycle = task.RepeatCycle;
                    }
                }
                else if (task.RepeatMode == MONTHLY)
                {
                    newvm.SelectedRepeatMode = RepeatMode.Monthly;
                    newvm.RepeatCycle = task.RepeatCycle;
                    if (!string.IsNullOrWhiteSpace(task.RepeatDate))
                    {
                        newvm.IsMonthlyRepeatOnDays = true;

                        int day = 1;
                        if (int.TryParse(task.RepeatDate, out day))
                        {
                            // Days near the end of the month are stored as negatives counted from
                            // 32, and this undoes that encoding from RepeatOkCommand. Example:
                            // "-2" gives 32 + -2 = 30 and "-1" gives 31, while a positive value
                            // such as "15" is used as it is.
                            newvm.MonthlyRepeatDay = day > 0 ? day : 32 + day;
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(task.RepeatDay) && !string.IsNullOrWhiteSpace(task.RepeatWeek))
                    {
                        newvm.IsMonthlyRepeatOnWeek = true;

                        int week = 1;
                        // int.TryParse writes 0 into its out variable when parsing fails, so an
                        // unparsable value yields 0 rather than the initial 1. A RepeatWeek of -1
                        // stands for the last week, as ConvertMonthlyString1 shows.
                        int.TryParse(task.RepeatWeek, out week); //the week
                        newvm.MonthlyRepeatWeek1 = week;

                        int day = 1;
                        int.TryParse(task.RepeatDay, out day); //the day in week
                        newvm.MonthlyRepeatWeek2 = day;
                    }
                }
                else if (task.RepeatMode == YEARLY)
                {
                    newvm.RepeatCycle = task.RepeatCycle;
                    newvm.SelectedRepeatMode = RepeatMode.Yearly;
                }

                // Copied after the mode branches, because those branches may have cleared
                // RepeatDeadline through the SelectedRepeatMode setter.
                if (task.RepeatEndsOn != 0)
                {
                    newvm.RepeatDeadline = task.RepeatEndsOn;
                }

                // Re-encodes the decoded editor state into Task and builds RepeatString. Like a
                // confirmation by the user, it also strips absolute reminders.
                newvm.RepeatOkCommand.Execute(null);
            }

            // Existing assignees are matched by ContactEmail against the passed contacts;
            // assignees without a match are not shown.
            var passedContacts = Pelrovel.Business.Service.GetAllPassedContacts();
            if (task.AssignmentCount != 0 && task.AssignmentItems != null)
            {
                foreach (var item in task.AssignmentItems)
                {
                    var selected = passedContacts.FirstOrDefault(p => p.Email == item.ContactEmail);
                    if (selected != null)
                    {
                        newvm.ExcitingContacts.Add(selected);
                    }
                }
            }

            return newvm;
        }

        /// <summary>
        /// Start as seen by the time picker. _tmpStartAtTime caches the last picked value and
        /// supplies the hour and minute that SetTaskStartAt merges into a picked date. A change
        /// moves the start through ReSetStartAt and pushes the end forward when the start passes
        /// it.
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

                    // A Today task without a start first gets the current time, so the offsets
                    // that ReSetStartAt keeps are measured from now instead of from zero.
                    if (Task.BoxType == BoxTypes.Today && Task.StartAt == 0)
                    {
                        Task.StartAt = DateUtils.Now();
                    }

                    ReSetStartAt(DateUtils.TotalMilliseconds(_tmpStartAtTime), Task);

                    // An existing deadline earlier than the new start is replaced by
                    // ChangeEndAtByStartAt, which puts it one hour after the start.
                    if (Task.EndAt != 0 && Task.StartAt > Task.EndAt)
                    {
                        ChangeEndAtByStartAt();
                    }
                    try
                    {
                        RaisePropertyChanged(() => StartAtTime);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }
                    RaisePropertyChanged(() => StartAtString);
                    RaisePropertyChanged(() => TmpStartAtTime);
                }
            }
        }

        /// <summary>
        /// Deadline as seen by the time picker. A value before the start is replaced by the start
        /// plus one hour. The result is written to EndAt and cached in _tmpEndAtTime for
        /// SetTaskEndAt.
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
                    // Example: with a start of 10:00, a picked end of 09:00 becomes 11:00.
                    if (DateUtils.TotalMilliseconds(_tmpEndAtTime) < Task.StartAt)
                    {
                        DateTime dt = DateUtils.ConvertToDateTime(Task.StartAt);
                        _tmpEndAtTime = dt.AddHours(1);
                    }
                    Task.EndAt = DateUtils.TotalMilliseconds(_tmpEndAtTime);

                    try
                    {
                        RaisePropertyChanged(() => EndAtTime);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }
                    RaisePropertyChanged(() => EndAtString);
                    try
                    {
                        RaisePropertyChanged(() => TmpEndAtTime);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a date picked for the start. All-day tasks keep only the date and pull a
        /// deadline that now lies before the start up to the start. Timed tasks merge the cached
        /// hour and minute and use ChangeEndAtByStartAt instead. The new start then chooses the
        /// box: Today when it falls today, Scheduled when it is tomorrow or later. The start pop-up
        /// closes for all-day tasks.
        /// </summary>
        private void SetTaskStartAt(DateTime datetime)
        {
            if (AllDay)
            {
                ReSetStartAt(DateUtils.TotalMilliseconds(DateUtils.GetYMD(datetime)), Task);

                if (Task.EndAt != 0 && Task.StartAt > Task.EndAt)
                {
                    Task.EndAt = Task.StartAt;
                }
            }
            else
            {
                // AddHours and AddMinutes add to the picked value, so that value is expected to be
                // at midnight. Example: 5 June 00:00 with a cached 14:30 gives 5 June 14:30.
                datetime = datetime.AddHours(_tmpStartAtTime.Hour);
                datetime = datetime.AddMinutes(_tmpStartAtTime.Minute);
                ReSetStartAt(DateUtils.TotalMilliseconds(datetime), Task);

                if (Task.EndAt != 0 && Task.StartAt > Task.EndAt)
                {
                    ChangeEndAtByStartAt();
                }
            }

            // Assigning BoxType runs HandleBoxType, which keeps the non-zero start just set. A
            // start before today leaves the box as it was.
            if (Task.StartAt < DateUtils.StartOfTomorrowMills() && Task.StartAt >= DateUtils.StartOfTodayMills())
            {
                BoxType = BoxTypes.Today;
            }
            else if (Task.StartAt > 0 && Task.StartAt >= DateUtils.StartOfTomorrowMills())
            {
                BoxType = BoxTypes.Scheduled;
            }

            RaisePropertyChanged(() => StartAtString);
            try
            {
                RaisePropertyChanged(() => StartAtTime);
                RaisePropertyChanged(() => EndAtTime);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
            RaisePropertyChanged(() => EndAtString);

            if (IsStartTimeOpen && AllDay)
            {
                IsStartTimeOpen = false;
            }

        }

        /// <summary>
        /// Applies a date picked for the deadline. All-day tasks keep only the date, while timed
        /// tasks merge the cached end time and fall back to start plus one hour when they would end
        /// before the start. If the end still lies before the start, or is already past while no
        /// start exists, a start is derived from the end and the task moves to Today.
        /// </summary>
        private void SetTaskEndAt(DateTime dt)
        {
            if (AllDay)
            {
                Task.EndAt = DateUtils.TotalMilliseconds(DateUtils.GetYMD(dt));
            }
            else
            {
                dt = dt.AddHours(_tmpEndAtTime.Hour);
                dt = dt.AddMinutes(_tmpEndAtTime.Minute);
                // Example: a start of 10:00 with 5 June and a cached 09:00 gives 09:00, which is
                // less than 10:00, so the end becomes 11:00.
                if (DateUtils.TotalMilliseconds(dt) < Task.StartAt)
                {
                    DateTime dt2 = DateUtils.ConvertToDateTime(Task.StartAt);
                    dt = dt2.AddHours(1);
                }
                Task.EndAt = DateUtils.TotalMilliseconds(dt);
            }

            // && binds tighter than ||, so the test reads: end before start, or (end already past
            // and no start). The derived start is the end itself for all-day tasks and one hour
            // earlier otherwise, and it is written directly to StartAt.
            if (Task.EndAt < Task.StartAt || DateUtils.TotalMilliseconds(EndAtTime) < DateUtils.Now() && Task.StartAt == 0)
            {
                if (Task.AllDay)
                {
                    Task.StartAt = DateUtils.TotalMilliseconds(EndAtTime);
                }
                else
                {
                    Task.StartAt = DateUtils.TotalMilliseconds(EndAtTime.AddHours(-1));
                }
                BoxType = BoxTypes.Today;
                RaisePropertyChanged(() => StartAtString);
            }

            RaisePropertyChanged(() => EndAtString);

            try
            {
                RaisePropertyChanged(() => StartAtTime);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

            if (IsEndAtTimeOpen && AllDay)
            {
                IsEndAtTimeOpen = false;
            }
        }

        /// <summary>
        /// True when the task was forwarded, was assigned to someone, or carries a sender name or
        /// sender email.
        /// </summary>
        public bool DisableEditByForwardOrAssign
        {
            get
            {
                return Task.HasForwardBy || Task.HasAssignTo || !string.IsNullOrWhiteSpace(Task.Sender) || !string.IsNullOrWhiteSpace(Task.SenderEmail);
            }
        }

        /// <summary>
        /// A non-zero CompletedAt marks the task as completed.
        /// </summary>
        public bool DisableEditbyCompleted
        {
            get
            {
                return Task.CompletedAt != 0;
            }
        }

        /// <summary>
        /// Besides this read-only flag, an assignment also forces the start, deadline, context and
        /// priority pop-up flags to false inside their getters.
        /// </summary>
        public bool DisableEditByAssign
        {
            get
            {
                return Task.HasAssignTo;
            }
        }

        public bool EnableEditByAssign
        {
            get
            {
                return !Task.HasAssignTo;
            }
        }

        /// <summary>
        /// Sets a task's start while keeping each relative reminder at the same distance before it.
        /// It must run before StartAt is overwritten, because the offset is measured from the old
        /// start. A new start of zero removes the relative reminders and lowers ReminderCount.
        /// Absolute reminders are never touched. The method is static so HandleBoxType can apply it
        /// to any task.
        /// </summary>
        public static void ReSetStartAt(long newStartAt, DataAccess.Task task)
        {
            if (task.ReminderCount > 0)
            {
                if (task.Reminders == null)
                {
                    return;
                }

                // Walking backwards means RemoveAt never shifts an index that is still to be
                // visited, and the bound check guards against a ReminderCount larger than the
                // list.
                for (int i = task.ReminderCount - 1; i >= 0; i--)
                {
                    if (i < task.Reminders.Count && task.Reminders[i].View == "relative")
                    {
                        if (newStartAt == 0)
                        {
                            task.Reminders.RemoveAt(i);
                            task.ReminderCount--;
                        }
                        else
                        {
                            // Example: with a start of 10:00 and a reminder at 09:45 (15 minutes
                            // before), a new start of 14:00 gives 14:00 - (10:00 - 09:45) = 13:45.
                            task.Reminders[i].Time = newStartAt - (task.StartAt - task.Reminders[i].Time);
                        }
                    }
                }
            }
            task.StartAt = newStartAt;
        }

        /// <summary>
        /// Places the deadline one hour after the start and pulls it back when that would cross
        /// midnight. Example: a start of 22:30 gives 23:30. A start of 23:00 gives 00:00 the next
        /// day, which minus 0 hours and 1 minute is 23:59 on the start day.
        /// </summary>
        private void ChangeEndAtByStartAt()
        {
            DateTime dt = DateUtils.ConvertToDateTime(Task.StartAt);
            DateTime dt2 = dt.AddHours(1);
            if (dt2.Date > dt.Date)
            {
                dt2 = dt2.AddHours(-dt2.Hour);
                dt2 = dt2.AddMinutes(-1);
            }
            Task.EndAt = DateUtils.TotalMilliseconds(dt2);
            RaisePropertyChanged(() => EndAtString);
            try
            {
                RaisePropertyChanged(() => EndAtTime);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
        }

        #region Task Properties Define
        private string _previewTag;

        private DateTime _reimnderSettingTime = new DateTime();
        private String _repeatString;
        private bool _isInboxProcess = false;
        private DataAccess.Task _task;
        /// <summary>
        /// Receives the edited reminder time in milliseconds from ReimnderSettingTime.
        /// </summary>
        private TReminder _settingReminder = new TReminder();

        /// <summary>
        /// The picker caches _tmpStartAtTime and _tmpEndAtTime supply the hour and minute that
        /// SetTaskStartAt and SetTaskEndAt merge into picked dates.
        /// </summary>
        private DateTime _tmpStartAtTime;

        private DateTime _tmpEndAtTime;
        #endregion

        #region UI Properties Define
        /// <summary>
        /// Open state of each pop-up. HideAllPopups closes nine of these flags before another
        /// pop-up opens.
        /// </summary>
        private bool _isOpen = false;
        private bool _isStartTimeOpen = false;
        private bool _isEndAtTimeOpen = false;
        private bool _isProjectsOpen = false;
        private bool _isContextOpen = false;
        private bool _isPriorityOpen = false;
        private bool _isTagOpen = false;
        private bool _isRepeatOpen = false;
        private bool _isReminderOpen = false;
        private bool _isSendToOpen = false;
        private bool _isRepeatCalendarOpen = false;
        private bool _isReminderSettingOpen = false;
        #endregion

        #region Commands
        private ICommand _spreadCommand = null;

        /// <summary>
        /// Localized reminder labels, formatted once per instance from App.Message formats with the
        /// minute, hour or day count filled in.
        /// </summary>
        private readonly string AHEADTENSTART = String.Format(App.Message("ReminderAtStartTime"));

        private readonly string AHEADTENMINUTES = String.Format(App.Message("ReminderMinutes"), 10);
        private readonly string AHEADFIFTEENMINUTES = String.Format(App.Message("ReminderMinutes"), 15);
        private readonly string AHEADTHIRTYMINUTES = String.Format(App.Message("ReminderMinutes"), 30);

        private readonly string AHEADONEHOUR = String.Format(App.Message("ReminderHour"), 1);
        private readonly string AHEADTWOHOURS = String.Format(App.Message("ReminderHours"), 2);

        private readonly string AHEADONEDAY = String.Format(App.Message("ReminderDay"), 1);
        private readonly string AHEADTWODAYS = String.Format(App.Message("ReminderDays"), 2);
        /// <summary>
        /// The command is created on first read and cached in its backing field; the other command
        /// properties follow the same lazy pattern.
        /// </summary>
        public ICommand SpreadCommand
        {
            get
            {
                if (_spreadCommand == null)
                {
                    CreateSpreadCommand();
                }
                return _spreadCommand;
            }
        }

        private ICommand _startTimeClickBoxCommand = null;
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

        private ICommand _startTimeClickOkBtnCommand = null;
        public ICommand StartTimeClickOkBtnCommand
        {
            get
            {
                if (_startTimeClickOkBtnCommand == null)
                {
                    CreateStartTimeClickOkBtnCommand();
                }
                return _startTimeClickOkBtnCommand;
            }
        }

        private ICommand _deadlineClickOkBtnCommand = null;
        public ICommand DeadlineClickOkBtnCommand
        {
            get
            {
                if (_deadlineClickOkBtnCommand == null)
                {
                    CreateDeadlineClickBtnCommand();
                }

                return _deadlineClickOkBtnCommand;
            }
        }

        private ICommand _popupDeadlineCommand = null;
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
        private ICommand _deadlineRemoveCommand = null;

        /// <summary>
        /// Clears the deadline, since a zero EndAt means no deadline, and refreshes its display
        /// text.
        /// </summary>
        public ICommand DeadlineRemoveCommand
        {
            get
            {
                if (_deadlineRemoveCommand == null)
                    _deadlineRemoveCommand = new RelayCommand(
                        () =>
                        {
                            this.Task.EndAt = 0;
                            RaisePropertyChanged("EndAtString");
                        });

                return _deadlineRemoveCommand;

            }
        }
        private ICommand _projectsClickCommand = null;
        /// <summary>
        /// Applies a chosen or newly typed project. An entry that contains the localized
        /// CreateProject hint carries the new name after it: the two characters after the hint and
        /// the last character are dropped. Example: with a six-character hint at index 0 and a
        /// 15-character argument, first = 8 and the name is the six characters from 8 to 13.
        /// </summary>
        public ICommand ProjectsClickCommand
        {
            get
            {
                if (_projectsClickCommand == null)
                    _projectsClickCommand = new RelayCommand<String>(
                        (arg) =>
                        {
                            string str = String.Empty;
                            var createPHint = App.Message("CreateProject");

                            if (arg.Contains(createPHint))
                            {
                                var first = arg.IndexOf(createPHint) + createPHint.Length + 2;

                                str = arg.Substring(first, arg.Length - first - 1);
                            }
                            else
                            {
                                str = arg;
                            }


                            ProjectName = str;
                            IsProjectsOpen = false;
                        });

                return _projectsClickCommand;
            }
        }

        private ICommand _projectRemoveCommand = null;
        public ICommand ProjectRemoveCommand
        {
            get
            {
                if (_projectRemoveCommand == null)
                    _projectRemoveCommand = new RelayCommand(
                        () =>
                        {
                            ProjectName = String.Empty;
                        });

                return _projectRemoveCommand;

            }
        }

        private ICommand _contextClickCommand = null;
        /// <summary>
        /// Parses the CreateContext hint the same way as ProjectsClickCommand. The command can only
        /// run while no contact is selected, since assigning a contact clears the context.
        /// </summary>
        public ICommand ContextClickCommand
        {
            get
            {
                if (_contextClickCommand == null)
                    _contextClickCommand = new RelayCommand<String>(
                        (arg) =>
                        {
                            string str = String.Empty;

                            var createCHint = App.Message("CreateContext");

                            if (arg.Contains(createCHint))
                            {
                                var first = arg.IndexOf(createCHint) + createCHint.Length + 2;

                                str = arg.Substring(first, arg.Length - first - 1);
                            }
                            else
                            {
                                str = arg;
                            }

                            ContextName = str;
                            IsContextOpen = false;
                        },
                        (arg) =>
                        {
                            return (SelectedContacts.Count == 0);
                        }
                        );

                return _contextClickCommand;
            }
        }

        private ICommand _contextRemoveCommand = null;
        public ICommand ContextRemoveCommand
        {
            get
            {
                if (_contextRemoveCommand == null)
                    _contextRemoveCommand = new RelayCommand(
                        () =>
                        {
                            ContextName = String.Empty;
                        });

                return _contextRemoveCommand;

            }
        }

        private ICommand _popupPriorityCommand = null;

        /// <summary>
        /// Opens the priority pop-up after closing the others. The label's horizontal offset
        /// depends on the current culture, with -40 for any culture not listed.
        /// </summary>
        public ICommand PopupPriorityCommand
        {
            get
            {
                if (_popupPriorityCommand == null)
                {
                    _popupPriorityCommand = new RelayCommand(() =>
                    {
                        HideAllPopups();

                        //对Priority的TabItem的Lable作HorizontalOffset纠正
                        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                        if (culture.Name.Equals("en-US", StringComparison.CurrentCultureIgnoreCase))
                        {
                            HorizontalOffsetValue = -50;
                        }
                        else if (culture.Name.Equals("zh-CN", StringComparison.CurrentCultureIgnoreCase))
                        {
                            HorizontalOffsetValue = -35;
                        }
                        else if (culture.Name.Equals("ja-JP", StringComparison.CurrentCultureIgnoreCase))
                        {
                            HorizontalOffsetValue = -37;
                        }
                        else
                        {
                            HorizontalOffsetValue = -40;
                        }


                        IsPriorityOpen = true;
                    });
                }
                return _popupPriorityCommand;
            }
        }

        private ICommand _priorityClickCommand = null;
        public ICommand PriorityClickCommand
        {
            get
            {
                if (_priorityClickCommand == null)
                    _priorityClickCommand = new RelayCommand<PriorityEnum>(
                        (arg) =>
                        {
                            PriorityString = arg;
                            IsPriorityOpen = false;
                        });

                return _priorityClickCommand;
            }
        }

        private ICommand _tagEnterCommand = null;
        /// <summary>
        /// Adds the typed tag unless a tag with the same name exists. SelectedTags is cleared and
        /// refilled with new items, because every width changes with the count. Example: adding a
        /// fourth tag gives 510 / 4 = 127 each. The tag choices are then reloaded from the service.
        /// </summary>
        public ICommand TagEnterCommand
        {
            get
            {
                if (_tagEnterCommand == null)
                    _tagEnterCommand = new RelayCommand<String>(
                        (arg) =>
                        {
                            if (!String.IsNullOrEmpty(arg))
                            {
                                if (!SelectedTags.Any(t => t.TagName.Equals(arg)))
                                {

                                    //计算每个tag占据宽度
                                    var tagList = SelectedTags.ToList();
                                    tagList.Add(new TagShowModel()
                                    {
                                        TagWidth = -1,
                                        TagName = arg
                                    });

                                    var tagCount = tagList.Count;

                                    this.SelectedTags.Clear();
                                    foreach (var t in tagList)
                                    {
                                        this.SelectedTags.Add(new TagShowModel()
                                        {
                                            TagWidth = 510 / tagCount,
                                            TagName = t.TagName
                                        });
                                    }
                                }
                            }


                            this.Tags.Clear();

                            List<DataAccess.Tag> items = Pelrovel.Business.Service.GetTags();

                            foreach (var item in items)
                            {
                                this.Tags.Add(new ProjectContextTagOption() { Name = item.Name });
                            }

                            // Setting IsTagOpen to false and then to true raises two
                            // notifications, so a bound pop-up closes and reopens; with five or
                            // more tags it is only closed.
                            if (SelectedTags.Count >= 5)
                            {
                                IsTagOpen = false;
                            }
                            else
                            {
                                IsTagOpen = false;
                                IsTagOpen = true;
                            }

                        });

                return _tagEnterCommand;
            }
        }

        private ICommand _tagRemveCommand = null;
        /// <summary>
        /// Removes the last selected tag, reloads the tag choices and reopens the tag pop-up by
        /// toggling its flag.
        /// </summary>
        public ICommand TagRemoveCommand
        {
            get
            {
                if (_tagRemveCommand == null)
                    _tagRemveCommand = new RelayCommand(
                        () =>
                        {
                            if (this.SelectedTags.Count > 0)
                            {
                                this.SelectedTags.RemoveAt(this.SelectedTags.Count - 1);
                            }

                            this.Tags.Clear();

                            var items = Pelrovel.Business.Service.GetTags();

                            foreach (var item in items)
                            {
                                this.Tags.Add(new ProjectContextTagOption() { Name = item.Name });
                            }

                            IsTagOpen = false;
                            IsTagOpen = true;
                        });

                return _tagRemveCommand;
            }
        }

        private ICommand _popupTagCommand = null;
        /// <summary>
        /// Can run only while fewer than five tags are selected.
        /// </summary>
        public ICommand PopupTagCommand
        {
            get
            {
                if (_popupTagCommand == null)
                    _popupTagCommand = new RelayCommand(
                        () =>
                        {
                            HideAllPopups();

                            IsTagOpen = true;
                        },
                        () =>
                        {
                            return SelectedTags.Count < 5;
                        }
                        );

                return _popupTagCommand;
            }
        }

        private ICommand _tagClickCommand = null;
        /// <summary>
        /// Adds a tag chosen from the list, or a new one given through the CreateTag hint and
        /// parsed as in ProjectsClickCommand. Duplicates and blank names are ignored, at most five
        /// tags are kept, and widths are recomputed as in TagEnterCommand. PreviewTag is then
        /// cleared and the pop-up reopened.
        /// </summary>
        public ICommand TagClickCommand
        {
            get
            {
                if (_tagClickCommand == null)
                    _tagClickCommand = new RelayCommand<String>(
                        (arg) =>
                        {
                            var str = String.Empty;

                            var createTHint = App.Message("CreateTag");

                            if (arg.Contains(createTHint))
                            {
                                var first = arg.IndexOf(createTHint) + createTHint.Length + 2;

                                str = arg.Substring(first, arg.Length - first - 1);
                            }
                            else
                            {
                                str = arg;
                            }


                            if (!SelectedTags.Any(t => t.TagName.Equals(str)))
                            {
                                if ((SelectedTags.Count < 5) && !string.IsNullOrWhiteSpace(str))
                                {
                                    var tagList = SelectedTags.ToList();
                                    tagList.Add(new TagShowModel()
                                    {
                                        TagWidth = -1,
                                        TagName = str
                                    });

                                    var tagCount = tagList.Count;

                                    this.SelectedTags.Clear();

                                    foreach (var t in tagList)
                                    {
                                        this.SelectedTags.Add(new TagShowModel()
                                        {
                                            TagWidth = 510 / tagCount,
                                            TagName = t.TagName
                                        });
                                    }
                                }
                            }
                            PreviewTag = String.Empty;

                            IsTagOpen = false;
                            IsTagOpen = true;
                        });

                return _tagClickCommand;
            }
        }

        private ICommand _tagRemoveAllCommand = null;
        /// <summary>
        /// Removes every selected tag and reopens the pop-up.
        /// </summary>
        public ICommand TagRemoveAllCommand
        {
            get
            {
                if (_tagRemoveAllCommand == null)
                    _tagRemoveAllCommand = new RelayCommand(
                        () =>
                        {
                            SelectedTags.Clear();
                            IsTagOpen = false;
                            IsTagOpen = true;
                        });

                return _tagRemoveAllCommand;
            }
        }

        private ICommand _popupRepeatCommand = null;
        /// <summary>
        /// Built by CreateRepeatCommand, which opens the editor only for dated boxes.
        /// </summary>
        public ICommand PopupRepeatCommand
        {
            get
            {
                if (_popupRepeatCommand == null)
                    CreateRepeatCommand();

                return _popupRepeatCommand;
            }
        }

        private ICommand _repeatCalendarPopupCommand = null;
        /// <summary>
        /// Clearing RepeatDeadline closes the calendar through its setter, so the calendar is
        /// opened only afterwards.
        /// </summary>
        public ICommand RepeatCalendarPopupCommand
        {
            get
            {
                if (_repeatCalendarPopupCommand == null)
                    _repeatCalendarPopupCommand = new RelayCommand(
                        () =>
                        {
                            RepeatDeadline = 0;
                            IsRepeatCalendarOpen = true;
                        });

                return _repeatCalendarPopupCommand;

            }
        }
        #endregion

        #region command creations

        private ICommand _popupStartTimeCommand;
        public ICommand PopupStartTimeCommand
        {
            get
            {
                if (_popupStartTimeCommand == null)
                    CreateStartTimePopupCommand();

                return _popupStartTimeCommand;
            }
        }

        /// <summary>
        /// Opens the start pop-up with the box list synced. Inbox is removed while a project is set
        /// and put back at index 0 otherwise. The entry matching the current box is then the only
        /// one selected.
        /// </summary>
        private void CreateStartTimePopupCommand()
        {
            _popupStartTimeCommand = new RelayCommand(() =>
                {
                    HideAllPopups();
                    if (!string.IsNullOrWhiteSpace(Task.ProjectName))
                    {
                        if (BoxItems.Any(p => p.BoxType == BoxTypes.Inbox))
                        {
                            BoxItems.RemoveAt(0);
                        }
                    }
                    else
                    {
                        var exist = BoxItems.Any(p => p.BoxType == BoxTypes.Inbox);
                        if (!exist)
                        {
                            BoxItems.Insert(0, new BoxTypeOption() { BoxType = BoxTypes.Inbox });
                        }
                    }

                    foreach (var item in BoxItems)
                    {
                        item.IsSelected = false;
                        if (this.BoxType == item.BoxType)
                        {
                            item.IsSelected = true;
                        }
                    }

                    IsStartTimeOpen = true;
                });
        }

        private ICommand _SaveCommand = null;

        /// <summary>
        /// Sends the edited task; it can run only while Title is not blank.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_SaveCommand == null)
                    CreateSaveCommand();
                return _SaveCommand;
            }
        }

        private void CreateSpreadCommand()
        {
            _spreadCommand = new RelayCommand(
                () =>
                {
                    IsOpen = true;
                });
        }

        /// <summary>
        /// Handles a click on a box in the start pop-up; the argument must be a BoxTypes member
        /// name, or Enum.Parse throws. Undated boxes lose any repeat rule and close the pop-up. For
        /// all-day Today or Tomorrow the start is set to that date and the pop-up closes. Scheduled
        /// gets the date two days ahead and stays open so a date can be picked.
        /// </summary>
        private void CreateStartTimeClickBoxCommad()
        {
            _startTimeClickBoxCommand = new RelayCommand<string>(
                (arg) =>
                {
                    // Assigning BoxType runs HandleBoxType, which already fills an empty start or
                    // clears it for undated boxes; the branches below may overwrite that start.
                    BoxType = (BoxTypes)Enum.Parse(typeof(BoxTypes), arg);

                    foreach (var item in this.BoxItems)
                    {
                        item.IsSelected = false;
                        if (this.BoxType == item.BoxType)
                        {
                            item.IsSelected = true;
                        }
                    }

                    if (BoxType != BoxTypes.Today && BoxType != BoxTypes.Tomorrow && BoxType != BoxTypes.Scheduled)
                    {
                        ClearTaskRepeat();

                        RaisePropertyChanged(() => EndAtString);
                    }

                    //如果Task为_inbox或其他的无计划ToDo时，不要回显日期选择的时间
                    if (this.BoxType == BoxTypes.Inbox || this.BoxType == BoxTypes.Next || this.BoxType == BoxTypes.Someday || this.BoxType == BoxTypes.Waiting)
                    {
                        IsStartTimeOpen = false;
                    }
                    else if (this.BoxType == BoxTypes.Today || this.BoxType == BoxTypes.Tomorrow)
                    {
                        if (this.AllDay)
                        {
                            if (BoxType == BoxTypes.Today)
                            {
                                // GetYMD keeps only the date part of now, or of now plus one day
                                // for Tomorrow.
                                Task.StartAt = DateUtils.TotalMilliseconds(DateUtils.GetYMD(DateUtils.ConvertToDateTime(DateUtils.Now())));
                            }
                            else if (BoxType == BoxTypes.Tomorrow)
                            {
                                Task.StartAt = DateUtils.TotalMilliseconds(DateUtils.GetYMD(DateUtils.ConvertToDateTime(DateUtils.Now()).AddDays(1)));
                            }

                            IsStartTimeOpen = false;

                            try
                            {
                                RaisePropertyChanged(() => StartAtTime);
                                RaisePropertyChanged(() => StartAtString);
                            }
                            catch (Exception ex)
                            {
                                logger.Error(ex.Message);
                            }
                        }
                    }
                    else if (this.BoxType == BoxTypes.Scheduled)
                    {
                        // Example: on 5 June this sets the start to 7 June with no time of day.
                        Task.StartAt = DateUtils.TotalMilliseconds(DateUtils.GetYMD(DateUtils.ConvertToDateTime(DateUtils.Now()).AddDays(2)));

                        RaisePropertyChanged(() => StartAtTime);
                        RaisePropertyChanged(() => StartAtString);
                        IsStartTimeOpen = true;

                    }
                });
        }

        private void CreateStartTimeClickOkBtnCommand()
        {
            _startTimeClickOkBtnCommand = new RelayCommand<string>(
                (arg) =>
                {
                    IsStartTimeOpen = false;
                });
        }

        private void CreateDeadlineCommand()
        {
            _popupDeadlineCommand = new RelayCommand(
                () =>
                {
                    HideAllPopups();
                    IsEndAtTimeOpen = true;
                });
        }

        /// <summary>
        /// Notifies DeadlineDate and closes the deadline pop-up.
        /// </summary>
        private void CreateDeadlineClickBtnCommand()
        {
            _deadlineClickOkBtnCommand = new RelayCommand(
                () =>
                {
                    RaisePropertyChanged("DeadlineDate");

                    IsEndAtTimeOpen = false;
                });
        }

        /// <summary>
        /// Builds SaveCommand. It refuses a blank title, trims the note, and replaces TagList and
        /// TagCount from SelectedTags. Closing an open reminder pop-up runs HandlerReminders, so
        /// checked reminders reach the task before it is sent. A repeat rule without a start is
        /// dropped. The task goes out through Messenger.Default, followed by a dialog message
        /// chosen by IsInboxProcess.
        /// </summary>
        private void CreateSaveCommand()
        {
            _SaveCommand = new RelayCommand(
                () =>
                {
                    if (string.IsNullOrWhiteSpace(Task.Title))
                    {
                        return;
                    }

                    if (Task.Note != null)
                    {
                        Task.Note = Task.Note.Trim();
                    }

                    // TagList is replaced with a fresh list on every save, so tags removed in the
                    // dialog disappear from the task.
                    Task.TagList = new List<string>();

                    if (SelectedTags != null && SelectedTags.Count > 0)
                    {
                        Task.TagCount = SelectedTags.Count;
                        foreach (TagShowModel t in SelectedTags)
                        {
                            Task.TagList.Add(t.TagName);
                        }
                    }
                    else
                    {
                        Task.TagCount = 0;
                    }

                    if (this.IsReminderOpen)
                    {
                        this.IsReminderOpen = false;
                    }

                    if (String.IsNullOrWhiteSpace(ProjectName))
                    {
                        Task.ProjectId = String.Empty;
                    }

                    if (Task.StartAt == 0 && !string.IsNullOrWhiteSpace(Task.RepeatMode))
                    {
                        Task.RepeatMode = string.Empty;
                    }

                    Messenger.Default.Send(Task);

                    if (IsInboxProcess)
                    {
                        Messenger.Default.Send(new TaskEditDialogMessage { param = "goto" });
                    }
                    else
                    {
                        Messenger.Default.Send(new TaskEditDialogMessage { param = "save" });
                    }

                },
                () => { return !string.IsNullOrWhiteSpace(Title); });
        }
        #endregion

        #region UI Properties Defines

        /// <summary>
        /// Deadline pop-up flag; reading it while the task is assigned forces it to false. Opening
        /// it gives an empty deadline a default: the start day for all-day tasks (today without a
        /// start), one hour after the start for timed tasks, or about two hours from now when there
        /// is no start. TmpEndAtTime is then synced to the deadline.
        /// </summary>
        public bool IsEndAtTimeOpen
        {
            get
            {
                if (this.DisableEditByAssign)
                {
                    this._isEndAtTimeOpen = false;
                }

                return this._isEndAtTimeOpen;
            }
            set
            {
                if (_isEndAtTimeOpen != value)
                {
                    _isEndAtTimeOpen = value;

                    if (_isEndAtTimeOpen)
                    {
                        if (Task.EndAt == 0)
                        {
                            if (Task.AllDay)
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
                                    DateTime dts = DateTime.Now.ToLocalTime();
                                    DateTime dt = dts.AddHours(2);
                                    if (dts.Hour == 22)
                                    {
                                        dt = dt.AddHours(-dt.Hour);
                                        dt = dt.AddMinutes(-1);
                                    }

                                    Task.EndAt = DateUtils.TotalMilliseconds(dt);
                                }
                                else
                                {
                                    ChangeEndAtByStartAt();
                                }
                            }
                        }

                        TmpEndAtTime = DateUtils.ConvertToDateTime(Task.EndAt);
                    }

                    try
                    {
                        RaisePropertyChanged("EndAtTime");
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex.Message);
                    }
                    RaisePropertyChanged("EndAtString");
                    RaisePropertyChanged("IsEndAtTimeOpen");
                }
            }
        }

        /// <summary>
        /// Start pop-up flag, forced to false while the task is assigned. Opening it loads the
        /// current start into TmpStartAtTime, so the picker and the cached time of day begin from
        /// the stored value.
        /// </summary>
        public bool IsStartTimeOpen
        {
            get
            {
                if (this.DisableEditByAssign)
                {
                    this._isStartTimeOpen = false;
                }
                return _isStartTimeOpen;
            }
            set
            {
                if (_isStartTimeOpen != value)
                {
                    _isStartTimeOpen = value;
                    if (_isStartTimeOpen)
                    {
                        TmpStartAtTime = DateUtils.ConvertToDateTime(Task.StartAt);
                    }
                    RaisePropertyChanged("IsStartTimeOpen");
                }
            }
        }

        /// <summary>
        /// RepeatDeadline also closes this flag whenever the deadline changes.
        /// </summary>
        public bool IsRepeatCalendarOpen
        {
            get { return _isRepeatCalendarOpen; }
            set
            {
                if (_isRepeatCalendarOpen != value)
                {
                    _isRepeatCalendarOpen = value;
                    RaisePropertyChanged(() => IsRepeatCalendarOpen);
                }
            }
        }

        public bool IsProjectsOpen
        {
            get
            {
                return _isProjectsOpen;
            }
            set
            {
                if (_isProjectsOpen != value)
                {
                    _isProjectsOpen = value;
                    RaisePropertyChanged("IsProjectsOpen");
                }
            }
        }

        public bool IsContextOpen
        {
            get
            {
                if (this.DisableEditByAssign)
                {
                    this._isContextOpen = false;
                }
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

        public bool IsPriorityOpen
        {
            get
            {
                if (this.DisableEditByAssign)
                {
                    this._isPriorityOpen = false;
                }
                return _isPriorityOpen;
            }
            set
            {
                if (_isPriorityOpen != value)
                {
                    _isPriorityOpen = value;
                    RaisePropertyChanged("IsPriorityOpen");
                }
            }
        }

        public bool IsTagOpen
        {
            get
            {
                return _isTagOpen;
            }
            set
            {
                if (_isTagOpen != value)
                {
                    _isTagOpen = value;
                    RaisePropertyChanged("IsTagOpen");
                }
            }
        }

        public bool IsRepeatOpen
        {
            get { return _isRepeatOpen; }
            set
            {
                if (_isRepeatOpen != value)
                {
                    _isRepeatOpen = value;
                    RaisePropertyChanged(() => IsRepeatOpen);
                }
            }
        }

        private int _horizontalOffsetValue;
        /// <summary>
        /// Horizontal offset for the priority pop-up label, set per culture by
        /// PopupPriorityCommand.
        /// </summary>
        public int HorizontalOffsetValue
        {
            get
            {
                return _horizontalOffsetValue;
            }
            set
            {
                if (_horizontalOffsetValue != value)
                {
                    _horizontalOffsetValue = value;
                    RaisePropertyChanged(() => HorizontalOffsetValue);
                }
            }
        }

        public bool IsSendToOpen
        {
            get { return _isSendToOpen; }
            set
            {
                if (_isSendToOpen != value)
                {
                    _isSendToOpen = value;
                    RaisePropertyChanged(() => IsSendToOpen);
                }
            }
        }


        public bool IsReminderSettingOpen
        {
            get { return _isReminderSettingOpen; }
            set
            {
                if (_isReminderSettingOpen != value)
                {
                    _isReminderSettingOpen = value;
                    RaisePropertyChanged(() => IsReminderSettingOpen);
                }
            }
        }

        /// <summary>
        /// Closes nine pop-ups before another one opens; the repeat calendar and reminder-setting
        /// flags are left as they are. Closing an open reminder pop-up runs HandlerReminders and
        /// writes the checked reminders to the task.
        /// </summary>
        public void HideAllPopups()
        {
            IsStartTimeOpen = false;
            IsEndAtTimeOpen = false;
            IsProjectsOpen = false;
            IsContextOpen = false;
            IsPriorityOpen = false;
            IsTagOpen = false;
            IsRepeatOpen = false;
            IsReminderOpen = false;
            IsSendToOpen = false;
        }




        /// <summary>
        /// Checks the same nine flags as HideAllPopups. The guarded getters report false for the
        /// start, deadline, context and priority pop-ups while the task is assigned.
        /// </summary>
        public bool IsAnyPopupsOpened
        {
            get
            {
                return IsStartTimeOpen || IsEndAtTimeOpen || IsProjectsOpen || IsContextOpen || IsPriorityOpen || IsTagOpen || IsRepeatOpen || IsReminderOpen || IsSendToOpen;
            }
        }


        #endregion

        #region Task Properties Defines

        #region Contact Definations
        /// <summary>
        /// ExcitingContacts lists the assignees already on the stored task, SelectedContacts the
        /// contact picked in this dialog, and SendtoContacts the candidates. AddContactToTask
        /// checks the first two to avoid duplicates.
        /// </summary>
        public ObservableCollection<Contact> ExcitingContacts { get; set; }
        public ObservableCollection<Contact> SelectedContacts { get; set; }
        public ObservableCollection<Contact> SendtoContacts { get; set; }

        /// <summary>
        /// Box the task was in before a contact moved it to Waiting; it is restored when contacts
        /// are removed.
        /// </summary>
        private BoxTypes _preBoxType;

        /// <summary>
        /// Stored as a fixed marker string in AssignmentAutoComplete. Any other value, null
        /// included, reads as false, and clearing the flag writes null.
        /// </summary>
        public bool AutoCompleted
        {
            get
            {
                if (Task.AssignmentAutoComplete == "ACAAC")
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (value)
                {
                    Task.AssignmentAutoComplete = "ACAAC";
                }
                else
                {
                    Task.AssignmentAutoComplete = null;
                }

                RaisePropertyChanged(() => AutoCompleted);
            }
        }

        /// <summary>
        /// Creates the contact collections and loads the passed contacts as candidates.
        /// AutoCompleted is switched on for a task without assignments and otherwise keeps its
        /// stored value.
        /// </summary>
        private void InitContacts()
        {
            this.ExcitingContacts = new ObservableCollection<Contact>();
            this.SelectedContacts = new ObservableCollection<Contact>();

            var sendtos = new List<Contact>();
            AutoCompleted = Task.AssignmentCount == 0 || AutoCompleted;

            var items = Pelrovel.Business.Service.GetAllPassedContacts();

            foreach (var item in items)
            {
                sendtos.Add(item);
            }

            SendtoContacts = new ObservableCollection<Contact>(sendtos);
        }

        private ICommand _popupSendtoCommand;
        /// <summary>
        /// Opens the send-to pop-up only when no contact is selected and none is already assigned,
        /// so a new assignee can only be picked for an unassigned task.
        /// </summary>
        public ICommand PopupSendtoCommand
        {
            get
            {
                if (_popupSendtoCommand == null)
                    _popupSendtoCommand = new RelayCommand<String>(
                        (arg) =>
                        {
                            HideAllPopups();

                            if (this.SelectedContacts.Count() > 0)
                            {
                                return;
                            }

                            if (this.ExcitingContacts.Count() > 0)
                            {
                                return;
                            }

                            IsSendToOpen = true;
                        });

                return _popupSendtoCommand;
            }
        }

        private ICommand _contactsRemoveAllCommad;
        /// <summary>
        /// Drops the picked contact and all assignment data, then restores the box from before the
        /// assignment.
        /// </summary>
        public ICommand ContactsRemoveAllCommad
        {
            get
            {
                if (_contactsRemoveAllCommad == null)
                    return _contactsRemoveAllCommad = new RelayCommand(
                        () =>
                        {
                            SelectedContacts.Clear();
                            Task.AssignmentItems = null;
                            Task.AssignmentAutoComplete = null;
                            this.BoxType = _preBoxType;
                        });

                return _contactsRemoveAllCommad;
            }
        }

        private ICommand _contactClickCommand;
        public ICommand ContactClickCommand
        {
            get
            {
                if (_contactClickCommand == null)
                    _contactClickCommand = new RelayCommand<Contact>(
                        (contact) =>
                        {
                            this.AddContactToTask(contact);
                        });

                return _contactClickCommand;
            }
        }

        private ICommand _contactEnterCommand;
        public ICommand ContactEnterCommand
        {
            get
            {
                if (_contactEnterCommand == null)
                    _contactEnterCommand = new RelayCommand(
                        () =>
                        {
                            if (this.SendtoContacts.Count > 0)
                            {
                                this.AddContactToTask(this.SendtoContacts[0]);
                            }

                        });

                return _contactEnterCommand;
            }
        }

        private ICommand _contactRemoveCommand;
        /// <summary>
        /// Removes the last picked contact and rebuilds AssignmentItems from the remaining ones,
        /// copying email and user id; the rebuilt items get no Id. It then reopens the send-to
        /// pop-up and restores the earlier box.
        /// </summary>
        public ICommand ContactRemoveCommand
        {
            get
            {
                if (_contactRemoveCommand == null)
                    _contactRemoveCommand = new RelayCommand(
                        () =>
                        {
                            if (this.SelectedContacts.Count > 0)
                            {
                                this.SelectedContacts.RemoveAt(this.SelectedContacts.Count - 1);
                                //当多人任务（任务数>1）时，点击末尾处的x移除最后一个任务处理人
                                this.Task.AssignmentItems = new List<TAssignmentItem>();
                                foreach (var contact in this.SelectedContacts)
                                {
                                    TAssignmentItem item = new TAssignmentItem();

                                    item.ContactEmail = contact.Email;
                                    item.Email = contact.Email;
                                    item.UserId = contact.UserID;
                                    this.Task.AssignmentItems.Add(item);
                                }
                                IsSendToOpen = false;
                                IsSendToOpen = true;
                                this.BoxType = _preBoxType;
                            }
                        });

                return _contactRemoveCommand;
            }
        }

        /// <summary>
        /// Assigns the task to one contact. Nothing happens if a contact is already selected, or if
        /// this email is already picked or assigned. Otherwise the context is cleared, an
        /// assignment item with a new Guid is added, the repeat mode is cleared, the current box is
        /// remembered, and the task moves to Waiting.
        /// </summary>
        private void AddContactToTask(Contact contact)
        {
            if (this.SelectedContacts.Count() > 0)
            {
                return;
            }

            if (this.SelectedContacts.Count(c => c.Email == contact.Email) == 0 && this.ExcitingContacts.Count(c => c.Email == contact.Email) == 0)
            {
                //当shift contacts的时候，应该去除掉这个task的context信息。
                if (!string.IsNullOrWhiteSpace(Task.ContextId) || !string.IsNullOrWhiteSpace(Task.ContextName))
                {
                    Task.ContextId = null;
                    Task.ContextName = null;
                    ContextName = string.Empty;
                }

                this.SelectedContacts.Add(contact);
                if (this.Task.AssignmentItems == null)
                {
                    this.Task.AssignmentItems = new List<TAssignmentItem>();
                }
                TAssignmentItem item = new TAssignmentItem();
                item.Id = Guid.NewGuid();

                item.UserId = contact.UserID;
                item.Email = contact.Email;
                item.ContactEmail = contact.Email;

                this.Task.AssignmentItems.Add(item);

                Task.RepeatMode = string.Empty;

                this.IsSendToOpen = false;

                // Captured before the switch so that ContactsRemoveAllCommad and
                // ContactRemoveCommand can restore it.
                _preBoxType = BoxType;
                BoxType = BoxTypes.Waiting;
            }
        }
        #endregion

        #region Reminder Definations
        private bool _isCalenderShow;

        /// <summary>
        /// Shows or hides the calendar for an absolute reminder; PopupCalender toggles it and
        /// AbsoluteReminderCommand closes it.
        /// </summary>
        public bool IsCalenderShow
        {
            get { return _isCalenderShow; }
            set
            {
                if (_isCalenderShow != value)
                {
                    _isCalenderShow = value;
                    RaisePropertyChanged(() => IsCalenderShow);
                }
            }
        }

        /// <summary>
        /// Reminder pop-up flag. Closing it is what commits the edited choices, because
        /// HandlerReminders rebuilds Task.Reminders from the checked entries of Reminders.
        /// </summary>
        public bool IsReminderOpen
        {
            get
            {
                return _isReminderOpen;
            }
            set
            {
                if (_isReminderOpen != value)
                {
                    _isReminderOpen = value;

                    if (!_isReminderOpen)
                    {
                        HandlerReminders();
                    }

                    RaisePropertyChanged(() => IsReminderOpen);
                }
            }
        }

        /// <summary>
        /// Joins a label for each reminder, every one followed by ", ". Relative reminders show
        /// their offset from the start and absolute ones their date and time. Example: a 15-minute
        /// reminder and a fixed one give "&lt;15-minute label&gt;, &lt;date time&gt;, ", and no
        /// reminders give an empty string.
        /// </summary>
        public String ReminderString
        {
            get
            {
                string str = string.Empty;

                if (Task.Reminders != null)
                {
                    foreach (var r in Task.Reminders)
                    {
                        if (r.View == "relative")
                        {
                            TimeSpan ts = DateUtils.ConvertToDateTime(Task.StartAt) - DateUtils.ConvertToDateTime(r.Time);
                            str += String.Format("{0}, ", Reminder.CreateRelativeReminder(ts).Name);
                        }
                        else if (r.View == "absolute")
                        {
                            str += String.Format("{0}, ", DateTimeFormater.ToDateTimeString(DateUtils.ConvertToDateTime(r.Time)));
                        }
                    }
                }
                return str;
            }
        }

        /// <summary>
        /// Date and time chosen in the absolute-reminder calendar; PopupCalender seeds it and
        /// AbsoluteReminderCommand reads it.
        /// </summary>
        public DateTime SelectedDate
        {
            get
            {
                return _selectedDate;
            }
            set
            {
                _selectedDate = value;
                RaisePropertyChanged(() => SelectedDate);
            }
        }

        /// <summary>
        /// Entries shown in the reminder pop-up with their checked state. PopupReminderCommand
        /// fills the list and HandlerReminders reads it back.
        /// </summary>
        public ObservableCollection<Reminder> Reminders { get; set; }

        private ICommand _popupCalender = null;

        /// <summary>
        /// Toggles the calendar. When it is shown, SelectedDate is seeded: a past or unset start
        /// gives the next full hour from now, and a future start gives five minutes before it.
        /// Example: at 14:25 with no start, the calendar opens on 15:00.
        /// </summary>
        public ICommand PopupCalender
        {
            get
            {
                if (_popupCalender == null)
                {
                    this._popupCalender = new RelayCommand(
                        () =>
                        {
                            IsCalenderShow = !IsCalenderShow;
                            if (IsCalenderShow)
                            {
                                if (Task.StartAt < DateUtils.Now())
                                {
                                    DateTime dt = DateUtils.ConvertToDateTime(DateUtils.Now());
                                    DateTime dt2 = dt.AddHours(1);
                                    this.SelectedDate = new DateTime(dt2.Year, dt2.Month, dt2.Day, dt2.Hour, 0, 0);
                                }
                                else
                                {
                                    this.SelectedDate = DateUtils.ConvertToDateTime(Task.StartAt).AddMinutes(-5);
                                }
                            }
                        });
                }

                return _popupCalender;
            }
        }

        private ICommand _checkBoxCommand = null;
        /// <summary>
        /// Runs when a reminder box is clicked. With more than five checked, the clicked entry is
        /// unchecked again; otherwise clicking an absolute entry removes it from the list.
        /// </summary>
        public ICommand CheckBoxCommand
        {
            get
            {
                if (_checkBoxCommand == null)
                {
                    this._checkBoxCommand = new RelayCommand<Reminder>(
                        (reminder) =>
                        {
                            if (this.Reminders.Count(r => r.IsChecked) > 5)
                            {
                                reminder.IsChecked = false;
                            }
                            else
                            {
                                if (!reminder.IsRelative)
                                {
                                    this.Reminders.Remove(reminder);
                                }
                            }
                        }
                        );
                }

                return _checkBoxCommand;
            }
        }

        private ICommand _popupReminderCommand = null;
        public ICommand PopupReminderCommand
        {
            get
            {
                if (_popupReminderCommand == null)
                    CreateReminderCommand();

                return _popupReminderCommand;
            }
        }

        private ICommand _reminderUnsetCommand = null;
        /// <summary>
        /// Clears all reminders and their count and closes the pop-up; it does nothing when the
        /// task has no reminders.
        /// </summary>
        public ICommand ReminderUnsetCommand
        {
            get
            {
                if (_reminderUnsetCommand == null)
                    _reminderUnsetCommand = new RelayCommand(
                        () =>
                        {
                            if (Task.ReminderCount > 0)
                            {
                                Task.ReminderCount = 0;
                                Task.Reminders.Clear();
                                IsReminderOpen = false;

                                RaisePropertyChanged(() => ReminderString);
                            }
                        });

                return _reminderUnsetCommand;

            }
        }

        private ICommand _absoluteReminderCommand = null;
        /// <summary>
        /// Adds the calendar's SelectedDate as a checked absolute reminder at the top of the list
        /// while fewer than five are checked. The insert waits 200 ms on a thread-pool thread and
        /// is then marshalled to the UI dispatcher, since a bound ObservableCollection must be
        /// changed on the UI thread.
        /// </summary>
        public ICommand AbsoluteReminderCommand
        {
            get
            {
                if (_absoluteReminderCommand == null)
                    _absoluteReminderCommand = new RelayCommand(
                        () =>
                        {
                            IsCalenderShow = false;
                            //如果提醒设置大于5个，则不能再修改提醒
                            if (this.Reminders.Count(r => r.IsChecked) < 5)
                            {
                                Action asyncAction = () =>
                                {
                                    //不要将从而「auchor-point」阻塞掉，当用户快速使用键盘切换选中行的时候，前一行checkbox，不会马上回缩
                                    Thread.Sleep(200);
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        var reminder = Reminder.CreateAbsoluteReminder(SelectedDate);
                                        reminder.IsChecked = true;
                                        this.Reminders.Insert(0, reminder);
                                    }));
                                };

                                asyncAction.BeginInvoke(null, null);
                            }
                        });

                return _absoluteReminderCommand;
            }
        }

        private DateTime _selectedDate;
        /// <summary>
        /// Resets the calendar date and creates an empty reminder list.
        /// </summary>
        private void InitReminder()
        {
            _selectedDate = new DateTime();
            Reminders = new ObservableCollection<Reminder>();
        }

        /// <summary>
        /// Builds the reminder pop-up list. Repeating tasks get all eight relative offsets, from
        /// zero to two days. Other tasks are offered only the offsets shorter than the time left
        /// until the start, and none without a start. The existing reminders are then checked: a
        /// relative one ticks its matching offset or is appended as a custom entry, and an absolute
        /// one is inserted at the top.
        /// </summary>
        private void CreateReminderCommand()
        {
            _popupReminderCommand = new RelayCommand(
                () =>
                {
                    HideAllPopups();

                    // Opening the pop-up before the list is rebuilt is harmless, since the setter
                    // only commits reminders when the flag turns false.
                    IsReminderOpen = true;

                    Reminders.Clear();

                    var reminders = Task.Reminders;

                    if (!string.IsNullOrWhiteSpace(Task.RepeatMode))
                    {
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 0, 0)));
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 10, 0)));
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 15, 0)));
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 30, 0)));
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(1, 0, 0)));
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(2, 0, 0)));
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(1, 0, 0, 0)));
                        Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(2, 0, 0, 0)));
                    }
                    else
                    {
                        if (Task.StartAt != 0)
                        {
                            TimeSpan span = DateUtils.ConvertToDateTime(Task.StartAt) - DateUtils.ConvertToDateTime(DateUtils.Now());
                            if (Task.AllDay)
                            {
                                // For all-day tasks, the countdown runs to the user's working
                                // start time on the start day. If WorkingStartTime does not parse,
                                // TryParse yields a zero TimeSpan and midnight is used.
                                DUser user = MainViewModel.PelrovelCache.UserInfo;
                                TimeSpan result = new TimeSpan(0);
                                TimeSpan.TryParse(user.WorkingStartTime, out result);
                                var dt = Task.StartAtDateTime + result;
                                span = dt - Pelrovel.DataAccess.Util.DateUtils.ConvertToDateTime(DateUtils.Now());
                            }

                            // Example: a start 40 minutes away offers the zero, 10, 15 and 30
                            // minute entries; 40 minutes is 0.67 hours, so the one-hour entry is
                            // left out.
                            if (span.TotalMinutes > 0)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 0, 0)));
                            }
                            if (span.TotalMinutes > 10)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 10, 0)));
                            }

                            if (span.TotalMinutes > 15)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 15, 0)));
                            }

                            if (span.TotalMinutes > 30)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(0, 30, 0)));
                            }

                            if (span.TotalHours > 1)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(1, 0, 0)));
                            }

                            if (span.TotalHours > 2)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(2, 0, 0)));
                            }

                            if (span.TotalDays > 1)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(1, 0, 0, 0)));
                            }

                            if (span.TotalDays > 2)
                            {
                                Reminders.Add(Reminder.CreateRelativeReminder(new TimeSpan(2, 0, 0, 0)));
                            }
                        }

                    }
                    if (reminders != null)
                    {
                        foreach (var r in reminders)
                        {
                            switch (r.View)
                            {
                                case "relative":
                                    TimeSpan tt = DateUtils.ConvertToDateTime(Task.StartAt) - DateUtils.ConvertToDateTime(r.Time);

                                    // Offsets are compared as exact TimeSpans, so a stored
                                    // reminder 15 minutes before the start ticks the 15-minute
                                    // entry instead of adding a copy.
                                    var showR = Reminders.FirstOrDefault(p => p.IsRelative && p.RelativeTimeSpan == tt);
                                    if (showR != null)
                                    {
                                        showR.IsChecked = true;
                                    }
                                    else
                                    {
                                        Reminder rr = Reminder.CreateRelativeReminder(tt);
                                        rr.IsChecked = true;
                                        Reminders.Add(rr);
                                    }

                                    break;
                                case "absolute":
                                    Reminder ar = Reminder.CreateAbsoluteReminder(DateUtils.ConvertToDateTime(r.Time));

                                    ar.IsChecked = true;
                                    Reminders.Insert(0, ar);
                                    break;
                            }
                        }
                    }
                    RaisePropertyChanged(() => ReminderString);
                });
        }

        /// <summary>
        /// Returns true when Task.Reminders already holds a reminder at exactly this millisecond
        /// time.
        /// </summary>
        private bool IsTimeSpanExist(long t)
        {
            foreach (var r in Task.Reminders)
            {
                if (r.Time == t)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Rebuilds Task.Reminders from the checked entries. Relative entries get the start minus
        /// their offset and absolute ones keep their own time. A time already present is not added
        /// twice, and ReminderCount is set to the size of the resulting list.
        /// </summary>
        private void HandlerReminders()
        {
            if (Task.Reminders == null)
            {
                Task.Reminders = new List<TReminder>();
            }

            Task.Reminders.Clear();

            var checks = Reminders.Where(p => p.IsChecked).ToList();

            foreach (var r in checks)
            {
                if (r.IsRelative)
                {
                    // Example: a start of 09:00 with a 15-minute offset gives a reminder at 08:45.
                    var time = DateUtils.TotalMilliseconds(DateUtils.ConvertToDateTime(Task.StartAt) - r.RelativeTimeSpan);
                    if (!IsTimeSpanExist(time))
                        Task.Reminders.Add(new TReminder
                        {
                            Id = Guid.NewGuid(),
                            Mode = "popup",
                            View = "relative",
                            Time = time
                        });
                }
                else
                {
                    var time = DateUtils.TotalMilliseconds(r.DateTime);
                    if (!IsTimeSpanExist(time))
                    {
                        Task.Reminders.Add(new TReminder
                        {
                            Id = Guid.NewGuid(),
                            Mode = "popup",
                            View = "absolute",
                            Time = DateUtils.TotalMilliseconds(r.DateTime)
                        });
                    }
                }
            }

            Task.ReminderCount = Task.Reminders.Count;

            RaisePropertyChanged(() => ReminderString);
        }
        #endregion
        #region Repeat Dedinations
        /// <summary>
        /// Pairs a repeat mode with its localized name for the mode list.
        /// </summary>
        public class RepeatModeDisplay
        {
            public DataAccess.Common.RepeatMode Id { get; set; }
            public String Name { get; set; }
        }

        /// <summary>
        /// One day button of the weekly editor. Day uses DayOfWeek numbering, 0 for Sunday through
        /// 6 for Saturday, which matches the stored RepeatDay lists.
        /// </summary>
        public class RepeatWeekDay : ViewModelBase
        {
            private int _day;
            private bool _isSelected = false;
            public int Day
            {
                get { return _day; }
                set
                {
                    if (_day != value)
                    {
                        _day = value;
                        RaisePropertyChanged(() => Day);
                    }
                }
            }

            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        RaisePropertyChanged(() => IsSelected);
                    }
                }
            }
        }

        /// <summary>
        /// Class-wide NLog logger for the conversion and notification errors that the property code
        /// catches.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        /// <summary>
        /// RepeatMonthlyDays offers days 1 to 31, and RepeatMonthlyString1s the week ordinals, with
        /// -1 for the last week. RepeatMonthlyString2s lists the weekdays from Monday, with Sunday
        /// (0) last. InitRepeat builds all of them.
        /// </summary>
        public ObservableCollection<RepeatModeDisplay> RepeatModes { get; set; }
        public ObservableCollection<int> RepeatMonthlyString1s { get; set; }
        public ObservableCollection<int> RepeatMonthlyString2s { get; set; }
        public ObservableCollection<int> RepeatMonthlyDays { get; set; }

        public ObservableCollection<RepeatWeekDay> RepeatWeekdays { get; set; }

        private RepeatMode _repeatMode;

        /// <summary>
        /// Selected repeat mode. A change resets RepeatCycle to 1 and clears RepeatDeadline, so
        /// callers that restore those values must set the mode first. Weekday selects Monday to
        /// Friday only, and Weekly selects today's weekday when no day is selected.
        /// </summary>
        public RepeatMode SelectedRepeatMode
        {
            get
            {
                return _repeatMode;
            }
            set
            {
                if (_repeatMode != value)
                {
                    this._repeatMode = value;

                    this.RepeatCycle = 1;
                    if (RepeatDeadline != 0)
                    {
                        RepeatDeadline = 0;
                    }

                    if (SelectedRepeatMode == RepeatMode.Weekday)
                    {
                        foreach (var item in RepeatWeekdays)
                        {
                            if (item.Day > 0 && item.Day < 6)
                            {
                                item.IsSelected = true;
                            }
                            else
                            {
                                item.IsSelected = false;
                            }
                        }
                    }
                    else if (SelectedRepeatMode == RepeatMode.Weekly)
                    {
                        var select = RepeatWeekdays.Where(p => p.IsSelected).Count();

                        //set today selected if not selected.
                        if (select == 0)
                        {
                            int day = (int)DateUtils.ConvertToDateTime(DateUtils.Now()).DayOfWeek;
                            // Casting DayOfWeek gives 0 for Sunday through 6 for Saturday,
                            // matching the Day values in RepeatWeekdays.
                            RepeatWeekdays.FirstOrDefault(p => p.Day == day).IsSelected = true;
                        }
                    }


                    RaisePropertyChanged<RepeatMode>(() => SelectedRepeatMode);
                }
            }
        }


        /// <summary>
        /// Repeat interval; 1 means every day, week, month or year, and larger values pick the
        /// plural formats in RepeatOkCommand.
        /// </summary>
        public int RepeatCycle
        {
            get { return _repeatCycle; }
            set
            {
                if (_repeatCycle != value)
                {
                    _repeatCycle = value;
                    RaisePropertyChanged(() => RepeatCycle);
                }
            }
        }

        /// <summary>
        /// End of the repeat in milliseconds, zero for none. Any change closes the repeat calendar.
        /// </summary>
        public long RepeatDeadline
        {
            get { return _repeatDeadline; }
            set
            {
                if (_repeatDeadline != value)
                {
                    _repeatDeadline = value;
                    this.IsRepeatCalendarOpen = false;
                    RaisePropertyChanged(() => RepeatDeadline);
                }
            }
        }

        /// <summary>
        /// Day of the month for monthly repeats, 1 to 31; RepeatOkCommand stores days above 28 as
        /// negatives.
        /// </summary>
        public int MonthlyRepeatDay
        {
            get { return _monthlyRepeatDay; }
            set
            {
                if (_monthlyRepeatDay != value)
                {
                    _monthlyRepeatDay = value;
                    RaisePropertyChanged(() => MonthlyRepeatDay);
                }
            }
        }

        /// <summary>
        /// Week ordinal for monthly repeats: 1 to 4, or -1 for the last week.
        /// </summary>
        public int MonthlyRepeatWeek1
        {
            get { return _monthlyRepeatWeek1; }
            set
            {
                if (_monthlyRepeatWeek1 != value)
                {
                    _monthlyRepeatWeek1 = value;
                    RaisePropertyChanged(() => MonthlyRepeatWeek1);
                }
            }
        }

        /// <summary>
        /// Weekday for monthly repeats, from 0 for Sunday through 6.
        /// </summary>
        public int MonthlyRepeatWeek2
        {
            get { return _monthlyRepeatWeek2; }
            set
            {
                if (_monthlyRepeatWeek2 != value)
                {
                    _monthlyRepeatWeek2 = value;
                    RaisePropertyChanged(() => MonthlyRepeatWeek2);
                }
            }
        }

        /// <summary>
        /// The two monthly options exclude each other: turning one on turns the other off.
        /// </summary>
        public bool IsMonthlyRepeatOnDays
        {
            get { return _isMonthlyRepeatOnDays; }
            set
            {
                if (_isMonthlyRepeatOnDays != value)
                {
                    _isMonthlyRepeatOnDays = value;
                    if (IsMonthlyRepeatOnDays)
                    {
                        IsMonthlyRepeatOnWeek = false;
                    }

                    RaisePropertyChanged(() => IsMonthlyRepeatOnDays);
                }
            }
        }

        public bool IsMonthlyRepeatOnWeek
        {
            get { return _isMonthlyRepeatOnWeek; }
            set
            {
                if (_isMonthlyRepeatOnWeek != value)
                {
                    _isMonthlyRepeatOnWeek = value;
                    if (IsMonthlyRepeatOnWeek)
                    {
                        IsMonthlyRepeatOnDays = false;
                    }
                    RaisePropertyChanged(() => IsMonthlyRepeatOnWeek);
                }
            }
        }

        /// <summary>
        /// True while the task carries a repeat mode; RepeatOkCommand, RepeatRemoveCommand and
        /// ClearTaskRepeat raise it.
        /// </summary>
        public bool HasRepeat
        {
            get
            {
                return !String.IsNullOrWhiteSpace(Task.RepeatMode);
            }
        }

        private ICommand _repeatOkCommand = null;

        /// <summary>
        /// Encodes the editor state into the task's repeat fields and builds RepeatString. It first
        /// clears every repeat field and then writes only the ones the chosen mode needs, so values
        /// left from another mode do not remain. A deadline adds RepeatEndsOn and an "until" suffix
        /// to the tip. Finally, absolute reminders are removed from the task.
        /// </summary>
        public ICommand RepeatOkCommand
        {
            get
            {
                if (_repeatOkCommand == null)
                {
                    _repeatOkCommand = new RelayCommand(
                        () =>
                        {
                            IsRepeatOpen = false;

                            ClearTaskRepeat();
                            String tips = string.Empty;
                            Task.RepeatCycle = 0;
                            Task.RepeatDate = null;
                            Task.RepeatDay = null;
                            Task.RepeatEndsOn = 0;
                            Task.RepeatMode = null;
                            Task.RepeatMonth = null;
                            Task.RepeatWeek = null;
                            if (SelectedRepeatMode.Equals(RepeatMode.Daily))
                            {
                                HandlerDaily(out tips);
                            }
                            else if (SelectedRepeatMode.Equals(RepeatMode.Weekday))
                            {
                                HandlerWeekday(out tips);
                            }
                            else if (SelectedRepeatMode.Equals(RepeatMode.Weekly))
                            {
                                #region Weekly
                                //RepeatDay
                                if (RepeatWeekdays.Where(p => p.IsSelected).Count() == 7)
                                {
                                    // All seven days with a cycle of 1 is stored as a daily rule.
                                    // With a longer cycle it stays weekly, with every day listed.
                                    if (RepeatCycle == 1)
                                    {
                                        HandlerDaily(out tips);
                                    }
                                    else
                                    {
                                        tips = String.Format(App.Message("weeklys_formatter_allday"), RepeatCycle);
                                        Task.RepeatCycle = RepeatCycle;
                                        Task.RepeatMode = "weekly";
                                        Task.RepeatDay = "1,2,3,4,5,6,0";
                                    }
                                }
                                else if (RepeatWeekdays.FirstOrDefault(p => p.Day == 1).IsSelected && RepeatWeekdays.FirstOrDefault(p => p.Day == 2).IsSelected && RepeatWeekdays.FirstOrDefault(p => p.Day == 3).IsSelected && RepeatWeekdays.FirstOrDefault(p => p.Day == 4).IsSelected && RepeatWeekdays.FirstOrDefault(p => p.Day == 5).IsSelected && !RepeatWeekdays.FirstOrDefault(p => p.Day == 6).IsSelected && !RepeatWeekdays.FirstOrDefault(p => p.Day == 0).IsSelected)
                                {
                                    if (RepeatCycle == 1)
                                    {
                                        HandlerWeekday(out tips);
                                    }
                                    else
                                    {
                                        tips = String.Format(App.Message("weeklys_formatter_weekday"), RepeatCycle);
                                        Task.RepeatCycle = RepeatCycle;
                                        Task.RepeatMode = "weekly";
                                        Task.RepeatDay = "1,2,3,4,5";
                                    }
                                }
                                else
                                {
                                    // Any other set of days is stored as comma-separated numbers
                                    // in collection order, Sunday first. Example: Sunday and
                                    // Wednesday give RepeatDay "0,3" and their localized names
                                    // joined by 、.
                                    var repeatStrings = string.Empty;

                                    var days = string.Empty;
                                    foreach (var day in RepeatWeekdays)
                                    {
                                        if (day.IsSelected)
                                        {
                                            var dayString = ConvertIntWeekdayToString(day.Day);
                                            repeatStrings += string.IsNullOrEmpty(repeatStrings) ? dayString : String.Format("、{0}", dayString);

                                            days += string.IsNullOrEmpty(days) ? day.Day.ToString() : String.Format(",{0}", day.Day);

                                        }
                                    }

                                    if (RepeatCycle == 1)
                                    {
                                        tips = String.Format(App.Message("weekly_formatter"), repeatStrings);
                                    }
                                    else
                                    {
                                        tips = String.Format(App.Message("weeklys_formatter"), RepeatCycle, repeatStrings);
                                    }
                                    Task.RepeatCycle = RepeatCycle;
                                    Task.RepeatMode = "weekly";
                                    Task.RepeatDay = days;
                                }
                                #endregion


                            }
                            else if (SelectedRepeatMode.Equals(RepeatMode.Monthly))
                            {
                                string Monthderived = string.Empty;
                                if (IsMonthlyRepeatOnDays)
                                {
                                    Monthderived = String.Format(App.Message("monthlys_formatter_day"), MonthlyRepeatDay);
                                    // Example: 30 is stored as "-2" and 31 as "-1", while 28 stays
                                    // "28"; Create adds 32 back when it loads the rule.
                                    Task.RepeatDate = MonthlyRepeatDay > 28 ? (MonthlyRepeatDay - 32).ToString() : MonthlyRepeatDay.ToString();
                                }
                                else if (IsMonthlyRepeatOnWeek)
                                {
                                    // Example: week 2 and day 3 give the localized Second and
                                    // Wednesday labels and store RepeatWeek "2" and RepeatDay "3".
                                    Monthderived = String.Format("{0} {1}", ConvertMonthlyString1(MonthlyRepeatWeek1), ConvertIntWeekdayToString(MonthlyRepeatWeek2));
                                    Task.RepeatWeek = MonthlyRepeatWeek1.ToString();
                                    Task.RepeatDay = MonthlyRepeatWeek2.ToString();
                                }

                                if (RepeatCycle == 1)
                                {
                                    tips = String.Format(App.Message("monthly_formatter"), Monthderived);
                                }
                                else
                                {
                                    tips = String.Format(App.Message("monthlys_formatter"), RepeatCycle, Monthderived);
                                }
                                Task.RepeatCycle = RepeatCycle;
                                Task.RepeatMode = "monthly";

                            }
                            else if (SelectedRepeatMode.Equals(RepeatMode.Yearly))
                            {
                                if (RepeatCycle == 1)
                                {
                                    tips = String.Format(App.Message("yearly_formatter"), String.Format("{0}/{1}", Task.StartAtDateTime.Month, Task.StartAtDateTime.Day));
                                }
                                else
                                {
                                    tips = String.Format(App.Message("yearlys_formatter"), RepeatCycle, String.Format("{0}/{1}", Task.StartAtDateTime.Month, Task.StartAtDateTime.Day));
                                }
                                Task.RepeatMode = "yearly";
                                Task.RepeatCycle = RepeatCycle;

                                // The month is stored zero-based and the day is taken from the
                                // start. Example: a start on 5 March gives RepeatMonth "2" and
                                // RepeatDate "5".
                                Task.RepeatMonth = (Task.StartAtDateTime.Month - 1).ToString();
                                Task.RepeatDate = Task.StartAtDateTime.Day.ToString();
                            }




                            // Reads the backing field of RepeatDeadline, and the deadline in the
                            // tip is formatted as a date only.
                            if (_repeatDeadline != 0)
                            {
                                Task.RepeatEndsOn = _repeatDeadline;
                                tips = String.Format(App.Message("until_formatter"), tips, DateTimeFormater.ToDateString(DateUtils.ConvertToDateTime(Task.RepeatEndsOn)));
                            }

                            RepeatString = tips;

                            // Absolute reminders are removed from the end backwards, so RemoveAt
                            // does not shift entries still to be checked. The loop indexes by
                            // ReminderCount, so the count must match the list.
                            if (Task.ReminderCount > 0)
                            {
                                for (int i = Task.ReminderCount - 1; i >= 0; i--)
                                {
                                    if (Task.Reminders[i].View == "absolute")
                                    {
                                        Task.Reminders.RemoveAt(i);
                                        Task.ReminderCount--;
                                    }
                                }

                            }


                            RaisePropertyChanged(() => ReminderString);
                            RaisePropertyChanged(() => HasRepeat);

                        });
                }
                return _repeatOkCommand;
            }
        }

        private ICommand _repeatWeekBtnCommand = null;

        /// <summary>
        /// Toggles one weekday in the weekly editor. Clicks are ignored in Weekday mode, where the
        /// days are fixed, and the last selected day cannot be turned off, so at least one day
        /// stays selected.
        /// </summary>
        public ICommand RepeatWeekBtnCommand
        {
            get
            {
                if (_repeatWeekBtnCommand == null)
                {
                    _repeatWeekBtnCommand = new RelayCommand<int>(
                        (day) =>
                        {
                            if (SelectedRepeatMode == RepeatMode.Weekday)
                            {
                                return;
                            }
                            int tmp = RepeatWeekdays.Where(p => p.IsSelected).Count();
                            var w = RepeatWeekdays.FirstOrDefault(p => p.Day == day);
                            if (w != null)
                            {
                                if (tmp == 1 && w.IsSelected)
                                {
                                    return;
                                }
                                w.IsSelected = !w.IsSelected;
                            }
                        });
                }

                return _repeatWeekBtnCommand;
            }
        }

        private int _repeatCycle;

        private long _repeatDeadline = 0;

        private int _monthlyRepeatDay;

        private int _monthlyRepeatWeek1;

        private int _monthlyRepeatWeek2;

        private bool _isMonthlyRepeatOnDays;

        private bool _isMonthlyRepeatOnWeek;

        private ICommand _repeatRemoveCommand = null;

        /// <summary>
        /// Clears the task's repeat fields, then notifies the mode and HasRepeat.
        /// </summary>
        public ICommand RepeatRemoveCommand
        {
            get
            {
                if (_repeatRemoveCommand == null)
                    _repeatRemoveCommand = new RelayCommand(
                        () =>
                        {
                            ClearTaskRepeat();
                            RaisePropertyChanged(() => SelectedRepeatMode);
                            RaisePropertyChanged(() => HasRepeat);
                        });

                return _repeatRemoveCommand;

            }
        }

        /// <summary>
        /// Opens the repeat editor only for Today, Tomorrow and Scheduled tasks, and only when
        /// RepeatNo is empty. A task without a rule starts in Daily mode.
        /// </summary>
        private void CreateRepeatCommand()
        {
            _popupRepeatCommand = new RelayCommand(
                () =>
                {
                    HideAllPopups();
                    //只能在today、tomorrow、后天的时候，才能设置重复规则
                    if (Task.BoxType == BoxTypes.Tomorrow || Task.BoxType == BoxTypes.Today || Task.BoxType == BoxTypes.Scheduled)
                    {
                        if (String.IsNullOrEmpty(Task.RepeatNo))
                        {
                            if (String.IsNullOrEmpty(Task.RepeatMode))
                            {
                                SelectedRepeatMode = RepeatMode.Daily;
                            }
                            IsRepeatOpen = true;
                        }
                    }
                });
        }

        /// <summary>
        /// Sets the repeat editor's defaults: the mode list, Daily with a cycle of 1, no weekday
        /// selected, and monthly on a day. The day, week ordinal and weekday are taken from today.
        /// Create overwrites these from a stored rule.
        /// </summary>
        private void InitRepeat()
        {
            RepeatModes = new ObservableCollection<RepeatModeDisplay>();

            RepeatModes.Add(new RepeatModeDisplay() { Id = RepeatMode.Daily, Name = App.Message("Daily") });
            RepeatModes.Add(new RepeatModeDisplay() { Id = RepeatMode.Weekly, Name = App.Message("Weekly") });
            RepeatModes.Add(new RepeatModeDisplay() { Id = RepeatMode.Weekday, Name = App.Message("Weekday") });


            RepeatModes.Add(new RepeatModeDisplay() { Id = RepeatMode.Monthly, Name = App.Message("Monthly") });
            RepeatModes.Add(new RepeatModeDisplay() { Id = RepeatMode.Yearly, Name = App.Message("Yearly") });



            if (!String.IsNullOrWhiteSpace(this.Task.RepeatMode))
            {
                if (this.Task.RepeatMode.Equals(RepeatMode.Monthly.ToString()))
                {
                    _repeatMode = RepeatMode.Monthly;
                }
                else if (this.Task.RepeatMode.Equals(RepeatMode.Weekly.ToString()))
                {
                    _repeatMode = RepeatMode.Weekly;
                }
                else if (this.Task.RepeatMode.Equals(RepeatMode.Yearly.ToString()))
                {
                    _repeatMode = RepeatMode.Yearly;
                }
            }


            _repeatMode = RepeatMode.Daily;
            RepeatCycle = 1;
            RaisePropertyChanged<RepeatMode>(() => SelectedRepeatMode);

            RepeatWeekdays = new ObservableCollection<RepeatWeekDay>() 
            {
                new RepeatWeekDay { Day = 0, IsSelected = false },
                new RepeatWeekDay { Day = 1, IsSelected = false },
                new RepeatWeekDay { Day = 2, IsSelected = false },
                new RepeatWeekDay { Day = 3, IsSelected = false },
                new RepeatWeekDay { Day = 4, IsSelected = false },
                new RepeatWeekDay { Day = 5, IsSelected = false },
                new RepeatWeekDay { Day = 6, IsSelected = false }
            };

            IsMonthlyRepeatOnDays = true;
            RepeatMonthlyDays = new ObservableCollection<int>();
            // Every day from 1 to 31 is offered whatever the month; RepeatOkCommand encodes the
            // days above 28 as negatives.
            for (int i = 1; i <= 31; i++)
            {
                RepeatMonthlyDays.Add(i);
            }
            MonthlyRepeatDay = DateUtils.ConvertToDateTime(DateUtils.Now()).Day;
            RepeatMonthlyString1s = new ObservableCollection<int>() { 1, 2, 3, 4, -1 };

            int weekOfMonth = WeekOfMonth(DateUtils.ConvertToDateTime(DateUtils.Now()));
            // A fifth or sixth week of the month maps to -1, the last week.
            MonthlyRepeatWeek1 = weekOfMonth >= 5 ? -1 : weekOfMonth;

            RepeatMonthlyString2s = new ObservableCollection<int>() { 1, 2, 3, 4, 5, 6, 0 };
            MonthlyRepeatWeek2 = (int)DateUtils.ConvertToDateTime(DateUtils.Now()).DayOfWeek;
        }

        /// <summary>
        /// Returns the localized weekday name for 0 (Sunday) through 6 (Saturday); any other value
        /// yields an empty string.
        /// </summary>
        private string ConvertIntWeekdayToString(int day)
        {
            var ret = string.Empty;
            switch (day)
            {
                case 0:
                    ret = App.Message(MONTHLYREPEAT_WEEK_SUN);
                    break;
                case 1:
                    ret = App.Message(MONTHLYREPEAT_WEEK_MON);
                    break;
                case 2:
                    ret = App.Message(MONTHLYREPEAT_WEEK_TUE);
                    break;
                case 3:
                    ret = App.Message(MONTHLYREPEAT_WEEK_WED);
                    break;
                case 4:
                    ret = App.Message(MONTHLYREPEAT_WEEK_THU);
                    break;
                case 5:
                    ret = App.Message(MONTHLYREPEAT_WEEK_FRI);
                    break;
                case 6:
                    ret = App.Message(MONTHLYREPEAT_WEEK_SAT);
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Returns the localized week ordinal; -1 is the last week, and any unknown value falls
        /// back to First.
        /// </summary>
        private string ConvertMonthlyString1(int num)
        {
            var ret = string.Empty;

            switch (num)
            {
                case 1:
                    ret = App.Message("First");
                    break;
                case 2:
                    ret = App.Message("Second");
                    break;
                case 3:
                    ret = App.Message("Third");
                    break;
                case 4:
                    ret = App.Message("Fourth");
                    break;
                case -1:
                    ret = App.Message("The Last");
                    break;
                default:
                    ret = App.Message("First");
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Daily rule: mode "daily" with the current cycle, and a singular or plural tip depending
        /// on that cycle.
        /// </summary>
        private void HandlerDaily(out string tips)
        {
            if (RepeatCycle == 1)
            {
                tips = App.Message("daily_formatter");
            }
            else
            {
                tips = String.Format(App.Message("dailys_formatter"), RepeatCycle);
            }
            Task.RepeatMode = "daily";
            Task.RepeatCycle = RepeatCycle;
        }
        /// <summary>
        /// Weekday rule, stored as weekly Monday to Friday with a fixed cycle of 1.
        /// </summary>
        private void HandlerWeekday(out string tips)
        {
            tips = App.Message("every_weekday");
            Task.RepeatMode = "weekly";
            Task.RepeatCycle = 1;
            Task.RepeatDay = "1,2,3,4,5";
        }

        /// <summary>
        /// Clears every repeat field on the task and RepeatString, then notifies HasRepeat. Editor
        /// fields such as SelectedRepeatMode keep their values.
        /// </summary>
        private void ClearTaskRepeat()
        {
            Task.RepeatMode = null;
            Task.RepeatCycle = 1;
            Task.RepeatDate = null;
            Task.RepeatDay = null;
            Task.RepeatMonth = null;
            Task.RepeatWeek = null;
            Task.RepeatEndsOn = 0;

            RepeatString = null;

            RaisePropertyChanged(() => HasRepeat);
        }

        /// <summary>
        /// 某月中的第几周
        /// </summary>
        /// <param name="day">传入当前日期</param>
        /// <returns>返回第几周</returns>
        private int WeekOfMonth(DateTime day)
        {
            // Builds the first of the month by parsing year-month-1, then counts the Sundays from
            // the 2nd up to the given day, each of which starts a new week.
            string year = day.Year.ToString();
            string month = day.Month.ToString();
            string str = year + "-" + month + "-1";

            DateTime dt = DateTime.Parse(str);

            int days = day.Day - dt.Day;//差距天数
            int weekCount = 1;

            // Example: in a month that starts on a Wednesday, the 10th gives days = 9. The only
            // Sunday from the 2nd to the 10th is the 5th, so the result is 2.
            for (int i = 1; i <= days; i++)
            {
                DateTime next = dt.AddDays(i);
                if (next.DayOfWeek == DayOfWeek.Sunday)
                {
                    weekCount++;
                }
            }

            return weekCount;
        }
        #endregion
    }
}
