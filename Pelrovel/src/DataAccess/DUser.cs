/*
 * Holds one user's profile as an Entity Framework entity object that an object context can track,
 * save and serialise. A caller creates a new record with CreateDUser, which fills every
 * non-nullable member, and then sets optional members through their properties. Each setter calls
 * ReportPropertyChanging, writes the field, then calls ReportPropertyChanged. That way the state
 * manager marks the member as modified, and PropertyChanging and PropertyChanged listeners see the
 * change. Only the Id key setter skips a value equal to the current one; every other setter
 * reports even an unchanged write.
 */
namespace Pelrovel.DataAccess
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Serializable allows binary serialisation. DataContract with IsReference set keeps object
    /// identity when the same instance appears more than once in a serialised graph. EdmEntityType
    /// binds the class to the DUser type in the RalviniaModel conceptual model, so these attribute
    /// values must keep matching the model.
    /// </summary>
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="DUser")]
    public class DUser : EntityObject
    {
        /// <summary>
        /// Builds a detached DUser with every non-nullable member set, while string, nullable
        /// number and nullable flag members stay null until assigned. Nothing checks that the
        /// birthday parts form a real date: day 31 with month 2 is stored as given.
        /// </summary>
        public static DUser CreateDUser(global::System.Guid id, int birthdayDay, int birthdayMonth, int birthdayYear, long created, long usn, bool remindDailyPlan, bool remindDailyReview)
        {
            // The parameterless constructor leaves every field at its default. Each value below
            // then goes through its setter, so change notifications fire on the new object even
            // before it is attached to a context.
            DUser dUser = new DUser();
            dUser.Id = id;
            dUser.BirthdayDay = birthdayDay;
            dUser.BirthdayMonth = birthdayMonth;
            dUser.BirthdayYear = birthdayYear;
            dUser.Created = created;
            dUser.Usn = usn;
            dUser.RemindDailyPlan = remindDailyPlan;
            dUser.RemindDailyReview = remindDailyReview;
            return dUser;
        }
        /// <summary>
        /// Backing field for the entity key. The object context identifies the record by this Guid,
        /// so two DUser instances with the same Id cannot both be attached to one context.
        /// </summary>
        private System.Guid _Id;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public System.Guid Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // This is the only setter that compares first. Assigning the Guid already held
                // raises no notifications, so re-setting an attached entity's key to its own value
                // does not report a key change.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    // For a value type such as Guid, SetValidValue returns the value unchanged.
                    // The call only keeps this setter in the same shape as the others.
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// Backing field for a nullable column, so null is a valid stored value, and nothing here
        /// checks the text's form.
        /// </summary>
        private string _Account;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Account
        {
            get
            {
                return this._Account;
            }
            set
            {
                // The change is reported before the field write and reported as done after it, so
                // the state manager can capture the old value. Dropping or swapping either call
                // leaves the change untracked or mismatched. There is no equality check, so
                // writing the same string again still marks the member modified.
                this.ReportPropertyChanging("Account");
                // Passing true tells SetValidValue that null is allowed. With false, a null would
                // throw a ConstraintException instead of being stored.
                this._Account = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Account");
            }
        }
        /// <summary>
        /// Day, month and year of the birthday are three non-nullable ints that default to zero.
        /// There is no range check, so a value such as 32 is kept as given.
        /// </summary>
        private int _BirthdayDay;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int BirthdayDay
        {
            get
            {
                return this._BirthdayDay;
            }
            set
            {
                this.ReportPropertyChanging("BirthdayDay");
                this._BirthdayDay = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BirthdayDay");
            }
        }
        /// <summary>
        /// Same rules as the day: never null, no check against 1 to 12, and no cross-check with the
        /// day.
        /// </summary>
        private int _BirthdayMonth;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int BirthdayMonth
        {
            get
            {
                return this._BirthdayMonth;
            }
            set
            {
                this.ReportPropertyChanging("BirthdayMonth");
                this._BirthdayMonth = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BirthdayMonth");
            }
        }
        /// <summary>
        /// Nothing here keeps these three ints in step with the separate nullable Birthday value
        /// further down. Setting one leaves the other untouched.
        /// </summary>
        private int _BirthdayYear;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int BirthdayYear
        {
            get
            {
                return this._BirthdayYear;
            }
            set
            {
                this.ReportPropertyChanging("BirthdayYear");
                this._BirthdayYear = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BirthdayYear");
            }
        }
        /// <summary>
        /// Creation time, held as a non-nullable long and required by CreateDUser. This class does
        /// not interpret its unit or origin.
        /// </summary>
        private long _Created;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Created
        {
            get
            {
                return this._Created;
            }
            set
            {
                this.ReportPropertyChanging("Created");
                this._Created = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Created");
            }
        }
        /// <summary>
        /// Nullable text, stored as given, with no list of accepted values.
        /// </summary>
        private string _Language;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Language
        {
            get
            {
                return this._Language;
            }
            set
            {
                this.ReportPropertyChanging("Language");
                this._Language = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Language");
            }
        }
        /// <summary>
        /// A string kept apart from the Guid key Id. The two are never linked here, so changing one
        /// does not change the other.
        /// </summary>
        private string _UserId;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UserId
        {
            get
            {
                return this._UserId;
            }
            set
            {
                this.ReportPropertyChanging("UserId");
                this._UserId = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserId");
            }
        }
        /// <summary>
        /// Nullable text with no length or content rule in this class.
        /// </summary>
        private string _Nickname;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Nickname
        {
            get
            {
                return this._Nickname;
            }
            set
            {
                this.ReportPropertyChanging("Nickname");
                this._Nickname = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Nickname");
            }
        }
        /// <summary>
        /// A nullable decimal, so a fractional value such as 5.5 fits exactly. Null is a distinct
        /// state from 0.
        /// </summary>
        private Nullable<decimal> _Offset;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<decimal> Offset
        {
            get
            {
                return this._Offset;
            }
            set
            {
                this.ReportPropertyChanging("Offset");
                this._Offset = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Offset");
            }
        }
        /// <summary>
        /// Free text that sits beside Offset. Setting either one does not update the other, so
        /// callers keep them consistent.
        /// </summary>
        private string _UserTimezone;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UserTimezone
        {
            get
            {
                return this._UserTimezone;
            }
            set
            {
                this.ReportPropertyChanging("UserTimezone");
                this._UserTimezone = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserTimezone");
            }
        }
        /// <summary>
        /// Nullable text, independent of Nickname, Account and UserId.
        /// </summary>
        private string _Username;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Username
        {
            get
            {
                return this._Username;
            }
            set
            {
                this.ReportPropertyChanging("Username");
                this._Username = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Username");
            }
        }
        /// <summary>
        /// Held as a string rather than a day enum, so any text is accepted, including null.
        /// </summary>
        private string _WeekStart;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string WeekStart
        {
            get
            {
                return this._WeekStart;
            }
            set
            {
                this.ReportPropertyChanging("WeekStart");
                this._WeekStart = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("WeekStart");
            }
        }
        /// <summary>
        /// Start and end are two separate strings. Nothing checks that the start comes before the
        /// end, or that either one parses.
        /// </summary>
        private string _PayStartAt;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string PayStartAt
        {
            get
            {
                return this._PayStartAt;
            }
            set
            {
                this.ReportPropertyChanging("PayStartAt");
                this._PayStartAt = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("PayStartAt");
            }
        }
        /// <summary>
        /// The counterpart of PayStartAt, with the same lack of any ordering or format check.
        /// </summary>
        private string _PayEndAt;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string PayEndAt
        {
            get
            {
                return this._PayEndAt;
            }
            set
            {
                this.ReportPropertyChanging("PayEndAt");
                this._PayEndAt = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("PayEndAt");
            }
        }
        /// <summary>
        /// Nullable string stored as given, separate from Email and Account.
        /// </summary>
        private string _EmailToTaskAddress;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string EmailToTaskAddress
        {
            get
            {
                return this._EmailToTaskAddress;
            }
            set
            {
                this.ReportPropertyChanging("EmailToTaskAddress");
                this._EmailToTaskAddress = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("EmailToTaskAddress");
            }
        }
        /// <summary>
        /// Plain text instead of an enumeration, so any value, including null, is accepted.
        /// </summary>
        private string _AccountType;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AccountType
        {
            get
            {
                return this._AccountType;
            }
            set
            {
                this.ReportPropertyChanging("AccountType");
                this._AccountType = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("AccountType");
            }
        }
        /// <summary>
        /// Nullable free text with no fixed set of values here.
        /// </summary>
        private string _Gender;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Gender
        {
            get
            {
                return this._Gender;
            }
            set
            {
                this.ReportPropertyChanging("Gender");
                this._Gender = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Gender");
            }
        }
        /// <summary>
        /// Nullable text, not tied to PayStartAt or PayEndAt by any rule in this class.
        /// </summary>
        private string _PayType;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string PayType
        {
            get
            {
                return this._PayType;
            }
            set
            {
                this.ReportPropertyChanging("PayType");
                this._PayType = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("PayType");
            }
        }
        /// <summary>
        /// Kept apart from Account and EmailToTaskAddress. There is no format check, so a value
        /// without an at sign is stored as given.
        /// </summary>
        private string _Email;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Email
        {
            get
            {
                return this._Email;
            }
            set
            {
                this.ReportPropertyChanging("Email");
                this._Email = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Email");
            }
        }
        /// <summary>
        /// A nullable int with no range check. Null means no value was set, which differs from 0.
        /// </summary>
        private Nullable<int> _TimeFormat;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> TimeFormat
        {
            get
            {
                return this._TimeFormat;
            }
            set
            {
                this.ReportPropertyChanging("TimeFormat");
                this._TimeFormat = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TimeFormat");
            }
        }
        /// <summary>
        /// Nullable text, with no parsing or validation in the setter.
        /// </summary>
        private string _DateFormat;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DateFormat
        {
            get
            {
                return this._DateFormat;
            }
            set
            {
                this.ReportPropertyChanging("DateFormat");
                this._DateFormat = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DateFormat");
            }
        }
        /// <summary>
        /// The time is kept as text rather than a TimeSpan, so parsing belongs to callers. A value
        /// such as "25:00" is stored without complaint.
        /// </summary>
        private string _DailyPlanningTime;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DailyPlanningTime
        {
            get
            {
                return this._DailyPlanningTime;
            }
            set
            {
                this.ReportPropertyChanging("DailyPlanningTime");
                this._DailyPlanningTime = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DailyPlanningTime");
            }
        }
        /// <summary>
        /// Same rules as DailyPlanningTime: free text and nullable. It is independent of the
        /// RemindDailyReview flag.
        /// </summary>
        private string _DailyReviewTime;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DailyReviewTime
        {
            get
            {
                return this._DailyReviewTime;
            }
            set
            {
                this.ReportPropertyChanging("DailyReviewTime");
                this._DailyReviewTime = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DailyReviewTime");
            }
        }
        /// <summary>
        /// Working hours are two strings. Nothing checks that the start is earlier than the end, so
        /// an end before the start is stored as is.
        /// </summary>
        private string _WorkingStartTime;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string WorkingStartTime
        {
            get
            {
                return this._WorkingStartTime;
            }
            set
            {
                this.ReportPropertyChanging("WorkingStartTime");
                this._WorkingStartTime = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("WorkingStartTime");
            }
        }
        /// <summary>
        /// The counterpart of WorkingStartTime, with no ordering check.
        /// </summary>
        private string _WorkingEndTime;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string WorkingEndTime
        {
            get
            {
                return this._WorkingEndTime;
            }
            set
            {
                this.ReportPropertyChanging("WorkingEndTime");
                this._WorkingEndTime = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("WorkingEndTime");
            }
        }
        /// <summary>
        /// The lunch break is stored as two strings. Nothing requires it to lie inside the working
        /// hours.
        /// </summary>
        private string _LunchBreakStartTime;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string LunchBreakStartTime
        {
            get
            {
                return this._LunchBreakStartTime;
            }
            set
            {
                this.ReportPropertyChanging("LunchBreakStartTime");
                this._LunchBreakStartTime = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("LunchBreakStartTime");
            }
        }
        /// <summary>
        /// The counterpart of LunchBreakStartTime, with the same absence of checks.
        /// </summary>
        private string _LunchBreakEndTime;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string LunchBreakEndTime
        {
            get
            {
                return this._LunchBreakEndTime;
            }
            set
            {
                this.ReportPropertyChanging("LunchBreakEndTime");
                this._LunchBreakEndTime = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("LunchBreakEndTime");
            }
        }
        /// <summary>
        /// A nullable string that, like every other member, carries DataMember and so is included
        /// when the object is serialised.
        /// </summary>
        private string _PelrovelToken;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string PelrovelToken
        {
            get
            {
                return this._PelrovelToken;
            }
            set
            {
                this.ReportPropertyChanging("PelrovelToken");
                this._PelrovelToken = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("PelrovelToken");
            }
        }
        /// <summary>
        /// Nullable text with no set of accepted values in this class.
        /// </summary>
        private string _Provider;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Provider
        {
            get
            {
                return this._Provider;
            }
            set
            {
                this.ReportPropertyChanging("Provider");
                this._Provider = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Provider");
            }
        }
        /// <summary>
        /// A nullable long that CreateDUser never sets, so a new user has null here until a caller
        /// assigns a value.
        /// </summary>
        private Nullable<long> _Updated;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<long> Updated
        {
            get
            {
                return this._Updated;
            }
            set
            {
                this.ReportPropertyChanging("Updated");
                this._Updated = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Updated");
            }
        }
        /// <summary>
        /// A nullable long. Null and zero are different stored values, and this class does not
        /// decide which one means a live record.
        /// </summary>
        private Nullable<long> _Deleted;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<long> Deleted
        {
            get
            {
                return this._Deleted;
            }
            set
            {
                this.ReportPropertyChanging("Deleted");
                this._Deleted = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Deleted");
            }
        }
        /// <summary>
        /// A nullable long that exists next to the three birthday ints. Neither one is derived from
        /// the other.
        /// </summary>
        private Nullable<long> _Birthday;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<long> Birthday
        {
            get
            {
                return this._Birthday;
            }
            set
            {
                this.ReportPropertyChanging("Birthday");
                this._Birthday = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Birthday");
            }
        }
        /// <summary>
        /// A nullable bool with three states: null, false and true. Callers must choose how to
        /// treat null.
        /// </summary>
        private Nullable<bool> _PlanReviewRemindOnWeekends;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<bool> PlanReviewRemindOnWeekends
        {
            get
            {
                return this._PlanReviewRemindOnWeekends;
            }
            set
            {
                this.ReportPropertyChanging("PlanReviewRemindOnWeekends");
                this._PlanReviewRemindOnWeekends = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("PlanReviewRemindOnWeekends");
            }
        }
        /// <summary>
        /// Nullable text stored as given.
        /// </summary>
        private string _AvatarId;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AvatarId
        {
            get
            {
                return this._AvatarId;
            }
            set
            {
                this.ReportPropertyChanging("AvatarId");
                this._AvatarId = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("AvatarId");
            }
        }
        /// <summary>
        /// A non-nullable long required by CreateDUser. The setter neither compares nor increments
        /// it, so it holds exactly what the caller writes.
        /// </summary>
        private long _Usn;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Usn
        {
            get
            {
                return this._Usn;
            }
            set
            {
                this.ReportPropertyChanging("Usn");
                this._Usn = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Usn");
            }
        }
        /// <summary>
        /// A second string beside DailyPlanningTime. The two are not linked, so writing one leaves
        /// the other unchanged.
        /// </summary>
        private string _DailyPlanningTimes;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DailyPlanningTimes
        {
            get
            {
                return this._DailyPlanningTimes;
            }
            set
            {
                this.ReportPropertyChanging("DailyPlanningTimes");
                this._DailyPlanningTimes = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DailyPlanningTimes");
            }
        }
        /// <summary>
        /// Independent of DailyReviewTime, in the same way as the planning pair.
        /// </summary>
        private string _DailyReviewTimes;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DailyReviewTimes
        {
            get
            {
                return this._DailyReviewTimes;
            }
            set
            {
                this.ReportPropertyChanging("DailyReviewTimes");
                this._DailyReviewTimes = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DailyReviewTimes");
            }
        }
        /// <summary>
        /// A non-nullable flag required by CreateDUser. A bare new DUser starts with false.
        /// </summary>
        private bool _RemindDailyPlan;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool RemindDailyPlan
        {
            get
            {
                return this._RemindDailyPlan;
            }
            set
            {
                this.ReportPropertyChanging("RemindDailyPlan");
                this._RemindDailyPlan = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("RemindDailyPlan");
            }
        }
        /// <summary>
        /// A non-nullable flag set by CreateDUser. It does not consult DailyReviewTime or
        /// PlanReviewRemindOnWeekends.
        /// </summary>
        private bool _RemindDailyReview;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool RemindDailyReview
        {
            get
            {
                return this._RemindDailyReview;
            }
            set
            {
                this.ReportPropertyChanging("RemindDailyReview");
                this._RemindDailyReview = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("RemindDailyReview");
            }
        }
    }
}
