/*
 * The comment entity, mapped to TComment in RalviniaModel: a comment on a task (TaskUuid, RepeatNo).
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="TComment")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TComment : EntityObject
    {
        #region Primitive Properties

        /// <summary>
        /// TComment has no factory method, so a new comment keeps Id at Guid.Empty until the caller
        /// assigns it, and two comments left that way share the same key value.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get { return _Id; }
            set
            {
                // The equality test lets the same key be reassigned without notifications; EF
                // rejects a reported change to the key of an entity it already tracks.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    // For a Guid, SetValidValue returns the value unchanged.
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;

        /// <summary>
        /// UUID is a separate column from the Guid key, and nothing in this class keeps the two
        /// consistent.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UUID
        {
            get { return _UUID; }
            set
            {
                ReportPropertyChanging("UUID");
                // The true argument accepts null, matching IsNullable=true on the attribute.
                _UUID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UUID");
            }
        }
        private string _UUID;

        /// <summary>
        /// The task is named by TaskUuid and RepeatNo as plain strings; there is no navigation
        /// property, so the link holds only by value.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string TaskUuid
        {
            get { return _TaskUuid; }
            set
            {
                ReportPropertyChanging("TaskUuid");
                _TaskUuid = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("TaskUuid");
            }
        }
        private string _TaskUuid;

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

        /// <summary>
        /// UserID, Author and AuthorEmail are set independently; changing one does not update the
        /// others.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UserID
        {
            get { return _UserID; }
            set
            {
                ReportPropertyChanging("UserID");
                _UserID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserID");
            }
        }
        private string _UserID;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Author
        {
            get { return _Author; }
            set
            {
                ReportPropertyChanging("Author");
                _Author = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Author");
            }
        }
        private string _Author;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AuthorEmail
        {
            get { return _AuthorEmail; }
            set
            {
                ReportPropertyChanging("AuthorEmail");
                _AuthorEmail = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AuthorEmail");
            }
        }
        private string _AuthorEmail;

        /// <summary>
        /// Content accepts any string, including null and empty, with no length check here.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Content
        {
            get { return _Content; }
            set
            {
                ReportPropertyChanging("Content");
                _Content = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Content");
            }
        }
        private string _Content;

        /// <summary>
        /// UpdatedAt is non-nullable, so a comment built without assigning it holds 0.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long UpdatedAt
        {
            get { return _UpdatedAt; }
            set
            {
                // The long setters also report a change on every assignment, even when the value
                // is equal.
                ReportPropertyChanging("UpdatedAt");
                _UpdatedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UpdatedAt");
            }
        }
        private long _UpdatedAt;

        /// <summary>
        /// USN is a plain long with no range check; SetValidValue returns it as given.
        /// </summary>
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

        #endregion
    }
}
