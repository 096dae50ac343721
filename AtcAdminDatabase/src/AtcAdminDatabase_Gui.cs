using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using AtcDataContracts;

namespace AtcAdminDatabase
{
    /// <summary>
    /// There are no comments for Parameter in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Parameter")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Parameter : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Parameter object.
        /// </summary>
        /// <param name="parametersKey">Initial value of the ParametersKey property.</param>
        public static Parameter CreateParameter(global::System.Int32 parametersKey)
        {
            // The factory sets only the required and key columns. Nullable values such as
            // ValueText and ValueLong start as null.
            Parameter parameter = new Parameter();
            parameter.ParametersKey = parametersKey;
            return parameter;
        }

        #endregion
        #region Primitive Properties

        private int _ParametersKey;
        /// <summary>
        /// There are no comments for ParametersKey in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int ParametersKey
        {
            get
            {
                return _ParametersKey;
            }
            set
            {
                // Key setters only raise change events when the value really differs. Entity
                // Framework does not allow the key of a tracked entity to change, so assigning the
                // same key again has to stay a no-op.
                if (_ParametersKey != value)
                {
                    this.ReportPropertyChanging("ParametersKey");
                    // SetValidValue passes the value through unchanged for value types. It exists
                    // so every property goes through the same validation path.
                    _ParametersKey = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ParametersKey");
                }
            }
        }

