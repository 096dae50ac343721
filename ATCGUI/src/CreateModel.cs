/*
 * Declares Entity Framework entity classes for the AtcBoxModel model: tools, camera-keyed tool
 * regions and dated tool status rows. Each class derives from EntityObject and keeps its scalar
 * values in private fields. Every write goes through ReportPropertyChanging,
 * StructuralObject.SetValidValue and ReportPropertyChanged, so an attached ObjectContext can track
 * original and current values. Relationships are not stored in fields: navigation properties look
 * them up on each access from the entity's RelationshipManager, by relationship name and target
 * role. That makes Tool.ToolStatuses and ToolStatus.Tool two views of the one
 * FK_ToolStatuses_Tools link. The static Create methods fill only the non-nullable properties and
 * leave the rest at their defaults.
 */
namespace ATCGUI
{
    using System;
    using System.ComponentModel;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    #region Entities
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="Tool")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Tool : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new Tool object.
        /// </summary>
        /// <param name="toolID">Initial value of the ToolID property.</param>
        /// <param name="toolName">Initial value of the ToolName property.</param>
        /// <param name="partNumber">Initial value of the PartNumber property.</param>
        /// <param name="drawer">Initial value of the Drawer property.</param>
        /// <param name="verificationRequired">Initial value of the VerificationRequired property.</param>
        public static Tool CreateTool(global::System.Int32 toolID, global::System.String toolName, global::System.String partNumber, global::System.Int32 drawer, global::System.Boolean verificationRequired)
        {
            // Builds the object detached from any context and assigns through the public setters,
            // so each assignment still raises the changing and changed notifications. Nullable
            // columns such as UserDefined01, PocketId and ImageTimeStamp are left null. Passing a
            // null toolName or partNumber makes the matching setter throw, because those columns
            // are declared non-nullable.
            Tool tool = new Tool();
            // The field starts at 0, so CreateTool(0, ...) hits the equality check in the key
            // setter and reports nothing. CreateTool(7, ...) reports ToolID changing from 0 to 7.
            tool.ToolID = toolID;
            tool.ToolName = toolName;
            tool.PartNumber = partNumber;
            tool.Drawer = drawer;
            tool.VerificationRequired = verificationRequired;
            // The returned Tool belongs to no context until the caller adds or attaches it; until
            // then its navigation properties only reflect links set directly on this object graph.
            return tool;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ToolID
        {
            get
            {
                return _ToolID;
            }
            set
            {
                // Key setter: the change is reported only when the value differs. Re-assigning the
                // current key, for example 7 over 7, does nothing at all. This matters because the
                // change tracker does not accept a real change to a key property of a tracked
                // entity; re-assigning the same value would otherwise still go through it.
                if (_ToolID != value)
                {
                    // Changing has to be reported before the field is written. At this point the
                    // change tracker can still read the old value and keep it as the original, and
                    // the Changed call after the write marks the property modified. Writing the
                    // field first would make the new value look like the original.
                    ReportPropertyChanging("ToolID");
                    // For an Int32, SetValidValue has nothing to reject and returns the value as
                    // given.
                    _ToolID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ToolID");
                }
            }
        }
        /// <summary>
        /// Backing field for the entity key; reads 0 until assigned.
        /// </summary>
        private global::System.Int32 _ToolID;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String ToolName
        {
            get
            {
                return _ToolName;
            }
            set
            {
                // Non-key setters have no equality check. Assigning the same string again still
                // raises both notifications, and on an attached entity it can mark ToolName as
                // modified.
                ReportPropertyChanging("ToolName");
                // Passing false declares the value non-nullable. SetValidValue throws a
                // ConstraintException for null, so the field keeps its old value, while an empty
                // string is accepted.
                _ToolName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ToolName");
            }
        }
        /// <summary>
        /// Null on a new Tool until CreateTool or the setter assigns it.
        /// </summary>
        private global::System.String _ToolName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String PartNumber
        {
            get
            {
                return _PartNumber;
            }
            set
            {
                ReportPropertyChanging("PartNumber");
                // Same non-null rule as ToolName. Once assigned through this setter the field is
                // never null; a null part number throws instead.
                _PartNumber = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("PartNumber");
            }
        }
        private global::System.String _PartNumber;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Drawer
        {
            get
            {
                return _Drawer;
            }
            set
            {
                // Drawer is a plain non-nullable integer. Any Int32, including 0 and negatives, is
                // stored as given, so any limit on the range must come from the database schema or
                // from callers.
                ReportPropertyChanging("Drawer");
                _Drawer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Drawer");
            }
        }
        private global::System.Int32 _Drawer;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean VerificationRequired
        {
            get
            {
                return _VerificationRequired;
            }
            set
            {
                // A Boolean passes through unchanged. False is both the default and a valid stored
                // value, so a new Tool reads false until this is set.
                ReportPropertyChanging("VerificationRequired");
                _VerificationRequired = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("VerificationRequired");
            }
        }
        private global::System.Boolean _VerificationRequired;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String UserDefined01
        {
            get
            {
                return _UserDefined01;
            }
            set
            {
                ReportPropertyChanging("UserDefined01");
                // Passing true marks the value nullable, so assigning null clears it instead of
                // throwing.
                _UserDefined01 = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserDefined01");
            }
        }
        private global::System.String _UserDefined01;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String UserDefined02
        {
            get
            {
                return _UserDefined02;
            }
            set
            {
                ReportPropertyChanging("UserDefined02");
                _UserDefined02 = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("UserDefined02");
            }
        }
        private global::System.String _UserDefined02;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String DefaultPartNumber
        {
            get
            {
                return _DefaultPartNumber;
            }
            set
            {
                ReportPropertyChanging("DefaultPartNumber");
                // DefaultPartNumber and DefaultToolName are stored separately from PartNumber and
                // ToolName and, unlike those two, accept null.
                _DefaultPartNumber = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DefaultPartNumber");
            }
        }
        private global::System.String _DefaultPartNumber;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String DefaultToolName
        {
            get
            {
                return _DefaultToolName;
            }
            set
            {
                ReportPropertyChanging("DefaultToolName");
                _DefaultToolName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("DefaultToolName");
            }
        }
        private global::System.String _DefaultToolName;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> PocketId
        {
            get
            {
                return _PocketId;
            }
            set
            {
                // PocketId is a nullable scalar kept next to the Pocket navigation property below.
                // That property resolves its target through the FK_Tools_PocketId relationship and
                // never reads this field.
                ReportPropertyChanging("PocketId");
                _PocketId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PocketId");
            }
        }
        private Nullable<global::System.Int32> _PocketId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Tag
        {
            get
            {
                return _Tag;
            }
            set
            {
                ReportPropertyChanging("Tag");
                _Tag = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Tag");
            }
        }
        private global::System.String _Tag;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> ImageTimeStamp
        {
            get
            {
                return _ImageTimeStamp;
            }
            set
            {
                ReportPropertyChanging("ImageTimeStamp");
                // A Nullable DateTime accepts null, which stores no timestamp; both null and real
                // times pass through SetValidValue unchanged.
                _ImageTimeStamp = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ImageTimeStamp");
            }
        }
        private Nullable<global::System.DateTime> _ImageTimeStamp;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> ColorTag
        {
            get
            {
                return _ColorTag;
            }
            set
            {
                ReportPropertyChanging("ColorTag");
                // Nullable integer; any Int32 or null is stored as given.
                _ColorTag = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ColorTag");
            }
        }
        private Nullable<global::System.Int32> _ColorTag;
        #endregion
    
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_PK_CombinedMaintenance_Tools", "CombinedMaintenance")]
        public EntityCollection<CombinedMaintenance> CombinedMaintenances
        {
            get
            {
                // Nothing is cached in the object. Each read asks the RelationshipManager for the
                // collection at the CombinedMaintenance end of FK_PK_CombinedMaintenance_Tools. It
                // holds only related rows that are tracked in the same context or loaded, for
                // example with Load(). An unloaded collection is empty, not null.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<CombinedMaintenance>("AtcBoxModel.FK_PK_CombinedMaintenance_Tools", "CombinedMaintenance");
            }
            set
            {
                // A null assignment is ignored. InitializeRelatedCollection installs a collection
                // built elsewhere, as data contract deserialization does when restoring this
                // DataMember property. XmlIgnore and SoapIgnore keep XML and SOAP serialization
                // from walking into related entities, while data contract serialization still
                // includes them. IsReference=true on the class lets that serializer handle the
                // Tool to ToolStatus cycles.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<CombinedMaintenance>("AtcBoxModel.FK_PK_CombinedMaintenance_Tools", "CombinedMaintenance", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_IssuedTools_Tools", "IssuedTool")]
        public IssuedTool IssuedTool
        {
            get
            {
                // Reads the single related IssuedTool through its reference object. Value is null
                // when no IssuedTool is linked or the link has not been loaded, for example
                // through IssuedToolReference.Load().
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<IssuedTool>("AtcBoxModel.FK_IssuedTools_Tools", "IssuedTool").Value;
            }
            // Assigning sets or replaces the link, and assigning null removes it. The IssuedTool
            // end of FK_IssuedTools_Tools sees the same change, since both ends share one
            // relationship.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<IssuedTool>("AtcBoxModel.FK_IssuedTools_Tools", "IssuedTool").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<IssuedTool> IssuedToolReference
        {
            get
            {
                // Exposes the reference object itself, with its Load method and EntityKey.
                // Browsable(false) hides it from designers and property grids.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<IssuedTool>("AtcBoxModel.FK_IssuedTools_Tools", "IssuedTool");
            }
            set
            {
                // Null is ignored here as well. A non-null reference replaces the internal one,
                // which is the path taken when a serialized entity is restored.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<IssuedTool>("AtcBoxModel.FK_IssuedTools_Tools", "IssuedTool", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_ToolStatuses_Tools", "ToolStatus")]
        public EntityCollection<ToolStatus> ToolStatuses
        {
            get
            {
                // Uses the same relationship name as ToolStatus.Tool and ToolStatus.ToolReference,
                // seen from the Tool end. Adding a ToolStatus here sets that status's Tool, and
                // setting ToolStatus.Tool adds the status here.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ToolStatus>("AtcBoxModel.FK_ToolStatuses_Tools", "ToolStatus");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ToolStatus>("AtcBoxModel.FK_ToolStatuses_Tools", "ToolStatus", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_Tools_PocketId", "Pocket")]
        public Pocket Pocket
        {
            get
            {
                // Follows FK_Tools_PocketId, a relationship distinct from FK_ToolRegions_Pockets
                // used by ToolRegion.Pocket. A tool and a tool region therefore each name their
                // pocket independently.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Pocket>("AtcBoxModel.FK_Tools_PocketId", "Pocket").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Pocket>("AtcBoxModel.FK_Tools_PocketId", "Pocket").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Pocket> PocketReference
        {
            get
            {
                // Same reference object that the Pocket property reads and writes through; call
                // Load on it to fetch the pocket for an attached tool.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Pocket>("AtcBoxModel.FK_Tools_PocketId", "Pocket");
            }
            set
            {
                // A null assignment is ignored, so a pocket link cannot be cleared through this
                // setter; assign null to Pocket instead.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Pocket>("AtcBoxModel.FK_Tools_PocketId", "Pocket", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="ToolRegion")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ToolRegion : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new ToolRegion object.
        /// </summary>
        /// <param name="cameraID">Initial value of the cameraID property.</param>
        public static ToolRegion CreateToolRegion(global::System.Int32 cameraID)
        {
            // Only the key cameraID is required. camera, pixelCount and PocketId start as null,
            // and the Colors collection starts empty.
            ToolRegion toolRegion = new ToolRegion();
            // Because this goes through the setter, CreateToolRegion(0) reports nothing, as 0
            // equals the field's default.
            toolRegion.cameraID = cameraID;
            return toolRegion;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 cameraID
        {
            get
            {
                return _cameraID;
            }
            set
            {
                // cameraID is the entity key of ToolRegion, so each cameraID identifies at most
                // one ToolRegion. Like ToolID, it is reported only when it actually changes.
                if (_cameraID != value)
                {
                    ReportPropertyChanging("cameraID");
                    _cameraID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("cameraID");
                }
            }
        }
        private global::System.Int32 _cameraID;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> camera
        {
            get
            {
                return _camera;
            }
            set
            {
                // camera is a separate nullable value from the key cameraID, and the two names
                // differ only by a suffix. The string passed to the Report calls must match the
                // model property name exactly, so keep them apart when editing.
                ReportPropertyChanging("camera");
                _camera = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("camera");
            }
        }
        private Nullable<global::System.Int32> _camera;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> pixelCount
        {
            get
            {
                return _pixelCount;
            }
            set
            {
                // SetValidValue passes any Int32, negatives included, and null through unchanged.
                ReportPropertyChanging("pixelCount");
                _pixelCount = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("pixelCount");
            }
        }
        private Nullable<global::System.Int32> _pixelCount;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> PocketId
        {
            get
            {
                return _PocketId;
            }
            set
            {
                // Like Tool.PocketId, a nullable scalar that the Pocket navigation property below
                // does not read.
                ReportPropertyChanging("PocketId");
                _PocketId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PocketId");
            }
        }
        private Nullable<global::System.Int32> _PocketId;
        #endregion
    
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_Colors_ToolRegions", "Color")]
        public EntityCollection<Color> Colors
        {
            get
            {
                // Each read fetches the collection at the Color end of FK_Colors_ToolRegions from
                // the RelationshipManager. EntityCollection requires an entity type here, so Color
                // names an entity class of this model, not a drawing color.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Color>("AtcBoxModel.FK_Colors_ToolRegions", "Color");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Color>("AtcBoxModel.FK_Colors_ToolRegions", "Color", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_ToolRegions_Pockets", "Pocket")]
        public Pocket Pocket
        {
            get
            {
                // Value is null until the related Pocket is tracked in the same context or loaded
                // through PocketReference.Load().
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Pocket>("AtcBoxModel.FK_ToolRegions_Pockets", "Pocket").Value;
            }
            // Assigning null removes the FK_ToolRegions_Pockets link; assigning a Pocket replaces
            // any previous one.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Pocket>("AtcBoxModel.FK_ToolRegions_Pockets", "Pocket").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Pocket> PocketReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Pocket>("AtcBoxModel.FK_ToolRegions_Pockets", "Pocket");
            }
            set
            {
                // Null is ignored; a non-null reference replaces the internal one, as when a
                // serialized region is restored.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Pocket>("AtcBoxModel.FK_ToolRegions_Pockets", "Pocket", value);
                }
            }
        }
        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="ToolStatus")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ToolStatus : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new ToolStatus object.
        /// </summary>
        /// <param name="toolId">Initial value of the ToolId property.</param>
        /// <param name="statusId">Initial value of the StatusId property.</param>
        /// <param name="dateApplied">Initial value of the DateApplied property.</param>
        /// <param name="state">Initial value of the State property.</param>
        /// <param name="notify">Initial value of the Notify property.</param>
        public static ToolStatus CreateToolStatus(global::System.Int32 toolId, global::System.Int32 statusId, global::System.DateTime dateApplied, global::System.Int32 state, global::System.Int32 notify)
        {
            // Fills both parts of the key and the three required columns. EmployeeId stays null,
            // and the Employee, Tool and StatusType links stay unset until set through the
            // navigation properties.
            ToolStatus toolStatus = new ToolStatus();
            // Composite key: ToolId and StatusId together identify a row, so one tool can hold
            // many statuses but only one row per StatusId. CreateToolStatus(7, 2, ...) and
            // CreateToolStatus(7, 3, ...) are distinct entities, while a second (7, 2) collides
            // with the first on the key.
            toolStatus.ToolId = toolId;
            toolStatus.StatusId = statusId;
            toolStatus.DateApplied = dateApplied;
            toolStatus.State = state;
            toolStatus.Notify = notify;
            return toolStatus;
        }
        #endregion
        #region Primitive Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ToolId
        {
            get
            {
                return _ToolId;
            }
            set
            {
                // Each half of the composite key is guarded like ToolID: an equal value skips both
                // notifications.
                if (_ToolId != value)
                {
                    ReportPropertyChanging("ToolId");
                    _ToolId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ToolId");
                }
            }
        }
        private global::System.Int32 _ToolId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 StatusId
        {
            get
            {
                return _StatusId;
            }
            set
            {
                // Same guard for the second key part. Changing either part of the key of a tracked
                // row is a key change to the whole entity.
                if (_StatusId != value)
                {
                    ReportPropertyChanging("StatusId");
                    _StatusId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("StatusId");
                }
            }
        }
        private global::System.Int32 _StatusId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> EmployeeId
        {
            get
            {
                return _EmployeeId;
            }
            set
            {
                // Nullable, so null is stored as given. The Employee reference below comes from
                // FK_ToolStatuses_Employees, not from this field.
                ReportPropertyChanging("EmployeeId");
                _EmployeeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeId");
            }
        }
        private Nullable<global::System.Int32> _EmployeeId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime DateApplied
        {
            get
            {
                return _DateApplied;
            }
            set
            {
                // DateApplied is non-nullable, so a ToolStatus always carries a DateTime. A new
                // object holds DateTime.MinValue until CreateToolStatus or the setter assigns one.
                ReportPropertyChanging("DateApplied");
                _DateApplied = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DateApplied");
            }
        }
        private global::System.DateTime _DateApplied;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 State
        {
            get
            {
                return _State;
            }
            set
            {
                // Any Int32 is stored as given. Like Notify, this is required, so a new object
                // reads 0 until set.
                ReportPropertyChanging("State");
                _State = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("State");
            }
        }
        private global::System.Int32 _State;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Notify
        {
            get
            {
                return _Notify;
            }
            set
            {
                ReportPropertyChanging("Notify");
                _Notify = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Notify");
            }
        }
        private global::System.Int32 _Notify;
        #endregion
    
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_ToolStatuses_Employees", "Employee")]
        public Employee Employee
        {
            get
            {
                // Reads the linked Employee, or null when none is linked or the link is not loaded
                // into the context.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcBoxModel.FK_ToolStatuses_Employees", "Employee").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcBoxModel.FK_ToolStatuses_Employees", "Employee").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Employee> EmployeeReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcBoxModel.FK_ToolStatuses_Employees", "Employee");
            }
            set
            {
                // A null assignment is ignored; assign null to Employee to remove the link
                // instead.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcBoxModel.FK_ToolStatuses_Employees", "Employee", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_ToolStatuses_Tools", "Tool")]
        public Tool Tool
        {
            get
            {
                // Opposite end of Tool.ToolStatuses. Setting a Tool here puts this status into
                // that tool's ToolStatuses collection and removes it from the previous tool's.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcBoxModel.FK_ToolStatuses_Tools", "Tool").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcBoxModel.FK_ToolStatuses_Tools", "Tool").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Tool> ToolReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcBoxModel.FK_ToolStatuses_Tools", "Tool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Tool>("AtcBoxModel.FK_ToolStatuses_Tools", "Tool", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_ToolStatuses_StatusTypes", "StatusType")]
        public StatusType StatusType
        {
            get
            {
                // StatusType is reached only through FK_ToolStatuses_StatusTypes. The StatusId key
                // column lives on this class, but this getter goes through the
                // RelationshipManager, not the field.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<StatusType>("AtcBoxModel.FK_ToolStatuses_StatusTypes", "StatusType").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<StatusType>("AtcBoxModel.FK_ToolStatuses_StatusTypes", "StatusType").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<StatusType> StatusTypeReference
        {
            get
            {
                // Reference object for the StatusType link; its Load method fetches the StatusType
                // for an attached status row.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<StatusType>("AtcBoxModel.FK_ToolStatuses_StatusTypes", "StatusType");
            }
            set
            {
                // Null is ignored; otherwise the given reference is installed as the one for
                // FK_ToolStatuses_StatusTypes.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<StatusType>("AtcBoxModel.FK_ToolStatuses_StatusTypes", "StatusType", value);
                }
            }
        }
        #endregion
    }
    #endregion
    
}
