/*
 * Defines the OpLog entity, a record with a Guid key and four nullable text columns, which Entity
 * Framework maps to the OpLog type of the RalviniaModel model. CreateOpLog sets only the key because
 * it is the one non-nullable member. Each setter reports its change to the context, so edits made
 * after the object is attached are saved.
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
    [EdmEntityType(NamespaceName="RalviniaModel", Name="OpLog")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class OpLog : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new OpLog object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static OpLog CreateOpLog(global::System.Guid id)
        {
            // Only the key is assigned; ExtraID, ItemID, ItemType and OpType stay null until their
            // setters run.
            OpLog oplog = new OpLog();
            oplog.Id = id;
            return oplog;
        }

        #endregion

        #region Simple Properties
    
        /// <summary>
        /// ExtraID and ItemID are strings, not Guids, so the model checks neither their format nor
        /// whether they match any other entity's key.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ExtraID
        {
            get
            {
                return _ExtraID;
            }
            set
            {
                ReportPropertyChanging("ExtraID");
                _ExtraID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ExtraID");
            }
        }
        private string _ExtraID;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ItemID
        {
            get
            {
                return _ItemID;
            }
            set
            {
                ReportPropertyChanging("ItemID");
                _ItemID = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ItemID");
            }
        }
        private string _ItemID;
    
        /// <summary>
        /// ItemType and OpType are unconstrained strings; null, empty or any other text is stored
        /// as given.
        /// </summary>
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ItemType
        {
            get
            {
                return _ItemType;
            }
            set
            {
                ReportPropertyChanging("ItemType");
                _ItemType = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("ItemType");
            }
        }
        private string _ItemType;
    
        [EdmScalarProperty(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string OpType
        {
            get
            {
                return _OpType;
            }
            set
            {
                ReportPropertyChanging("OpType");
                _OpType = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("OpType");
            }
        }
        private string _OpType;
    
        /// <summary>
        /// Id is the entity key, the only value the context uses to tell OpLog rows apart.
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
                // The equality check means assigning the current Id raises no notification, which
                // avoids Entity Framework's rejection of key changes on an attached entity.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private global::System.Guid _Id;

        #endregion

    }

    #endregion

}
