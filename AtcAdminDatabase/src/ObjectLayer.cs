/*
 * Maps two tables of the AtcAdminDbModel conceptual model onto change-tracked Entity Framework
 * objects for the ObjectContext API. The first, EventLog, holds a timestamp, an action id,
 * optional ids and text, and references to related entities. The second, EventLogAction, holds an
 * action id and ten optional strings. Every scalar setter wraps its write in
 * ReportPropertyChanging and ReportPropertyChanged, so the state manager sees each change before
 * SaveChanges runs. Navigation properties reach related entities through the RelationshipManager
 * by relationship and role name. EventLog also converts to and from the
 * AtcDataContracts.WcfEventLog contract, renders itself as a log string and sorts by EventTime.
 */
#pragma warning disable 1591

namespace AtcAdminDatabase
{
    using System;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Data.EntityClient;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;

    /// <summary>
    /// Entity bound by name to the EventLog type of AtcAdminDbModel. IsReference=true makes the
    /// DataContract serializer keep object identity, so the entity and the related objects it
    /// reaches through DataMember navigation properties can form cycles and still serialize.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="EventLog")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class EventLog : EntityObject, IComparable
    {
        /// <summary>
        /// Backing fields for the scalar properties. They are written only through the property
        /// setters, so every change reaches the state manager. Nullable&lt;Int32&gt; and String
        /// fields mirror columns declared IsNullable=true.
        /// </summary>
        private Int32 _EventId;
        private DateTime _EventTime;
        private Nullable<Int32> _ToolId;
        private String _SerialNumber;
        private Nullable<Int32> _EmployeeId;
        private Nullable<Int32> _ParentId;
        private Nullable<Int32> _ChildId;
        private Nullable<Int32> _Drawer;
        private String _Image;
        private String _Data;
        private String _WorkOrder;
        private Nullable<Int32> _AffectedEmployeeId;
        private Int32 _ActionId;
        private Nullable<Int32> _RoiId;
        private Nullable<Int32> _GroupId;
    
        /// <summary>
        /// Builds a detached EventLog with only the three non-nullable columns set. Every nullable
        /// id, text field and reference stays null until assigned. The object is not tracked until
        /// it is added to a context. Example: CreateEventLog(0, now, 3) yields ActionId 3 with
        /// ToolId, EmployeeId and the rest null.
        /// </summary>
        public static EventLog CreateEventLog(Int32 eventId, DateTime eventTime, Int32 actionId)
        {
            EventLog eventLog = new EventLog();
            eventLog.EventId = eventId;
            eventLog.EventTime = eventTime;
            eventLog.ActionId = actionId;
            return eventLog;
        }

        /// <summary>
        /// EntityKeyProperty=true makes EventId the entity key, so it identifies the row in the
        /// state manager and in the database.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 EventId
        {
            get
            {
                return _EventId;
            }
            set
            {
                // Only the key setter skips an equal value. A tracked entity may not have its key
                // changed, so assigning the same id again must not raise change notifications at
                // all.
                if (_EventId != value)
                {
                    this.ReportPropertyChanging("EventId");
                    _EventId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("EventId");
                }
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public DateTime EventTime
        {
            get
            {
                return _EventTime;
            }
            set
            {
                // Non-key setters report even when the new value equals the old one. The state
                // manager therefore treats any assignment, including an unchanged value, as a
                // modification of that property.
                this.ReportPropertyChanging("EventTime");
                _EventTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("EventTime");
            }
        }
    
        /// <summary>
        /// Nullable ints map to nullable columns. Null means no value and is stored as a database
        /// null, never as zero.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> ToolId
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
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                this.ReportPropertyChanging("SerialNumber");
                // The second argument true tells SetValidValue that null is allowed, so the string
                // is stored as given, null included. The overload used for non-nullable values
                // rejects null.
                _SerialNumber = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SerialNumber");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> EmployeeId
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
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> ParentId
        {
            get
            {
                return _ParentId;
            }
            set
            {
                this.ReportPropertyChanging("ParentId");
                _ParentId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ParentId");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> ChildId
        {
            get
            {
                return _ChildId;
            }
            set
            {
                this.ReportPropertyChanging("ChildId");
                _ChildId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ChildId");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> Drawer
        {
            get
            {
                return _Drawer;
            }
            set
            {
                this.ReportPropertyChanging("Drawer");
                _Drawer = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Drawer");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String Image
        {
            get
            {
                return _Image;
            }
            set
            {
                this.ReportPropertyChanging("Image");
                _Image = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Image");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String Data
        {
            get
            {
                return _Data;
            }
            set
            {
                this.ReportPropertyChanging("Data");
                _Data = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Data");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String WorkOrder
        {
            get
            {
                return _WorkOrder;
            }
            set
            {
                this.ReportPropertyChanging("WorkOrder");
                _WorkOrder = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("WorkOrder");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> AffectedEmployeeId
        {
            get
            {
                return _AffectedEmployeeId;
            }
            set
            {
                this.ReportPropertyChanging("AffectedEmployeeId");
                _AffectedEmployeeId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AffectedEmployeeId");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 ActionId
        {
            get
            {
                return _ActionId;
            }
            set
            {
                this.ReportPropertyChanging("ActionId");
                _ActionId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ActionId");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> RoiId
        {
            get
            {
                return _RoiId;
            }
            set
            {
                this.ReportPropertyChanging("RoiId");
                _RoiId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("RoiId");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> GroupId
        {
            get
            {
                return _GroupId;
            }
            set
            {
                this.ReportPropertyChanging("GroupId");
                _GroupId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("GroupId");
            }
        }

        /// <summary>
        /// XmlIgnore and SoapIgnore keep the navigation object out of XML and SOAP serialization,
        /// while DataMember still includes it when the DataContract serializer is used.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_Boxes", "Box")]
        public Box Box
        {
            get
            {
                // Returns the Value of the EntityReference for relationship FK_EventLog_Boxes,
                // role Box. It is null when no Box is attached to this end of the relationship.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_EventLog_Boxes", "Box").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_EventLog_Boxes", "Box").Value = value;
            }
        }
        /// <summary>
        /// Exposes the underlying EntityReference so callers can call Load or check IsLoaded.
        /// Browsable(false) hides it from property grids.
        /// </summary>
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<Box> BoxReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_EventLog_Boxes", "Box");
            }
            set
            {
                // A null reference is ignored rather than clearing the relationship.
                // InitializeRelatedReference attaches the supplied reference object, which lets a
                // deserialized reference be restored onto this entity.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Box>("AtcAdminDbModel.FK_EventLog_Boxes", "Box", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_ChildLocations", "ChildLocation")]
        public ChildLocation ChildLocation
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ChildLocation>("AtcAdminDbModel.FK_EventLog_ChildLocations", "ChildLocation").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ChildLocation>("AtcAdminDbModel.FK_EventLog_ChildLocations", "ChildLocation").Value = value;
            }
        }
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<ChildLocation> ChildLocationReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ChildLocation>("AtcAdminDbModel.FK_EventLog_ChildLocations", "ChildLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ChildLocation>("AtcAdminDbModel.FK_EventLog_ChildLocations", "ChildLocation", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_Employees", "Employee")]
        public Employee Employee
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees", "Employee").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees", "Employee").Value = value;
            }
        }
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<Employee> EmployeeReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees", "Employee");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees", "Employee", value);
                }
            }
        }

        /// <summary>
        /// Uses a second relationship, FK_EventLog_Employees1, with the same Employee role name as
        /// the Employee property. The two properties are independent references that can point at
        /// different employees.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_Employees1", "Employee")]
        public Employee AffectedEmployee
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees1", "Employee").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees1", "Employee").Value = value;
            }
        }
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<Employee> AffectedEmployeeReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees1", "Employee");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK_EventLog_Employees1", "Employee", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_ParentLocations", "ParentLocation")]
        public ParentLocation ParentLocation
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ParentLocation>("AtcAdminDbModel.FK_EventLog_ParentLocations", "ParentLocation").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ParentLocation>("AtcAdminDbModel.FK_EventLog_ParentLocations", "ParentLocation").Value = value;
            }
        }
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<ParentLocation> ParentLocationReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ParentLocation>("AtcAdminDbModel.FK_EventLog_ParentLocations", "ParentLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ParentLocation>("AtcAdminDbModel.FK_EventLog_ParentLocations", "ParentLocation", value);
                }
            }
        }

        /// <summary>
        /// Besides navigation, CopyToWcfEventLog reads this property to fill the contract's
        /// RoiData.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_ROICoordinates", "ROICoordinate")]
        public ROICoordinate ROICoordinate
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ROICoordinate>("AtcAdminDbModel.FK_EventLog_ROICoordinates", "ROICoordinate").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ROICoordinate>("AtcAdminDbModel.FK_EventLog_ROICoordinates", "ROICoordinate").Value = value;
            }
        }
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<ROICoordinate> ROICoordinateReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ROICoordinate>("AtcAdminDbModel.FK_EventLog_ROICoordinates", "ROICoordinate");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ROICoordinate>("AtcAdminDbModel.FK_EventLog_ROICoordinates", "ROICoordinate", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_Tools", "Tool")]
        public Tool Tool
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_EventLog_Tools", "Tool").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_EventLog_Tools", "Tool").Value = value;
            }
        }
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<Tool> ToolReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_EventLog_Tools", "Tool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Tool>("AtcAdminDbModel.FK_EventLog_Tools", "Tool", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationProperty("AtcAdminDbModel", "FK_EventLog_Groups", "Group")]
        public Group Group
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_EventLog_Groups", "Group").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_EventLog_Groups", "Group").Value = value;
            }
        }
        [Browsable(false)]
        [DataMemberAttribute()]
        public EntityReference<Group> GroupReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_EventLog_Groups", "Group");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Group>("AtcAdminDbModel.FK_EventLog_Groups", "Group", value);
                }
            }
        }

        /// <summary>
        /// Copies thirteen fields from the contract through the property setters, so each
        /// assignment raises change notifications on a tracked entity. EventId and RoiId are not
        /// read from the contract and keep their current values, and no navigation property is
        /// touched.
        /// </summary>
        public void LoadFromWcfEventLog(AtcDataContracts.WcfEventLog eventlog)
        {
            this.ActionId = eventlog.ActionId;
            this.EventTime = eventlog.EventTime;
            // Nullable contract values pass straight through, so a null ToolId in the contract
            // becomes a null ToolId here.
            this.ToolId = eventlog.ToolId;
            this.SerialNumber = eventlog.SerialNumber;
            this.EmployeeId = eventlog.EmployeeId;
            this.AffectedEmployeeId = eventlog.AffectedEmployeeId;
            this.ParentId = eventlog.ParentId; 
            this.ChildId = eventlog.ChildId;
            this.Drawer = eventlog.Drawer; 
            this.Image = eventlog.Image;
            this.Data = eventlog.Data;
            this.WorkOrder = eventlog.WorkOrder;
            this.GroupId = eventlog.GroupId;
        }

        /// <summary>
        /// Builds a new contract object from the current property values, which the caller then
        /// owns.
        /// </summary>
        public AtcDataContracts.WcfEventLog CopyToWcfEventLog()
        {
            // Drawer is the only field with a default: a null Drawer becomes 0 in the contract, so
            // the two cases cannot be told apart on the far side. RoiData comes from the
            // ROICoordinate navigation property's own copy method, or is null when that property
            // yields null. The scalar RoiId is not copied.
            AtcDataContracts.WcfEventLog eventlog = new AtcDataContracts.WcfEventLog
            {
                ChildId = this.ChildId, 
                ActionId = this.ActionId,
                AffectedEmployeeId = this.AffectedEmployeeId,
                Data = this.Data,         
                Drawer = this.Drawer ?? 0,
                EmployeeId = this.EmployeeId,
                Eventid = this.EventId,
                EventTime = this.EventTime,
                Image = this.Image,
                ParentId = this.ParentId,
                RoiData = this.ROICoordinate == null ? null : this.ROICoordinate.CopyToWcfRoiCoordinates(),
                SerialNumber = this.SerialNumber,
                ToolId = this.ToolId,
                WorkOrder = this.WorkOrder,
                GroupId = this.GroupId,
            }; 

            return eventlog;
        }

        /// <summary>
        /// Builds one line of "Name = value; " pairs, in a fixed order, for fourteen scalar fields.
        /// RoiId and all navigation properties are left out.
        /// </summary>
        public string LogInfo()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // string.Format renders each value with the current culture, so EventTime text follows
            // the thread's date format.
            sb.Append(string.Format("EventId = {0}; ", this.EventId));
            sb.Append(string.Format("EventTime = {0}; ", this.EventTime));
            // A null nullable int or string formats as an empty string. Example: ToolId null gives
            // "ToolId = ; ", while Drawer 2 gives "Drawer = 2; ".
            sb.Append(string.Format("ToolId = {0}; ", this.ToolId));
            sb.Append(string.Format("SerialNumber = {0}; ", this.SerialNumber));
            sb.Append(string.Format("EmployeeId = {0}; ", this.EmployeeId));
            sb.Append(string.Format("ParentId = {0}; ", this.ParentId));
            sb.Append(string.Format("ChildId = {0}; ", this.ChildId));
            sb.Append(string.Format("Drawer = {0}; ", this.Drawer));
            sb.Append(string.Format("Image = {0}; ", this.Image));
            sb.Append(string.Format("Data = {0}; ", this.Data));
            sb.Append(string.Format("WorkOrder = {0}; ", this.WorkOrder));
            sb.Append(string.Format("AffectedEmployeeId = {0}; ", this.AffectedEmployeeId));
            sb.Append(string.Format("ActionId = {0}; ", this.ActionId));
            sb.Append(string.Format("GroupId = {0}; ", this.GroupId));

            return sb.ToString();
        }

        /// <summary>
        /// Orders event logs by EventTime alone, ascending. Example: an entry at 09:00 compared
        /// with one at 10:00 returns a negative number. Two entries with the same time compare as 0
        /// whatever their other fields, so their order after a sort is not fixed.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The direct cast throws InvalidCastException for any object that is not an EventLog.
            // A null argument passes the cast and then throws NullReferenceException when its
            // EventTime is read.
            EventLog eventLog = (EventLog)obj;

            return this.EventTime.CompareTo(eventLog.EventTime);
        }
    }

    /// <summary>
    /// Entity bound to the EventLogAction type of AtcAdminDbModel. It has one integer key and ten
    /// optional string columns, and it carries no navigation properties or conversion methods.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="EventLogAction")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class EventLogAction : EntityObject
    {
        /// <summary>
        /// Backing fields for the key and the ten string columns EN, ES, FR, IT, PT, DE, JA, KO and
        /// ZH. They are written only through setters that report each change.
        /// </summary>
        private Int32 _ActionId;
        private String _EN;
        private String _ES;
        private String _FR;
        private String _IT;
        private String _PT;
        private String _DE;
        private String _JA;
        private String _KO;
        private String _ZH;
    
        /// <summary>
        /// Creates a detached EventLogAction with only its key set. All ten string columns stay
        /// null until assigned.
        /// </summary>
        public static EventLogAction CreateEventLogAction(Int32 actionId)
        {
            EventLogAction eventLogAction = new EventLogAction();
            eventLogAction.ActionId = actionId;
            return eventLogAction;
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 ActionId
        {
            get
            {
                return _ActionId;
            }
            set
            {
                // As with EventLog.EventId, an equal key value is ignored so that a tracked entity
                // never reports a key change.
                if (_ActionId != value)
                {
                    this.ReportPropertyChanging("ActionId");
                    _ActionId = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ActionId");
                }
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String EN
        {
            get
            {
                return _EN;
            }
            set
            {
                // Each string setter accepts null because SetValidValue is told the column is
                // nullable. It reports a change on every assignment, even when the value is the
                // same.
                this.ReportPropertyChanging("EN");
                _EN = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("EN");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String ES
        {
            get
            {
                return _ES;
            }
            set
            {
                this.ReportPropertyChanging("ES");
                _ES = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ES");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String FR
        {
            get
            {
                return _FR;
            }
            set
            {
                this.ReportPropertyChanging("FR");
                _FR = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("FR");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String IT
        {
            get
            {
                return _IT;
            }
            set
            {
                this.ReportPropertyChanging("IT");
                _IT = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("IT");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String PT
        {
            get
            {
                return _PT;
            }
            set
            {
                this.ReportPropertyChanging("PT");
                _PT = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("PT");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String DE
        {
            get
            {
                return _DE;
            }
            set
            {
                this.ReportPropertyChanging("DE");
                _DE = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DE");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String JA
        {
            get
            {
                return _JA;
            }
            set
            {
                this.ReportPropertyChanging("JA");
                _JA = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("JA");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String KO
        {
            get
            {
                return _KO;
            }
            set
            {
                this.ReportPropertyChanging("KO");
                _KO = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("KO");
            }
        }
    
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public String ZH
        {
            get
            {
                return _ZH;
            }
            set
            {
                this.ReportPropertyChanging("ZH");
                _ZH = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ZH");
            }
        }
   }
}
