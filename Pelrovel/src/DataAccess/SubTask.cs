/*
 * The subtask entity, mapped to SubTask in RalviniaModel. Task_Id holds the owning task's UUID and
 * Repeat_No its repeat number.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Pelrovel.DataAccess
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="RalviniaModel", Name="SubTask")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class SubTask : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new SubTask object. The callers pass the key and eight numbers (all 0); six of
        /// them are the subtask's non-nullable columns, the last two have no column and are not
        /// stored.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="completedAt">Initial value of the CompletedAt property.</param>
        /// <param name="createAt">Initial value of the CreateAt property.</param>
        /// <param name="deletedAt">Initial value of the DeletedAt property.</param>
        /// <param name="pos">Initial value of the Pos property.</param>
        /// <param name="updatedAt">Initial value of the UpdatedAt property.</param>
        /// <param name="uSN">Initial value of the USN property.</param>
        public static SubTask CreateSubTask(global::System.Guid id, long completedAt, long createAt, long deletedAt, long pos, long updatedAt, long uSN, long unused1, long unused2)
        {
            // The parameterless constructor leaves every field at its default (Guid.Empty, null
            // strings, zero numbers), so any property not assigned below keeps that default.
            SubTask subTask = new SubTask();
            // Id is assigned through its setter, so a Guid.Empty id equals the default and raises
            // no notifications, while any other id reports a change before the object belongs to a
            // context.
            subTask.Id = id;
            // The six long arguments go into the six non-nullable columns in the order they are
            // declared; UUID, Task_Id, Repeat_No and Title stay null and have to be set by the
            // caller afterwards.
            subTask.CompletedAt = completedAt;
            subTask.CreateAt = createAt;
            subTask.DeletedAt = deletedAt;
            subTask.Pos = pos;
            subTask.UpdatedAt = updatedAt;
            subTask.USN = uSN;
            // The factory only builds the object; attaching or adding it to a context is left to
            // the caller.
            return subTask;
        }

        #endregion
        #region Primitive Properties

        /// <summary>
        /// Id is the entity key, so EF identifies the row by it; it is separate from the string
        /// UUID, and nothing in this class keeps the two in step.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid Id
        {
            get { return _Id; }
            set
            {
                // Only a different value reaches the notifications, so assigning the key it
                // already holds is a no-op; EF rejects a reported change to the key of an entity
                // it already tracks.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    // For a Guid, SetValidValue returns the value unchanged, since a value type
                    // has no null to reject.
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
                // Unlike Id, this setter reports a change on every assignment, even when the new
                // string equals the old one, so such an assignment still goes through the change
                // tracker.
                ReportPropertyChanging("UUID");
                // The true argument allows null, which matches IsNullable=true on the attribute;
                // with false, SetValidValue would throw on null.
                _UUID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UUID");
            }
        }
        private string _UUID;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Task_Id
        {
            get { return _Task_Id; }
            set
            {
                ReportPropertyChanging("Task_Id");
                // Task_Id is plain text with no navigation property, so the link to the owning
                // task is by value only and nothing here checks that such a task exists.
                _Task_Id = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Task_Id");
            }
        }
        private string _Task_Id;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Repeat_No
        {
            get { return _Repeat_No; }
            set
            {
                ReportPropertyChanging("Repeat_No");
                // Repeat_No is held as a string, so comparing two of them orders text, not
                // numbers: "10" sorts before "9" unless it is parsed first.
                _Repeat_No = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Repeat_No");
            }
        }
        private string _Repeat_No;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Title
        {
            get { return _Title; }
            set
            {
                ReportPropertyChanging("Title");
                // A null or empty title is accepted; nothing here checks its length or content.
                _Title = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Title");
            }
        }
        private string _Title;

        /// <summary>
        /// IsNullable=false means the column always holds a number, so an unset state has to be
        /// stored as a number, such as the 0 the factory receives.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long CompletedAt
        {
            get { return _CompletedAt; }
            set
            {
                ReportPropertyChanging("CompletedAt");
                // For a long, SetValidValue just returns the value; there is no range check, so
                // negative numbers are stored as given.
                _CompletedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CompletedAt");
            }
        }
        private long _CompletedAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long CreateAt
        {
            get { return _CreateAt; }
            set
            {
                ReportPropertyChanging("CreateAt");
                _CreateAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CreateAt");
            }
        }
        private long _CreateAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long DeletedAt
        {
            get { return _DeletedAt; }
            set
            {
                ReportPropertyChanging("DeletedAt");
                // DeletedAt, like the other long columns, starts at 0 when the object is not built
                // by the factory and the caller never sets it.
                _DeletedAt = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DeletedAt");
            }
        }
        private long _DeletedAt;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long Pos
        {
            get { return _Pos; }
            set
            {
                ReportPropertyChanging("Pos");
                // Pos is an ordinary long with no uniqueness rule here; two subtasks may hold the
                // same Pos.
                _Pos = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Pos");
            }
        }
        private long _Pos;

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

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public long USN
        {
            get { return _USN; }
            set
            {
                // USN reports a change on every assignment, so rewriting it with an equal value
                // still passes through the change tracker like any other scalar.
                ReportPropertyChanging("USN");
                _USN = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("USN");
            }
        }
        private long _USN;

        #endregion
    }
}
