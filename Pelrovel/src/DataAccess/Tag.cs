/*
 * The tag entity, mapped to Tag in RalviniaModel.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="Tag")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Tag : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new Tag object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static Tag CreateTag(global::System.Guid id)
        {
            // Only the key is set here; UUID and Name stay null, and the three long columns stay
            // 0, until the caller assigns them.
            Tag tag = new Tag();
            // Assigning through the setter means a Guid.Empty id raises no notifications, because
            // it equals the field's default.
            tag.Id = id;
            return tag;
        }

        #endregion
        #region Primitive Properties

        /// <summary>
        /// The Guid Id is the entity key; the string UUID is a separate column that nothing here
        /// keeps in step with it.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get { return _Id; }
            set
            {
                // The equality test lets the same key be reassigned without notifications; EF
                // rejects a reported key change on an entity it already tracks.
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
        public string UUID
        {
            get { return _UUID; }
            set
            {
                // String setters report a change on every assignment, even when the value is
                // equal.
                ReportPropertyChanging("UUID");
                _UUID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UUID");
            }
        }
        private string _UUID;

        /// <summary>
        /// Name has no uniqueness or emptiness rule here, so two tags may share a name and either
        /// may be null.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Name
        {
            get { return _Name; }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        /// <summary>
        /// DeletedAt is non-nullable, so a tag built by the factory and never updated holds 0 here.
        /// </summary>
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

        /// <summary>
        /// SetValidValue returns a long unchanged, with no range check.
        /// </summary>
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

        /// <summary>
        /// Pos is an ordinary long; nothing here prevents two tags from holding the same Pos.
        /// </summary>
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

        #endregion
    }
}
