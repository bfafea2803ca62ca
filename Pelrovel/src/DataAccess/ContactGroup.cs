/*
 * Entity type ContactGroup in RalviniaModel, keyed by a Guid Id, with required DeletedAt, UpdatedAt
 * and Pos numbers and optional Name and UUID strings. CreateContactGroup fills every non-nullable
 * column and leaves the strings null. Each setter wraps its write in ReportPropertyChanging and
 * ReportPropertyChanged. This lets the context tracking the object mark that property modified,
 * and SaveChanges then writes it.
 */
namespace Pelrovel.DataAccess
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="ContactGroup")]
    public partial class ContactGroup : EntityObject
    {
        #region 工厂方法
        /// <summary>
        /// Assigns through the property setters, so change reporting runs here too. On an object
        /// that is not yet attached, it only records the values.
        /// </summary>
        public static ContactGroup CreateContactGroup(global::System.Int64 deletedAt, global::System.Int64 updatedAt, global::System.Guid id, global::System.Int64 pos)
        {
            ContactGroup contactGroup = new ContactGroup
            {
                DeletedAt = deletedAt,
                UpdatedAt = updatedAt,
                Id = id,
                Pos = pos,
            };
            return contactGroup;
        }
        #endregion
        #region 原始值属性

        /// <summary>
        /// The backing fields hold the values. Writing them directly skips change tracking, so
        /// updates must go through the properties.
        /// </summary>
        private global::System.Int64 _DeletedAt;
        /// <summary>
        /// DataMember on each property, together with IsReference on the class, lets
        /// DataContractSerializer include this field. It also serializes a group that is referenced
        /// from several places as one shared object.
        /// </summary>
        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public global::System.Int64 DeletedAt
        {
            get
            {
                return _DeletedAt;
            }
            set
            {
                this.ReportPropertyChanging("DeletedAt");
                // SetValidValue passes value types through unchanged, so no range is enforced on
                // these numbers.
                this._DeletedAt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DeletedAt");
            }
        }

        private global::System.String _Name;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public global::System.String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // The true argument allows null for this nullable column. With false, a null would
                // throw ConstraintException.
                this._Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }

        private global::System.Int64 _UpdatedAt;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int64 UpdatedAt
        {
            get
            {
                return _UpdatedAt;
            }
            set
            {
                this.ReportPropertyChanging("UpdatedAt");
                this._UpdatedAt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("UpdatedAt");
            }
        }

        private global::System.String _UUID;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public global::System.String UUID
        {
            get
            {
                return _UUID;
            }
            set
            {
                this.ReportPropertyChanging("UUID");
                this._UUID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UUID");
            }
        }

        private global::System.Guid _Id;
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Assigning the same key again does nothing. The context rejects a different key
                // on an attached entity, so set Id before adding the object.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        private global::System.Int64 _Pos;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int64 Pos
        {
            get
            {
                return _Pos;
            }
            set
            {
                this.ReportPropertyChanging("Pos");
                this._Pos = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Pos");
            }
        }
                    
        #endregion
    }
}
