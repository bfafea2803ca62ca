/*
 * Defines the Registry entity, which Entity Framework maps to the Registry type of the RalviniaModel
 * model. It holds account, proxy, hotkey, language, version and sync fields as columns of one
 * record type. As in the other entities, each setter reports to the context's change tracker
 * before and after writing, so a save persists the edited properties. CreateRegistry requires the
 * eight non-nullable members, including the Guid key, and every string setting starts as null. The
 * key property is named ID rather than Id, so code handling keys across these entities cannot rely
 * on one property name.
 */
using System;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Pelrovel.DataAccess
{
    #region Entities
    [EdmEntityType(NamespaceName="RalviniaModel", Name="Registry")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Registry : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Registry object.
        /// </summary>
        /// <param name="checkOSDate">Initial value of the CheckOSDate property.</param>
        /// <param name="checkTimeZoneDate">Initial value of the CheckTimeZoneDate property.</param>
        /// <param name="current_Usn">Initial value of the Current_Usn property.</param>
        /// <param name="max_Usn">Initial value of the Max_Usn property.</param>
        /// <param name="frozenTip">Initial value of the FrozenTip property.</param>
        /// <param name="proxy_Enable">Initial value of the Proxy_Enable property.</param>
        /// <param name="id">Initial value of the ID property.</param>
        /// <param name="sync_LastUpdatedAt">Initial value of the Sync_LastUpdatedAt property.</param>
        public static Registry CreateRegistry(long checkOSDate, long checkTimeZoneDate, long current_Usn, long max_Usn, int frozenTip, int proxy_Enable, global::System.Guid id, long sync_LastUpdatedAt)
        {
            // Parameters are written through the setters in the order given, so each raises its
            // notifications, and strings such as UserName, Server and Language are left null.
            Registry registry = new Registry();
            registry.CheckOSDate = checkOSDate;
            registry.CheckTimeZoneDate = checkTimeZoneDate;
            registry.Current_Usn = current_Usn;
            registry.Max_Usn = max_Usn;
            registry.FrozenTip = frozenTip;
            registry.Proxy_Enable = proxy_Enable;
            registry.ID = id;
            registry.Sync_LastUpdatedAt = sync_LastUpdatedAt;
            return registry;
        }

        #endregion

        #region Simple Properties
    
        /// <summary>
        /// CheckOSDate and CheckTimeZoneDate are required longs, not DateTime values, so any date
        /// meaning comes from the code that writes them; a fresh object holds 0 in both.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long CheckOSDate
        {
            get
            {
                return _CheckOSDate;
            }
            set
            {
                ReportPropertyChanging("CheckOSDate");
                _CheckOSDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CheckOSDate");
            }
        }
        private long _CheckOSDate;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long CheckTimeZoneDate
        {
            get
            {
                return _CheckTimeZoneDate;
            }
            set
            {
                ReportPropertyChanging("CheckTimeZoneDate");
                _CheckTimeZoneDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CheckTimeZoneDate");
            }
        }
        private long _CheckTimeZoneDate;
    
        /// <summary>
        /// Current_Usn and Max_Usn are two independent required longs, and no setter here keeps one
        /// at or below the other, so any ordering between them has to be kept by callers.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Current_Usn
        {
            get
            {
                return _Current_Usn;
            }
            set
            {
                ReportPropertyChanging("Current_Usn");
                _Current_Usn = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Current_Usn");
            }
        }
        private long _Current_Usn;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Max_Usn
        {
            get
            {
                return _Max_Usn;
            }
            set
            {
                ReportPropertyChanging("Max_Usn");
                _Max_Usn = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Max_Usn");
            }
        }
        private long _Max_Usn;
    
        /// <summary>
        /// Password is a nullable string stored as given; SetValidValue here only permits null and
        /// neither checks nor changes the content.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Password
        {
            get
            {
                return _Password;
            }
            set
            {
                ReportPropertyChanging("Password");
                _Password = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Password");
            }
        }
        private string _Password;
    
        /// <summary>
        /// QuickTaskHotKey and WindowsShowHideKey are stored as plain text with no parsing or
        /// validation in this class, so an unusable value is saved unchanged.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string QuickTaskHotKey
        {
            get
            {
                return _QuickTaskHotKey;
            }
            set
            {
                ReportPropertyChanging("QuickTaskHotKey");
                _QuickTaskHotKey = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("QuickTaskHotKey");
            }
        }
        private string _QuickTaskHotKey;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Server
        {
            get
            {
                return _Server;
            }
            set
            {
                ReportPropertyChanging("Server");
                _Server = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Server");
            }
        }
        private string _Server;
    
        /// <summary>
        /// UpgradeVersion is kept as text, so ordering versions needs parsing; compared as strings,
        /// "1.10" comes before "1.9".
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UpgradeVersion
        {
            get
            {
                return _UpgradeVersion;
            }
            set
            {
                ReportPropertyChanging("UpgradeVersion");
                _UpgradeVersion = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UpgradeVersion");
            }
        }
        private string _UpgradeVersion;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UserName
        {
            get
            {
                return _UserName;
            }
            set
            {
                ReportPropertyChanging("UserName");
                _UserName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserName");
            }
        }
        private string _UserName;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string WindowsShowHideKey
        {
            get
            {
                return _WindowsShowHideKey;
            }
            set
            {
                ReportPropertyChanging("WindowsShowHideKey");
                _WindowsShowHideKey = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("WindowsShowHideKey");
            }
        }
        private string _WindowsShowHideKey;
    
        /// <summary>
        /// Language is a nullable string with no check against a list of values; null is a valid
        /// stored state.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Language
        {
            get
            {
                return _Language;
            }
            set
            {
                ReportPropertyChanging("Language");
                _Language = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Language");
            }
        }
        private string _Language;
    
        /// <summary>
        /// ShieldUserList holds the whole list in one nullable string column, so any separator is
        /// set by the writer, and each assignment replaces the entire value.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ShieldUserList
        {
            get
            {
                return _ShieldUserList;
            }
            set
            {
                ReportPropertyChanging("ShieldUserList");
                _ShieldUserList = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ShieldUserList");
            }
        }
        private string _ShieldUserList;
    
        /// <summary>
        /// FrozenTip is a required int, stored unchanged for any value, and a new object starts at
        /// 0.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int FrozenTip
        {
            get
            {
                return _FrozenTip;
            }
            set
            {
                ReportPropertyChanging("FrozenTip");
                _FrozenTip = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FrozenTip");
            }
        }
        private int _FrozenTip;
    
        /// <summary>
        /// Proxy_Enable is an int rather than a bool, so values besides 0 and 1 are accepted and
        /// kept as given.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int Proxy_Enable
        {
            get
            {
                return _Proxy_Enable;
            }
            set
            {
                ReportPropertyChanging("Proxy_Enable");
                _Proxy_Enable = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Proxy_Enable");
            }
        }
        private int _Proxy_Enable;
    
        /// <summary>
        /// Proxy_User, Proxy_Password and Proxy_Domain are independent nullable strings; setting
        /// them leaves Proxy_Enable as it was, and clearing Proxy_Enable leaves them in place.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Proxy_User
        {
            get
            {
                return _Proxy_User;
            }
            set
            {
                ReportPropertyChanging("Proxy_User");
                _Proxy_User = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Proxy_User");
            }
        }
        private string _Proxy_User;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Proxy_Password
        {
            get
            {
                return _Proxy_Password;
            }
            set
            {
                ReportPropertyChanging("Proxy_Password");
                _Proxy_Password = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Proxy_Password");
            }
        }
        private string _Proxy_Password;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Proxy_Domain
        {
            get
            {
                return _Proxy_Domain;
            }
            set
            {
                ReportPropertyChanging("Proxy_Domain");
                _Proxy_Domain = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Proxy_Domain");
            }
        }
        private string _Proxy_Domain;
    
        /// <summary>
        /// ID is the entity key, the value the context uses to identify this record and to reject a
        /// second attached object with the same key.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ID
        {
            get
            {
                return _ID;
            }
            set
            {
                // Same-value assignments are skipped because Entity Framework throws when a key
                // change is reported for an attached entity.
                if (_ID != value)
                {
                    ReportPropertyChanging("ID");
                    _ID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ID");
                }
            }
        }
        private global::System.Guid _ID;
    
        /// <summary>
        /// DBVersion is free text, like UpgradeVersion, so comparing versions needs parsing rather
        /// than string order.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string DBVersion
        {
            get
            {
                return _DBVersion;
            }
            set
            {
                ReportPropertyChanging("DBVersion");
                _DBVersion = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DBVersion");
            }
        }
        private string _DBVersion;
    
        /// <summary>
        /// Proxy_Address and Proxy_Port are stored separately, so code building an endpoint must
        /// read both and handle either being null.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Proxy_Address
        {
            get
            {
                return _Proxy_Address;
            }
            set
            {
                ReportPropertyChanging("Proxy_Address");
                _Proxy_Address = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Proxy_Address");
            }
        }
        private string _Proxy_Address;
    
        /// <summary>
        /// Proxy_Port is a string, so a value such as "8080" must be parsed before use, and a
        /// non-numeric or out-of-range port is stored without complaint.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Proxy_Port
        {
            get
            {
                return _Proxy_Port;
            }
            set
            {
                ReportPropertyChanging("Proxy_Port");
                _Proxy_Port = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Proxy_Port");
            }
        }
        private string _Proxy_Port;
    
        /// <summary>
        /// Unlike the required long CheckOSDate, CrtDailyPlanDate is a nullable string, so its
        /// format is whatever the writer used and null is a valid state.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string CrtDailyPlanDate
        {
            get
            {
                return _CrtDailyPlanDate;
            }
            set
            {
                ReportPropertyChanging("CrtDailyPlanDate");
                _CrtDailyPlanDate = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CrtDailyPlanDate");
            }
        }
        private string _CrtDailyPlanDate;
    
        /// <summary>
        /// Sync_LastUpdatedAt is a required long that starts at 0 on a new object; nothing here
        /// moves it forward or ties it to Sync_Status.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Sync_LastUpdatedAt
        {
            get
            {
                return _Sync_LastUpdatedAt;
            }
            set
            {
                ReportPropertyChanging("Sync_LastUpdatedAt");
                _Sync_LastUpdatedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Sync_LastUpdatedAt");
            }
        }
        private long _Sync_LastUpdatedAt;
    
        /// <summary>
        /// Sync_Status and Sync_ErrorCode are separate nullable strings, and setting one leaves the
        /// other as it was, so a caller changing the status must also set the error code if the two
        /// should agree.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Sync_Status
        {
            get
            {
                return _Sync_Status;
            }
            set
            {
                ReportPropertyChanging("Sync_Status");
                _Sync_Status = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Sync_Status");
            }
        }
        private string _Sync_Status;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Sync_ErrorCode
        {
            get
            {
                return _Sync_ErrorCode;
            }
            set
            {
                ReportPropertyChanging("Sync_ErrorCode");
                _Sync_ErrorCode = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Sync_ErrorCode");
            }
        }
        private string _Sync_ErrorCode;

        #endregion

    }

    #endregion

}
