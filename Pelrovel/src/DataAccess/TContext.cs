/*
 * Defines the context entity as an Entity Framework EntityObject mapped to TContext in
 * RalviniaModel, with timestamps, a sort position, a USN and a Guid key. Setters report changes
 * before and after storing so the object context tracks edits, and the Id setter stays quiet when
 * the value does not change. The two factories build new instances, one from a key alone and one
 * with every required long field set.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    [Serializable]
    [DataContract(IsReference = true)]
    [EdmEntityType(NamespaceName = "RalviniaModel", Name = "TContext")]
    public class TContext : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new TContext object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static TContext CreateTContext(global::System.Guid id)
        {
            // DeletedAt, Pos and UpdatedAt are set to 0 explicitly. Usn is not assigned and keeps
            // the default 0, and Name, GroupBy and UUID stay null.
            TContext tContext = new TContext();
            tContext.DeletedAt = (long)0;
            tContext.Pos = (long)0;
            tContext.UpdatedAt = (long)0;
            tContext.Id = id;
            return tContext;
        }

        /// <summary>
        /// The arguments are deletedAt, updatedAt, id, usn, pos, which is not the property order.
        /// Positional calls that mix up the long arguments still compile, for example with usn and
        /// pos swapped.
        /// </summary>
        public static TContext CreateTContext(global::System.Int64 deletedAt, global::System.Int64 updatedAt, global::System.Guid id, global::System.Int64 usn, global::System.Int64 pos)
        {
            TContext tContext = new TContext();
            tContext.DeletedAt = deletedAt;
            tContext.UpdatedAt = updatedAt;
            tContext.Id = id;
            tContext.Usn = usn;
            tContext.Pos = pos;
            return tContext;
        }

        #endregion
        #region Primitive Properties

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember()]
        public long DeletedAt
        {
            get
            {
                return _DeletedAt;
            }
            set
            {
                this.ReportPropertyChanging("DeletedAt");
                // For this non-nullable long, SetValidValue is called without the null flag, as it
                // is for UpdatedAt, Usn and Pos.
                _DeletedAt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DeletedAt");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public string GroupBy
        {
            get
            {
                return _GroupBy;
            }
            set
            {
                this.ReportPropertyChanging("GroupBy");
                // Passing true lets SetValidValue store null here, as it does for Name and UUID.
                _GroupBy = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("GroupBy");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember()]
        public long UpdatedAt
        {
            get
            {
                return _UpdatedAt;
            }
            set
            {
                this.ReportPropertyChanging("UpdatedAt");
                _UpdatedAt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("UpdatedAt");
            }
        }

        /// <summary>
        /// UUID is a separate nullable string beside the Guid Id key, and this class does not link
        /// the two.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public string UUID
        {
            get
            {
                return _UUID;
            }
            set
            {
                this.ReportPropertyChanging("UUID");
                _UUID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UUID");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember()]
        public global::System.Guid Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Only a different Guid raises change reports; assigning the same Guid again
                // leaves tracking untouched.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember()]
        public long Usn
        {
            get
            {
                return _Usn;
            }
            set
            {
                // Like the other long setters, this stores any value without range checks.
                this.ReportPropertyChanging("Usn");
                _Usn = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Usn");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember()]
        public long Pos
        {
            get
            {
                return _Pos;
            }
            set
            {
                // Pos accepts any long, including the 0 set by the single-key factory.
                this.ReportPropertyChanging("Pos");
                _Pos = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Pos");
            }
        }
        /// <summary>
        /// The backing fields bypass change tracking; assign through the properties instead.
        /// </summary>
        private long _DeletedAt;
        private string _GroupBy;
        private string _Name;
        private long _UpdatedAt;
        private string _UUID;
        private global::System.Guid _Id;
        private long _Usn;
        private long _Pos;

        #endregion

    }
}
