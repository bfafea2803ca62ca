/*
 * Defines the Guide entity, which Entity Framework maps to the Guide type of the RalviniaModel model
 * so that rows can be queried, tracked and saved through an object context. Every setter wraps the
 * field write in ReportPropertyChanging and ReportPropertyChanged. These calls let the change
 * tracker keep the original value and mark the property modified, so saving the context sends the
 * edit. CreateGuide fills only the members the model declares non-nullable, and UUID and Content
 * stay null until assigned. The Serializable and DataContract attributes let the same object be
 * serialized apart from any context.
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
    /// IsReference=true makes the data contract serializer write each instance once and point to it
    /// on later occurrences, so an object reached twice comes back as one shared object, not two
    /// copies.
    /// </summary>
    [EdmEntityType(NamespaceName="RalviniaModel", Name="Guide")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Guide : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Guide object.
        /// </summary>
        /// <param name="created">Initial value of the Created property.</param>
        /// <param name="updated">Initial value of the Updated property.</param>
        /// <param name="deleted">Initial value of the Deleted property.</param>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="uSN">Initial value of the USN property.</param>
        /// <param name="pos">Initial value of the Pos property.</param>
        public static Guide CreateGuide(long created, long updated, long deleted, global::System.Guid id, long uSN, long pos)
        {
            // Each assignment below goes through the public setter, so even this new, unattached
            // object raises its property-change events; the context tracks nothing until the
            // object is added to it.
            Guide guide = new Guide();
            guide.Created = created;
            guide.Updated = updated;
            guide.Deleted = deleted;
            guide.Id = id;
            guide.USN = uSN;
            guide.Pos = pos;
            return guide;
        }

        #endregion

        #region Simple Properties
    
        /// <summary>
        /// UUID is a nullable text column kept apart from the Guid key Id; passing true to
        /// SetValidValue is what lets null through, where false would make it throw.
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
                // Changing is reported before the field is overwritten so the tracker can snapshot
                // the old value first; writing the field first would leave it nothing to keep as
                // the original.
                ReportPropertyChanging("UUID");
                _UUID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UUID");
            }
        }
        private string _UUID;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Content
        {
            get
            {
                return _Content;
            }
            set
            {
                ReportPropertyChanging("Content");
                _Content = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Content");
            }
        }
        private string _Content;
    
        /// <summary>
        /// Created, Updated and Deleted are required 64-bit integers, so a Guide built with new
        /// instead of CreateGuide holds 0 in each until a setter runs.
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
        /// Id is the entity key, and the context tells Guide objects apart by this Guid, so two
        /// objects with the same Id cannot both be attached to one context.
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
                // Only a real change is reported, because Entity Framework rejects a reported key
                // change on an attached entity; the guard lets code assign the same Id again
                // without that exception.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long USN
        {
            get
            {
                return _USN;
            }
            set
            {
                ReportPropertyChanging("USN");
                _USN = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("USN");
            }
        }
        private long _USN;
    
        /// <summary>
        /// Pos is a required long with no check in this class, so duplicate or negative values are
        /// stored as given unless callers prevent them.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Pos
        {
            get
            {
                return _Pos;
            }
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

    #endregion

}
