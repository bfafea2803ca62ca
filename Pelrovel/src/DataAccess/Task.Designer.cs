using System;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="Task")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Task : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Task object.
        /// </summary>
        /// <param name="actived">Initial value of the Actived property.</param>
        /// <param name="activeNotice">Initial value of the ActiveNotice property.</param>
        /// <param name="allDay">Initial value of the AllDay property.</param>
        /// <param name="archivedAt">Initial value of the ArchivedAt property.</param>
        /// <param name="assignmentCount">Initial value of the AssignmentCount property.</param>
        /// <param name="completedAt">Initial value of the CompletedAt property.</param>
        /// <param name="deletedAt">Initial value of the DeletedAt property.</param>
        /// <param name="endAt">Initial value of the EndAt property.</param>
        /// <param name="hiddenAt">Initial value of the HiddenAt property.</param>
        /// <param name="invented">Initial value of the Invented property.</param>
        /// <param name="now">Initial value of the Now property.</param>
        /// <param name="priority">Initial value of the Priority property.</param>
        /// <param name="reminderCount">Initial value of the ReminderCount property.</param>
        /// <param name="repeatCycle">Initial value of the RepeatCycle property.</param>
        /// <param name="repeatEndsOn">Initial value of the RepeatEndsOn property.</param>
        /// <param name="startAt">Initial value of the StartAt property.</param>
        /// <param name="tagCount">Initial value of the TagCount property.</param>
        /// <param name="trashedAt">Initial value of the TrashedAt property.</param>
        /// <param name="updatedAt">Initial value of the UpdatedAt property.</param>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="estimatedTime">Initial value of the EstimatedTime property.</param>
        /// <param name="spentTime">Initial value of the SpentTime property.</param>
        /// <param name="uSN">Initial value of the USN property.</param>
        /// <param name="pos">Initial value of the Pos property.</param>
        /// <param name="createAt">Initial value of the CreateAt property.</param>
        public static Task CreateTask(bool actived, bool activeNotice, bool allDay, long archivedAt, int assignmentCount, long completedAt, long deletedAt, long endAt, long hiddenAt, bool invented, bool now, int priority, int reminderCount, int repeatCycle, long repeatEndsOn, long startAt, int tagCount, long trashedAt, long updatedAt, global::System.Guid id, int estimatedTime, int spentTime, long uSN, long pos, long createAt)
        {
            Task task = new Task();
            task.Actived = actived;
            task.ActiveNotice = activeNotice;
            task.AllDay = allDay;
            task.ArchivedAt = archivedAt;
            task.AssignmentCount = assignmentCount;
            task.CompletedAt = completedAt;
            task.DeletedAt = deletedAt;
            task.EndAt = endAt;
            task.HiddenAt = hiddenAt;
            task.Invented = invented;
            task.Now = now;
            task.Priority = priority;
            task.ReminderCount = reminderCount;
            task.RepeatCycle = repeatCycle;
            task.RepeatEndsOn = repeatEndsOn;
            task.StartAt = startAt;
            task.TagCount = tagCount;
            task.TrashedAt = trashedAt;
            task.UpdatedAt = updatedAt;
            task.Id = id;
            task.EstimatedTime = estimatedTime;
            task.SpentTime = spentTime;
            task.USN = uSN;
            task.Pos = pos;
            task.CreateAt = createAt;
            return task;
        }

        public static Task CreateTask(global::System.Guid id)
        {
            return new Task
            {
                Actived = false,
                ActiveNotice = false,
                AllDay = true,
                ArchivedAt = 0,
                AssignmentCount = 0,
                CompletedAt = 0,
                DeletedAt = 0,
                EndAt = 0,
                HiddenAt = 0,
                Invented = false,
                Now = false,
                Pos = 0,
                Priority = (int)Common.PriorityEnum.None,
                ReminderCount = 0,
                RepeatCycle = 1,
                RepeatEndsOn = 0,
                StartAt = 0,
                TagCount = 0, 
                TrashedAt = 0,
                UpdatedAt = 0,
                Id = id,
                DataType = "task",
                AssignmentAutoComplete = "ACAAC",
                Subtasks=new System.Collections.ObjectModel.ObservableCollection<Pelrovel.DataAccess.SubTask>()
            };
        }
        public static Task CreateProject(global::System.Guid id)
        {
            return new Task
            {
                Actived = false,
                ActiveNotice = false,
                AllDay = true,
                ArchivedAt = 0,
                AssignmentCount = 0,
                CompletedAt = 0,
                DeletedAt = 0,
                EndAt = 0,
                HiddenAt = 0,
                Invented = false,
                Now = false,
                Pos = 0,
                Priority = (int)Common.PriorityEnum.None,
                ReminderCount = 0,
                RepeatCycle = 1,
                RepeatEndsOn = 0,
                StartAt = 0,
                TagCount = 0,
                TrashedAt = 0,
                UpdatedAt = 0,
                Id = id,
                DataType = "project",
            };
        }
        #endregion
        #region Non-Primitive Properties
        public System.Collections.Generic.List<string> TagList { get; set; }     
        public System.Collections.Generic.List<TAssignmentItem> AssignmentItems { get; set; }    
        public System.Collections.Generic.List<TReminder> Reminders { get; set; }       
        public System.Collections.ObjectModel.ObservableCollection<SubTask> Subtasks { get; set; }
        public object Remain{get;set;}
        public static implicit operator DataAccess.Goal(Task t)
        {
            return t.Remain as Goal;
        }
        public static implicit operator Task(DataAccess.Goal g)
        {
            return new Task
            {
                _GoalId = g.UUID,
                Note = "Goal",
                Remain = g
            };
        }
        private bool _isSelected;
        public bool IsSelected
        {
            get 
            { 
                return _isSelected;
            }
            set 
            { 
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.OnPropertyChanged("IsSelected");
                }
            }
        }

        private bool _isNew;
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    OnPropertyChanged("IsNew");
                }
            }
        }

        private bool _isPackup;
        public bool IsPackup
        {
            get
            {
                return _isPackup;
            }
            set
            {
                _isPackup = value;
                OnPropertyChanged("IsPackup");
            }
        }
        public bool IsShowByTask
        {
            get
            {
                if (DataType.Equals("project"))//如果是项目，不显示
                {
                    return false;
                }
                else//如果是任务，则显示
                {
                    return true;
                }
            }
        }
        private Common.BoxTypes _boxType;
        public Common.BoxTypes BoxType
        {
            get
            {
                return _boxType;
            }
            set 
            {
                if (_boxType != value)
                {
                    _boxType = value;
                    OnPropertyChanged("BoxType");
                    OnPropertyChanged("IsShowStartAt");
                    OnPropertyChanged("IsShowEndAt");
                    OnPropertyChanged("TimeForDetail");
                }
            }
        }

        public bool HasNote
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Note);
            }
        }

        //Assign to
        public bool HasAssignTo
        {
            get
            {
                return AssignmentCount > 0;
            }
        }

        //Forward by
        public bool HasSend
        {
            get
            {
                return Sender != null || SenderEmail != null;
            }
        }

        #region Context
        private string _contextName;
        public string ContextName
        {
            get
            {
                return _contextName;
            }
            set
            {
                if (_contextName != value)
                {
                    _contextName = value;
                    OnPropertyChanged("ContextName");
                }
            }
        }
        #endregion

        #region Project
        private string _projectName;
        public string ProjectName
        {
            get
            {
                return _projectName;
            }
            set
            {
                if (_projectName != value)
                {
                    _projectName = value;
                    OnPropertyChanged("ProjectName");
                }
            }
        }

        private int _countOfUnCOmpleted;
        public int CountOfUnCompleted
        {
            get { return _countOfUnCOmpleted; }
            set
            {
                if (_countOfUnCOmpleted != value)
                {
                    _countOfUnCOmpleted = value;
                    OnPropertyChanged("ProjectTaskCount");
                }
            }
        }

        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                if (_totalCount != value)
                {
                    _totalCount = value;
                    OnPropertyChanged("ProjectTaskCount");
                }
            }
        }

        public string ProjectTaskCount
        {
            get { return string.Format("{0} | {1}", CountOfUnCompleted, TotalCount); }
        }

        public string PriorityString
        {
            get
            {
                string val = string.Empty;
                switch (this.Priority)
                {
                    case (int)Common.PriorityEnum.None:
                        val = Pelrovel.im.App.Message(Common.PriorityEnum.None.ToString());
                        break;
                    case (int)Common.PriorityEnum.Low:
                        val = Pelrovel.im.App.Message(Common.PriorityEnum.Low.ToString());
                        break;
                    case (int)Common.PriorityEnum.Medium:
                        val = Pelrovel.im.App.Message(Common.PriorityEnum.Medium.ToString()); 
                        break;
                    case (int)Common.PriorityEnum.High:
                        val = Pelrovel.im.App.Message(Common.PriorityEnum.High.ToString());
                        break;
                    default:
                        break;
                }
                return val;
            }
        }
        #endregion

        #region Send By
        public bool HasForwardBy
        {
            get { return !string.IsNullOrWhiteSpace(Sender) || !string.IsNullOrWhiteSpace(SenderEmail); }
        }
        #endregion
        public bool HasAssignToOrForwardBy
        {
            get
            {
                return HasAssignTo || HasForwardBy;
            }
        }

        #region StartAt
        public DateTime StartAtDateTime
        {
            get
            {
                if (StartAt > 0)
                {
                    return Util.DateUtils.ConvertToDateTime(StartAt);
                }
                return DateTime.MinValue;
            }
        }

        public System.Windows.Media.SolidColorBrush StartAtColor
        {
            get
            {
                if (CompletedAt!=0)
                {
                    return System.Windows.Application.Current.Resources["CompeltedBrush"] as System.Windows.Media.SolidColorBrush;
                }
                else if (StartAt == 0 && DataType == "project")
                {
                    return System.Windows.Application.Current.Resources["OndueBrush"] as System.Windows.Media.SolidColorBrush;
                }
                else if (StartAt < Util.DateUtils.TotalMilliseconds(DateTime.Now) && !AllDay)
                {
                    return System.Windows.Application.Current.Resources["TimePassedBrush"] as System.Windows.Media.SolidColorBrush;
                }
                else if (StartAt < Util.DateUtils.StartOfTodayMills() && AllDay)
                {
                    return System.Windows.Application.Current.Resources["TimePassedBrush"] as System.Windows.Media.SolidColorBrush; 
                }
                else
                {
                    return System.Windows.Application.Current.Resources["OndueBrush"] as System.Windows.Media.SolidColorBrush; 
                }
            }
        }
        public bool IsShowStartAt
        {
            get
            {
                if (StartAt == 0 || HasRepeat )
                {
                    if (DataType == "task")
                    {
                        return false;
                    }
                }
                if (string.IsNullOrWhiteSpace(StartAtString))
                {
                    return false;
                }

                if (IsCompletedOrTrashBox())
                {
                    return false;
                }

                return true;
            }
        }

        private bool IsCompletedOrTrashBox()
        {
            return Common.BoxTypes.Completed.Equals(BoxType) || Common.BoxTypes.Trash.Equals(BoxType);
        }

        /// <summary>
        /// 是否有重复项
        /// </summary>
        public bool HasRepeat
        {
            get { return !string.IsNullOrWhiteSpace(RepeatMode) && string.IsNullOrWhiteSpace(RepeatNo); }
        }

        public bool HasReminder
        {
            get { return ReminderCount > 0; }
        }

        private Pelrovel.im.Application.Extentions.TaskDateExtention _extention=new Pelrovel.im.Application.Extentions.TaskDateExtention();

        public string StartAtString
        {
            get
            {
                return _extention.GetStartTimeShowString(this);
            }
        }

        private static string GetYear(DateTime dt)
        {
            return string.Format("{0}", dt.Year);
        }
        private static string GetMMdd(DateTime dt)
        {
            return Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(dt);
        }
        #endregion

        #region EndAt

        public DateTime EndAtDateTime
        {
            get
            {
                if (EndAt > 0)
                {
                    return Util.DateUtils.ConvertToDateTime(EndAt);
                }
                return DateTime.MinValue;
            }
        }

        public string EndAtString
        {
            get
            {
                return _extention.GetEndTimeShowString(this);
            }
        }

        public System.Windows.Media.SolidColorBrush EndAtColor
        {
            get
            {
                int diff = 0;
                if (string.IsNullOrWhiteSpace(RepeatMode))
                {
                    diff = Util.DateUtils.diffDay(EndAtDateTime, Util.DateUtils.StartOfToday());
                }
                else
                {
                    diff = Util.DateUtils.diffDay(Util.DateUtils.ConvertToDateTime(RepeatEndsOn), Util.DateUtils.StartOfToday());
                }
                
                if (diff <= 0)
                {
                    return System.Windows.Application.Current.Resources["TimePassedBrush"] as System.Windows.Media.SolidColorBrush;
                }
                else if (diff > 0 && diff <= 14)
                {
                    return System.Windows.Application.Current.Resources["EndAtDueBrush"] as System.Windows.Media.SolidColorBrush;
                }
                else
                {
                    return System.Windows.Application.Current.Resources["EndAtDueGt14Brush"] as System.Windows.Media.SolidColorBrush;
                }
            }
        }

        public bool IsShowEndAt
        {
            get
            {
                if (IsCompletedOrTrashBox())
                {
                    return false;
                }
                if (EndAt > 0)
                {
                    return true;
                }
                else
                {
                    if (RepeatEndsOn > 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private string GetHHmm(DateTime dt)
        {
            if (AllDay)//如果是全天时，则忽略时分秒.
            {
                return "";
            }
            return Pelrovel.im.Application.DateHelper.DateTimeFormater.ToTimeString(dt);
        }
        #endregion

        #region ContextString&ProjectString
        public string ContextString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(ContextName))
                {
                    return "@" + ContextName;
                }
                return null;
            }
        }

        public string ProjectString
        {
            get {
                if (!string.IsNullOrWhiteSpace(ProjectName))
                {
                    return "#" + ProjectName;
                }
                return null;
            }
        }

        public string GoalName
        {
            get;
            set;
        }
        public string GoalString
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(GoalName))
                {
                    return "◎" + GoalName;
                }
                return null;
            }
        }
        #endregion

        #region ContactAvatar
        public string ContactAvatar
        {
            get
            {
                if (_AssignmentCount != 0 && AssignmentItems.Count() > 0)
                {
                    TAssignmentItem ai = AssignmentItems[0];
                    
                    return "TEMP\\" + ai.UserId + ".ico";
                }
                else
                {
                    return "TEMP\\" + Sender + ".ico";
                }
            }
        }
        #endregion

        #region 子任务
        public bool HasSubTask
        {
            get
            {
                return Subtasks != null && Subtasks.Count > 0;
            }
        }

        public string GetNUUID()
        {
            string nuuid = UUID;
            if (!string.IsNullOrWhiteSpace(RepeatNo))
            {
                nuuid = nuuid + "_" + RepeatNo;
            }
            return nuuid;
        }
        #endregion

        public static readonly string[] DAY_OF_WEEK_SHORT = { "GroupTitleSunday", "GroupTitleMonday", "GroupTitleTuesday", "GroupTitleWednesday", "GroupTitleThursday", "GroupTitleFriday", "GroupTitleSaturday" };

        private bool _descriptionVisible;
        public bool DescriptionVisible
        {
            get
            { 
                return _descriptionVisible;
            }
            set
            {
                if (_descriptionVisible != value)
                {
                    _descriptionVisible = value;
                    OnPropertyChanged("DescriptionVisible");
                }
            }
        }

        public bool IsTask
        {
            get { return DataType == "task"; }
        }

        public Common.BoxTypes CurrBox { get; set; }
        public string CurrGroupBy { get; set; }

        public string TimeStringForDetail
        {
            get
            {
                if (StartAt != 0 && EndAt != 0)
                {
                    if (IsInTodayBox || IsInScheduledBox || IsInTomorrowBox)
                    {
                        if (TrashedAt == 0 && CompletedAt == 0)
                        {
                            if (AllDay)
                            {
                                string st = string.Empty;
                                string ed = string.Empty;
                                if (StartAtDateTime.Year == DateTime.Now.Year)
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(StartAtDateTime);
                                    if (StartAtDateTime.Date == DateTime.Now.Date)
                                    {
                                        st = Pelrovel.im.App.Message("GroupTitleToday");
                                    }
                                    else if (StartAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                    {
                                        st = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                    }
                                }
                                else
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(StartAtDateTime);   
                                }
                                if (EndAtDateTime.Year == DateTime.Now.Year)
                                {
                                    ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(EndAtDateTime);
                                    if (EndAtDateTime.Date == DateTime.Now.Date)
                                    {
                                        ed = Pelrovel.im.App.Message("GroupTitleToday");
                                    }
                                    else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                    {
                                        ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                    }
                                }
                                else
                                {
                                    ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(EndAtDateTime);
                                }
                                return string.Format("{0} - {1}", st, ed);
                            }
                            else
                            {
                                string st = string.Empty;
                                string ed = string.Empty;
                                if (StartAtDateTime.Year == DateTime.Now.Year)
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(StartAtDateTime);
                                }
                                else
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(StartAtDateTime);
                                }
                                if (EndAtDateTime.Year == DateTime.Now.Year)
                                {
                                    ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(EndAtDateTime);
                                }
                                else
                                {
                                    ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(EndAtDateTime);
                                    if (EndAtDateTime.Date == DateTime.Now.Date)
                                    {
                                        ed = Pelrovel.im.App.Message("GroupTitleToday");
                                    }
                                    else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                    {
                                        ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                    }
                                }
                                return string.Format("{0} - {1}", st, ed);   
                            }
                        }
                    }
                }
                if (StartAt != 0 && EndAt == 0)
                {
                    if (IsInTodayBox || IsInScheduledBox || IsInTomorrowBox)
                    {
                        if (CompletedAt == 0 && TrashedAt == 0)
                        {
                            if (AllDay)
                            {
                                string st = string.Empty;
                                if (StartAtDateTime.Year == DateTime.Now.Year)
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(StartAtDateTime);
                                    if (StartAtDateTime.Date == DateTime.Now.Date)
                                    {
                                        st = Pelrovel.im.App.Message("GroupTitleToday");
                                    }
                                    else if (StartAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                    {
                                        st = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                    }
                                }
                                else
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(StartAtDateTime);
                                }
                                return string.Format("{0}", st);
                            }
                            else
                            {
                                string st = string.Empty;
                                if (StartAtDateTime.Year == DateTime.Now.Year)
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(StartAtDateTime);
                                }
                                else
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(StartAtDateTime);
                                }
                                return string.Format("{0}", st);  
                            }
                        }
                    }
                }
                if (IsInWaitBox && _AssignmentCount > 0)
                {
                    string wait = Pelrovel.im.App.Message("Waiting");
                    string endString = string.Empty;
                    if (EndAtDateTime.Year == DateTime.Now.Year)
                    {
                        if (AllDay)
                        {
                            endString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(EndAtDateTime);
                            if (EndAtDateTime.Date == DateTime.Now.Date)
                            {
                                endString = Pelrovel.im.App.Message("GroupTitleToday");
                            }
                            else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                            {
                                endString = Pelrovel.im.App.Message("GroupTitleTomorrow");
                            }
                        }
                        else
                        {
                            endString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(EndAtDateTime);  
                        }
                    }
                    else
                    {
                        if (AllDay)
                        {
                            endString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(EndAtDateTime);
                            if (EndAtDateTime.Date == DateTime.Now.Date)
                            {
                                endString = Pelrovel.im.App.Message("GroupTitleToday");
                            }
                            else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                            {
                                endString = Pelrovel.im.App.Message("GroupTitleTomorrow");
                            }
                        }
                        else
                        {
                            endString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(EndAtDateTime); 
                        }
                        
                    }
                    DateTime sentDateTime = Pelrovel.DataAccess.Util.DateUtils.ConvertToDateTime(this.SentAt.Value);
                    string sentString = string.Empty;
                    if (sentDateTime.Year == DateTime.Now.Year)
                    {
                        sentString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(sentDateTime);
                    }
                    else
                    {
                        sentString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(sentDateTime);
                    }
                    if (EndAt == 0)
                    {
                        return string.Format("{0}, {2} {1}", wait, sentString, Pelrovel.im.App.Message("data_sent_at"));;
                    }
                    else
                    {
                        return string.Format("{0}, {3} {1} {4} {2}", wait, sentString, endString, Pelrovel.im.App.Message("data_sent_at"), Pelrovel.im.App.Message("due_on"));;
                    }
                }
                if (StartAt == 0 && EndAt != 0)
                {
                    if (IsInInboxBox || IsInSomeDayBox || IsInWaitBox || CompletedAt != 0 || TrashedAt != 0 || IsInNextBox)
                    {
                        string ed = string.Empty;
                        if (AllDay)
                        {
                            if (EndAtDateTime.Year == DateTime.Now.Year)
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(EndAtDateTime);
                                if (EndAtDateTime.Date == DateTime.Now.Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                            }
                            else
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(EndAtDateTime);
                            }
                        }
                        else
                        {
                            if (EndAtDateTime.Year == DateTime.Now.Year)
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(EndAtDateTime);
                            }
                            else
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(EndAtDateTime);
                            }
                        }
                        string st = string.Empty;
                        if (CompletedAt != 0)
                        {
                            st = Pelrovel.im.App.Message(Common.BoxTypes.Completed.ToString());
                        }
                        else if (TrashedAt != 0)
                        {
                            st = Pelrovel.im.App.Message(Common.BoxTypes.Trash.ToString());
                        }
                        else if (IsInInboxBox)
                        {
                            st = Pelrovel.im.App.Message(Common.BoxTypes.Inbox.ToString());
                        }
                        else if (IsInSomeDayBox)
                        {
                            st = Pelrovel.im.App.Message(Common.BoxTypes.Someday.ToString());
                        }
                        else if (IsInWaitBox)
                        {
                            st = Pelrovel.im.App.Message(Common.BoxTypes.Waiting.ToString());
                        }
                        else if (IsInNextBox)
                        {
                            st = Pelrovel.im.App.Message(Common.BoxTypes.Next.ToString());
                        }

                        string endWord = Pelrovel.im.App.Message("DueBy");
                        if (ed.Equals("Tomorrow"))
                        {
                            endWord = "due {0}";
                        }
                        endWord = string.Format(endWord, ed);

                        return string.Format("{0}, {1}", st, endWord);
                    }
                    
                }
                if (CompletedAt != 0)
                {
                    return CompleteTimeStringforDetail;
                }
                if (TrashedAt != 0)
                {
                    return TranshTimeStringForDetail;
                }
                if (StartAt != 0)//计划
                {
                    if (IsInWaitBox || CompletedAt !=0 || TrashedAt != 0)
                    {
                        string st = string.Empty;
                        string ed = string.Empty;
                        if (StartAtDateTime.Year == DateTime.Now.Year)
                        {
                            if (AllDay)
                            {
                                st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(StartAtDateTime);
                                if (StartAtDateTime.Date == DateTime.Now.Date)
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (StartAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                            }
                            else
                            {
                                st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(StartAtDateTime);  
                            }
                        }
                        else
                        {
                            if (AllDay)
                            {
                                st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(StartAtDateTime);
                                if (StartAtDateTime.Date == DateTime.Now.Date)
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (StartAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                            }
                            else
                            {
                                st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(StartAtDateTime); 
                            }
                            
                        }
                        if (EndAtDateTime.Year == DateTime.Now.Year)
                        {
                            if (AllDay)
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(EndAtDateTime);
                                if (EndAtDateTime.Date == DateTime.Now.Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                            }
                            else
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(EndAtDateTime);
                            }
                            
                        }
                        else
                        {
                            if (AllDay)
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(EndAtDateTime);
                                if (EndAtDateTime.Date == DateTime.Now.Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                            }
                            else
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(EndAtDateTime);
                            }
                            
                        }

                        string xs = string.Empty;
                        if (CompletedAt != 0)
                        {
                            xs = Pelrovel.im.App.Message(Common.BoxTypes.Completed.ToString());
                        }
                        else if (TrashedAt != 0)
                        {
                            xs = Pelrovel.im.App.Message(Common.BoxTypes.Trash.ToString());
                        }
                        else if (IsInWaitBox)
                        {
                            xs = Pelrovel.im.App.Message(Common.BoxTypes.Waiting.ToString());
                        }

                        if (_AssignmentCount > 0)
                        {
                            DateTime sentDateTime = Pelrovel.DataAccess.Util.DateUtils.ConvertToDateTime(this.SentAt.Value);
                            string sentString = string.Empty;
                            if (sentDateTime.Year == DateTime.Now.Year)
                            {
                                sentString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(EndAtDateTime);
                            }
                            else
                            {
                                sentString = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(EndAtDateTime);
                            }
                            if (EndAt == 0)
                            {
                                return string.Format("{0}, {2} {1}", xs, sentString, Pelrovel.im.App.Message("data_sent_at"));;
                            }
                            else
                            {
                                return string.Format("{0}, {3} {1} {4} {2}", xs, sentString, ed, Pelrovel.im.App.Message("data_sent_at"), Pelrovel.im.App.Message("due_on"));;
                            }
                        }
                        else
                        {
                            if (CompletedAt != 0 && EndAt == 0)
                            {
                                return string.Format("{0}, {1}", xs, st);
                            }
                            return string.Format("{0}, {1} - {2}", xs, st, ed);
                        }
                    }
                    
                }
                return string.Empty;
            }
        }

        public int CountOfTasks
        {
            get
            {
                if (DataType == "task")
                {
                    return 0;
                }
                if (DataType == "project")
                {
                    if (TrashedAt == 0 && CompletedAt == 0)
                    {
                        return Pelrovel.im.ViewModel.MainViewModel.PelrovelCache.AllLivedTasks == null ? 0 : 
                            Pelrovel.im.ViewModel.MainViewModel.PelrovelCache.AllLivedTasks.Count(t => 
                                {
                                        return t.ProjectId == UUID;
                                    });   
                    }
                    else if (TrashedAt != 0)
                    {
                        return Pelrovel.im.ViewModel.MainViewModel.PelrovelCache.AllTrashedTasks == null ? 0 :
                            Pelrovel.im.ViewModel.MainViewModel.PelrovelCache.AllTrashedTasks.Count(t => 
                                {
                                    return t.ProjectId == UUID;
                                });   
                    }
                    else
                    {
                        return Pelrovel.im.ViewModel.MainViewModel.PelrovelCache.AllCompletedTasks == null ? 0 :
                            Pelrovel.im.ViewModel.MainViewModel.PelrovelCache.AllCompletedTasks.Count( t=>
                                {
                                    return t.ProjectId == UUID;
                                });   
                    }
                }
                return 0;
            }
        }

        public Task()
        {
            this.Subtasks = new System.Collections.ObjectModel.ObservableCollection<SubTask>();
        }

        #endregion
        
        #region 拷贝
        public static Task CreateTaskForAssign(Task task)
        {
            Task t = new Task();
            t.Id = Guid.NewGuid();
            t.Title = task.Title;
            t.StartAt = task.StartAt;
            t.EndAt = task.EndAt;
            t.DataType = task.DataType;
            t.AllDay = task.AllDay;
            t.EndAt = task.EndAt;
            t.Priority = task.Priority;
            t.Note = task.Note;
            return t;
        }
        #endregion

        #region 快速创建任务
        public static Task CreateTask(string taskString)
        {
            string ts = taskString;
            string p = "#";
            string c = "@";
            string t = "&";
            string pr = "!";
            string sd = "^";
            List<string> array = ts.Split(' ').ToList<string>();
            Task rtask = new Task();
            for(int i = 0; i < array.Count; i++)
            {
                string val = array[i];
                if (string.IsNullOrWhiteSpace(val)) continue;
                //项目
                if (val.StartsWith(p))
                {
                    string projectName =  val.Substring(1);
                    rtask.ProjectName = projectName;
                }
                else if (val.StartsWith(c))
                {
                    string contextName = val.Substring(1);
                    rtask.ContextName = contextName;
                }
                else if (val.StartsWith(t))
                {
                    if (rtask.TagList == null)
                    {
                        rtask.TagList = new List<string>();
                    }
                    string tagName = val.Substring(1);
                    //超过5个将不再添加
                    if (rtask.TagList.Count < 5 && !rtask.TagList.Contains(tagName))
                    {
                        rtask.TagList.Add(tagName);
                    }
                }
                else if (val.StartsWith(pr))
                {
                    string priority = val.Substring(1);
                    if (priority == Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.PriorityEnum), Common.PriorityEnum.None)))
                    {
                        rtask.Priority = (int)Common.PriorityEnum.None;
                    }
                    else if (priority == Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.PriorityEnum), Common.PriorityEnum.Low)))
                    {
                        rtask.Priority = (int)Common.PriorityEnum.Low;
                    }
                    else if (priority == Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.PriorityEnum), Common.PriorityEnum.Medium)))
                    {
                        rtask.Priority = (int)Common.PriorityEnum.Medium;  
                    }
                    else if (priority == Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.PriorityEnum), Common.PriorityEnum.High)))
                    {
                        rtask.Priority = (int)Common.PriorityEnum.High;
                    }
                }
                else if (val.StartsWith(sd))
                {
                    string stringDate = val.Substring(1);
                    DateTime dt = new DateTime();
                    if (DateTime.TryParse(stringDate, out dt))
                    {
                        rtask.StartAt = Pelrovel.DataAccess.Util.DateUtils.TotalMilliseconds(dt);
                        rtask.BoxType = Common.BoxTypes.Scheduled;
                    }
                    else
                    {
                        string ddt = val.Substring(1).ToLower();
                        if (Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.BoxTypes), Common.BoxTypes.Today)).ToLower() == ddt)
                        {
                            rtask.BoxType = Common.BoxTypes.Today;
                        }
                        else if (Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.BoxTypes), Common.BoxTypes.Next)).ToLower() == ddt)
                        {
                            rtask.BoxType = Common.BoxTypes.Next;
                        }
                        else if (Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.BoxTypes), Common.BoxTypes.Tomorrow)).ToLower() == ddt)
                        {
                            rtask.BoxType = Common.BoxTypes.Tomorrow;
                        }
                        else if (Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.BoxTypes), Common.BoxTypes.Someday)).ToLower() == ddt)
                        {
                            rtask.BoxType = Common.BoxTypes.Someday;
                        }
                        else if (Pelrovel.im.App.Message(System.Enum.GetName(typeof(DataAccess.Common.BoxTypes), Common.BoxTypes.Waiting)).ToLower() == ddt)
                        {
                            rtask.BoxType = Common.BoxTypes.Waiting;
                        }
                    }
                }
                else
                {
                    //任务标题
                    if (!string.IsNullOrEmpty(rtask.Title))
                    {
                        rtask.Title += " ";
                    }
                    rtask.Title += string.Format("{0}",val);
                }
            }
            if (!string.IsNullOrWhiteSpace(rtask.ProjectName))//如果存在项目.则状态只能是next/someday
            {
                if (rtask.BoxType == Common.BoxTypes.Inbox || rtask.BoxType == Common.BoxTypes.Waiting)
                {
                    rtask.BoxType = Common.BoxTypes.Next;
                }
            }
            rtask.AllDay = true;
            rtask.Id = Guid.NewGuid();
            if (rtask.TagList != null)
            {
                rtask.TagCount = rtask.TagList.Count();
            }
            rtask.DataType = "task";
            
            return rtask;
        }
        #endregion

        #region 子任务
        private System.Windows.Input.ICommand _completeSubtaskCommand;
        public System.Windows.Input.ICommand CompleteSubtaskCommand
        {
            get
            {
                if (_completeSubtaskCommand == null)
                {
                    _completeSubtaskCommand = new GalaSoft.MvvmLight.Command.RelayCommand<SubTask>(
                        (s) =>
                        {
                            if (s.CompletedAt == 0)
                            {
                                Pelrovel.Business.Service.CompleteSubtask(s.Id);
                            }
                            else
                            {
                                Pelrovel.Business.Service.UnCompleteSubtask(s.Id);
                            }
                            Subtasks.Clear();
                           var sb= Pelrovel.Business.Service.GetSubtasksByTaskUUID(UUID, RepeatNo).OrderBy(p=>p.Pos).ThenBy(p=>p.UpdatedAt).ToList<SubTask>();

                            sb.ForEach(each => 
                                {
                                    Subtasks.Add(each);
                                });
                           
                        });
                }
                return _completeSubtaskCommand;
            }
        }
        #endregion

        #region 任务盒子
        public bool IsInInboxBox
        {
            get
            {
                return Attribute == Common.Attributes.inbox.ToString();
            }
        }

        public bool IsInTodayBox
        {
            get
            {
                return Attribute == Common.Attributes.plan.ToString()
                    && StartAt < Util.DateUtils.StartOfTomorrowMills()
                    && CompletedAt == 0 && ArchivedAt == 0 && TrashedAt == 0;
            }
        }

        public bool IsInNextBox
        {
            get
            {
                return Attribute == Common.Attributes.next.ToString();
            }
        }

        public bool IsInTomorrowBox
        {
            get
            {
                return Attribute == Common.Attributes.plan.ToString() && StartAt >= Util.DateUtils.StartOfTomorrowMills()
                    && StartAt < Util.DateUtils.StartOfDayAfterTomorrowMills();
            }
        }

        public bool IsInScheduledBox
        {
            get
            {
                return Attribute == Common.Attributes.plan.ToString() && StartAt >= Util.DateUtils.StartOfDayAfterTomorrowMills();
            }
        }

        public bool IsInSomeDayBox
        {
            get
            {
                return Attribute == Common.Attributes.noplan.ToString();
            }
        }

        public bool IsInWaitBox
        {
            get
            {
                return Attribute == Common.Attributes.waiting.ToString();
            }
        }

        public void SetTaskBox(Pelrovel.im.Model.Box box)
        {
            if (IsInInboxBox || IsInNextBox || IsInSomeDayBox || IsInWaitBox)
            {
                AllDay = true;
            }
            if (box.BoxType == Common.BoxTypes.Inbox)
            {
                Attribute = Common.Attributes.inbox.ToString();
                StartAt = 0;
                ProjectId = null;
                ProjectName = null;
                AllDay = true;
                if (EndAt < Util.DateUtils.StartOfTodayMills())
                {
                    EndAt = 0;   
                }
            }
            else if (box.BoxType == Common.BoxTypes.Today)
            {
                Attribute = Common.Attributes.plan.ToString();
                StartAt = Util.DateUtils.StartOfTodayMills();
            }
            else if (box.BoxType == Common.BoxTypes.Tomorrow)
            {
                Attribute = Common.Attributes.plan.ToString();
                if (this.EndAt > 0 && this.StartAt != 0)
                {
                    this.EndAt = Util.DateUtils.StartOfTomorrowMills() + (this.EndAt - this.StartAt); 
                }
                StartAt = Util.DateUtils.StartOfTomorrowMills();
            }
            else if (box.BoxType == Common.BoxTypes.Next)
            {
                Attribute = Common.Attributes.next.ToString();
                AllDay = true;
                StartAt = 0;
            }
            else if (box.BoxType == Common.BoxTypes.Scheduled)
            {
                Attribute = Common.Attributes.plan.ToString();
                if (StartAt < Util.DateUtils.StartOfDayAfterTomorrowMills())
                {

                    if (this.EndAt > 0 && this.StartAt != 0)
                    {
                        this.EndAt = Util.DateUtils.StartOfDayAfterTomorrowMills() + (this.EndAt - this.StartAt);
                    }
                    StartAt = Util.DateUtils.StartOfDayAfterTomorrowMills();
                }

            }
            else if (box.BoxType == Common.BoxTypes.Someday)
            {
                Attribute = Common.Attributes.noplan.ToString();
                AllDay = true;
                StartAt = 0;
            }
            else if (box.BoxType == Common.BoxTypes.Waiting)
            {
                Attribute = Common.Attributes.waiting.ToString();
                AllDay = true;
                StartAt = 0;
            }
            else if (box.BoxType == Common.BoxTypes.Completed)
            {
                CompletedAt = Util.DateUtils.Now();
            }
            else if (box.BoxType == Common.BoxTypes.Trash)
            {
                TrashedAt = Util.DateUtils.Now();
            }
            else if (box.BoxType == Common.BoxTypes.Project)
            {
                this.ProjectId = box.UUID;
                if (Attribute == Common.Attributes.inbox.ToString())
                {
                    Attribute = Common.Attributes.next.ToString();   
                }
            }
            else if (box.BoxType == Common.BoxTypes.Context)
            {
                ContextId = box.UUID;
            }
        }
        #endregion

        #region 预估时间 ,花费时间
        /// <summary>
        /// 小时
        /// </summary>
        public int EstimatedTime_Hour
        {
            get
            {
                return _EstimatedTime / 60;
            }
            set
            {
                _EstimatedTime = (_EstimatedTime % 60) + (value) * 60;
                Pelrovel.Business.Service.UpdateTask(this,false);
            }
        }
        /// <summary>
        /// 分钟
        /// </summary>
        public int EstimatedTime_Min
        {
            get
            {
                return _EstimatedTime % 60;
            }
            set
            {
                _EstimatedTime = ((_EstimatedTime / 60) * 60) + value;
                Pelrovel.Business.Service.UpdateTask(this,false);
            }
        }
        /// <summary>
        /// 小时
        /// </summary>
        public int Spent_Hour
        {
            get
            {
                return SpentTime / 60;
            }
            set
            {
                SpentTime = (SpentTime % 60) + (value) * 60;
                Pelrovel.Business.Service.UpdateTask(this,false);
            }
        }
        /// <summary>
        /// 分钟
        /// </summary>
        public int Spent_Min
        {
            get
            {
                return SpentTime % 60;
            }
            set
            {
                SpentTime = ((SpentTime / 60) * 60) + value;
                Pelrovel.Business.Service.UpdateTask(this,false);
            }
        }
        #endregion

        #region 拷贝
        public Task Clone()
        {
            return (Task)this.MemberwiseClone();
        }
        #endregion

        public string CompleteTimeStringforDetail
        {
            get
            {
                if (CompletedAt == 0)
                {
                    return string.Empty;
                }
                string st = Pelrovel.im.App.Message("Completed");
                string ed=string.Empty;
                if (Util.DateUtils.ConvertToDateTime(CompletedAt).Year != DateTime.Now.Year)
                {
                    ed = Util.DateUtils.ConvertToDateTime(CompletedAt).Year.ToString();
                }
                else
                {
                    ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(Util.DateUtils.ConvertToDateTime(CompletedAt));   
                }
                
                string endWord = Pelrovel.im.App.Message("CompletedAt");
                endWord = string.Format(endWord, ed);
                return string.Format("{0}, {1}",st, endWord);
            }

        }

        public string TranshTimeStringForDetail
        {
            get
            {
                if (TrashedAt == 0)
                {
                    return string.Empty;
                }
                string st = Pelrovel.im.App.Message("Trash");
                string ed = string.Empty;
                if (Util.DateUtils.ConvertToDateTime(TrashedAt).Year != DateTime.Now.Year)
                {
                    ed = Util.DateUtils.ConvertToDateTime(TrashedAt).Year.ToString();
                }
                else
                {
                    ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateTimeString(Util.DateUtils.ConvertToDateTime(TrashedAt)); 
                }
               
                string endWord = Pelrovel.im.App.Message("DeletedAt");
                endWord = string.Format(endWord, ed);
                return string.Format("{0}, {1}", st, endWord);
            }
        }
        public string TimeForDetail
        {
            get
            {
                if (CompletedAt == 0 && TrashedAt == 0)
                {
                    string st = string.Empty;
                    string ed = string.Empty;
                    if (EndAtDateTime != DateTime.MinValue)
                    {
                        if (DataType.Equals("project"))
                        {
                            if (EndAtDateTime.Year != DateTime.Now.Year)
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(EndAtDateTime);
                            }
                            else
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(EndAtDateTime);
                                if (EndAtDateTime.Date == DateTime.Now.Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                            }
                        }
                        else
                        {
                            if (EndAtDateTime.Year != DateTime.Now.Year)
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(EndAtDateTime);
                            }
                            else
                            {
                                ed = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(EndAtDateTime);
                                if (EndAtDateTime.Date == DateTime.Now.Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                            }
                        }

                    }

                    if (StartAt == 0)//当没有开始时间，则返回结束时间
                    {
                        st = Pelrovel.im.App.Message(System.Enum.GetName(typeof(Common.BoxTypes), BoxType==Common.BoxTypes.Inbox ? Common.BoxTypes.Next : BoxType));
                        if (!string.IsNullOrWhiteSpace(ed))
                        {
                            return string.Format(st + ","+Pelrovel.im.App.Message("DueBy"), ed);
                        }
                        return st;
                    }
                    else
                    {
                        if (StartAtDateTime.Year != DateTime.Now.Year)
                        {
                            if (DataType.Equals("project"))
                            {
                                st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateString(StartAtDateTime);
                            }
                            else
                            {
                                st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToDateTimeString(StartAtDateTime);
                            }
                        }
                        else
                        {
                            if (DataType.Equals("project"))
                            {
                                if (StartAtDateTime.Date == DateTime.Now.Date && EndAtDateTime.Date == DateTime.Now.Date )
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleToday");
                                    ed = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (StartAtDateTime.Date == DateTime.Now.AddDays(1).Date && EndAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                    ed = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                                else if (StartAtDateTime.Date == DateTime.Now.Date)
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleToday");
                                }
                                else if (StartAtDateTime.Date == DateTime.Now.AddDays(1).Date)
                                {
                                    st = Pelrovel.im.App.Message("GroupTitleTomorrow");
                                }
                                else
                                {
                                    st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(StartAtDateTime);
                                }
                            }
                            else
                            {
                                st = Pelrovel.im.Application.DateHelper.DateTimeFormater.ToShortDateString(StartAtDateTime);
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(ed))
                        {
                            return st + " - " + ed;
                        }
                        return st;
                    }
                }
                else
                {
                    string xs = CompleteTimeStringforDetail;
                    string tr = TranshTimeStringForDetail;
                    if (string.IsNullOrWhiteSpace(xs) && string.IsNullOrWhiteSpace(tr))
                    {
                        return string.Empty;
                    }
                    else if (string.IsNullOrWhiteSpace(tr)) 
                    {
                        return xs;
                    }
                    return tr;
                }
            }
        }

        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Actived
        {
            get { return _Actived; }
            set
            {
                ReportPropertyChanging("Actived");
                _Actived = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Actived");
            }
        }
        private bool _Actived;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ActiveNotice
        {
            get { return _ActiveNotice; }
            set
            {
                ReportPropertyChanging("ActiveNotice");
                _ActiveNotice = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ActiveNotice");
            }
        }
        private bool _ActiveNotice;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool AllDay
        {
            get { return _AllDay; }
            set
            {
                ReportPropertyChanging("AllDay");
                _AllDay = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AllDay");
            }
        }
        private bool _AllDay;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long ArchivedAt
        {
            get { return _ArchivedAt; }
            set
            {
                ReportPropertyChanging("ArchivedAt");
                _ArchivedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ArchivedAt");
            }
        }
        private long _ArchivedAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AssignmentAttribute
        {
            get { return _AssignmentAttribute; }
            set
            {
                ReportPropertyChanging("AssignmentAttribute");
                _AssignmentAttribute = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AssignmentAttribute");
            }
        }
        private string _AssignmentAttribute;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AssignmentAutoComplete
        {
            get { return _AssignmentAutoComplete; }
            set
            {
                ReportPropertyChanging("AssignmentAutoComplete");
                _AssignmentAutoComplete = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AssignmentAutoComplete");
            }
        }
        private string _AssignmentAutoComplete;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int AssignmentCount
        {
            get { return _AssignmentCount; }
            set
            {
                ReportPropertyChanging("AssignmentCount");
                _AssignmentCount = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AssignmentCount");
            }
        }
        private int _AssignmentCount;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Attribute
        {
            get { return _Attribute; }
            set
            {
                ReportPropertyChanging("Attribute");
                _Attribute = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Attribute");
            }
        }
        private string _Attribute;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long CompletedAt
        {
            get { return _CompletedAt; }
            set
            {
                ReportPropertyChanging("CompletedAt");
                _CompletedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CompletedAt");
            }
        }
        private long _CompletedAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ContextId
        {
            get { return _ContextId; }
            set
            {
                ReportPropertyChanging("ContextId");
                _ContextId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ContextId");
            }
        }
        private string _ContextId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DataType
        {
            get { return _DataType; }
            set
            {
                ReportPropertyChanging("DataType");
                _DataType = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DataType");
            }
        }
        private string _DataType;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long DeletedAt
        {
            get { return _DeletedAt; }
            set
            {
                ReportPropertyChanging("DeletedAt");
                _DeletedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DeletedAt");
            }
        }
        private long _DeletedAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long EndAt
        {
            get { return _EndAt; }
            set
            {
                ReportPropertyChanging("EndAt");
                _EndAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EndAt");
            }
        }
        private long _EndAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ForwardedBy
        {
            get { return _ForwardedBy; }
            set
            {
                ReportPropertyChanging("ForwardedBy");
                _ForwardedBy = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ForwardedBy");
            }
        }
        private string _ForwardedBy;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string FromTask
        {
            get { return _FromTask; }
            set
            {
                ReportPropertyChanging("FromTask");
                _FromTask = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("FromTask");
            }
        }
        private string _FromTask;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string GroupBy
        {
            get { return _GroupBy; }
            set
            {
                ReportPropertyChanging("GroupBy");
                _GroupBy = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("GroupBy");
            }
        }
        private string _GroupBy;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long HiddenAt
        {
            get { return _HiddenAt; }
            set
            {
                ReportPropertyChanging("HiddenAt");
                _HiddenAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("HiddenAt");
            }
        }
        private long _HiddenAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Invented
        {
            get { return _Invented; }
            set
            {
                ReportPropertyChanging("Invented");
                _Invented = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Invented");
            }
        }
        private bool _Invented;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Note
        {
            get { return _Note; }
            set
            {
                ReportPropertyChanging("Note");
                _Note = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Note");
            }
        }
        private string _Note;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Now
        {
            get { return _Now; }
            set
            {
                ReportPropertyChanging("Now");
                _Now = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Now");
            }
        }
        private bool _Now;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int Priority
        {
            get { return _Priority; }
            set
            {
                ReportPropertyChanging("Priority");
                _Priority = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Priority");
            }
        }
        private int _Priority;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ProjectId
        {
            get { return _ProjectId; }
            set
            {
                ReportPropertyChanging("ProjectId");
                _ProjectId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ProjectId");
            }
        }
        private string _ProjectId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int ReminderCount
        {
            get { return _ReminderCount; }
            set
            {
                ReportPropertyChanging("ReminderCount");
                _ReminderCount = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReminderCount");
            }
        }
        private int _ReminderCount;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int RepeatCycle
        {
            get { return _RepeatCycle; }
            set
            {
                ReportPropertyChanging("RepeatCycle");
                _RepeatCycle = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RepeatCycle");
            }
        }
        private int _RepeatCycle;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RepeatDate
        {
            get { return _RepeatDate; }
            set
            {
                ReportPropertyChanging("RepeatDate");
                _RepeatDate = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("RepeatDate");
            }
        }
        private string _RepeatDate;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RepeatDay
        {
            get { return _RepeatDay; }
            set
            {
                ReportPropertyChanging("RepeatDay");
                _RepeatDay = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("RepeatDay");
            }
        }
        private string _RepeatDay;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long RepeatEndsOn
        {
            get { return _RepeatEndsOn; }
            set
            {
                ReportPropertyChanging("RepeatEndsOn");
                _RepeatEndsOn = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RepeatEndsOn");
            }
        }
        private long _RepeatEndsOn;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RepeatMode
        {
            get { return _RepeatMode; }
            set
            {
                ReportPropertyChanging("RepeatMode");
                _RepeatMode = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("RepeatMode");
            }
        }
        private string _RepeatMode;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RepeatMonth
        {
            get { return _RepeatMonth; }
            set
            {
                ReportPropertyChanging("RepeatMonth");
                _RepeatMonth = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("RepeatMonth");
            }
        }
        private string _RepeatMonth;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RepeatNo
        {
            get { return _RepeatNo; }
            set
            {
                ReportPropertyChanging("RepeatNo");
                _RepeatNo = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("RepeatNo");
            }
        }
        private string _RepeatNo;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RepeatWeek
        {
            get { return _RepeatWeek; }
            set
            {
                ReportPropertyChanging("RepeatWeek");
                _RepeatWeek = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("RepeatWeek");
            }
        }
        private string _RepeatWeek;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long StartAt
        {
            get { return _StartAt; }
            set
            {
                ReportPropertyChanging("StartAt");
                _StartAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StartAt");
            }
        }
        private long _StartAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Status
        {
            get { return _Status; }
            set
            {
                ReportPropertyChanging("Status");
                _Status = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Status");
            }
        }
        private string _Status;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int TagCount
        {
            get { return _TagCount; }
            set
            {
                ReportPropertyChanging("TagCount");
                _TagCount = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TagCount");
            }
        }
        private int _TagCount;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Title
        {
            get { return _Title; }
            set
            {
                ReportPropertyChanging("Title");
                _Title = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Title");
            }
        }
        private string _Title;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long TrashedAt
        {
            get { return _TrashedAt; }
            set
            {
                ReportPropertyChanging("TrashedAt");
                _TrashedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TrashedAt");
            }
        }
        private long _TrashedAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long UpdatedAt
        {
            get { return _UpdatedAt; }
            set
            {
                ReportPropertyChanging("UpdatedAt");
                _UpdatedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UpdatedAt");
            }
        }
        private long _UpdatedAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UUID
        {
            get { return _UUID; }
            set
            {
                ReportPropertyChanging("UUID");
                _UUID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UUID");
            }
        }
        private string _UUID;

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string GoalId
        {
            get { return _GoalId; }
            set
            {
                ReportPropertyChanging("GoalId");
                _GoalId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("GoalId");
            }
        }
        private string _GoalId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int EstimatedTime
        {
            get { return _EstimatedTime; }
            set
            {
                ReportPropertyChanging("EstimatedTime");
                _EstimatedTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EstimatedTime");
            }
        }
        private int _EstimatedTime;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int SpentTime
        {
            get { return _SpentTime; }
            set
            {
                ReportPropertyChanging("SpentTime");
                _SpentTime = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SpentTime");
            }
        }
        private int _SpentTime;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Owner
        {
            get { return _Owner; }
            set
            {
                ReportPropertyChanging("Owner");
                _Owner = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Owner");
            }
        }
        private string _Owner;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<long> SentAt
        {
            get { return _SentAt; }
            set
            {
                ReportPropertyChanging("SentAt");
                _SentAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("SentAt");
            }
        }
        private Nullable<long> _SentAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string FromSubtask
        {
            get { return _FromSubtask; }
            set
            {
                ReportPropertyChanging("FromSubtask");
                _FromSubtask = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("FromSubtask");
            }
        }
        private string _FromSubtask;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Sender
        {
            get { return _Sender; }
            set
            {
                ReportPropertyChanging("Sender");
                _Sender = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Sender");
            }
        }
        private string _Sender;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SenderEmail
        {
            get { return _SenderEmail; }
            set
            {
                ReportPropertyChanging("SenderEmail");
                _SenderEmail = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SenderEmail");
            }
        }
        private string _SenderEmail;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SentOrigin
        {
            get { return _SentOrigin; }
            set
            {
                ReportPropertyChanging("SentOrigin");
                _SentOrigin = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SentOrigin");
            }
        }
        private string _SentOrigin;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long USN
        {
            get { return _USN; }
            set
            {
                ReportPropertyChanging("USN");
                _USN = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("USN");
            }
        }
        private long _USN;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Pos
        {
            get { return _Pos; }
            set
            {
                ReportPropertyChanging("Pos");
                _Pos = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Pos");
            }
        }
        private long _Pos;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long CreateAt
        {
            get { return _CreateAt; }
            set
            {
                ReportPropertyChanging("CreateAt");
                _CreateAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CreateAt");
            }
        }
        private long _CreateAt;

        #endregion
    }

    #endregion

}
