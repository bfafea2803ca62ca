/*
 * The box entity, mapped to Box in RalviniaModel: one row per system box (Type "inbox", "today",
 * "doitnow" ...) and per user filter box (Type "user", with the filter's options as strings).
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="Box")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Box : EntityObject
    {
        #region Primitive Properties

        /// <summary>
        /// Entity key: Entity Framework identifies the tracked Box by this Guid.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            // A new Box holds Guid.Empty here until a value is assigned.
            get { return _Id; }
            set
            {
                // Assigning the same Guid skips both notifications, so re-setting an unchanged key
                // does not go through change tracking.
                if (_Id != value)
                {
                    // The notifications surround the assignment so the change tracker can see the
                    // value before and after.
                    ReportPropertyChanging("Id");
                    // SetValidValue on a Guid returns the value as given.
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;

        /// <summary>
        /// Nullable string. Service finds boxes by this value and takes the first match, so
        /// duplicates hide every row but one.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UUID
        {
            get { return _UUID; }
            set
            {
                // Unlike Id, there is no equality check: the notifications fire even when the same
                // string is assigned again.
                ReportPropertyChanging("UUID");
                // The true argument marks the property nullable, so null is accepted. With false,
                // a null would raise a ConstraintException.
                _UUID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UUID");
            }
        }
        private string _UUID;

        /// <summary>
        /// Service compares this to "doitnow" to find the now box and to Default.BoxType_User to
        /// split user boxes from system boxes. A change to the stored text moves a box between
        /// those lists.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Type
        {
            get { return _Type; }
            set
            {
                ReportPropertyChanging("Type");
                _Type = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Type");
            }
        }
        private string _Type;

        /// <summary>
        /// Nullable display name, set through the same change-reporting pattern.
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
        /// This and the string properties after it up to NowIndex follow one pattern: nullable
        /// text, always reported on set. Nothing in this class parses them, so their format comes
        /// from whatever code writes them.
        /// </summary>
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

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string OrderBy
        {
            get { return _OrderBy; }
            set
            {
                ReportPropertyChanging("OrderBy");
                _OrderBy = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("OrderBy");
            }
        }
        private string _OrderBy;

        /// <summary>
        /// Not nullable. A new Box therefore starts at false unless set.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Asc
        {
            get { return _Asc; }
            set
            {
                ReportPropertyChanging("Asc");
                // The bool overload of SetValidValue passes the value through with no null check.
                _Asc = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Asc");
            }
        }
        private bool _Asc;

        /// <summary>
        /// Stored as text, so it is compared as a string, not as a number or enum.
        /// </summary>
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

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Priorities
        {
            get { return _Priorities; }
            set
            {
                ReportPropertyChanging("Priorities");
                _Priorities = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Priorities");
            }
        }
        private string _Priorities;

        /// <summary>
        /// Start and End are strings, not dates. Any ordering or comparison on them is textual, so
        /// "10" sorts before "9".
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Start
        {
            get { return _Start; }
            set
            {
                ReportPropertyChanging("Start");
                _Start = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Start");
            }
        }
        private string _Start;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string End
        {
            get { return _End; }
            set
            {
                ReportPropertyChanging("End");
                _End = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("End");
            }
        }
        private string _End;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Contexts
        {
            get { return _Contexts; }
            set
            {
                ReportPropertyChanging("Contexts");
                _Contexts = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Contexts");
            }
        }
        private string _Contexts;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Projects
        {
            get { return _Projects; }
            set
            {
                ReportPropertyChanging("Projects");
                _Projects = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Projects");
            }
        }
        private string _Projects;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Tags
        {
            get { return _Tags; }
            set
            {
                ReportPropertyChanging("Tags");
                _Tags = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Tags");
            }
        }
        private string _Tags;

        /// <summary>
        /// One of four nullable string options kept on a filter box, next to the action and assign
        /// fields that follow.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ForWordedByEmails
        {
            get { return _ForWordedByEmails; }
            set
            {
                ReportPropertyChanging("ForWordedByEmails");
                _ForWordedByEmails = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ForWordedByEmails");
            }
        }
        private string _ForWordedByEmails;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ForWordedByAction
        {
            get { return _ForWordedByAction; }
            set
            {
                ReportPropertyChanging("ForWordedByAction");
                _ForWordedByAction = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ForWordedByAction");
            }
        }
        private string _ForWordedByAction;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AssignToEmails
        {
            get { return _AssignToEmails; }
            set
            {
                ReportPropertyChanging("AssignToEmails");
                _AssignToEmails = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AssignToEmails");
            }
        }
        private string _AssignToEmails;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AssignToAction
        {
            get { return _AssignToAction; }
            set
            {
                ReportPropertyChanging("AssignToAction");
                _AssignToAction = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("AssignToAction");
            }
        }
        private string _AssignToAction;

        /// <summary>
        /// Nullable string despite its name. It goes through the same null-permitting setter as the
        /// other text fields.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string NowIndex
        {
            get { return _NowIndex; }
            set
            {
                ReportPropertyChanging("NowIndex");
                _NowIndex = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("NowIndex");
            }
        }
        private string _NowIndex;

        /// <summary>
        /// Not nullable, and zero for a new Box. Service treats zero as not deleted: each of its
        /// not-deleted lists requires DeletedAt == 0, so any nonzero value drops the box from them.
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
        /// Zero means shown. For example, a system box with DeletedAt 0 and HiddenAt 5 still
        /// appears in GetAllNotDeletedAndSystemBoxes, which does not check HiddenAt. A user box
        /// with the same values is left out of GetAllNotDeletedAndNotHiddenAndUserBoxes.
        /// </summary>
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

        /// <summary>
        /// Service sorts box lists by this value, smallest first. For example, POS 3, 1, 2 come
        /// back as 1, 2, 3. Boxes with equal POS have no set order between them.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long POS
        {
            get { return _POS; }
            set
            {
                ReportPropertyChanging("POS");
                // Like the other long fields, the value is stored as given, with no range check,
                // so negative positions sort first.
                _POS = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("POS");
            }
        }
        private long _POS;

        /// <summary>
        /// Not nullable long. It starts at zero and is reported on every set, like the fields
        /// above.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Usn
        {
            get { return _Usn; }
            set
            {
                ReportPropertyChanging("Usn");
                _Usn = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Usn");
            }
        }
        private long _Usn;

        #endregion
    }
}
