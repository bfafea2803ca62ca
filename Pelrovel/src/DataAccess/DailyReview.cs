/*
 * Entity type DailyReview in RalviniaModel: a Guid-keyed record with required Usn, Rate, Created and
 * Updated values and optional UUID, Date and Notes strings. CreateDailyReview sets the required
 * values through their setters and leaves the strings null. Every setter reports the change to the
 * tracking context before and after the write. This is how SaveChanges learns which columns to
 * update.
 */
namespace Pelrovel.DataAccess
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="DailyReview")]
    [DataContractAttribute(IsReference=true)]
    public partial class DailyReview : EntityObject
    {
        #region 工厂方法
        /// <summary>
        /// Each non-nullable column is a parameter, so callers supply all of them at once. Rate is
        /// 32-bit, while Usn, Created and Updated are 64-bit.
        /// </summary>
        public static DailyReview CreateDailyReview(global::System.Guid id, global::System.Int64 usn, global::System.Int32 rate, global::System.Int64 created, global::System.Int64 updated)
        {
            DailyReview dailyReview = new DailyReview
            {
                Id = id,
                Usn = usn,
                Rate = rate,
                Created = created,
                Updated = updated,
            };
            return dailyReview;
        }
        #endregion
        #region 原始值属性

        /// <summary>
        /// Backing field for the only property marked EntityKeyProperty = true.
        /// </summary>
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
                // Key guard: an unchanged key skips the change report entirely. Change Id only
                // before the entity is attached to a context.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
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
                // Nullable column, so null is accepted and stored as-is.
                this._UUID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UUID");
            }
        }

        private global::System.Int64 _Usn;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int64 Usn
        {
            get
            {
                return _Usn;
            }
            set
            {
                this.ReportPropertyChanging("Usn");
                this._Usn = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Usn");
            }
        }

        /// <summary>
        /// Date is stored as text, not as a DateTime. This class keeps whatever string is assigned,
        /// or null, without parsing it.
        /// </summary>
        private global::System.String _Date;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public global::System.String Date
        {
            get
            {
                return _Date;
            }
            set
            {
                this.ReportPropertyChanging("Date");
                this._Date = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Date");
            }
        }

        private global::System.Int32 _Rate;
        /// <summary>
        /// Int32, unlike the other required numbers. SetValidValue passes it through unchanged, so
        /// this class places no range on the value.
        /// </summary>
        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public global::System.Int32 Rate
        {
            get
            {
                return _Rate;
            }
            set
            {
                this.ReportPropertyChanging("Rate");
                this._Rate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Rate");
            }
        }

        /// <summary>
        /// Created and Updated are plain Int64 values. Nothing in this class checks that Updated is
        /// not earlier than Created.
        /// </summary>
        private global::System.Int64 _Created;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int64 Created
        {
            get
            {
                return _Created;
            }
            set
            {
                this.ReportPropertyChanging("Created");
                this._Created = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Created");
            }
        }

        private global::System.Int64 _Updated;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMemberAttribute()]
        public global::System.Int64 Updated
        {
            get
            {
                return _Updated;
            }
            set
            {
                this.ReportPropertyChanging("Updated");
                this._Updated = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Updated");
            }
        }

        private global::System.String _Notes;
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public global::System.String Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                // The Changing and Changed pair must bracket the write in this order. Without
                // them, SaveChanges would not write Notes for an attached entity.
                this.ReportPropertyChanging("Notes");
                this._Notes = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Notes");
            }
        }
                    
        #endregion
    }
}
