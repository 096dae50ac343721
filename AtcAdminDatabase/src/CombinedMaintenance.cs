/*
 * Defines the Entity Framework entity for a combined maintenance record. It is identified by a
 * composite key of ToolId, SerialNumber and Type, and carries optional DueDate, Interval, Uses and
 * Interval2 values. Scalar writes go through ReportPropertyChanging and ReportPropertyChanged so
 * the object context tracks them. Box and Tool are single references resolved through the
 * RelationshipManager by relationship and role name. The class adds no custom logic beyond the
 * mapped members.
 */
namespace AtcAdminDatabase
{
    using System;
    using System.ComponentModel;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using AtcDataContracts;
    
    /// <summary>
    /// There are no comments for AtcAdminDbModel.CombinedMaintenance in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="CombinedMaintenance")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class CombinedMaintenance : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CombinedMaintenance object.
        /// </summary>
        /// <param name="toolId">Initial value of the ToolId property.</param>
        /// <param name="serialNumber">Initial value of the SerialNumber property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        public static CombinedMaintenance CreateCombinedMaintenance(int toolId, string serialNumber, int type)
        {
            // The factory sets only the three key columns. DueDate, Interval, Uses and Interval2
            // stay null, and Box and Tool stay unset.
            CombinedMaintenance combinedMaintenance = new CombinedMaintenance();
            combinedMaintenance.ToolId = toolId;
            combinedMaintenance.SerialNumber = serialNumber;
            combinedMaintenance.Type = type;
            return combinedMaintenance;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for ToolId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int ToolId
        {
            get
            {
                return _ToolId;
            }
            set
            {
                // ToolId is one of three key members. The equality check lets the same value be
                // reassigned without raising change notifications. A real change on an entity
                // attached to a context is reported as a key modification, which the state manager
                // does not allow.
                if (_ToolId != value)
                {
                    this.ReportPropertyChanging("ToolId");
                    _ToolId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ToolId");
                }
            }
        }
        private int _ToolId;
    
        /// <summary>
        /// There are no comments for SerialNumber in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public string SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                // String != compares by value, so assigning an equal string with a different
                // reference raises no notifications.
                if (_SerialNumber != value)
                {
                    this.ReportPropertyChanging("SerialNumber");
                    // The false argument declares the column non-nullable, so a null serial number
                    // is rejected rather than stored.
                    _SerialNumber = StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("SerialNumber");
                }
            }
        }
        private string _SerialNumber;
    
        /// <summary>
        /// There are no comments for Type in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Type
        {
            get
            {
                return _Type;
            }
            set
            {
                // Type is the third key member and follows the same guarded pattern as ToolId and
                // SerialNumber.
                if (_Type != value)
                {
                    this.ReportPropertyChanging("Type");
                    _Type = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Type");
                }
            }
        }
        private int _Type;
    
        /// <summary>
        /// There are no comments for DueDate in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<System.DateTime> DueDate
        {
            get
            {
                return _DueDate;
            }
            set
            {
                // Unlike the key setters, this setter reports a change on every assignment, even
                // when the value is the same. Assigning null clears the due date.
                this.ReportPropertyChanging("DueDate");
                _DueDate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DueDate");
            }
        }
        private Nullable<System.DateTime> _DueDate;
    
        /// <summary>
        /// There are no comments for Interval in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                this.ReportPropertyChanging("Interval");
                // A null Interval is stored as null; no default value is substituted.
                _Interval = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Interval");
            }
        }
        private Nullable<int> _Interval;
    
        /// <summary>
        /// There are no comments for Uses in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> Uses
        {
            get
            {
                return _Uses;
            }
            set
            {
                this.ReportPropertyChanging("Uses");
                // Uses follows the same unguarded pattern, so re-assigning the current count still
                // reports a change.
                _Uses = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Uses");
            }
        }
        private Nullable<int> _Uses;
    
        /// <summary>
        /// There are no comments for Interval2 in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<int> Interval2
        {
            get
            {
                return _Interval2;
            }
            set
            {
                this.ReportPropertyChanging("Interval2");
                // Interval2 is stored independently of Interval. Nothing in this class relates the
                // two values.
                _Interval2 = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Interval2");
            }
        }
        private Nullable<int> _Interval2;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_CombinedMaintenance_Boxes in the schema.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_CombinedMaintenance_Boxes", "Box")]
        public Box Box
        {
            get
            {
                // Value is null when no Box has been set or loaded for this record.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_CombinedMaintenance_Boxes", "Box").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_CombinedMaintenance_Boxes", "Box").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_CombinedMaintenance_Boxes in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Box> BoxReference
        {
            get
            {
                // Returns the EntityReference itself rather than the Box, for work on the
                // reference such as loading it.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_CombinedMaintenance_Boxes", "Box");
            }
            set
            {
                // Assigning null is ignored. A non-null reference is installed for the
                // FK_CombinedMaintenance_Boxes relationship.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Box>("AtcAdminDbModel.FK_CombinedMaintenance_Boxes", "Box", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_CombinedMaintenance_Tools in the schema.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_CombinedMaintenance_Tools", "Tool")]
        public Tool Tool
        {
            get
            {
                // Value is null when no Tool has been set or loaded for this record.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_CombinedMaintenance_Tools", "Tool").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_CombinedMaintenance_Tools", "Tool").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for AtcAdminDbModel.FK_CombinedMaintenance_Tools in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Tool> ToolReference
        {
            get
            {
                // Returns the reference object that backs the Tool property above.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_CombinedMaintenance_Tools", "Tool");
            }
            set
            {
                // Assigning null is ignored and leaves the current reference in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Tool>("AtcAdminDbModel.FK_CombinedMaintenance_Tools", "Tool", value);
                }
            }
        }

        #endregion

    }
}
