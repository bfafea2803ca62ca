/*
 * One contact a task is assigned to, mapped to TAssignmentItem in RalviniaModel.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="TAssignmentItem")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TAssignmentItem : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new TAssignmentItem object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static TAssignmentItem CreateTAssignmentItem(global::System.Guid id)
        {
            // A new item starts with null TaskUuid, RepeatNo, ContactEmail, Email and UserId; only
            // the key is set by this factory.
            TAssignmentItem tAssignmentItem = new TAssignmentItem();
            // Going through the setter means a Guid.Empty id raises no change notification,
            // because it equals the field's default.
            tAssignmentItem.Id = id;
            return tAssignmentItem;
        }

        #endregion
        #region Primitive Properties

        /// <summary>
        /// The Guid key is the only non-nullable column of this entity; all the other columns
        /// accept null.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get { return _Id; }
            set
            {
                // Only a different key is reported, since EF rejects a reported key change on an
                // entity it already tracks; reassigning the same key does nothing.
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
        public string TaskUuid
        {
            get { return _TaskUuid; }
            set
            {
                // Like every string setter here, this reports a change even when the value is
                // unchanged.
                ReportPropertyChanging("TaskUuid");
                // The true argument lets null through, matching IsNullable=true; with false,
                // SetValidValue would throw on null.
                _TaskUuid = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("TaskUuid");
            }
        }
        private string _TaskUuid;

        /// <summary>
        /// TaskUuid and RepeatNo are two separate text columns with no navigation property, so
        /// nothing here checks that they name an existing task.
        /// </summary>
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
        /// ContactEmail and Email are independent columns; setting one leaves the other as it was.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ContactEmail
        {
            get { return _ContactEmail; }
            set
            {
                ReportPropertyChanging("ContactEmail");
                _ContactEmail = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ContactEmail");
            }
        }
        private string _ContactEmail;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Email
        {
            get { return _Email; }
            set
            {
                ReportPropertyChanging("Email");
                _Email = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Email");
            }
        }
        private string _Email;

        /// <summary>
        /// UserId is free text like the other columns, with no format or existence check.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UserId
        {
            get { return _UserId; }
            set
            {
                ReportPropertyChanging("UserId");
                _UserId = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserId");
            }
        }
        private string _UserId;

        #endregion
    }
}
