/*
 * The link of a tag name to a task, mapped to TTag in RalviniaModel.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="TTag")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class TTag : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new TTag object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static TTag CreateTTag(global::System.Guid id)
        {
            // Only the key is set; Name, TaskUuid and RepeatNo stay null until the caller assigns
            // them.
            TTag tTag = new TTag();
            // A Guid.Empty id equals the default and so raises no notifications through the
            // setter.
            tTag.Id = id;
            return tTag;
        }

        #endregion
        #region Primitive Properties

        /// <summary>
        /// The Guid key is this entity's only non-nullable column.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get { return _Id; }
            set
            {
                // The same key can be reassigned without notifications; EF rejects a reported
                // change to the key of a tracked entity.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;

        /// <summary>
        /// The tag is held here as its name text rather than as a Tag key, and nothing in this
        /// class updates TTag rows when a Tag is renamed.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Name
        {
            get { return _Name; }
            set
            {
                ReportPropertyChanging("Name");
                // The true argument lets null through, matching IsNullable=true.
                _Name = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        /// <summary>
        /// TaskUuid and RepeatNo are plain strings with no navigation property, so the link to the
        /// task holds only by value.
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

        #endregion
    }
}