        private string _Name;
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Non-key setters raise Changing and Changed even when the value is the same. This
                // marks the property as modified in the tracking context.
                this.ReportPropertyChanging("Name");
                // The true argument allows null, which matches IsNullable=true in the schema
                // attribute. Passing false, as Location and BoxSerialNumber do, makes a null
                // assignment throw.
                _Name = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }

        private string _ValueText;
        /// <summary>
        /// There are no comments for ValueText in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string ValueText
        {
            get
            {
                return _ValueText;
            }
            set
            {
                this.ReportPropertyChanging("ValueText");
                _ValueText = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ValueText");
            }
        }

        private Nullable<global::System.DateTime> _ValueDateTime;
        /// <summary>
        /// There are no comments for ValueDateTime in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> ValueDateTime
        {
            get
            {
                return _ValueDateTime;
            }
            set
            {
                this.ReportPropertyChanging("ValueDateTime");
                _ValueDateTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ValueDateTime");
            }
        }

        private Nullable<global::System.Int32> _ValueLong;
        /// <summary>
        /// There are no comments for ValueLong in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> ValueLong
        {
            get
            {
                return _ValueLong;
            }
            set
            {
                this.ReportPropertyChanging("ValueLong");
                _ValueLong = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ValueLong");
            }
        }

        private Nullable<global::System.Double> _ValueDouble;
        /// <summary>
        /// There are no comments for ValueDouble in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Double> ValueDouble
        {
            get
            {
                return _ValueDouble;
            }
            set
            {
                this.ReportPropertyChanging("ValueDouble");
                _ValueDouble = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ValueDouble");
            }
        }

        private Nullable<global::System.Boolean> _ValueBoolean;
        /// <summary>
        /// There are no comments for ValueBoolean in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> ValueBoolean
        {
            get
            {
                return _ValueBoolean;
            }
            set
            {
                this.ReportPropertyChanging("ValueBoolean");
                _ValueBoolean = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ValueBoolean");
            }
        }

        #endregion
    
    }

    /// <summary>
    /// There are no comments for ParentLocation in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="ParentLocation")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ParentLocation : EntityObject, IComparable
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ParentLocation object.
        /// </summary>
        /// <param name="parentId">Initial value of the ParentId property.</param>
        /// <param name="location">Initial value of the Location property.</param>
        /// <param name="deactivated">Initial value of the Deactivated property.</param>
        /// <param name="workOrderEntryEnabled">Initial value of the WorkOrderEntryEnabled property.</param>
        public static ParentLocation CreateParentLocation(global::System.Int32 parentId, global::System.String location, global::System.Boolean deactivated, global::System.Boolean workOrderEntryEnabled)
        {
            ParentLocation parentLocation = new ParentLocation();
            parentLocation.ParentId = parentId;
            parentLocation.Location = location;
            parentLocation.Deactivated = deactivated;
            parentLocation.WorkOrderEntryEnabled = workOrderEntryEnabled;
            return parentLocation;
        }

        #endregion
        #region Primitive Properties

        private int _ParentId;
        /// <summary>
        /// There are no comments for ParentId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int ParentId
        {
            get
            {
                return _ParentId;
            }
            set
            {
                if (_ParentId != value)
                {
                    this.ReportPropertyChanging("ParentId");
                    _ParentId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ParentId");
                }
            }
        }

        private string _Location;
        /// <summary>
        /// There are no comments for Location in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Location
        {
            get
            {
                return _Location;
            }
            set
            {
                this.ReportPropertyChanging("Location");
                // Location is required, so a null value throws here. An empty string is still
                // accepted.
                _Location = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Location");
            }
        }

        private bool _Deactivated;
        /// <summary>
        /// There are no comments for Deactivated in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool Deactivated
        {
            get
            {
                return _Deactivated;
            }
            set
            {
                this.ReportPropertyChanging("Deactivated");
                _Deactivated = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Deactivated");
            }
        }

        private bool _WorkOrderEntryEnabled;
        /// <summary>
        /// There are no comments for WorkOrderEntryEnabled in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public bool WorkOrderEntryEnabled
        {
            get
            {
                return _WorkOrderEntryEnabled;
            }
            set
            {
                this.ReportPropertyChanging("WorkOrderEntryEnabled");
                _WorkOrderEntryEnabled = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("WorkOrderEntryEnabled");
            }
        }

        private Nullable<global::System.Int32> _ZoneId;
        /// <summary>
        /// There are no comments for ZoneId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> ZoneId
        {
            get
            {
                return _ZoneId;
            }
            set
            {
                this.ReportPropertyChanging("ZoneId");
                _ZoneId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ZoneId");
            }
        }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for EventLog in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_EventLog_ParentLocations", "EventLog")]
        public EntityCollection<EventLog> EventLogs
        {
            get
            {
                // Navigation properties resolve through the relationship name on every access. The
                // association name string must match the model exactly, or the lookup fails at run
                // time.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_ParentLocations", "EventLog");
            }
            set
            {
                // Assigning null is ignored, so the existing collection cannot be removed this
                // way. A non-null value is attached as the related collection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_ParentLocations", "EventLog", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for IssuedTool in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_ParentLocations", "IssuedTool")]
        public EntityCollection<IssuedTool> IssuedTools
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_ParentLocations", "IssuedTool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IssuedTool>("AtcAdminDbModel.FK_IssuedTools_ParentLocations", "IssuedTool", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for Box in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "Boxes_ParentLocations", "Box")]
        public EntityCollection<Box> Boxes
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Box>("AtcAdminDbModel.Boxes_ParentLocations", "Box");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Box>("AtcAdminDbModel.Boxes_ParentLocations", "Box", value);
                }
            }
        }

        /// <summary>
        /// There are no comments for Group in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "Groups_ParentLocations", "Group")]
        public EntityCollection<Group> Groups
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Group>("AtcAdminDbModel.Groups_ParentLocations", "Group");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Group>("AtcAdminDbModel.Groups_ParentLocations", "Group", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for ChildLocation in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "ParentLocations_ChildLocations", "ChildLocation")]
        public EntityCollection<ChildLocation> ChildLocations
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ChildLocation>("AtcAdminDbModel.ParentLocations_ChildLocations", "ChildLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ChildLocation>("AtcAdminDbModel.ParentLocations_ChildLocations", "ChildLocation", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for Zone in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ParentLocations_Zones", "Zone")]
        public Zone Zone
        {
            get
            {
                // Value is null when no zone is related or the reference has not been loaded. That
                // can disagree with ZoneId, which is a separate scalar column.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_ParentLocations_Zones", "Zone").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_ParentLocations_Zones", "Zone").Value = value;
            }
        }
        /// <summary>
        /// There are no comments for Zone in the schema.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Zone> ZoneReference
        {
            get
            {
                // ZoneReference exposes the reference object itself so callers can call Load or
                // check IsLoaded before reading Zone.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Zone>("AtcAdminDbModel.FK_ParentLocations_Zones", "Zone");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Zone>("AtcAdminDbModel.FK_ParentLocations_Zones", "Zone", value);
                }
            }
        }
    
        /// <summary>
        /// There are no comments for ScheduledReport in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_ParentLocations", "ScheduledReport")]
        public EntityCollection<ScheduledReport> ScheduledReports
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_ParentLocations", "ScheduledReport");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_ParentLocations", "ScheduledReport", value);
                }
            }
        }

        #endregion

        /// <summary>
        /// This method is used to log all of the parameters
        /// </summary>
        public string LogInfo()
        {
            System.Text.StringBuilder logInfo = new System.Text.StringBuilder();

            // Produces "Name = value; " pairs in a fixed order. A null ZoneId formats as an empty
            // value, for example "ZoneId = ; ". WorkOrderEntryEnabled is not included in the
            // output.
            logInfo.Append(string.Format("ParentId = {0}; ", ParentId));
            logInfo.Append(string.Format("Location = {0}; ", Location));
            logInfo.Append(string.Format("Deactivated = {0}; ", Deactivated));
            logInfo.Append(string.Format("ZoneId = {0}; ", ZoneId));

            return logInfo.ToString();
        }

        /// <summary>
        /// This method turns a Database Location into a WCF location, it adds everything including relationships.
        /// </summary>
        /// <returns></returns>
        public WcfLocation CopyToWcf()
        {
            // Copies one level of child locations along with boxes and groups. Use
            // CopyToWcfNoRelationships when the related data is not needed.
            return CopyToWcf(true);
        }

        /// <summary>
        /// This method turns a Database Location into a WCF location, it adds the child locations if addChildren
        /// is set to true.
        /// </summary>
        /// <param name="addChildren"></param>
        /// <returns></returns>
        public WcfLocation CopyToWcf(bool addChildren)
        {
            WcfLocation[] childLocations = null;

            // Children are copied with addChildren false, so the result is only one level deep. A
            // ChildLocation's own copy is never asked for its children, which keeps the recursion
            // from running on.
            if (addChildren && ChildLocations != null)
            {
                // Reading ChildLocations, Boxes or Groups goes through the RelationshipManager.
                // These collections hold only what has already been loaded or attached, so a
                // location whose relationships were never loaded gives empty arrays rather than
                // null.
                childLocations = (from l in ChildLocations
                                  select l.CopyToWcf(false)).ToArray();
            }

            string[] boxes = null;
            // The getter comes from GetRelatedCollection, so in practice this check only guards
            // the null path. Leaving it in means a null reference still maps to a null array and
            // an empty one maps to an empty array.
            if (Boxes != null)
            {
                // Boxes are sent as serial numbers only and groups as ids only. A receiver has to
                // look the full records up again by these keys.
                boxes = (from b in Boxes
                         select b.SerialNumber).ToArray();
            }

            int[] groups = null;
            if (Groups != null)
            {
                groups = (from g in Groups
                          select g.GroupId).ToArray();
            }

            // A location at this level is reported to the service with a parent id of -1, and its
            // own ParentId goes in the first slot. The 0 passed second is fixed for every
            // ParentLocation.
            int parentId = -1;

            return new WcfLocation(ParentId, 0, Location, Deactivated, WorkOrderEntryEnabled, childLocations, boxes,
                                groups, parentId, ZoneId);
        }

        /// <summary>
        /// This copies a db Location to a WCF Location without relationships, this is useful for large groups of data
        /// where you don't need the relationships.
        /// </summary>
        /// <returns></returns>
        public WcfLocation CopyToWcfNoRelationships()
        {
            // Same field order as CopyToWcf(bool), but with null for children, boxes and groups
            // and -1 as the parent id. No relationship is touched here, so no related data has to
            // be loaded for large result sets.
            return new WcfLocation(ParentId, 0, Location, Deactivated, WorkOrderEntryEnabled, null, null,
                                null, -1, ZoneId);
        }

        /// <summary>
        /// Show the name in the list.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Lists that display these entities show this text. A location whose Location was
            // never set shows an empty entry.
            return Location;
        }

        /// <summary>
        /// Compare to the pass in item.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Any argument that is not a ParentLocation, including null, skips this branch and
            // ends in the ArgumentException below, so lists handed to a sort must hold only
            // ParentLocation items.
            if (obj is ParentLocation)
            {
                // Test if it is the same object.
                ParentLocation per = obj as ParentLocation;
                // Two locations count as equal only when both ParentId and Location match.
                // Otherwise ordering falls back to Location alone, so two different ids with the
                // same name compare as 0 through the next line as well.
                if ((ParentId == per.ParentId) && (Location == per.Location))
                {
                    return 0;
                }
                // Location is declared non-nullable, but an entity built with the default
                // constructor and never given a Location has a null here, and calling CompareTo on
                // it throws a NullReferenceException. A null per.Location on its own sorts before
                // any non-null name.
                return Location.CompareTo(per.Location);
            }

            throw new ArgumentException("Object is not a Person.");
        }
    }

    /// <summary>
    /// There are no comments for PendingUpdate in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="PendingUpdate")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class PendingUpdate : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new PendingUpdate object.
        /// </summary>
        /// <param name="updateId">Initial value of the UpdateId property.</param>
        /// <param name="boxSerialNumber">Initial value of the BoxSerialNumber property.</param>
        /// <param name="dateUpdated">Initial value of the DateUpdated property.</param>
        public static PendingUpdate CreatePendingUpdate(global::System.Int32 updateId, global::System.String boxSerialNumber, global::System.DateTime dateUpdated)
        {
            // DateUpdated is non-nullable. If the factory is not used, a new PendingUpdate
            // defaults to DateTime.MinValue, which a SQL datetime column rejects.
            PendingUpdate pendingUpdate = new PendingUpdate();
            pendingUpdate.UpdateId = updateId;
            pendingUpdate.BoxSerialNumber = boxSerialNumber;
            pendingUpdate.DateUpdated = dateUpdated;
            return pendingUpdate;
        }

        #endregion
        #region Primitive Properties

        private int _UpdateId;
        /// <summary>
        /// There are no comments for UpdateId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int UpdateId
        {
            get
            {
                return _UpdateId;
            }
            set
            {
                if (_UpdateId != value)
                {
                    this.ReportPropertyChanging("UpdateId");
                    _UpdateId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("UpdateId");
                }
            }
        }

        private string _BoxSerialNumber;
        /// <summary>
        /// There are no comments for BoxSerialNumber in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string BoxSerialNumber
        {
            get
            {
                return _BoxSerialNumber;
            }
            set
            {
                this.ReportPropertyChanging("BoxSerialNumber");
                // BoxSerialNumber is required, so a null value throws.
                _BoxSerialNumber = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("BoxSerialNumber");
            }
        }

        private Nullable<global::System.Int32> _ToolId;
        /// <summary>
        /// There are no comments for ToolId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> ToolId
        {
            get
            {
                return _ToolId;
            }
            set
            {
                this.ReportPropertyChanging("ToolId");
                _ToolId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ToolId");
            }
        }

        private Nullable<global::System.Boolean> _BoxUpdate;
        /// <summary>
        /// There are no comments for BoxUpdate in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Boolean> BoxUpdate
        {
            get
            {
                return _BoxUpdate;
            }
            set
            {
                this.ReportPropertyChanging("BoxUpdate");
                _BoxUpdate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BoxUpdate");
            }
        }

        private Nullable<global::System.Int32> _EmployeeId;
        /// <summary>
        /// There are no comments for EmployeeId in the schema.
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
                this.ReportPropertyChanging("EmployeeId");
                _EmployeeId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("EmployeeId");
            }
        }

        /// <summary>
        /// Being a value type, this field holds DateTime.MinValue until it is assigned.
        /// </summary>
        private global::System.DateTime _DateUpdated;
        /// <summary>
        /// There are no comments for DateUpdated in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime DateUpdated
        {
            get
            {
                return _DateUpdated;
            }
            set
            {
                this.ReportPropertyChanging("DateUpdated");
                _DateUpdated = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DateUpdated");
            }
        }

        #endregion
    
    }

    /// <summary>
    /// There are no comments for Report in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Report")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class Report : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Report object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="lastUpdate">Initial value of the LastUpdate property.</param>
        public static Report CreateReport(global::System.Int32 id, global::System.String name, global::System.DateTime lastUpdate)
        {
            Report report = new Report();
            report.Id = id;
            report.Name = name;
            report.LastUpdate = lastUpdate;
            return report;
        }

        #endregion
        #region Primitive Properties

        private int _Id;
        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        private string _Name;
        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // Report names are required, while Description may be null.
                _Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }

        private string _Description;
        /// <summary>
        /// There are no comments for Description in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                this.ReportPropertyChanging("Description");
                _Description = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }

        private global::System.DateTime _LastUpdate;
        /// <summary>
        /// There are no comments for LastUpdate in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime LastUpdate
        {
            get
            {
                return _LastUpdate;
            }
            set
            {
                this.ReportPropertyChanging("LastUpdate");
                _LastUpdate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LastUpdate");
            }
        }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for ScheduledReport in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ScheduledReports_Reports", "ScheduledReport")]
        public EntityCollection<ScheduledReport> ScheduledReports
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_Reports", "ScheduledReport");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScheduledReport>("AtcAdminDbModel.FK_ScheduledReports_Reports", "ScheduledReport", value);
                }
            }
        }

        #endregion

        /// <summary>
        /// This method copies a database report to a WCF report.
        /// </summary>
        /// <returns></returns>
        public WcfReport CopyToWcf()
        {
            // Only scalar fields are copied, and ScheduledReports are not carried over to the
            // transfer object.
            return new WcfReport
                    {
                        Id = Id,
                        Name = Name,
                        Description = Description,
                        LastUpdate = LastUpdate
                    };
        }

        /// <summary>
        /// This method copies a WCF report to a database report.
        /// </summary>
        /// <param name="wcfReport"></param>
        public void LoadFromWcfReport(WcfReport wcfReport)
        {
            // Id is overwritten from the transfer object. On an entity already tracked under a
            // different key, the key setter raises a change that Entity Framework rejects. A null
            // wcfReport throws a NullReferenceException before anything is assigned.
            Id = wcfReport.Id;
            // Name is required, so a null Name in the transfer object throws during assignment,
            // after Id has already been set.
            Name = wcfReport.Name;
            Description = wcfReport.Description;
            LastUpdate = wcfReport.LastUpdate;
        }
    }

    /// <summary>
    /// There are no comments for ROICoordinate in the schema.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="ROICoordinate")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ROICoordinate : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ROICoordinate object.
        /// </summary>
        /// <param name="x">Initial value of the x property.</param>
        /// <param name="y">Initial value of the y property.</param>
        /// <param name="width">Initial value of the width property.</param>
        /// <param name="height">Initial value of the height property.</param>
        /// <param name="roiId">Initial value of the RoiId property.</param>
        public static ROICoordinate CreateROICoordinate(global::System.Int32 x, global::System.Int32 y, global::System.Int32 width, global::System.Int32 height, global::System.Int32 roiId)
        {
            ROICoordinate rOICoordinate = new ROICoordinate();
            // The lowercase property names follow the schema columns. Renaming them breaks the
            // mapping attribute names used in ReportPropertyChanging.
            rOICoordinate.x = x;
            rOICoordinate.y = y;
            rOICoordinate.width = width;
            rOICoordinate.height = height;
            rOICoordinate.RoiId = roiId;
            return rOICoordinate;
        }

        #endregion
        #region Primitive Properties

        private int _x;
        /// <summary>
        /// There are no comments for x in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int x
        {
            get
            {
                return _x;
            }
            set
            {
                this.ReportPropertyChanging("x");
                _x = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("x");
            }
        }

        private int _y;
        /// <summary>
        /// There are no comments for y in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int y
        {
            get
            {
                return _y;
            }
            set
            {
                this.ReportPropertyChanging("y");
                _y = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("y");
            }
        }

        private int _width;
        /// <summary>
        /// There are no comments for width in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int width
        {
            get
            {
                return _width;
            }
            set
            {
                this.ReportPropertyChanging("width");
                _width = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("width");
            }
        }

        private int _height;
        /// <summary>
        /// There are no comments for height in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int height
        {
            get
            {
                return _height;
            }
            set
            {
                this.ReportPropertyChanging("height");
                _height = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("height");
            }
        }

        private int _RoiId;
        /// <summary>
        /// There are no comments for RoiId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int RoiId
        {
            get
            {
                return _RoiId;
            }
            set
            {
                // RoiId is the entity key; x, y, width and height are plain columns and can change
                // freely.
                if (_RoiId != value)
                {
                    this.ReportPropertyChanging("RoiId");
                    _RoiId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("RoiId");
                }
            }
        }

        #endregion
        #region Navigation Properties

        /// <summary>
        /// There are no comments for EventLog in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_EventLog_ROICoordinates", "EventLog")]
        public EntityCollection<EventLog> EventLogs
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_ROICoordinates", "EventLog");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventLog>("AtcAdminDbModel.FK_EventLog_ROICoordinates", "EventLog", value);
                }
            }
        }

        /// <summary>
        /// There are no comments for Tool in the schema.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Tools_ROICoordinates", "Tool")]
        public EntityCollection<Tool> Tools
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Tool>("AtcAdminDbModel.FK_Tools_ROICoordinates", "Tool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Tool>("AtcAdminDbModel.FK_Tools_ROICoordinates", "Tool", value);
                }
            }
        }

        #endregion
        /// <summary>
        /// This coppies a Database roi coordinate to the wcf version.
        /// </summary>
        /// <returns></returns>
        public WcfRoiCoordinates CopyToWcfRoiCoordinates()
        {
            // RoiId is not copied, so the transfer object carries only the rectangle. Width and
            // height are copied as stored and are not checked for negative values.
            return new WcfRoiCoordinates
            {
                X = x,
                Y = y,
                Height = height,
                Width = width
            };
        }

        /// <summary>
        /// This method is used to log all of the parameters
        /// </summary>
        public string LogInfo()
        {
            System.Text.StringBuilder logInfo = new System.Text.StringBuilder();

            // Same "name = value; " format as the location log, with the four rectangle values in
            // the order x, y, width, height. For example "x = 10; y = 20; width = 30; height = 40;
            // ".
            logInfo.Append(string.Format("x = {0}; ", x));
            logInfo.Append(string.Format("y = {0}; ", y));
            logInfo.Append(string.Format("width = {0}; ", width));
            logInfo.Append(string.Format("height = {0}; ", height));

            return logInfo.ToString();
        }
    }
}
