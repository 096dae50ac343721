namespace AtcAdminDatabase {
    using System;
    using System.ComponentModel;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// There are no comments for AtcAdminDbModel.Employees_Boxes in the schema.
    /// </summary>
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Employees_Boxes")]
    [DataContractAttribute(IsReference=true)]
    public partial class Employees_Boxes : EntityObject {
        /// <summary>
        /// Create a new Employees_Boxes object.
        /// </summary>
        /// <param name="employeeId">Initial value of the EmployeeId property.</param>
        /// <param name="serialNumber">Initial value of the SerialNumber property.</param>
        /// <param name="profileId">Initial value of the ProfileId property.</param>
        public static Employees_Boxes CreateEmployees_Boxes(global::System.Int32 employeeId, global::System.String serialNumber, global::System.Int32 profileId) {
            Employees_Boxes employees_Boxes = new Employees_Boxes();
            employees_Boxes.EmployeeId = employeeId;
            employees_Boxes.SerialNumber = serialNumber;
            employees_Boxes.ProfileId = profileId;
            return employees_Boxes;
        }
        /// <summary>
        /// There are no comments for Property EmployeeId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 EmployeeId {
            get {
                return this._EmployeeId;
            }
            set {
                if ((this._EmployeeId != value)) {
                    this.EmployeeIdChanging(value);
                    this.ReportPropertyChanging("EmployeeId");
                    this._EmployeeId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("EmployeeId");
                    this.EmployeeIdChanged();
                }
            }
        }
        private global::System.Int32 _EmployeeId;
        partial void EmployeeIdChanging(global::System.Int32 value);
        partial void EmployeeIdChanged();
        
        /// <summary>
        /// There are no comments for Property SerialNumber in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String SerialNumber {
            get {
                return this._SerialNumber;
            }
            set {
                if ((this._SerialNumber != value)) {
                    this.SerialNumberChanging(value);
                    this.ReportPropertyChanging("SerialNumber");
                    this._SerialNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("SerialNumber");
                    this.SerialNumberChanged();
                }
            }
        }
        private global::System.String _SerialNumber;
        partial void SerialNumberChanging(global::System.String value);
        partial void SerialNumberChanged();
        
        /// <summary>
        /// There are no comments for Property ProfileId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ProfileId {
            get {
                return this._ProfileId;
            }
            set {
                this.ProfileIdChanging(value);
                this.ReportPropertyChanging("ProfileId");
                this._ProfileId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ProfileId");
                this.ProfileIdChanged();
            }
        }
        private global::System.Int32 _ProfileId;
        partial void ProfileIdChanging(global::System.Int32 value);
        partial void ProfileIdChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Boxes_Boxes", "Box")]
        public Box Box {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_Employees_Boxes_Boxes", "Box").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_Employees_Boxes_Boxes", "Box").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Box> BoxReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Box>("AtcAdminDbModel.FK_Employees_Boxes_Boxes", "Box");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Box>("AtcAdminDbModel.FK_Employees_Boxes_Boxes", "Box", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Boxes_Employees", "Employee")]
        public Employee Employee {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Boxes_Employees", "Employee").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Boxes_Employees", "Employee").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Employee> EmployeeReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Boxes_Employees", "Employee");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Boxes_Employees", "Employee", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Boxes_BoxProfiles", "BoxProfile")]
        public BoxProfile BoxProfile {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Boxes_BoxProfiles", "BoxProfile").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Boxes_BoxProfiles", "BoxProfile").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<BoxProfile> BoxProfileReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Boxes_BoxProfiles", "BoxProfile");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Boxes_BoxProfiles", "BoxProfile", value);
                }
            }
        }
        public AtcDataContracts.WcfEmployeeProfiles CopyToWcfEmployeeProfile()
        {
            return new AtcDataContracts.WcfEmployeeProfiles(EmployeeId, ProfileId);
        }

        public AtcDataContracts.WcfEmployeeBoxes CopyToWcfEmployeeBoxes()
        {
            return new AtcDataContracts.WcfEmployeeBoxes
                   {
                       SerialNumber = SerialNumber,
                       EmployeeId = EmployeeId,
                       ProfileId = ProfileId,
                   };
        }

        public AtcDataContracts.WcfDeviceEmployee CopyToWcfDeviceEmployee(bool includeHasIssuedToolsFromToolboxes)
        {
            var deviceEmployee = Employee.CopyToWcfDeviceEmployee(includeHasIssuedToolsFromToolboxes);
            deviceEmployee.BoxProfileIds = new[] {ProfileId};
            return deviceEmployee;
        }

        public string LogInfo()
        {
            var result = new System.Text.StringBuilder();
            result.Append(string.Format("EmployeeId = {0}; ", EmployeeId));
            result.Append(string.Format("ProfileId = {0}; ", ProfileId));
            result.Append(string.Format("SerialNumber = {0}; ", SerialNumber));

            return result.ToString();
        }
    }
    
    /// <summary>
    /// There are no comments for AtcAdminDbModel.Employees_Groups in the schema.
    /// </summary>
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="Employees_Groups")]
    [DataContractAttribute(IsReference=true)]
    public partial class Employees_Groups : EntityObject {
        /// <summary>
        /// Create a new Employees_Groups object.
        /// </summary>
        /// <param name="employeeId">Initial value of the EmployeeId property.</param>
        /// <param name="groupId">Initial value of the GroupId property.</param>
        /// <param name="profileId">Initial value of the ProfileId property.</param>
        public static Employees_Groups CreateEmployees_Groups(global::System.Int32 employeeId, global::System.Int32 groupId, global::System.Int32 profileId) {
            Employees_Groups employees_Groups = new Employees_Groups();
            employees_Groups.EmployeeId = employeeId;
            employees_Groups.GroupId = groupId;
            employees_Groups.ProfileId = profileId;
            return employees_Groups;
        }
        /// <summary>
        /// There are no comments for Property EmployeeId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 EmployeeId {
            get {
                return this._EmployeeId;
            }
            set {
                if ((this._EmployeeId != value)) {
                    this.EmployeeIdChanging(value);
                    this.ReportPropertyChanging("EmployeeId");
                    this._EmployeeId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("EmployeeId");
                    this.EmployeeIdChanged();
                }
            }
        }
        private global::System.Int32 _EmployeeId;
        partial void EmployeeIdChanging(global::System.Int32 value);
        partial void EmployeeIdChanged();
        
        /// <summary>
        /// There are no comments for Property GroupId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 GroupId {
            get {
                return this._GroupId;
            }
            set {
                if ((this._GroupId != value)) {
                    this.GroupIdChanging(value);
                    this.ReportPropertyChanging("GroupId");
                    this._GroupId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("GroupId");
                    this.GroupIdChanged();
                }
            }
        }
        private global::System.Int32 _GroupId;
        partial void GroupIdChanging(global::System.Int32 value);
        partial void GroupIdChanged();
        
        /// <summary>
        /// There are no comments for Property ProfileId in the schema.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ProfileId {
            get {
                return this._ProfileId;
            }
            set {
                this.ProfileIdChanging(value);
                this.ReportPropertyChanging("ProfileId");
                this._ProfileId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ProfileId");
                this.ProfileIdChanged();
            }
        }
        private global::System.Int32 _ProfileId;
        partial void ProfileIdChanging(global::System.Int32 value);
        partial void ProfileIdChanged();
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Groups_Employees", "Employee")]
        public Employee Employee {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Groups_Employees", "Employee").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Groups_Employees", "Employee").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Employee> EmployeeReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Groups_Employees", "Employee");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Employee>("AtcAdminDbModel.FK_Employees_Groups_Employees", "Employee", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Groups_Groups", "Group")]
        public Group Group {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Employees_Groups_Groups", "Group").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Employees_Groups_Groups", "Group").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Group> GroupReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Group>("AtcAdminDbModel.FK_Employees_Groups_Groups", "Group");
            }
            set {
                if ((value != null)) {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Group>("AtcAdminDbModel.FK_Employees_Groups_Groups", "Group", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_Groups_BoxProfiles", "BoxProfile")]
        public BoxProfile BoxProfile {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Groups_BoxProfiles", "BoxProfile").Value;
            }
            set {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Groups_BoxProfiles", "BoxProfile").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<BoxProfile> BoxProfileReference {
            get {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Groups_BoxProfiles", "BoxProfile");
            }
            set 
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<BoxProfile>("AtcAdminDbModel.FK_Employees_Groups_BoxProfiles", "BoxProfile", value);
                 }
            }
        }

        public AtcDataContracts.WcfEmployeeProfiles CopyToWcfEmployeeProfile()
        {
            return new AtcDataContracts.WcfEmployeeProfiles(EmployeeId, ProfileId);
        }

        public AtcDataContracts.WcfEmployeeGroups CopyToWcfEmployeeGroups()
        {
            return new AtcDataContracts.WcfEmployeeGroups
            {
                GroupId = GroupId,
                EmployeeId = EmployeeId,
                ProfileId = ProfileId,
            };
        }

        public string LogInfo()
        {
            var result = new System.Text.StringBuilder();
            result.Append(string.Format("EmployeeId = {0}; ", EmployeeId));
            result.Append(string.Format("ProfileId = {0}; ", ProfileId));
            result.Append(string.Format("GroupId = {0}; ", GroupId));

            return result.ToString();
        }
    }
}
