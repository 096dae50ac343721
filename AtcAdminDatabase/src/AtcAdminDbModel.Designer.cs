using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using AtcDataContracts;

namespace AtcAdminDatabase
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="IssuedTool")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class IssuedTool : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new IssuedTool object.
        /// </summary>
        /// <param name="serialNumber">Initial value of the SerialNumber property.</param>
        /// <param name="toolId">Initial value of the ToolID property.</param>
        /// <param name="dateIssued">Initial value of the DateIssued property.</param>
        /// <param name="employeeId">Initial value of the EmployeeId property.</param>
        /// <param name="pastDueSent">Initial value of the PastDueSent property.</param>
        public static IssuedTool CreateIssuedTool(global::System.String serialNumber, global::System.Int32 toolId, global::System.DateTime dateIssued, global::System.Int32 employeeId, global::System.Boolean pastDueSent)
        {
            IssuedTool issuedTool = new IssuedTool();
            issuedTool.SerialNumber = serialNumber;
            issuedTool.ToolID = toolId;
            issuedTool.DateIssued = dateIssued;
            issuedTool.EmployeeId = employeeId;
            issuedTool.PastDueSent = pastDueSent;
            return issuedTool;
        }

        #endregion

        #region Partial Methods

        partial void OnSerialNumberChanging(global::System.String value);
        partial void OnSerialNumberChanged();
        partial void OnToolIDChanging(global::System.Int32 value);
        partial void OnToolIDChanged();
        partial void OnDateIssuedChanging(global::System.DateTime value);
        partial void OnDateIssuedChanged();
        partial void OnEmployeeIdChanging(global::System.Int32 value);
        partial void OnEmployeeIdChanged();
        partial void OnParentIdChanging(global::System.Nullable<System.Int32> value);
        partial void OnParentIdChanged();
        partial void OnChildIdChanging(global::System.Nullable<System.Int32> value);
        partial void OnChildIdChanged();
        partial void OnWorkOrderChanging(global::System.String value);
        partial void OnWorkOrderChanged();
        partial void OnPastDueSentChanging(global::System.Boolean value);
        partial void OnPastDueSentChanged();

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String SerialNumber
        {
            get
            {
                return _SerialNumber;
            }
            set
            {
                if (_SerialNumber != value)
                {
                    OnSerialNumberChanging(value);
                    ReportPropertyChanging("SerialNumber");
                    _SerialNumber = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("SerialNumber");
                    OnSerialNumberChanged();
                }
            }
        }
        private global::System.String _SerialNumber;
        private global::System.String _WorkOrder;
        private global::System.Boolean _PastDueSent;
        private global::System.Int32 _ToolID;
        private global::System.Nullable<System.Int32> _ChildId;
        private global::System.Nullable<System.Int32> _ParentId;
        private global::System.DateTime _DateIssued;
        private global::System.Int32 _EmployeeId;
        
    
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
                if (_ToolID != value)
                {
                    OnToolIDChanging(value);
                    ReportPropertyChanging("ToolID");
                    _ToolID = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ToolID");
                    OnToolIDChanged();
                }
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime DateIssued
        {
            get
            {
                return _DateIssued;
            }
            set
            {
                OnDateIssuedChanging(value);
                ReportPropertyChanging("DateIssued");
                _DateIssued = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DateIssued");
                OnDateIssuedChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 EmployeeId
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

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<System.Int32> ParentId
        {
            get
            {
                return _ParentId;
            }
            set
            {
                OnParentIdChanging(value);
                ReportPropertyChanging("ParentId");
                _ParentId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ParentId");
                OnParentIdChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<System.Int32> ChildId
        {
            get
            {
                return _ChildId;
            }
            set
            {
                OnChildIdChanging(value);
                ReportPropertyChanging("ChildId");
                _ChildId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ChildId");
                OnChildIdChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String WorkOrder
        {
            get
            {
                return _WorkOrder;
            }
            set
            {
                OnWorkOrderChanging(value);
                ReportPropertyChanging("WorkOrder");
                _WorkOrder = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("WorkOrder");
                OnWorkOrderChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean PastDueSent
        {
            get
            {
                return _PastDueSent;
            }
            set
            {
                OnPastDueSentChanging(value);
                ReportPropertyChanging("PastDueSent");
                _PastDueSent = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PastDueSent");
                OnPastDueSentChanged();
            }
        }

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_Boxes", "Box")]
        public Box Box
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_IssuedTools_Boxes", "Box").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_IssuedTools_Boxes", "Box").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Box> BoxReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_IssuedTools_Boxes", "Box");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Box>("AtcAdminDbModel.FK_IssuedTools_Boxes", "Box", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_ChildLocations", "ChildLocation")]
        public ChildLocation ChildLocation
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ChildLocation>("AtcAdminDbModel.FK_IssuedTools_ChildLocations", "ChildLocation").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ChildLocation>("AtcAdminDbModel.FK_IssuedTools_ChildLocations", "ChildLocation").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ChildLocation> ChildLocationReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ChildLocation>("AtcAdminDbModel.FK_IssuedTools_ChildLocations", "ChildLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ChildLocation>("AtcAdminDbModel.FK_IssuedTools_ChildLocations", "ChildLocation", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_Employees", "Employee")]
        public Employee Employee
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_IssuedTools_Employees", "Employee").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_IssuedTools_Employees", "Employee").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_IssuedTools_Employees", "Employee");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK_IssuedTools_Employees", "Employee", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_ParentLocations", "ParentLocation")]
        public ParentLocation ParentLocation
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ParentLocation>("AtcAdminDbModel.FK_IssuedTools_ParentLocations", "ParentLocation").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ParentLocation>("AtcAdminDbModel.FK_IssuedTools_ParentLocations", "ParentLocation").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<ParentLocation> ParentLocationReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<ParentLocation>("AtcAdminDbModel.FK_IssuedTools_ParentLocations", "ParentLocation");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<ParentLocation>("AtcAdminDbModel.FK_IssuedTools_ParentLocations", "ParentLocation", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_IssuedTools_Tools", "Tool")]
        public Tool Tool
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_IssuedTools_Tools", "Tool").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_IssuedTools_Tools", "Tool").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_IssuedTools_Tools", "Tool");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Tool>("AtcAdminDbModel.FK_IssuedTools_Tools", "Tool", value);
                }
            }
        }


        #endregion
        #region MyCode

        public void LoadFromWcfIssuedTool(WcfIssuedTool wcfIssuedTool, ToolIdentifier id)
        {
            ToolID = id.ToolId;
            DateIssued = wcfIssuedTool.DateIssued;
            EmployeeId = wcfIssuedTool.EmployeeId;
            ParentId = wcfIssuedTool.ParentId;
            ChildId = wcfIssuedTool.ChildId;
            WorkOrder = wcfIssuedTool.WorkOrder;
            SerialNumber = id.SerialNumber;
        }

        public WcfIssuedTool ToWcf()
        {
            return new WcfIssuedTool()
            {
                ChildId = ChildId,
                DateIssued = DateIssued,
                EmployeeId = EmployeeId,
                ParentId = ParentId,
                WorkOrder = WorkOrder
            };
        }

        public string LogInfo()
        {
            var sb = new StringBuilder();
            sb.Append(string.Format("EmployeeId = {0}; ", EmployeeId));
            sb.Append(string.Format("DateIssued = {0}; ", DateIssued));
            sb.Append(string.Format("ToolID = {0}; ", ToolID));
            sb.Append(string.Format("ParentId = {0}; ", ParentId));
            sb.Append(string.Format("ChildId = {0}; ", ChildId));
            sb.Append(string.Format("WorkOrder = {0}; ", WorkOrder));
            return sb.ToString();
        }
        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="LocalFileServer")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class LocalFileServer : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new LocalFileServer object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="serverPath">Initial value of the ServerPath property.</param>
        public static LocalFileServer CreateLocalFileServer(global::System.Int32 id, global::System.String serverPath)
        {
            LocalFileServer localFileServer = new LocalFileServer();
            localFileServer.Id = id;
            localFileServer.ServerPath = serverPath;
            return localFileServer;
        }
        #endregion
        #region Partial Methods

        partial void OnIdChanging(global::System.Int32 value);
        partial void OnIdChanged();
        partial void OnServerPathChanging(global::System.String value);
        partial void OnServerPathChanged();
        partial void OnNotesChanging(global::System.String value);
        partial void OnNotesChanged();

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    OnIdChanging(value);
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        private global::System.Int32 _Id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String ServerPath
        {
            get
            {
                return _ServerPath;
            }
            set
            {
                OnServerPathChanging(value);
                ReportPropertyChanging("ServerPath");
                _ServerPath = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ServerPath");
                OnServerPathChanged();
            }
        }
        private global::System.String _ServerPath;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                OnNotesChanging(value);
                ReportPropertyChanging("Notes");
                _Notes = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Notes");
                OnNotesChanged();
            }
        }
        private global::System.String _Notes;

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Boxes_LocalFileServers", "Box")]
        public EntityCollection<Box> Boxes
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Box>("AtcAdminDbModel.FK_Boxes_LocalFileServers", "Box");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Box>("AtcAdminDbModel.FK_Boxes_LocalFileServers", "Box", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Groups_LocalFileServers", "Group")]
        public EntityCollection<Group> Groups
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Group>("AtcAdminDbModel.FK_Groups_LocalFileServers", "Group");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Group>("AtcAdminDbModel.FK_Groups_LocalFileServers", "Group", value);
                }
            }
        }

        #endregion
        #region MyCode

        public LocalFileServer Copy()
        {
            return new LocalFileServer()
            {
                Id = Id,
                ServerPath = ServerPath,
                Notes = Notes
            };
        }

        public void LoadFromWcfLocalFileServer(WcfLocalFileServer wcfLocalFileServer)
        {
            Id = wcfLocalFileServer.Id;
            ServerPath = wcfLocalFileServer.ServerPath;
            Notes = wcfLocalFileServer.Notes;
        }

        public WcfLocalFileServer CopyToWcfLocalFileServer()
        {
            return new WcfLocalFileServer()
            {
                Id = Id,
                ServerPath = ServerPath,
                Notes = Notes
            };
        }

        public string LogInfo()
        {
            var sb = new StringBuilder();
            sb.Append(string.Format("Id = {0}; ", Id));
            sb.Append(string.Format("ServerPath = {0}; ", ServerPath));
            sb.Append(string.Format("Notes = {0}; ", Notes));
            return sb.ToString();
        }
        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Notification")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class Notification : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new Notification object.
        /// </summary>
        /// <param name="notificationId">Initial value of the NotificationId property.</param>
        /// <param name="email">Initial value of the Email property.</param>
        /// <param name="text">Initial value of the Text property.</param>
        /// <param name="eventId">Initial value of the EventId property.</param>
        public static Notification CreateNotification(global::System.Int32 notificationId, global::System.Boolean email, global::System.Boolean text, global::System.Int32 eventId)
        {
            Notification notification = new Notification();
            notification.NotificationId = notificationId;
            notification.Email = email;
            notification.Text = text;
            notification.EventId = eventId;
            return notification;
        }
        #endregion
        #region Partial Methods

        partial void OnNotificationIdChanging(global::System.Int32 value);
        partial void OnNotificationIdChanged();
        partial void OnEmployeeIdChanging(global::System.Nullable<System.Int32> value);
        partial void OnEmployeeIdChanged();
        partial void OnSerialNumberChanging(global::System.String value);
        partial void OnSerialNumberChanged();
        partial void OnGroupIdChanging(global::System.Nullable<System.Int32> value);
        partial void OnGroupIdChanged();
        partial void OnEmailChanging(global::System.Boolean value);
        partial void OnEmailChanged();
        partial void OnTextChanging(global::System.Boolean value);
        partial void OnTextChanged();
        partial void OnEventIdChanging(global::System.Int32 value);
        partial void OnEventIdChanged();
        partial void OnEmployeeGroupIdChanging(global::System.Nullable<System.Int32> value);
        partial void OnEmployeeGroupIdChanged();

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 NotificationId
        {
            get
            {
                return _NotificationId;
            }
            set
            {
                if (_NotificationId != value)
                {
                    OnNotificationIdChanging(value);
                    ReportPropertyChanging("NotificationId");
                    _NotificationId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("NotificationId");
                    OnNotificationIdChanged();
                }
            }
        }
        private global::System.Int32 _NotificationId;
        private global::System.Nullable<System.Int32> _EmployeeId;
        private global::System.String _SerialNumber;
        private global::System.Nullable<System.Int32> _GroupId;
        private global::System.Boolean _Email;
        private global::System.Boolean _Text;
        private global::System.Int32 _EventId;
        private global::System.Nullable<System.Int32> _EmployeeGroupId;
        
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<System.Int32> EmployeeId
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

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<System.Int32> GroupId
        {
            get
            {
                return _GroupId;
            }
            set
            {
                OnGroupIdChanging(value);
                ReportPropertyChanging("GroupId");
                _GroupId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GroupId");
                OnGroupIdChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean Email
        {
            get
            {
                return _Email;
            }
            set
            {
                OnEmailChanging(value);
                ReportPropertyChanging("Email");
                _Email = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Email");
                OnEmailChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean Text
        {
            get
            {
                return _Text;
            }
            set
            {
                OnTextChanging(value);
                ReportPropertyChanging("Text");
                _Text = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("Text");
                OnTextChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 EventId
        {
            get
            {
                return _EventId;
            }
            set
            {
                OnEventIdChanging(value);
                ReportPropertyChanging("EventId");
                _EventId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EventId");
                OnEventIdChanged();
            }
        }

    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<System.Int32> EmployeeGroupId
        {
            get
            {
                return _EmployeeGroupId;
            }
            set
            {
                OnEmployeeGroupIdChanging(value);
                ReportPropertyChanging("EmployeeGroupId");
                _EmployeeGroupId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeGroupId");
                OnEmployeeGroupIdChanged();
            }
        }

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Notifications_Boxes", "Box")]
        public Box Box
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_Notifications_Boxes", "Box").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_Notifications_Boxes", "Box").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Box> BoxReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_Notifications_Boxes", "Box");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Box>("AtcAdminDbModel.FK_Notifications_Boxes", "Box", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Notifications_Employees", "Employee")]
        public Employee Employee
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Notifications_Employees", "Employee").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Notifications_Employees", "Employee").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Notifications_Employees", "Employee");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK_Notifications_Employees", "Employee", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Notifications_EmployeeGroups", "Group")]
        public Group GroupDest
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_EmployeeGroups", "Group").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_EmployeeGroups", "Group").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Group> GroupDestReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_EmployeeGroups", "Group");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_EmployeeGroups", "Group", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Notifications_Groups", "Group")]
        public Group GroupSource
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_Groups", "Group").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_Groups", "Group").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Group> GroupSourceReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_Groups", "Group");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Group>("AtcAdminDbModel.FK_Notifications_Groups", "Group", value);
                }
            }
        }

        #endregion
    }

    #endregion
}
