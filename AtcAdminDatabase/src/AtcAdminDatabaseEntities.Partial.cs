using System.Data.Objects;
using System.Data.SqlClient;

namespace AtcAdminDatabase
{
    using System.Data.EntityClient;
        
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public class AtcAdminDatabaseEntities : ObjectContext
    {
        #region Constructors

        static AtcAdminDatabaseEntities()
        {
            MonoEntityFrameworkResources.Register();
        }
        
        /// <summary>
        /// Initializes a new AtcAdminDatabaseEntities object using the connection string found in the 'AtcAdminDatabaseEntities' section of the application configuration file.
        /// </summary>
        public AtcAdminDatabaseEntities() : base("name=AtcAdminDatabaseEntities", "AtcAdminDatabaseEntities")
        {
            // Lazy loading is turned on in every constructor, so reading a navigation property
            // such as ToolOriginalPartNumbers issues a query while the context is still alive.
            // Reading it after the context is disposed fails instead.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        
        /// <summary>
        /// Initialize a new AtcAdminDatabaseEntities object.
        /// </summary>
        public AtcAdminDatabaseEntities(string connectionString) : base(connectionString, "AtcAdminDatabaseEntities")
        {
            // Same setting as the default constructor, so behavior does not depend on which
            // constructor is used. The connection string must be an Entity Framework connection
            // string carrying the model metadata, not a plain SQL connection string.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        
        /// <summary>
        /// Initialize a new AtcAdminDatabaseEntities object.
        /// </summary>
        public AtcAdminDatabaseEntities(EntityConnection connection) : base(connection, "AtcAdminDatabaseEntities")
        {
            // Same lazy-loading setting as the other constructors. The caller supplies the
            // EntityConnection and keeps responsibility for its configuration.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        
        #endregion
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ApplyToAllPart> ApplyToAllParts
        {
            get
            {
                // Each object set is created on first access and then cached for the lifetime of
                // this context. Repeated reads of the property therefore return the same ObjectSet
                // instance.
                if ((_ApplyToAllParts == null))
                {
                    // The name passed here must match the entity set name in the AtcAdminDbModel
                    // model. A mismatch throws when the property is first read, not when the
                    // context is built.
                    _ApplyToAllParts = base.CreateObjectSet<ApplyToAllPart>("ApplyToAllParts");
                }
                return _ApplyToAllParts;
            }
        }
        private ObjectSet<ApplyToAllPart> _ApplyToAllParts;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Box> Boxes
        {
            get
            {
                if ((_Boxes == null))
                {
                    // Same lazily created and cached pattern as ApplyToAllParts. The set name
                    // "Boxes" must match the model.
                    _Boxes = base.CreateObjectSet<Box>("Boxes");
                }
                return _Boxes;
            }
        }
        private ObjectSet<Box> _Boxes;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ChildLocation> ChildLocations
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
        private ObjectSet<ChildLocation> _ChildLocations;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<CombinedMaintenance> CombinedMaintenances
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
        private ObjectSet<CombinedMaintenance> _CombinedMaintenances;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Employee> Employees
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
        private ObjectSet<Employee> _Employees;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Employees_Boxes> Employees_Boxes
        {
            get
            {
                if ((_Employees_Boxes == null))
                {
                    // The set name matches the property name, including the underscore, so
                    // renaming either one alone breaks the mapping.
                    _Employees_Boxes = base.CreateObjectSet<Employees_Boxes>("Employees_Boxes");
                }
                return _Employees_Boxes;
            }
        }
        private ObjectSet<Employees_Boxes> _Employees_Boxes;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Employees_Groups> Employees_Groups
        {
            get
            {
                if ((_Employees_Groups == null))
                {
                    // The set name matches the property name, including the underscore.
                    _Employees_Groups = base.CreateObjectSet<Employees_Groups>("Employees_Groups");
                }
                return _Employees_Groups;
            }
        }
        private ObjectSet<Employees_Groups> _Employees_Groups;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<EventLog> EventLogs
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
        private ObjectSet<EventLog> _EventLogs;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Group> Groups
        {
            get
            {
                if ((_Groups == null))
                {
                    _Groups = base.CreateObjectSet<Group>("Groups");
                }
                return _Groups;
            }
        }
        private ObjectSet<Group> _Groups;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<IssuedTool> IssuedTools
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
        private ObjectSet<IssuedTool> _IssuedTools;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<LocalFileServer> LocalFileServers
        {
            get
            {
                if ((_LocalFileServers == null))
                {
                    _LocalFileServers = base.CreateObjectSet<LocalFileServer>("LocalFileServers");
                }
                return _LocalFileServers;
            }
        }
        private ObjectSet<LocalFileServer> _LocalFileServers;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Notification> Notifications
        {
            get
            {
                if ((_Notifications == null))
                {
                    _Notifications = base.CreateObjectSet<Notification>("Notifications");
                }
                return _Notifications;
            }
        }
        private ObjectSet<Notification> _Notifications;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Parameter> Parameters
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
        private ObjectSet<Parameter> _Parameters;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ParentLocation> ParentLocations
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
        private ObjectSet<ParentLocation> _ParentLocations;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<PendingUpdate> PendingUpdates
        {
            get
            {
                if ((_PendingUpdates == null))
                {
                    _PendingUpdates = base.CreateObjectSet<PendingUpdate>("PendingUpdates");
                }
                return _PendingUpdates;
            }
        }
        private ObjectSet<PendingUpdate> _PendingUpdates;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ROICoordinate> ROICoordinates
        {
            get
            {
                if ((_ROICoordinates == null))
                {
                    _ROICoordinates = base.CreateObjectSet<ROICoordinate>("ROICoordinates");
                }
                return _ROICoordinates;
            }
        }
        private ObjectSet<ROICoordinate> _ROICoordinates;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ToolOriginalPartNumber> ToolOriginalPartNumbers
        {
            get
            {
                if ((_ToolOriginalPartNumbers == null))
                {
                    // This set holds the rows reached through
                    // ApplyToAllPart.ToolOriginalPartNumbers. Those rows are linked by part
                    // number.
                    _ToolOriginalPartNumbers = base.CreateObjectSet<ToolOriginalPartNumber>("ToolOriginalPartNumbers");
                }
                return _ToolOriginalPartNumbers;
            }
        }
        private ObjectSet<ToolOriginalPartNumber> _ToolOriginalPartNumbers;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Tool> Tools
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
        private ObjectSet<Tool> _Tools;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ToolStatus> ToolStatuses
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
        private ObjectSet<ToolStatus> _ToolStatuses;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<UserDomain> UserDomains
        {
            get
            {
                if ((_UserDomains == null))
                {
                    _UserDomains = base.CreateObjectSet<UserDomain>("UserDomains");
                }
                return _UserDomains;
            }
        }
        private ObjectSet<UserDomain> _UserDomains;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Zone> Zones
        {
            get
            {
                if ((_Zones == null))
                {
                    _Zones = base.CreateObjectSet<Zone>("Zones");
                }
                return _Zones;
            }
        }
        private ObjectSet<Zone> _Zones;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<Report> Reports
        {
            get
            {
                if ((_Reports == null))
                {
                    _Reports = base.CreateObjectSet<Report>("Reports");
                }
                return _Reports;
            }
        }
        private ObjectSet<Report> _Reports;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<ScheduledReport> ScheduledReports
        {
            get
            {
                if ((_ScheduledReports == null))
                {
                    _ScheduledReports = base.CreateObjectSet<ScheduledReport>("ScheduledReports");
                }
                return _ScheduledReports;
            }
        }
        private ObjectSet<ScheduledReport> _ScheduledReports;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<AdminProfile> AdminProfiles
        {
            get
            {
                if ((_AdminProfiles == null))
                {
                    _AdminProfiles = base.CreateObjectSet<AdminProfile>("AdminProfiles");
                }
                return _AdminProfiles;
            }
        }
        private ObjectSet<AdminProfile> _AdminProfiles;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<BoxProfile> BoxProfiles
        {
            get
            {
                if ((_BoxProfiles == null))
                {
                    _BoxProfiles = base.CreateObjectSet<BoxProfile>("BoxProfiles");
                }
                return _BoxProfiles;
            }
        }
        private ObjectSet<BoxProfile> _BoxProfiles;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<EventLogAction> EventLogActions
        {
            get
            {
                if ((_EventLogActions == null))
                {
                    _EventLogActions = base.CreateObjectSet<EventLogAction>("EventLogActions");
                }
                return _EventLogActions;
            }
        }
        private ObjectSet<EventLogAction> _EventLogActions;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<StatusType> StatusTypes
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
        private ObjectSet<StatusType> _StatusTypes;

        /// <summary>
        /// Deprecated Method for adding a new object to the ApplyToAllParts EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToApplyToAllParts(ApplyToAllPart applyToAllPart)
        {
            // AddObject starts tracking the entity in the Added state. Nothing is written to the
            // database until SaveChanges is called on this context.
            base.AddObject("ApplyToAllParts", applyToAllPart);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the Boxes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToBoxes(Box box)
        {
            // The string must equal the entity set name. The same rule applies to every AddTo
            // method below.
            base.AddObject("Boxes", box);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the ChildLocations EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToChildLocations(ChildLocation childLocation)
        {
            base.AddObject("ChildLocations", childLocation);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the CombinedMaintenances EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToCombinedMaintenances(CombinedMaintenance combinedMaintenance)
        {
            base.AddObject("CombinedMaintenances", combinedMaintenance);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Employees EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEmployees(Employee employee)
        {
            base.AddObject("Employees", employee);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Employees_Boxes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEmployees_Boxes(Employees_Boxes employees_Boxes)
        {
            // The set name keeps the underscore, matching the Employees_Boxes property.
            base.AddObject("Employees_Boxes", employees_Boxes);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Employees_Groups EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEmployees_Groups(Employees_Groups employees_Groups)
        {
            // The set name keeps the underscore, matching the Employees_Groups property.
            base.AddObject("Employees_Groups", employees_Groups);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the EventLogs EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEventLogs(EventLog eventLog)
        {
            base.AddObject("EventLogs", eventLog);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Groups EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToGroups(Group group)
        {
            base.AddObject("Groups", group);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the IssuedTools EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToIssuedTools(IssuedTool issuedTool)
        {
            base.AddObject("IssuedTools", issuedTool);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the LocalFileServers EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToLocalFileServers(LocalFileServer localFileServer)
        {
            base.AddObject("LocalFileServers", localFileServer);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Notifications EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToNotifications(Notification notification)
        {
            base.AddObject("Notifications", notification);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Parameters EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToParameters(Parameter parameter)
        {
            base.AddObject("Parameters", parameter);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the ParentLocations EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToParentLocations(ParentLocation parentLocation)
        {
            base.AddObject("ParentLocations", parentLocation);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the PendingUpdates EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPendingUpdates(PendingUpdate pendingUpdate)
        {
            base.AddObject("PendingUpdates", pendingUpdate);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the ROICoordinates EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToROICoordinates(ROICoordinate rOICoordinate)
        {
            base.AddObject("ROICoordinates", rOICoordinate);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the ToolOriginalPartNumbers EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToToolOriginalPartNumbers(ToolOriginalPartNumber toolOriginalPartNumber)
        {
            // The set name must match the one used by the ToolOriginalPartNumbers property.
            base.AddObject("ToolOriginalPartNumbers", toolOriginalPartNumber);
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
        /// Deprecated Method for adding a new object to the UserDomains EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToUserDomains(UserDomain userDomain)
        {
            base.AddObject("UserDomains", userDomain);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Zones EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToZones(Zone zone)
        {
            base.AddObject("Zones", zone);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Reports EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToReports(Report report)
        {
            base.AddObject("Reports", report);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the ScheduledReports EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToScheduledReports(ScheduledReport scheduledReport)
        {
            base.AddObject("ScheduledReports", scheduledReport);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the AdminProfiles EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToAdminProfiles(AdminProfile adminProfile)
        {
            base.AddObject("AdminProfiles", adminProfile);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the BoxProfiles EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToBoxProfiles(BoxProfile boxProfile)
        {
            base.AddObject("BoxProfiles", boxProfile);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the EventLogActions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEventLogActions(EventLogAction eventLogAction)
        {
            base.AddObject("EventLogActions", eventLogAction);
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the StatusTypes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToStatusTypes(StatusType statusType)
        {
            base.AddObject("StatusTypes", statusType);
        }
    }
}
