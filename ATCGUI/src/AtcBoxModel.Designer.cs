using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ATCGUI
{
    #region Contexts
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public partial class AtcBoxEntities : System.Data.Objects.ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new AtcBoxEntities object using the connection string found in the 'AtcBoxEntities' section of the application configuration file.
        /// </summary>
        public AtcBoxEntities() : base("name=AtcBoxEntities", "AtcBoxEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new AtcBoxEntities object.
        /// </summary>
        public AtcBoxEntities(string connectionString) : base(connectionString, "AtcBoxEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }
    
        /// <summary>
        /// Initialize a new AtcBoxEntities object.
        /// </summary>
        public AtcBoxEntities(System.Data.EntityClient.EntityConnection connection) : base(connection, "AtcBoxEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }

        #endregion

        #region Partial Methods
    
        partial void OnContextCreated();

        #endregion

        #region ObjectSet Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<DrawersTrained> DrawersTraineds
        {
            get
            {
                if ((_DrawersTraineds == null))
                {
                    _DrawersTraineds = base.CreateObjectSet<DrawersTrained>("DrawersTraineds");
                }
                return _DrawersTraineds;
            }
        }
        private System.Data.Objects.ObjectSet<DrawersTrained> _DrawersTraineds;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<IssuedTool> IssuedTools
        {
            get
            {
                if ((_IssuedTools == null))
                {
                    _IssuedTools = base.CreateObjectSet<IssuedTool>("IssuedTools");
                }
                return _IssuedTools;
            }
        }
        private System.Data.Objects.ObjectSet<IssuedTool> _IssuedTools;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<Parameter> Parameters
        {
            get
            {
                if ((_Parameters == null))
                {
                    _Parameters = base.CreateObjectSet<Parameter>("Parameters");
                }
                return _Parameters;
            }
        }
        private System.Data.Objects.ObjectSet<Parameter> _Parameters;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<Employee> Employees
        {
            get
            {
                if ((_Employees == null))
                {
                    _Employees = base.CreateObjectSet<Employee>("Employees");
                }
                return _Employees;
            }
        }
        private System.Data.Objects.ObjectSet<Employee> _Employees;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<CombinedMaintenance> CombinedMaintenances
        {
            get
            {
                if ((_CombinedMaintenances == null))
                {
                    _CombinedMaintenances = base.CreateObjectSet<CombinedMaintenance>("CombinedMaintenances");
                }
                return _CombinedMaintenances;
            }
        }
        private System.Data.Objects.ObjectSet<CombinedMaintenance> _CombinedMaintenances;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<Tool> Tools
        {
            get
            {
                if ((_Tools == null))
                {
                    _Tools = base.CreateObjectSet<Tool>("Tools");
                }
                return _Tools;
            }
        }
        private System.Data.Objects.ObjectSet<Tool> _Tools;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<ToolStatus> ToolStatuses
        {
            get
            {
                if ((_ToolStatuses == null))
                {
                    _ToolStatuses = base.CreateObjectSet<ToolStatus>("ToolStatuses");
                }
                return _ToolStatuses;
            }
        }
        private System.Data.Objects.ObjectSet<ToolStatus> _ToolStatuses;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<EventLog> EventLogs
        {
            get
            {
                if ((_EventLogs == null))
                {
                    _EventLogs = base.CreateObjectSet<EventLog>("EventLogs");
                }
                return _EventLogs;
            }
        }
        private System.Data.Objects.ObjectSet<EventLog> _EventLogs;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<Color> Colors
        {
            get
            {
                if ((_Colors == null))
                {
                    _Colors = base.CreateObjectSet<Color>("Colors");
                }
                return _Colors;
            }
        }
        private System.Data.Objects.ObjectSet<Color> _Colors;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<FileTransfer> FileTransfers
        {
            get
            {
                if ((_FileTransfers == null))
                {
                    _FileTransfers = base.CreateObjectSet<FileTransfer>("FileTransfers");
                }
                return _FileTransfers;
            }
        }
        private System.Data.Objects.ObjectSet<FileTransfer> _FileTransfers;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<Pocket> Pockets
        {
            get
            {
                if ((_Pockets == null))
                {
                    _Pockets = base.CreateObjectSet<Pocket>("Pockets");
                }
                return _Pockets;
            }
        }
        private System.Data.Objects.ObjectSet<Pocket> _Pockets;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<ToolRegion> ToolRegions
        {
            get
            {
                if ((_ToolRegions == null))
                {
                    _ToolRegions = base.CreateObjectSet<ToolRegion>("ToolRegions");
                }
                return _ToolRegions;
            }
        }
        private System.Data.Objects.ObjectSet<ToolRegion> _ToolRegions;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<DrawerScan> DrawerScans
        {
            get
            {
                if ((_DrawerScans == null))
                {
                    _DrawerScans = base.CreateObjectSet<DrawerScan>("DrawerScans");
                }
                return _DrawerScans;
            }
        }
        private System.Data.Objects.ObjectSet<DrawerScan> _DrawerScans;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<StatusType> StatusTypes
        {
            get
            {
                if ((_StatusTypes == null))
                {
                    _StatusTypes = base.CreateObjectSet<StatusType>("StatusTypes");
                }
                return _StatusTypes;
            }
        }
        private System.Data.Objects.ObjectSet<StatusType> _StatusTypes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<Battery> Batteries
        {
            get
            {
                if ((_Batteries == null))
                {
                    _Batteries = base.CreateObjectSet<Battery>("Batteries");
                }
                return _Batteries;
            }
        }
        private System.Data.Objects.ObjectSet<Battery> _Batteries;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<ChildLocation> ChildLocations
        {
            get
            {
                if ((_ChildLocations == null))
                {
                    _ChildLocations = base.CreateObjectSet<ChildLocation>("ChildLocations");
                }
                return _ChildLocations;
            }
        }
        private System.Data.Objects.ObjectSet<ChildLocation> _ChildLocations;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<ParentLocation> ParentLocations
        {
            get
            {
                if ((_ParentLocations == null))
                {
                    _ParentLocations = base.CreateObjectSet<ParentLocation>("ParentLocations");
                }
                return _ParentLocations;
            }
        }
        private System.Data.Objects.ObjectSet<ParentLocation> _ParentLocations;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public System.Data.Objects.ObjectSet<Profile> Profiles
        {
            get
            {
                if ((_Profiles == null))
                {
                    _Profiles = base.CreateObjectSet<Profile>("Profiles");
                }
                return _Profiles;
            }
        }
        private System.Data.Objects.ObjectSet<Profile> _Profiles;

        #endregion

        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the DrawersTraineds EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDrawersTraineds(DrawersTrained drawersTrained)
        {
            base.AddObject("DrawersTraineds", drawersTrained);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the IssuedTools EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToIssuedTools(IssuedTool issuedTool)
        {
            base.AddObject("IssuedTools", issuedTool);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Parameters EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToParameters(Parameter parameter)
        {
            base.AddObject("Parameters", parameter);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Employees EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEmployees(Employee employee)
        {
            base.AddObject("Employees", employee);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the CombinedMaintenances EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToCombinedMaintenances(CombinedMaintenance combinedMaintenance)
        {
            base.AddObject("CombinedMaintenances", combinedMaintenance);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Tools EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTools(Tool tool)
        {
            base.AddObject("Tools", tool);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ToolStatuses EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToToolStatuses(ToolStatus toolStatus)
        {
            base.AddObject("ToolStatuses", toolStatus);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EventLogs EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEventLogs(EventLog eventLog)
        {
            base.AddObject("EventLogs", eventLog);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Colors EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToColors(Color color)
        {
            base.AddObject("Colors", color);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the FileTransfers EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToFileTransfers(FileTransfer fileTransfer)
        {
            base.AddObject("FileTransfers", fileTransfer);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Pockets EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPockets(Pocket pocket)
        {
            base.AddObject("Pockets", pocket);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ToolRegions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToToolRegions(ToolRegion toolRegion)
        {
            base.AddObject("ToolRegions", toolRegion);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the DrawerScans EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToDrawerScans(DrawerScan drawerScan)
        {
            base.AddObject("DrawerScans", drawerScan);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the StatusTypes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToStatusTypes(StatusType statusType)
        {
            base.AddObject("StatusTypes", statusType);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Batteries EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToBatteries(Battery battery)
        {
            base.AddObject("Batteries", battery);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ChildLocations EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChildLocations(ChildLocation childLocation)
        {
            base.AddObject("ChildLocations", childLocation);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ParentLocations EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToParentLocations(ParentLocation parentLocation)
        {
            base.AddObject("ParentLocations", parentLocation);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Profiles EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToProfiles(Profile profile)
        {
            base.AddObject("Profiles", profile);
        }

        #endregion
    }

    #endregion


    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="Battery")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Battery : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Battery object.
        /// </summary>
        /// <param name="slot">Initial value of the Slot property.</param>
        public static Battery CreateBattery(global::System.Int32 slot)
        {
            Battery battery = new Battery();
            battery.Slot = slot;
            return battery;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Slot
        {
            get
            {
                return _Slot;
            }
            set
            {
                if (_Slot != value)
                {
                    OnSlotChanging(value);
                    ReportPropertyChanging("Slot");
                    _Slot = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Slot");
                    OnSlotChanged();
                }
            }
        }
        private global::System.Int32 _Slot;
        partial void OnSlotChanging(global::System.Int32 value);
        partial void OnSlotChanged();
        #endregion

    
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                OnSerialNumberChanging(value);
                ReportPropertyChanging("SerialNumber");
                _SerialNumber = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("SerialNumber");
                OnSerialNumberChanged();
            }
        }
        private global::System.String _SerialNumber;
        partial void OnSerialNumberChanging(global::System.String value);
        partial void OnSerialNumberChanged();

        #endregion

    
        #region Extension Methods
    
    
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="ChildLocation")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class ChildLocation : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ChildLocation object.
        /// </summary>
        /// <param name="childId">Initial value of the ChildId property.</param>
        /// <param name="location">Initial value of the Location property.</param>
        /// <param name="deactivated">Initial value of the Deactivated property.</param>
        /// <param name="workOrderEntryEnabled">Initial value of the WorkOrderEntryEnabled property.</param>
        public static ChildLocation CreateChildLocation(global::System.Int32 childId, global::System.String location, global::System.Boolean deactivated, global::System.Boolean workOrderEntryEnabled)
        {
            ChildLocation childLocation = new ChildLocation();
            childLocation.ChildId = childId;
            childLocation.Location = location;
            childLocation.Deactivated = deactivated;
            childLocation.WorkOrderEntryEnabled = workOrderEntryEnabled;
            return childLocation;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ChildId
        {
            get
            {
                return _ChildId;
            }
            set
            {
                if (_ChildId != value)
                {
                    OnChildIdChanging(value);
                    ReportPropertyChanging("ChildId");
                    _ChildId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ChildId");
                    OnChildIdChanged();
                }
            }
        }
        private global::System.Int32 _ChildId;
        partial void OnChildIdChanging(global::System.Int32 value);
        partial void OnChildIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String Location
        {
            get
            {
                return _Location;
            }
            set
            {
                OnLocationChanging(value);
                ReportPropertyChanging("Location");
                _Location = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Location");
                OnLocationChanged();
            }
        }
        private global::System.String _Location;
        partial void OnLocationChanging(global::System.String value);
        partial void OnLocationChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean Deactivated
        {
            get
            {
                return _Deactivated;
            }
            set
            {
                OnDeactivatedChanging(value);
                ReportPropertyChanging("Deactivated");
                _Deactivated = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Deactivated");
                OnDeactivatedChanged();
            }
        }
        private global::System.Boolean _Deactivated;
        partial void OnDeactivatedChanging(global::System.Boolean value);
        partial void OnDeactivatedChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean WorkOrderEntryEnabled
        {
            get
            {
                return _WorkOrderEntryEnabled;
            }
            set
            {
                OnWorkOrderEntryEnabledChanging(value);
                ReportPropertyChanging("WorkOrderEntryEnabled");
                _WorkOrderEntryEnabled = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("WorkOrderEntryEnabled");
                OnWorkOrderEntryEnabledChanged();
            }
        }
        private global::System.Boolean _WorkOrderEntryEnabled;
        partial void OnWorkOrderEntryEnabledChanging(global::System.Boolean value);
        partial void OnWorkOrderEntryEnabledChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_IssuedTools_ChildLocations", "IssuedTool")]
        public EntityCollection<IssuedTool> IssuedTools
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<IssuedTool>("AtcBoxModel.FK_IssuedTools_ChildLocations", "IssuedTool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<IssuedTool>("AtcBoxModel.FK_IssuedTools_ChildLocations", "IssuedTool", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "ParentLocations_ChildLocations", "ParentLocation")]
        public EntityCollection<ParentLocation> ParentLocations
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ParentLocation>("AtcBoxModel.ParentLocations_ChildLocations", "ParentLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ParentLocation>("AtcBoxModel.ParentLocations_ChildLocations", "ParentLocation", value);
                }
            }
        }

        #endregion

    
        #region Extension Methods
    
    
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="Color")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Color : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Color object.
        /// </summary>
        /// <param name="colorID">Initial value of the colorID property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        /// <param name="toolRegionId">Initial value of the ToolRegionId property.</param>
        public static Color CreateColor(global::System.Int32 colorID, global::System.Int32 type, global::System.Int32 toolRegionId)
        {
            Color color = new Color();
            color.colorID = colorID;
            color.Type = type;
            color.ToolRegionId = toolRegionId;
            return color;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 colorID
        {
            get
            {
                return _colorID;
            }
            set
            {
                if (_colorID != value)
                {
                    OncolorIDChanging(value);
                    ReportPropertyChanging("colorID");
                    _colorID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("colorID");
                    OncolorIDChanged();
                }
            }
        }
        private global::System.Int32 _colorID;
        partial void OncolorIDChanging(global::System.Int32 value);
        partial void OncolorIDChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> hue
        {
            get
            {
                return _hue;
            }
            set
            {
                OnhueChanging(value);
                ReportPropertyChanging("hue");
                _hue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("hue");
                OnhueChanged();
            }
        }
        private Nullable<global::System.Int32> _hue;
        partial void OnhueChanging(Nullable<global::System.Int32> value);
        partial void OnhueChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> saturation
        {
            get
            {
                return _saturation;
            }
            set
            {
                OnsaturationChanging(value);
                ReportPropertyChanging("saturation");
                _saturation = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("saturation");
                OnsaturationChanged();
            }
        }
        private Nullable<global::System.Int32> _saturation;
        partial void OnsaturationChanging(Nullable<global::System.Int32> value);
        partial void OnsaturationChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> intensity
        {
            get
            {
                return _intensity;
            }
            set
            {
                OnintensityChanging(value);
                ReportPropertyChanging("intensity");
                _intensity = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("intensity");
                OnintensityChanged();
            }
        }
        private Nullable<global::System.Int32> _intensity;
        partial void OnintensityChanging(Nullable<global::System.Int32> value);
        partial void OnintensityChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> amount
        {
            get
            {
                return _amount;
            }
            set
            {
                OnamountChanging(value);
                ReportPropertyChanging("amount");
                _amount = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("amount");
                OnamountChanged();
            }
        }
        private Nullable<global::System.Int32> _amount;
        partial void OnamountChanging(Nullable<global::System.Int32> value);
        partial void OnamountChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Type
        {
            get
            {
                return _Type;
            }
            set
            {
                OnTypeChanging(value);
                ReportPropertyChanging("Type");
                _Type = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Type");
                OnTypeChanged();
            }
        }
        private global::System.Int32 _Type;
        partial void OnTypeChanging(global::System.Int32 value);
        partial void OnTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ToolRegionId
        {
            get
            {
                return _ToolRegionId;
            }
            set
            {
                OnToolRegionIdChanging(value);
                ReportPropertyChanging("ToolRegionId");
                _ToolRegionId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ToolRegionId");
                OnToolRegionIdChanged();
            }
        }
        private global::System.Int32 _ToolRegionId;
        partial void OnToolRegionIdChanging(global::System.Int32 value);
        partial void OnToolRegionIdChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_Colors_ToolRegions", "ToolRegion")]
        public ToolRegion ToolRegion
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ToolRegion>("AtcBoxModel.FK_Colors_ToolRegions", "ToolRegion").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ToolRegion>("AtcBoxModel.FK_Colors_ToolRegions", "ToolRegion").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ToolRegion> ToolRegionReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ToolRegion>("AtcBoxModel.FK_Colors_ToolRegions", "ToolRegion");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ToolRegion>("AtcBoxModel.FK_Colors_ToolRegions", "ToolRegion", value);
                }
            }
        }

        #endregion

    
        #region Extension Methods
    
    
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="CombinedMaintenance")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class CombinedMaintenance : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CombinedMaintenance object.
        /// </summary>
        /// <param name="toolId">Initial value of the ToolId property.</param>
        /// <param name="type">Initial value of the Type property.</param>
        public static CombinedMaintenance CreateCombinedMaintenance(global::System.Int32 toolId, global::System.Int32 type)
        {
            CombinedMaintenance combinedMaintenance = new CombinedMaintenance();
            combinedMaintenance.ToolId = toolId;
            combinedMaintenance.Type = type;
            return combinedMaintenance;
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
                if (_ToolId != value)
                {
                    OnToolIdChanging(value);
                    ReportPropertyChanging("ToolId");
                    _ToolId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ToolId");
                    OnToolIdChanged();
                }
            }
        }
        private global::System.Int32 _ToolId;
        partial void OnToolIdChanging(global::System.Int32 value);
        partial void OnToolIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Type
        {
            get
            {
                return _Type;
            }
            set
            {
                if (_Type != value)
                {
                    OnTypeChanging(value);
                    ReportPropertyChanging("Type");
                    _Type = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Type");
                    OnTypeChanged();
                }
            }
        }
        private global::System.Int32 _Type;
        partial void OnTypeChanging(global::System.Int32 value);
        partial void OnTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.DateTime> DueDate
        {
            get
            {
                return _DueDate;
            }
            set
            {
                OnDueDateChanging(value);
                ReportPropertyChanging("DueDate");
                _DueDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DueDate");
                OnDueDateChanged();
            }
        }
        private Nullable<global::System.DateTime> _DueDate;
        partial void OnDueDateChanging(Nullable<global::System.DateTime> value);
        partial void OnDueDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> Interval
        {
            get
            {
                return _Interval;
            }
            set
            {
                OnIntervalChanging(value);
                ReportPropertyChanging("Interval");
                _Interval = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Interval");
                OnIntervalChanged();
            }
        }
        private Nullable<global::System.Int32> _Interval;
        partial void OnIntervalChanging(Nullable<global::System.Int32> value);
        partial void OnIntervalChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> Uses
        {
            get
            {
                return _Uses;
            }
            set
            {
                OnUsesChanging(value);
                ReportPropertyChanging("Uses");
                _Uses = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Uses");
                OnUsesChanged();
            }
        }
        private Nullable<global::System.Int32> _Uses;
        partial void OnUsesChanging(Nullable<global::System.Int32> value);
        partial void OnUsesChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<global::System.Int32> Interval2
        {
            get
            {
                return _Interval2;
            }
            set
            {
                OnInterval2Changing(value);
                ReportPropertyChanging("Interval2");
                _Interval2 = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Interval2");
                OnInterval2Changed();
            }
        }
        private Nullable<global::System.Int32> _Interval2;
        partial void OnInterval2Changing(Nullable<global::System.Int32> value);
        partial void OnInterval2Changed();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_PK_CombinedMaintenance_Tools", "Tool")]
        public Tool Tool
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcBoxModel.FK_PK_CombinedMaintenance_Tools", "Tool").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcBoxModel.FK_PK_CombinedMaintenance_Tools", "Tool").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcBoxModel.FK_PK_CombinedMaintenance_Tools", "Tool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Tool>("AtcBoxModel.FK_PK_CombinedMaintenance_Tools", "Tool", value);
                }
            }
        }

        #endregion

    
        #region Extension Methods
    
    
        #endregion
    
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcBoxModel", Name="DrawerScan")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class DrawerScan : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new DrawerScan object.
        /// </summary>
        /// <param name="drawer">Initial value of the Drawer property.</param>
        /// <param name="state">Initial value of the State property.</param>
        /// <param name="time">Initial value of the Time property.</param>
        public static DrawerScan CreateDrawerScan(global::System.Int32 drawer, global::System.Int32 state, global::System.DateTime time)
        {
            DrawerScan drawerScan = new DrawerScan();
            drawerScan.Drawer = drawer;
            drawerScan.State = state;
            drawerScan.Time = time;
            return drawerScan;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Drawer
        {
            get
            {
                return _Drawer;
            }
            set
            {
                if (_Drawer != value)
                {
                    OnDrawerChanging(value);
                    ReportPropertyChanging("Drawer");
                    _Drawer = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Drawer");
                    OnDrawerChanged();
                }
            }
        }
        private global::System.Int32 _Drawer;
        partial void OnDrawerChanging(global::System.Int32 value);
        partial void OnDrawerChanged();
    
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
                OnStateChanging(value);
                ReportPropertyChanging("State");
                _State = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("State");
                OnStateChanged();
            }
        }
        private global::System.Int32 _State;
        partial void OnStateChanging(global::System.Int32 value);
        partial void OnStateChanged();
    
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
                OnEmployeeIdChanging(value);
                ReportPropertyChanging("EmployeeId");
                _EmployeeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeId");
                OnEmployeeIdChanged();
            }
        }
        private Nullable<global::System.Int32> _EmployeeId;
        partial void OnEmployeeIdChanging(Nullable<global::System.Int32> value);
        partial void OnEmployeeIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime Time
        {
            get
            {
                return _Time;
            }
            set
            {
                OnTimeChanging(value);
                ReportPropertyChanging("Time");
                _Time = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Time");
                OnTimeChanged();
            }
        }
        private global::System.DateTime _Time;
        partial void OnTimeChanging(global::System.DateTime value);
        partial void OnTimeChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcBoxModel", "FK_DrawerScans_Employees", "Employee")]
        public Employee Employee
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcBoxModel.FK_DrawerScans_Employees", "Employee").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcBoxModel.FK_DrawerScans_Employees", "Employee").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcBoxModel.FK_DrawerScans_Employees", "Employee");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcBoxModel.FK_DrawerScans_Employees", "Employee", value);
                }
            }
        }

        #endregion

    
        #region Extension Methods
    
    
        #endregion
    
    }
    
    #endregion

}
