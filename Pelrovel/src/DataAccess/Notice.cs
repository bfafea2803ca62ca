/*
 * Defines the Notice entity, which Entity Framework maps to the Notice type of the RalviniaModel
 * model. Each setter reports to the context's change tracker before and after writing its backing
 * field, so a tracked notice records which columns were edited. CreateNotice takes exactly the
 * non-nullable members: ForcePopup, Read, Created, Updated, Deleted and the Guid key. The twelve
 * string members are left null. Only the Id setter skips its notifications when the new value
 * equals the old one, and every other setter raises them even for a same-value assignment.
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
    /// <summary>
    /// The EdmEntityType attribute binds this class to the model's Notice type by name, so renaming
    /// the class alone leaves the mapping intact, but changing these strings breaks it.
    /// </summary>
    [EdmEntityType(NamespaceName="RalviniaModel", Name="Notice")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Notice : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Notice object.
        /// </summary>
        /// <param name="forcePopup">Initial value of the ForcePopup property.</param>
        /// <param name="read">Initial value of the Read property.</param>
        /// <param name="created">Initial value of the Created property.</param>
        /// <param name="updated">Initial value of the Updated property.</param>
        /// <param name="deleted">Initial value of the Deleted property.</param>
        /// <param name="id">Initial value of the Id property.</param>
        public static Notice CreateNotice(bool forcePopup, long read, long created, long updated, long deleted, global::System.Guid id)
        {
            // Values flow through the setters in parameter order, so a Notice built here raises
            // change events for all six members before any context has seen it.
            Notice notice = new Notice();
            notice.ForcePopup = forcePopup;
            notice.Read = read;
            notice.Created = created;
            notice.Updated = updated;
            notice.Deleted = deleted;
            notice.Id = id;
            return notice;
        }

        #endregion

        #region Simple Properties
    
        /// <summary>
        /// NoticeType is a nullable string with no value check in this class, so any text,
        /// including an empty string, is stored exactly as given.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string NoticeType
        {
            get
            {
                return _NoticeType;
            }
            set
            {
                ReportPropertyChanging("NoticeType");
                _NoticeType = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("NoticeType");
            }
        }
        private string _NoticeType;
    
        /// <summary>
        /// UUID is independent of the Guid key Id; nothing here keeps it unique, so two notices may
        /// carry the same UUID.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UUID
        {
            get
            {
                return _UUID;
            }
            set
            {
                ReportPropertyChanging("UUID");
                _UUID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UUID");
            }
        }
        private string _UUID;
    
        /// <summary>
        /// Usn here is a nullable string, unlike the required long USN on Guide, so comparing the
        /// two needs a conversion and a null check first.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Usn
        {
            get
            {
                return _Usn;
            }
            set
            {
                ReportPropertyChanging("Usn");
                _Usn = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Usn");
            }
        }
        private string _Usn;
    
        /// <summary>
        /// TargetId is held as a string, not a Guid, and no navigation property in this class ties
        /// it to another entity, so the model checks neither its format nor whether the target
        /// exists.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string TargetId
        {
            get
            {
                return _TargetId;
            }
            set
            {
                ReportPropertyChanging("TargetId");
                _TargetId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("TargetId");
            }
        }
        private string _TargetId;
    
        /// <summary>
        /// RepeatNo is stored as text, so numeric use needs parsing; compared as strings, "10"
        /// sorts before "9".
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string RepeatNo
        {
            get
            {
                return _RepeatNo;
            }
            set
            {
                ReportPropertyChanging("RepeatNo");
                _RepeatNo = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("RepeatNo");
            }
        }
        private string _RepeatNo;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Comment
        {
            get
            {
                return _Comment;
            }
            set
            {
                ReportPropertyChanging("Comment");
                _Comment = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Comment");
            }
        }
        private string _Comment;
    
        /// <summary>
        /// ForcePopup is a required bool, so a Notice built with new rather than CreateNotice
        /// starts with false.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool ForcePopup
        {
            get
            {
                return _ForcePopup;
            }
            set
            {
                ReportPropertyChanging("ForcePopup");
                _ForcePopup = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ForcePopup");
            }
        }
        private bool _ForcePopup;
    
        /// <summary>
        /// Result, like the other nullable strings, passes through SetValidValue with true, which
        /// only decides whether null is allowed and leaves the content unchanged.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Result
        {
            get
            {
                return _Result;
            }
            set
            {
                ReportPropertyChanging("Result");
                _Result = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Result");
            }
        }
        private string _Result;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Sender
        {
            get
            {
                return _Sender;
            }
            set
            {
                ReportPropertyChanging("Sender");
                _Sender = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Sender");
            }
        }
        private string _Sender;
    
        /// <summary>
        /// SenderEmail gets no format check; any string or null is kept, separately from Sender and
        /// SenderNickname, and none of the three is derived from another.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SenderEmail
        {
            get
            {
                return _SenderEmail;
            }
            set
            {
                ReportPropertyChanging("SenderEmail");
                _SenderEmail = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SenderEmail");
            }
        }
        private string _SenderEmail;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string SenderNickname
        {
            get
            {
                return _SenderNickname;
            }
            set
            {
                ReportPropertyChanging("SenderNickname");
                _SenderNickname = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SenderNickname");
            }
        }
        private string _SenderNickname;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                ReportPropertyChanging("Title");
                _Title = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Title");
            }
        }
        private string _Title;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Body
        {
            get
            {
                return _Body;
            }
            set
            {
                ReportPropertyChanging("Body");
                _Body = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Body");
            }
        }
        private string _Body;
    
        /// <summary>
        /// Read is a required long rather than a bool, so it can hold values other than 0 and 1;
        /// nothing in this setter limits its range.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Read
        {
            get
            {
                return _Read;
            }
            set
            {
                ReportPropertyChanging("Read");
                _Read = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Read");
            }
        }
        private long _Read;
    
        /// <summary>
        /// Created, Updated and Deleted match the Guide columns of the same names: required longs
        /// that start at 0 on a new object.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Created
        {
            get
            {
                return _Created;
            }
            set
            {
                ReportPropertyChanging("Created");
                _Created = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Created");
            }
        }
        private long _Created;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Updated
        {
            get
            {
                return _Updated;
            }
            set
            {
                ReportPropertyChanging("Updated");
                _Updated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Updated");
            }
        }
        private long _Updated;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Deleted
        {
            get
            {
                return _Deleted;
            }
            set
            {
                ReportPropertyChanging("Deleted");
                _Deleted = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Deleted");
            }
        }
        private long _Deleted;
    
        /// <summary>
        /// Id is the key the context uses to find and attach a Notice; attaching a second object
        /// with an equal Id to the same context is rejected.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Reporting a key change on an attached entity throws in Entity Framework, so the
                // comparison keeps repeated assignment of the current Id harmless.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;

        #endregion

    }

    #endregion

}
