/*
 * Defines the Contact entity that Entity Framework's object services map to the Contact type of
 * the RalviniaModel conceptual model, plus one computed path property that is not mapped. Each
 * mapped property keeps its value in a private backing field and wraps every write in
 * ReportPropertyChanging and ReportPropertyChanged. The object context's change tracker and any
 * PropertyChanged listeners therefore see the old and new value around each assignment. The two
 * static factories build an instance through those same setters, so their values are reported like
 * any later change. The Guid Id is the entity key, the string columns may be null, and the Int64
 * columns may not.
 */
namespace Pelrovel.DataAccess
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;

    /// <summary>
    /// The EdmEntityType attribute ties this class by name to the model's Contact entity.
    /// DataContract with IsReference=true lets the data contract serializer keep object identity,
    /// writing a shared instance once and referring to it afterwards; only members marked
    /// DataMember take part.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="Contact")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Contact : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Contact object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static Contact CreateContact(global::System.Guid id)
        {
            // Minimal factory: only the key comes from the caller. DeletedAt, Pos and UpdatedAt
            // are set to 0 explicitly, Usn keeps its Int64 default of 0, and every string property
            // stays null, which their nullable mappings allow.
            return new Contact() { DeletedAt = 0, Pos = 0, UpdatedAt = 0, Id = id };
        }

        /// <summary>
        /// Create a new Contact object.
        /// </summary>
        /// <param name="deletedAt">Initial value of the DeletedAt property.</param>
        /// <param name="updatedAt">Initial value of the UpdatedAt property.</param>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="usn">Initial value of the Usn property.</param>
        /// <param name="pos">Initial value of the Pos property.</param>
        public static Contact CreateContact(global::System.Int64 deletedAt, global::System.Int64 updatedAt, global::System.Guid id, global::System.Int64 usn, global::System.Int64 pos)
        {
            // Full factory covering each non-nullable column; the string columns stay null for the
            // caller to fill in afterwards.
            return new Contact() { DeletedAt = deletedAt, UpdatedAt = updatedAt, Id = id, Usn = usn, Pos = pos };
        }
        #endregion

        #region ExtendProperties

        /// <summary>
        /// Read-only path built from UserID: a UserID of "42" gives TEMP\42.ico, and a null UserID
        /// concatenates as an empty string, giving TEMP\.ico. It has no EdmScalarProperty or
        /// DataMember attribute, so it is neither stored nor serialized. Setting UserID reports a
        /// change only for UserID, so this value is just recomputed whenever it is read.
        /// </summary>
        public string Avator
        {
            get
            {
                return "TEMP\\" + this.UserID + ".ico";
            }
        }    

        #endregion
        #region Primitive Properties
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Birthday
        {
            get
            {
                return this._Birthday;
            }
            set
            {
                // Changing is reported before the field is assigned and Changed after it, so the
                // tracker can record the original value first; moving the assignment outside this
                // pair would break that.
                this.ReportPropertyChanging("Birthday");
                // SetValidValue with true accepts null, matching IsNullable=true on the mapping;
                // every string column below uses the same call.
                this._Birthday = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Birthday");
            }
        }
        private global::System.String _Birthday;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 DeletedAt
        {
            get
            {
                return this._DeletedAt;
            }
            set
            {
                this.ReportPropertyChanging("DeletedAt");
                // The value-type overload of SetValidValue returns the value unchanged;
                // IsNullable=false on the attribute reflects that an Int64 column here can never
                // hold null.
                this._DeletedAt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DeletedAt");
            }
        }
        private global::System.Int64 _DeletedAt;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Email
        {
            get
            {
                return this._Email;
            }
            set
            {
                this.ReportPropertyChanging("Email");
                this._Email = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Email");
            }
        }
        private global::System.String _Email;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String GroupBy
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
        private global::System.String _GroupBy;
    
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
        public global::System.String Note
        {
            get
            {
                return this._Note;
            }
            set
            {
                this.ReportPropertyChanging("Note");
                this._Note = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Note");
            }
        }
        private global::System.String _Note;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Phone
        {
            get
            {
                return this._Phone;
            }
            set
            {
                this.ReportPropertyChanging("Phone");
                this._Phone = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Phone");
            }
        }
        private global::System.String _Phone;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Status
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
        private global::System.String _Status;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int64 UpdatedAt
        {
            get
            {
                return this._UpdatedAt;
            }
            set
            {
                this.ReportPropertyChanging("UpdatedAt");
                // Kept as a raw Int64 with no conversion in this class; both factories require a
                // value, and the minimal one starts it at 0.
                this._UpdatedAt = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("UpdatedAt");
            }
        }
        private global::System.Int64 _UpdatedAt;
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String UserID
        {
            get
            {
                return this._UserID;
            }
            set
            {
                this.ReportPropertyChanging("UserID");
                this._UserID = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("UserID");
            }
        }
        private global::System.String _UserID;
    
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
                // Only a different Guid is reported, so assigning the current key again raises no
                // notifications; Id is the only EntityKeyProperty of this type.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;
    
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
                // Usn, like Pos, is a plain non-nullable column with no checks beyond the change
                // reports, so any Int64, negatives included, is accepted.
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
    
    }
}
