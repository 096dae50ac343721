namespace AtcAdminDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml.Serialization;
    using AtcDataContracts;
    using AlriTra.Common;
    
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="AtcAdminDbModel", Name="AdminProfile")]
    [DataContract(IsReference=true)]
    public partial class AdminProfile : EntityObject
    {
        private int _ProfileId;
        private string _Name;
        private bool _CreateToolAlias;
        private bool _AddRemoveBox;
        private bool _AddRemoveEmployee;
        private bool _UpdateEmployeeInfo;
        private bool _DisplayEmployeeList;
        private bool _AddRemoveGroup;
        private bool _AddRemoveLocation;
        private bool _UpdateLocations;
        private bool _ReportsTab;
        private bool _PreferencesTab;
        private bool _FullBoxAccess;
        private bool _FullBoxCalibration;
        private bool _FullBoxInspection;
        private bool _FullBoxViewer;
        private bool _CreateProfiles;
        private bool _AdminEventsViewer;
        private bool _ZoneAdmin;
        private bool _EditZones;
        private bool _LocationsViewAll;
        private bool _EditScheduledReports;
        public static AdminProfile CreateAdminProfile(int profileId, global::System.String name, bool createToolAlias, bool addRemoveBox, bool addRemoveEmployee, bool updateEmployeeInfo, bool displayEmployeeList, bool addRemoveGroup, bool addRemoveLocation, bool updateLocations, bool reportsTab, bool preferencesTab, bool fullBoxAccess, bool fullBoxCalibration, bool fullBoxInspection, bool fullBoxViewer, bool createProfiles, bool adminEventsViewer, bool zoneAdmin, bool editZones, bool locationsViewAll, bool editScheduledReports)
        {
            return new AdminProfile {ProfileId=profileId, Name=name, CreateToolAlias=createToolAlias, AddRemoveBox=addRemoveBox, AddRemoveEmployee=addRemoveEmployee, UpdateEmployeeInfo=updateEmployeeInfo, DisplayEmployeeList=displayEmployeeList, AddRemoveGroup=addRemoveGroup, AddRemoveLocation=addRemoveLocation, UpdateLocations=updateLocations, ReportsTab=reportsTab, PreferencesTab=preferencesTab, FullBoxAccess=fullBoxAccess, FullBoxCalibration=fullBoxCalibration, FullBoxInspection=fullBoxInspection, FullBoxViewer=fullBoxViewer, CreateProfiles=createProfiles, AdminEventsViewer=adminEventsViewer, ZoneAdmin=zoneAdmin, EditZones=editZones, LocationsViewAll=locationsViewAll, EditScheduledReports=editScheduledReports};
        }

        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public int ProfileId
        {
            get
            {
                return _ProfileId;
            }
            set
            {
                if (_ProfileId != value)
                {
                    OnProfileIdChanging(value);
                    ReportPropertyChanging("ProfileId");
                    _ProfileId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ProfileId");
                    OnProfileIdChanged();
                }
            }
        }
        #region Simple Properties

        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                OnNameChanging(value);
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
                OnNameChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool CreateToolAlias
        {
            get
            {
                return _CreateToolAlias;
            }
            set
            {
                OnCreateToolAliasChanging(value);
                ReportPropertyChanging("CreateToolAlias");
                _CreateToolAlias = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CreateToolAlias");
                OnCreateToolAliasChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool AddRemoveBox
        {
            get
            {
                return _AddRemoveBox;
            }
            set
            {
                OnAddRemoveBoxChanging(value);
                ReportPropertyChanging("AddRemoveBox");
                _AddRemoveBox = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AddRemoveBox");
                OnAddRemoveBoxChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool AddRemoveEmployee
        {
            get
            {
                return _AddRemoveEmployee;
            }
            set
            {
                OnAddRemoveEmployeeChanging(value);
                ReportPropertyChanging("AddRemoveEmployee");
                _AddRemoveEmployee = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AddRemoveEmployee");
                OnAddRemoveEmployeeChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool UpdateEmployeeInfo
        {
            get
            {
                return _UpdateEmployeeInfo;
            }
            set
            {
                OnUpdateEmployeeInfoChanging(value);
                ReportPropertyChanging("UpdateEmployeeInfo");
                _UpdateEmployeeInfo = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UpdateEmployeeInfo");
                OnUpdateEmployeeInfoChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool DisplayEmployeeList
        {
            get
            {
                return _DisplayEmployeeList;
            }
            set
            {
                OnDisplayEmployeeListChanging(value);
                ReportPropertyChanging("DisplayEmployeeList");
                _DisplayEmployeeList = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("DisplayEmployeeList");
                OnDisplayEmployeeListChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool AddRemoveGroup
        {
            get
            {
                return _AddRemoveGroup;
            }
            set
            {
                OnAddRemoveGroupChanging(value);
                ReportPropertyChanging("AddRemoveGroup");
                _AddRemoveGroup = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AddRemoveGroup");
                OnAddRemoveGroupChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool AddRemoveLocation
        {
            get
            {
                return _AddRemoveLocation;
            }
            set
            {
                OnAddRemoveLocationChanging(value);
                ReportPropertyChanging("AddRemoveLocation");
                _AddRemoveLocation = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AddRemoveLocation");
                OnAddRemoveLocationChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool UpdateLocations
        {
            get
            {
                return _UpdateLocations;
            }
            set
            {
                OnUpdateLocationsChanging(value);
                ReportPropertyChanging("UpdateLocations");
                _UpdateLocations = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("UpdateLocations");
                OnUpdateLocationsChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool ReportsTab
        {
            get
            {
                return _ReportsTab;
            }
            set
            {
                OnReportsTabChanging(value);
                ReportPropertyChanging("ReportsTab");
                _ReportsTab = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ReportsTab");
                OnReportsTabChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool PreferencesTab
        {
            get
            {
                return _PreferencesTab;
            }
            set
            {
                OnPreferencesTabChanging(value);
                ReportPropertyChanging("PreferencesTab");
                _PreferencesTab = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("PreferencesTab");
                OnPreferencesTabChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool FullBoxAccess
        {
            get
            {
                return _FullBoxAccess;
            }
            set
            {
                OnFullBoxAccessChanging(value);
                ReportPropertyChanging("FullBoxAccess");
                _FullBoxAccess = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FullBoxAccess");
                OnFullBoxAccessChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool FullBoxCalibration
        {
            get
            {
                return _FullBoxCalibration;
            }
            set
            {
                OnFullBoxCalibrationChanging(value);
                ReportPropertyChanging("FullBoxCalibration");
                _FullBoxCalibration = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FullBoxCalibration");
                OnFullBoxCalibrationChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool FullBoxInspection
        {
            get
            {
                return _FullBoxInspection;
            }
            set
            {
                OnFullBoxInspectionChanging(value);
                ReportPropertyChanging("FullBoxInspection");
                _FullBoxInspection = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FullBoxInspection");
                OnFullBoxInspectionChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool FullBoxViewer
        {
            get
            {
                return _FullBoxViewer;
            }
            set
            {
                OnFullBoxViewerChanging(value);
                ReportPropertyChanging("FullBoxViewer");
                _FullBoxViewer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("FullBoxViewer");
                OnFullBoxViewerChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool CreateProfiles
        {
            get
            {
                return _CreateProfiles;
            }
            set
            {
                OnCreateProfilesChanging(value);
                ReportPropertyChanging("CreateProfiles");
                _CreateProfiles = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CreateProfiles");
                OnCreateProfilesChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool AdminEventsViewer
        {
            get
            {
                return _AdminEventsViewer;
            }
            set
            {
                OnAdminEventsViewerChanging(value);
                ReportPropertyChanging("AdminEventsViewer");
                _AdminEventsViewer = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("AdminEventsViewer");
                OnAdminEventsViewerChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool ZoneAdmin
        {
            get
            {
                return _ZoneAdmin;
            }
            set
            {
                OnZoneAdminChanging(value);
                ReportPropertyChanging("ZoneAdmin");
                _ZoneAdmin = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ZoneAdmin");
                OnZoneAdminChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool EditZones
        {
            get
            {
                return _EditZones;
            }
            set
            {
                OnEditZonesChanging(value);
                ReportPropertyChanging("EditZones");
                _EditZones = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EditZones");
                OnEditZonesChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool LocationsViewAll
        {
            get
            {
                return _LocationsViewAll;
            }
            set
            {
                OnLocationsViewAllChanging(value);
                ReportPropertyChanging("LocationsViewAll");
                _LocationsViewAll = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LocationsViewAll");
                OnLocationsViewAllChanged();
            }
        }
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public bool EditScheduledReports
        {
            get
            {
                return _EditScheduledReports;
            }
            set
            {
                OnEditScheduledReportsChanging(value);
                ReportPropertyChanging("EditScheduledReports");
                _EditScheduledReports = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("EditScheduledReports");
                OnEditScheduledReportsChanged();
            }
        }
    
        #endregion
    
        #region Navigation Properties
    
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMember()]
        [EdmRelationshipNavigationPropertyAttribute("AtcAdminDbModel", "FK_Employees_AdminProfiles", "Employee")]
        public EntityCollection<Employee> Employees
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Employee>("AtcAdminDbModel.FK_Employees_AdminProfiles", "Employee");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Employee>("AtcAdminDbModel.FK_Employees_AdminProfiles", "Employee", value);
                }
            }
        }
        #endregion
    
        #region Partial Methods
        
        partial void OnProfileIdChanging(int value);
        partial void OnProfileIdChanged();
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
        partial void OnCreateToolAliasChanging(bool value);
        partial void OnCreateToolAliasChanged();
        partial void OnAddRemoveBoxChanging(bool value);
        partial void OnAddRemoveBoxChanged();
        partial void OnAddRemoveEmployeeChanging(bool value);
        partial void OnAddRemoveEmployeeChanged();
        partial void OnUpdateEmployeeInfoChanging(bool value);
        partial void OnUpdateEmployeeInfoChanged();
        partial void OnDisplayEmployeeListChanging(bool value);
        partial void OnDisplayEmployeeListChanged();
        partial void OnAddRemoveGroupChanging(bool value);
        partial void OnAddRemoveGroupChanged();
        partial void OnAddRemoveLocationChanging(bool value);
        partial void OnAddRemoveLocationChanged();
        partial void OnUpdateLocationsChanging(bool value);
        partial void OnUpdateLocationsChanged();
        partial void OnReportsTabChanging(bool value);
        partial void OnReportsTabChanged();
        partial void OnPreferencesTabChanging(bool value);
        partial void OnPreferencesTabChanged();
        partial void OnFullBoxAccessChanging(bool value);
        partial void OnFullBoxAccessChanged();
        partial void OnFullBoxCalibrationChanging(bool value);
        partial void OnFullBoxCalibrationChanged();
        partial void OnFullBoxInspectionChanging(bool value);
        partial void OnFullBoxInspectionChanged();
        partial void OnFullBoxViewerChanging(bool value);
        partial void OnFullBoxViewerChanged();
        partial void OnCreateProfilesChanging(bool value);
        partial void OnCreateProfilesChanged();
        partial void OnAdminEventsViewerChanging(bool value);
        partial void OnAdminEventsViewerChanged();
        partial void OnZoneAdminChanging(bool value);
        partial void OnZoneAdminChanged();
        partial void OnEditZonesChanging(bool value);
        partial void OnEditZonesChanged();
        partial void OnLocationsViewAllChanging(bool value);
        partial void OnLocationsViewAllChanged();
        partial void OnEditScheduledReportsChanging(bool value);
        partial void OnEditScheduledReportsChanged();
        #endregion
        public void LoadProfileDictionary(Dictionary<AdminProfileTasks, bool> taskPermissions)
        {
            var properties = GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null);

            foreach (var key in taskPermissions.Keys)
            {
                var enumKey = key;
                PropertyInfo propertyInfo = properties.FirstOrDefault(b => b.Name == enumKey.ToString());
                if (propertyInfo != null)
                    propertyInfo.GetSetMethod().Invoke(this, new object[] { taskPermissions[key] });
            }
        }

        public WcfProfileData CopyToWcfProfileData()
        {
            List<WcfPermission> wcfPermissions = new List<WcfPermission>();
            var profileProperties = GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null);
            string[] taskStringArray = Enum.GetNames(typeof(AdminProfileTasks));

            for (int j = 0; j < taskStringArray.Length; j++)
            {
                var strTask = taskStringArray[j];
                AdminProfileTasks task = (AdminProfileTasks)Enum.Parse(typeof(AdminProfileTasks), strTask);
                PropertyInfo propertyInfo = profileProperties.FirstOrDefault(b => b.Name == strTask.ToString());
                if (propertyInfo != null)
                {
                    wcfPermissions.Add(new WcfPermission() { Task = (int)task, Permission = (bool)propertyInfo.GetValue(this, null) });
                }
                else
                    Log.Write(Log.Type.Error, "Admin Profile Permission {0} not found in database", strTask);
            }

            var wcfProfile = new WcfProfileData()
            {
                Type = (int)ProfileTypes.Admin,
                Id = ProfileId,
                Name = Name,
                Permissions = wcfPermissions.ToArray()
            };
            return wcfProfile;
        }

        public string LogInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format("Name = {0}; ", Name));
            sb.Append(string.Format("ProfileId = {0}; ", ProfileId));

            var profileProperties = GetType().GetProperties().Where(pi => pi.PropertyType == typeof(bool) && pi.GetGetMethod() != null);
            foreach (var profileProperty in profileProperties)
            {
                var profileValue = profileProperty.GetGetMethod().Invoke(this, null);
                sb.Append(string.Format("{0} = {1}; ", profileProperty.Name, profileValue));
            }

            return sb.ToString();
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
