/*
 * Defines the reminder entity as an Entity Framework EntityObject mapped to TReminder in the
 * RalviniaModel model. Each scalar setter calls ReportPropertyChanging before storing and
 * ReportPropertyChanged after, which is how the object context notices edits; writing a backing
 * field directly skips both calls. DataContract with IsReference keeps object identity when the
 * entity is serialized. The factories give new instances a key and the required non-null fields.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// IsReference makes the data contract serializer write a shared instance once and refer back
    /// to it afterwards.
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName = "RalviniaModel", Name = "TReminder")]
    [DataContract(IsReference = true)]
    public class TReminder : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new TReminder object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static TReminder CreateTReminder(global::System.Guid id)
        {
            // New reminders start unsent with Time 0, and the nullable string fields stay null.
            TReminder tReminder = new TReminder();
            tReminder.Sent = false;
            tReminder.Time = (long)0;
            tReminder.Id = id;
            return tReminder;
        }

        /// <summary>
        /// Use this factory when Sent and Time are known; the argument order is sent, time, id.
        /// </summary>
        public static TReminder CreateTReminder(global::System.Boolean sent, global::System.Int64 time, global::System.Guid id)
        {
            TReminder tReminder = new TReminder();
            tReminder.Sent = sent;
            tReminder.Time = time;
            tReminder.Id = id;
            return tReminder;
        }

        #endregion
        #region Primitive Properties

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public string Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                this.ReportPropertyChanging("Mode");
                // Passing true lets SetValidValue accept null, matching IsNullable = true on this
                // property.
                _Mode = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Mode");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public string RepeatNo
        {
            get
            {
                return _RepeatNo;
            }
            set
            {
                this.ReportPropertyChanging("RepeatNo");
                _RepeatNo = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("RepeatNo");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember()]
        public bool Sent
        {
            get
            {
                return _Sent;
            }
            set
            {
                this.ReportPropertyChanging("Sent");
                // The one-argument SetValidValue is used for this non-nullable bool, as it is for
                // Time and Id.
                _Sent = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Sent");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public string TaskUuid
        {
            get
            {
                return _TaskUuid;
            }
            set
            {
                this.ReportPropertyChanging("TaskUuid");
                // TaskUuid is a plain nullable string; nothing in this class checks what it refers
                // to.
                _TaskUuid = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("TaskUuid");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember()]
        public long Time
        {
            get
            {
                return _Time;
            }
            set
            {
                this.ReportPropertyChanging("Time");
                _Time = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Time");
            }
        }

        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        [DataMember()]
        public string View
        {
            get
            {
                return _View;
            }
            set
            {
                this.ReportPropertyChanging("View");
                _View = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("View");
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
                // Id is the entity key. Change reports fire only when the new Guid differs, so
                // assigning the same value again does nothing.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// The backing fields are not tracked; set values through the properties so that change
        /// reports are raised.
        /// </summary>
        private string _Mode;
        private string _RepeatNo;
        private bool _Sent;
        private string _TaskUuid;
        private long _Time;
        private string _View;
        private global::System.Guid _Id;

        #endregion

    }
}
