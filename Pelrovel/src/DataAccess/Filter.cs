/*
 * Holds one saved task filter as an Entity Framework entity object. CreateFilter sets the Guid key
 * and all six non-nullable long members, and the criteria members are nullable strings that stay
 * null until set. Each setter reports the change before and after its field write, so the object
 * context marks that member modified. Only the Id setter skips a write of an equal value. Unlike
 * DUser, Updated and Deleted here are non-nullable, so a filter always carries a value for both.
 */
namespace Pelrovel.DataAccess
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// IsReference on the data contract keeps shared instances as one object when serialised.
    /// EdmEntityType ties the class to the Filter type in RalviniaModel, so these names must stay
    /// aligned with the model.
    /// </summary>
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="Filter")]
    public class Filter : EntityObject
    {
        /// <summary>
        /// Fills the key and every non-nullable long, and leaves every string criterion null. Each
        /// assignment runs through its setter, so change notifications fire on the new object.
        /// </summary>
        public static Filter CreateFilter(global::System.Guid id, long created, long deleted, long hidden, long pos, long uSN, long updated)
        {
            Filter filter = new Filter();
            filter.Id = id;
            filter.Created = created;
            filter.Deleted = deleted;
            filter.Hidden = hidden;
            filter.Pos = pos;
            filter.USN = uSN;
            filter.Updated = updated;
            return filter;
        }
        /// <summary>
        /// The criteria members are free text, so grouping, ordering and the lists below are
        /// neither parsed nor validated here.
        /// </summary>
        private string _GroupBy;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string GroupBy
        {
            get
            {
                return this._GroupBy;
            }
            set
            {
                this.ReportPropertyChanging("GroupBy");
                this._GroupBy = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("GroupBy");
            }
        }
        /// <summary>
        /// Nullable text stored as given, with no link to GroupBy.
        /// </summary>
        private string _OrderBy;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string OrderBy
        {
            get
            {
                return this._OrderBy;
            }
            set
            {
                this.ReportPropertyChanging("OrderBy");
                this._OrderBy = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("OrderBy");
            }
        }
        /// <summary>
        /// Nullable text. A null value and an empty string are stored as different values.
        /// </summary>
        private string _Status;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Status
        {
            get
            {
                return this._Status;
            }
            set
            {
                this.ReportPropertyChanging("Status");
                this._Status = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Status");
            }
        }
        /// <summary>
        /// Start and end are separate strings. Nothing checks that they parse or that the start
        /// precedes the end.
        /// </summary>
        private string _StartAt;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string StartAt
        {
            get
            {
                return this._StartAt;
            }
            set
            {
                this.ReportPropertyChanging("StartAt");
                this._StartAt = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("StartAt");
            }
        }
        /// <summary>
        /// The counterpart of StartAt, with the same lack of checks.
        /// </summary>
        private string _EndAt;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string EndAt
        {
            get
            {
                return this._EndAt;
            }
            set
            {
                this.ReportPropertyChanging("EndAt");
                this._EndAt = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("EndAt");
            }
        }
        /// <summary>
        /// A single nullable string, so if it holds several entries, callers decide how they are
        /// encoded in the text.
        /// </summary>
        private string _Senders;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Senders
        {
            get
            {
                return this._Senders;
            }
            set
            {
                this.ReportPropertyChanging("Senders");
                this._Senders = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Senders");
            }
        }
        /// <summary>
        /// Nullable text, independent of Senders.
        /// </summary>
        private string _AssignTo;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string AssignTo
        {
            get
            {
                return this._AssignTo;
            }
            set
            {
                this.ReportPropertyChanging("AssignTo");
                this._AssignTo = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("AssignTo");
            }
        }
        /// <summary>
        /// One string for all priorities. Any list format is up to callers, and null is allowed.
        /// </summary>
        private string _Prioritys;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Prioritys
        {
            get
            {
                return this._Prioritys;
            }
            set
            {
                this.ReportPropertyChanging("Prioritys");
                this._Prioritys = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Prioritys");
            }
        }
        /// <summary>
        /// Contexts, projects and tags are each one nullable string, so adding an item means
        /// rewriting the whole value. Each rewrite reports the member as changed.
        /// </summary>
        private string _Contexts;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Contexts
        {
            get
            {
                return this._Contexts;
            }
            set
            {
                this.ReportPropertyChanging("Contexts");
                this._Contexts = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Contexts");
            }
        }
        /// <summary>
        /// Same storage rule as Contexts: one string, with the encoding chosen by callers.
        /// </summary>
        private string _Projects;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Projects
        {
            get
            {
                return this._Projects;
            }
            set
            {
                this.ReportPropertyChanging("Projects");
                this._Projects = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Projects");
            }
        }
        /// <summary>
        /// Same storage rule as Contexts and Projects.
        /// </summary>
        private string _Tags;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Tags
        {
            get
            {
                return this._Tags;
            }
            set
            {
                this.ReportPropertyChanging("Tags");
                this._Tags = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Tags");
            }
        }
        /// <summary>
        /// Backing field for the entity key. The object context tracks the filter by this Guid, so
        /// one context cannot hold two filters with the same Id.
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
                // Writing the Guid already held skips the notifications, so an attached filter is
                // not reported as having its key changed.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// A non-nullable long required by CreateFilter. Its unit is not interpreted here.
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
        /// Held as a non-nullable long rather than a bool, so any number is stored. This class does
        /// not say which values mean deleted.
        /// </summary>
        private long _Deleted;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Deleted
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
        /// Also a long rather than a bool, required by CreateFilter and stored without a range
        /// check.
        /// </summary>
        private long _Hidden;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Hidden
        {
            get
            {
                return this._Hidden;
            }
            set
            {
                this.ReportPropertyChanging("Hidden");
                this._Hidden = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Hidden");
            }
        }
        /// <summary>
        /// The only descriptive text that is not a criterion. It may be null.
        /// </summary>
        private string _Name;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                this._Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        /// <summary>
        /// A non-nullable long set by CreateFilter. Nothing here keeps positions unique or
        /// contiguous, so two filters may share one value.
        /// </summary>
        private long _Pos;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Pos
        {
            get
            {
                return this._Pos;
            }
            set
            {
                this.ReportPropertyChanging("Pos");
                this._Pos = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Pos");
            }
        }
        /// <summary>
        /// A non-nullable long required by CreateFilter. The setter neither compares nor increments
        /// it.
        /// </summary>
        private long _USN;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long USN
        {
            get
            {
                return this._USN;
            }
            set
            {
                this.ReportPropertyChanging("USN");
                this._USN = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("USN");
            }
        }
        /// <summary>
        /// A string kept separately from the Guid key Id. The two are not linked here, so either
        /// can change without the other.
        /// </summary>
        private string _UUID;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string UUID
        {
            get
            {
                return this._UUID;
            }
            set
            {
                this.ReportPropertyChanging("UUID");
                this._UUID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UUID");
            }
        }
        /// <summary>
        /// Non-nullable here, unlike the nullable Updated on DUser, so every filter carries a value
        /// that CreateFilter supplies.
        /// </summary>
        private long _Updated;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Updated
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
    }
}
