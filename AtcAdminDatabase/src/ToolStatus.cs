using System;
using System.ComponentModel;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using AtcDataContracts;

namespace AtcAdminDatabase
{
    /// <summary>
    /// One status (a StatusTypes row) set on one tool of one device. State holds a
    /// <see cref="ToolStatusState"/> value telling whether the devices know of it yet.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="ToolStatus")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class ToolStatus : EntityObject
    {
        #region Factory Method

        /// <summary>
        /// Create a new ToolStatus object.
        /// </summary>
        public static ToolStatus CreateToolStatus(global::System.Int32 toolId, global::System.String serialNumber, global::System.Int32 statusId, global::System.Int32 state, global::System.DateTime dateApplied)
        {
            ToolStatus toolStatus = new ToolStatus();
            toolStatus.ToolId = toolId;
            toolStatus.SerialNumber = serialNumber;
            toolStatus.StatusId = statusId;
            toolStatus.State = state;
            toolStatus.DateApplied = dateApplied;
            return toolStatus;
        }

        #endregion

        #region Primitive Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ToolId
        {
            get { return _ToolId; }
            set
            {
                if (_ToolId != value)
                {
                    ReportPropertyChanging("ToolId");
                    _ToolId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ToolId");
                }
            }
        }
        private global::System.Int32 _ToolId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String SerialNumber
        {
            get { return _SerialNumber; }
            set
            {
                if (_SerialNumber != value)
                {
                    ReportPropertyChanging("SerialNumber");
                    _SerialNumber = StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("SerialNumber");
                }
            }
        }
        private global::System.String _SerialNumber;

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 StatusId
        {
            get { return _StatusId; }
            set
            {
                if (_StatusId != value)
                {
                    ReportPropertyChanging("StatusId");
                    _StatusId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("StatusId");
                }
            }
        }
        private global::System.Int32 _StatusId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 State
        {
            get { return _State; }
            set
            {
                ReportPropertyChanging("State");
                _State = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("State");
            }
        }
        private global::System.Int32 _State;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> EmployeeId
        {
            get { return _EmployeeId; }
            set
            {
                ReportPropertyChanging("EmployeeId");
                _EmployeeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EmployeeId");
            }
        }
        private global::System.Nullable<global::System.Int32> _EmployeeId;

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime DateApplied
        {
            get { return _DateApplied; }
            set
            {
                ReportPropertyChanging("DateApplied");
                _DateApplied = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DateApplied");
            }
        }
        private global::System.DateTime _DateApplied;

        #endregion

        #region Navigation Properties

        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ToolStatuses_Tools", "Tool")]
        public Tool Tool
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_ToolStatuses_Tools", "Tool").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_ToolStatuses_Tools", "Tool").Value = value; }
        }

        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Tool> ToolReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tool>("AtcAdminDbModel.FK_ToolStatuses_Tools", "Tool"); }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Tool>("AtcAdminDbModel.FK_ToolStatuses_Tools", "Tool", value);
                }
            }
        }

        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ToolStatuses_Employees", "Employee")]
        public Employee Employee
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_ToolStatuses_Employees", "Employee").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_ToolStatuses_Employees", "Employee").Value = value; }
        }

        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Employee> EmployeeReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_ToolStatuses_Employees", "Employee"); }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK_ToolStatuses_Employees", "Employee", value);
                }
            }
        }

        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_ToolStatuses_StatusTypes", "StatusType")]
        public StatusType StatusType
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<StatusType>("AtcAdminDbModel.FK_ToolStatuses_StatusTypes", "StatusType").Value; }
            set { ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<StatusType>("AtcAdminDbModel.FK_ToolStatuses_StatusTypes", "StatusType").Value = value; }
        }

        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<StatusType> StatusTypeReference
        {
            get { return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<StatusType>("AtcAdminDbModel.FK_ToolStatuses_StatusTypes", "StatusType"); }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<StatusType>("AtcAdminDbModel.FK_ToolStatuses_StatusTypes", "StatusType", value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Takes the tool, status, employee and time of a status change; State is left to the caller.
        /// </summary>
        public void LoadFromWcfToolStatusChange(WcfToolStatusChange change)
        {
            ToolId = change.ToolId;
            SerialNumber = change.SerialNumber;
            StatusId = change.Status.Status;
            EmployeeId = change.Status.EmployeeId;
            DateApplied = change.Status.DateEffective;
        }

        public WcfToolStatus CopyToWcfToolStatus()
        {
            return new WcfToolStatus(StatusId, EmployeeId, DateApplied);
        }

        /// <summary>
        /// This status as a change for a device: effect true sets it, false clears it.
        /// </summary>
        public WcfToolStatusChange ToWcfToolStatusChange(bool effect, bool suppressNotification)
        {
            return new WcfToolStatusChange(CopyToWcfToolStatus(), ToolId, SerialNumber, effect, suppressNotification);
        }
    }
}
