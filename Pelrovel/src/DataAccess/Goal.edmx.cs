/*
 * Defines the Goal entity mapped to the RalviniaModel Goal type, together with display-only
 * properties that turn its Int64 Completed and Trashed stamps into text. The mapped properties use
 * the change-reporting setter pattern, with Id as the key and the only setter that skips
 * re-assigning the same value. The display properties convert a stamp through
 * DateUtils.ConvertToDateTime and choose a format from the stamp's year and the caller-set CurrBox
 * and CurrGroupBy. They then wrap the date in localized text from App.Message. TimeForDetail sits
 * on top, choosing between the completion and trash descriptions.
 */
namespace Pelrovel.DataAccess
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
	using Pelrovel.DataAccess.Util;
    using Pelrovel.im.Application.DateHelper;
	using Pelrovel.im;

    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="Goal")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Goal : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new Goal object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="created">Initial value of the Created property.</param>
        /// <param name="updated">Initial value of the Updated property.</param>
        /// <param name="completed">Initial value of the Completed property.</param>
        /// <param name="trashed">Initial value of the Trashed property.</param>
        /// <param name="archived">Initial value of the Archived property.</param>
        /// <param name="deleted">Initial value of the deleted property.</param>
        /// <param name="usn">Initial value of the Usn property.</param>
        /// <param name="pos">Initial value of the Pos property.</param>
        public static Goal CreateGoal(global::System.Guid id, global::System.Int64 created, global::System.Int64 updated, global::System.Int64 completed, global::System.Int64 trashed, global::System.Int64 archived, global::System.Int64 deleted, global::System.Int64 usn, global::System.Int64 pos)
        {
            // Sets every non-nullable column in one initializer. Name, Notes and UUID stay null,
            // while IsNew, CurrBox and CurrGroupBy keep their defaults: false, the enum's zero
            // value and null.
            return new Goal { Id = id, Created = created, Updated = updated, Completed = completed, Trashed = trashed, Archived = archived, deleted = deleted, Usn = usn, Pos = pos };
        }
        #endregion
        #region Primitive Properties
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Only a differing Guid goes through the change reports, so assigning the current
                // key again does nothing.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String UUID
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
        private global::System.String _UUID;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Name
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
        private global::System.String _Name;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Notes
        {
            get
            {
                return this._Notes;
            }
            set
            {
                this.ReportPropertyChanging("Notes");
                this._Notes = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Notes");
            }
        }
        private global::System.String _Notes;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 Created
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
        private global::System.Int64 _Created;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 Updated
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
        private global::System.Int64 _Updated;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 Completed
        {
            get
            {
                return this._Completed;
            }
            set
            {
                this.ReportPropertyChanging("Completed");
                this._Completed = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Completed");
            }
        }
        private global::System.Int64 _Completed;

        /// <summary>
        /// Plain auto-property with no mapping attributes: it is not persisted through the model,
        /// is not part of the data contract, and raises no change report when set.
        /// </summary>
        public bool IsNew { get; set; } 

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 Trashed
        {
            get
            {
                return this._Trashed;
            }
            set
            {
                this.ReportPropertyChanging("Trashed");
                this._Trashed = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Trashed");
            }
        }
        private global::System.Int64 _Trashed;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 Archived
        {
            get
            {
                return this._Archived;
            }
            set
            {
                this.ReportPropertyChanging("Archived");
                this._Archived = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Archived");
            }
        }
        private global::System.Int64 _Archived;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 deleted
        {
            get
            {
                return this._deleted;
            }
            set
            {
                this.ReportPropertyChanging("deleted");
                // deleted maps to its own column, separate from Trashed; the display properties
                // below read only Completed and Trashed, never deleted.
                this._deleted = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("deleted");
            }
        }
        private global::System.Int64 _deleted;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 Usn
        {
            get
            {
                return this._Usn;
            }
            set
            {
                this.ReportPropertyChanging("Usn");
                this._Usn = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Usn");
            }
        }
        private global::System.Int64 _Usn;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 Pos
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
        private global::System.Int64 _Pos;
    
        #endregion

        #region ExtendProperties
        /// <summary>
        /// CurrBox and CurrGroupBy carry view context rather than data. They are unmapped, start at
        /// the enum's zero value and null, and are read only by the time-string properties to
        /// choose between time-only and date-time text.
        /// </summary>
        public DataAccess.Common.BoxTypes CurrBox { get; set; }

        public string CurrGroupBy { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public string CompleteTimeString
        {
            get
            {
                // A Completed value of 0 means there is no completion stamp, so no text is shown
                // and the conversion is skipped.
                if ( this.Completed == 0 )
                    return string.Empty;

                var lc = DateUtils.ConvertToDateTime( this.Completed );
                // A stamp from a year other than DateTime.Now's year collapses to just the year
                // number, so the branches below only ever format a stamp from the current year.
                if ( lc.Year != DateTime.Now.Year )
                    return DateUtils.ConvertToDateTime( this.Completed ).Year.ToString();
                
                // The time-only form is used only when CurrBox is BoxTypes.Completed and
                // CurrGroupBy is exactly "completetime" (case-sensitive); with null or any other
                // grouping, the short date-time form is used.
                if ( CurrBox == DataAccess.Common.BoxTypes.Completed && CurrGroupBy == "completetime" )
                    return DateTimeFormater.ToTimeString( DateUtils.ConvertToDateTime( this.Completed ) );
                else
                    return DateTimeFormater.ToShortDateTimeString( DateUtils.ConvertToDateTime( this.Completed ) );
            }
        }
        /// <summary>
        /// 删除时间
        /// </summary>
        public string TranshTimeString
        {
            get
            {
                // Same rule as CompleteTimeString, applied to Trashed: 0 means absent and yields
                // an empty string.
                if ( this.Trashed == 0 )
                    return string.Empty;

                var lc = DateUtils.ConvertToDateTime( this.Trashed );
                if ( lc.Year != DateTime.Now.Year )
                    return DateUtils.ConvertToDateTime( this.Trashed ).Year.ToString();

                // The time-only choice uses the same box and grouping test as the completion text;
                // any other combination gives the short date-time form.
                if ( CurrBox == DataAccess.Common.BoxTypes.Completed && CurrGroupBy == "completetime" )
                    return DateTimeFormater.ToTimeString( DateUtils.ConvertToDateTime( this.Trashed ) );
                else
                    return DateTimeFormater.ToShortDateTimeString( DateUtils.ConvertToDateTime( this.Trashed ) );
            }
        }
        /// <summary>
        /// 用于详细界面显示时间
        /// </summary>
        public string CompleteTimeStringforDetail
        {
            get
            {
                // Returns empty for 0; otherwise the result always contains ", " and so is never
                // blank, which TimeForDetail depends on.
                if(this.Completed==0)
                    return string.Empty;
                // Both localized strings are fetched only after the 0 check, so a goal without a
                // completion stamp never calls App.Message.
                string completemes = App.Message("Completed");
                string date=string.Empty,alldate;

                var lc = DateUtils.ConvertToDateTime(this.Completed);
                // There is no time-only branch here: the date part is the year for another year,
                // and the short date-time text otherwise.
                if (lc.Year != DateTime.Now.Year)
                    date =DateUtils.ConvertToDateTime(this.Completed).Year.ToString();
                else
                    date=DateTimeFormater.ToShortDateTimeString( DateUtils.ConvertToDateTime(this.Completed));

                alldate=App.Message("CompletedAt");
                // The localized CompletedAt text is used as a format string with the date as {0},
                // then joined after the Completed label. For a label L and a template "at {0}",
                // the result is "L, at " followed by the date. A template with another placeholder
                // such as {1} makes string.Format throw FormatException.
                alldate =string.Format(alldate,date);
                return string.Format("{0}, {1}",completemes,alldate);
            }
        }
        /// <summary>
        /// 用于详细界面显示时间
        /// </summary>
        public string TranshTimeStringForDetail
        {
            get
            {
                // Mirrors CompleteTimeStringforDetail for Trashed, using the Trash label and the
                // DeletedAt template.
                if (this.Trashed == 0)
                    return string.Empty;
                string completemes = App.Message("Trash");
                string date = string.Empty, alldate;

                var lc = DateUtils.ConvertToDateTime(this.Trashed);
                if (lc.Year != DateTime.Now.Year)
                    date = DateUtils.ConvertToDateTime(this.Trashed).Year.ToString();
                else
                    date = DateTimeFormater.ToShortDateTimeString(DateUtils.ConvertToDateTime(this.Trashed));

                alldate = App.Message("DeletedAt");
                alldate = string.Format(alldate, date);
                return string.Format("{0}, {1}", completemes, alldate);
            }
        }
        /// <summary>
        /// 详细界面TimeLabel显示的值
        /// </summary>
        public string TimeForDetail
        {
            get
            {
                var com = CompleteTimeStringforDetail;
                var del = TranshTimeStringForDetail;
                // Each detail string is empty only when its stamp is 0 and otherwise contains ",
                // ". The trash text therefore wins whenever Trashed is nonzero, the completion
                // text is used when only Completed is set, and the result is empty when neither is
                // set.
                if (string.IsNullOrWhiteSpace(com) && string.IsNullOrWhiteSpace(del))
                    return string.Empty;

                if (string.IsNullOrWhiteSpace(del))
                    return com;

                return del;
            }
        }

        
        #endregion        
    }
    
}
