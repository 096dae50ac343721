using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AlriTra.Common;
using WCF = AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Validation through IDataErrorInfo covers only DeviceId and Name; every other property is
    /// always reported valid.
    /// </summary>
    public class DeviceDisplay : EditableCopy, IDataErrorInfo
    {

        /// <summary>
        /// Readonly and set only by the constructors; the name-only constructor leaves it as an
        /// empty string.
        /// </summary>
        private readonly string mSerialNumber;
        public string SerialNumber
        {
            get { return mSerialNumber; }
        }

        private bool mDeactivated;
        public bool Deactivated
        {
            get { return mDeactivated; }
            set
            { 
                if (value != mDeactivated)
                {
                    mDeactivated = value;
                    OnPropertyChanged("Deactivated");
                }
            }
        }

        private string mName;
        public string Name
        {
            get { return mName; }
            set 
            {
                if (value != mName)
                {
                    mName = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        private string mDeviceId;
        public string DeviceId
        {
            get { return mDeviceId; }
            set 
            {
                if (value != mDeviceId)
                {
                    mDeviceId = value;
                    OnPropertyChanged("DeviceId");
                }
            }
        }
        
        private DateTime? mDeviceInspectionDueDate;
        public DateTime? DeviceInspectionDueDate
        {
            get { return mDeviceInspectionDueDate; }
            
            set
            {
                if (value != mDeviceInspectionDueDate)
                {
                    mDeviceInspectionDueDate = value;
                    OnPropertyChanged("DeviceInspectionDueDate");
                }
            }
        }

        private string mNotes;
        public string Notes
        {
            get { return mNotes; }
            set 
            {
                if (value != mNotes)
                {
                    mNotes = value;
                    OnPropertyChanged("Notes");
                }
            }
        }

        private bool mOnline;
        public bool Online
        {
            get {return mOnline;}
            // Unlike the other setters, this one has no equality check: it raises the notification
            // on every assignment. It also writes the value into the edit copy, if one exists, so
            // both instances show the same state.
            set
            {
                mOnline = value;

                if(EditCopy != null)
                    ((DeviceDisplay)EditCopy).Online = value;

                OnPropertyChanged("Online", true);
            }
        }
        
        private EmployeeDisplay mResponsibleEmployee;
        public EmployeeDisplay ResponsibleEmployee
        {
            get { return mResponsibleEmployee; }
            set 
            {
                if (mResponsibleEmployee != value)
                {
                    mResponsibleEmployee = value;
                    OnPropertyChanged("ResponsibleEmployee");
                }
            }
        }

        private string mSoftwareVersion;
        public string SoftwareVersion
        {
            get { return mSoftwareVersion; }
            set
            {
                if (value != mSoftwareVersion)
                {
                    mSoftwareVersion = value;
                    OnPropertyChanged("SoftwareVersion", true);
                }
            }
        }

        private DeviceConfigDisplay mConfig;
        public DeviceConfigDisplay Config
        { 
            // When the device inherits from a group, the group's Config is returned and mConfig is
            // ignored. DoneWithEdits and ToWcfNoRelationships go through this getter, so they then
            // act on the group's configuration.
            get 
            {
                if (mInheritedConfigGroup != null)
                    return mInheritedConfigGroup.Config;
                return mConfig;
            }
        }

        private GroupDisplay mInheritedConfigGroup;
        public GroupDisplay InheritedConfigGroup
        {
            get { return mInheritedConfigGroup; }
            // Config is also raised because the Config getter depends on this value.
            set 
            {
                if (value != mInheritedConfigGroup)
                {
                    mInheritedConfigGroup = value;
                    OnPropertyChanged("InheritedConfigGroup");
                    OnPropertyChanged("Config", true);
                }
            }
        }
        private readonly DeviceHardwareTypes mDeviceHardwareType;
        public DeviceHardwareTypes DeviceHardwareType
        { 
            get { return mDeviceHardwareType; }
        }

        private readonly string mDeviceHardwareLocalized;
        /// <summary>
        /// Built once in the full constructor from the hardware type and the model description for
        /// the serial number, for example "{hardware} - {model}".
        /// </summary>
        public string DeviceHardwareLocalized { get { return mDeviceHardwareLocalized; } }

        private ZoneDisplay mZone;
        public ZoneDisplay Zone
        {
            get { return mZone; }
            set 
            {
                if (mZone != value)
                {
                    mZone = value;
                    OnPropertyChanged("Zone");
                } 
            }
        }

        private EmployeeCurrentDisplay mEmployeeCurrent;
        public EmployeeCurrentDisplay EmployeeCurrent
        {
            // Write-only. Every assignment recomputes the combined profile, so the value must not
            // be null: GetCombinedProfile dereferences its EmployeeCurrent and that employee's
            // AdminProfile.
            set
            {
                mEmployeeCurrent = value;
                EmployeeCurrentCombinedProfileUpdate();
            }
        }

        private ProfileDisplay mEmployeeCurrentCombinedProfile;
        public ProfileDisplay EmployeeCurrentCombinedProfile
        {
            get { return mEmployeeCurrentCombinedProfile; }
            // The permission flags are recomputed only when a different profile arrives.
            // ViewableToCurrentEmployee is recomputed on every call, so a change to Deactivated is
            // picked up at the next profile update even if the profile is the same.
            private set
            {
                if (mEmployeeCurrentCombinedProfile != value)
                {
                    mEmployeeCurrentCombinedProfile = value;
                    CanUserChangeNotifications = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.NotificationsEdit);
                    CanUserChangeInfo = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.ChangeBoxGroupInfo);
                    CanUserChangeToolInfo = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.ChangeToolInfo);
                    CanUserChangeOptions = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.ChangeBoxGroupOptions);
                    CanUserPerformMaintenance = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.PerformBoxMaintenance);
                    CanUserTransferCustody = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.TransferCustody);
                    // Assigned to the field, so no change notification is raised for
                    // HistoryViewable.
                    mHistoryViewable = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.ViewInfo);
                    CanUserChangePermissions = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.ChangeBoxGroupPermissions);
                }

                ViewableToCurrentEmployee = EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.ViewInfo) && !Deactivated;

            }
        }
        private void EmployeeCurrentCombinedProfileUpdate()
        {
            EmployeeCurrentCombinedProfile = GetCombinedProfile(mEmployeeCurrent);
        }
        /// <summary>
        /// Works in order. A global full-access admin, or an admin for this device's zone, gets the
        /// administrator profile. A zone admin whose zone equals the Zone of any group the device
        /// belongs to also gets it. Anyone else starts from their device-level entry, or NoAccess
        /// if there is none. That profile's permissions are copied into a new box profile with id
        /// -1, and the profile from every group entry for the employee is merged in. A
        /// FullBoxViewer admin then gets ViewInfo set.
        /// </summary>
        public ProfileDisplay GetCombinedProfile(EmployeeCurrentDisplay employeeCurrent)
        {
            EmployeeDisplay employee = employeeCurrent.EmployeeCurrent;

            //check for global/zone admin
            if (employee.AdminProfile.GetPermission(AdminProfileTasks.FullBoxAccess) ||
                employeeCurrent.IsAdminForZone(Zone))
            {
                return DefaultProfile.AdministratorProfile;
            }
            else if (employee.AdminProfile.GetPermission(AdminProfileTasks.ZoneAdmin))
            {
                // A zone admin with no matching group zone is not rejected here; they fall through
                // to the ordinary profile path below.
                if (employee.Zone != null && GroupMemberships.Any(g => (g.Zone == employee.Zone)))
                    return DefaultProfile.AdministratorProfile;
            }

            //not an admin; find first profile
            EmployeeProfileDisplay singleProfile = EmployeeAccess.FirstOrDefault(e => (e.Employee == employee));
            // Device-level entries are matched by Employee reference; only the first match is
            // used.
            ProfileDisplay baseProfile = (singleProfile == null) ? DefaultProfile.NoAccessProfile : singleProfile.Profile;

            //create new profile by copying the permissions
            ProfileDisplay combinedProfile = new ProfileDisplay(-1, ProfileTypes.Box, "", baseProfile.Permissions.Select(p => (new PermissionDisplay(p.Task, p.Permission))).ToList());

            //merge in where not disabled from indivual profiles
            foreach (EmployeeProfileDisplay ep in GroupMemberships.SelectMany(g => g.EmployeeAccess).Where(e => (e.Employee == employee)))
            {
                combinedProfile.MergePermissions(ep.Profile.Permissions);
            }


            //make sure the report admin has viewable
            if (employee.AdminProfile.GetPermission(AdminProfileTasks.FullBoxViewer))
            {
                combinedProfile.PermissionSet(BoxProfileTasks.ViewInfo);
            }


            return combinedProfile;
        }

        private bool mCanUserChangeNotifications; 
        /// <summary>
        /// Like the other CanUser* flags, it has a private setter and is set only from the
        /// EmployeeCurrentCombinedProfile setter.
        /// </summary>
        public bool CanUserChangeNotifications
        {
            get { return mCanUserChangeNotifications; }

            private set
            {
                if(mCanUserChangeNotifications != value)
                {
                    mCanUserChangeNotifications = value;
                    OnPropertyChanged("CanUserChangeNotifications", true);
                }
            }
        }

        private bool mCanUserChangeInfo;
        public bool CanUserChangeInfo
        {
            get { return mCanUserChangeInfo; }

            private set
            {
                if (mCanUserChangeInfo != value)
                {
                    mCanUserChangeInfo = value;
                    OnPropertyChanged("CanUserChangeInfo", true);
                }
            }
        }

        private bool mCanUserChangeToolInfo;
        public bool CanUserChangeToolInfo
        {
            get { return mCanUserChangeToolInfo; }

            private set
            {
                if (mCanUserChangeToolInfo != value)
                {
                    mCanUserChangeToolInfo = value;
                    OnPropertyChanged("CanUserChangeToolInfo", true);
                }
            }
        }

        private bool mCanUserChangeOptions;
        public bool CanUserChangeOptions
        {
            get { return mCanUserChangeOptions; }

            private set
            {
                if (mCanUserChangeOptions != value)
                {
                    mCanUserChangeOptions = value;
                    OnPropertyChanged("CanUserChangeOptions", true);
                }
            }
        }

        private bool mCanUserPerformMaintenance; 
        public bool CanUserPerformMaintenance
        {
            get { return mCanUserPerformMaintenance; }

            private set
            {
                if(mCanUserPerformMaintenance != value)
                {
                    mCanUserPerformMaintenance = value;
                    OnPropertyChanged("CanUserPerformMaintenance", true);
                }
            }
        }

        private bool mCanUserTransferCustody; 
        public bool CanUserTransferCustody
        {
            get { return mCanUserTransferCustody; }

            private set
            {
                if (mCanUserTransferCustody != value)
                {
                    mCanUserTransferCustody = value;
                    OnPropertyChanged("CanUserTransferCustody", true);
                }
            }
        }


        private bool mViewableToCurrentEmployee;
        /// <summary>
        /// Has a public setter, but any later combined-profile update overwrites it with ViewInfo
        /// and not Deactivated.
        /// </summary>
        public bool ViewableToCurrentEmployee
        {
            get { return mViewableToCurrentEmployee; }

            set
            {
                if(value != mViewableToCurrentEmployee)
                {
                    mViewableToCurrentEmployee = value;
                    OnPropertyChanged("ViewableToCurrentEmployee", true);
                }
            }
        }

        private bool mHistoryViewable;
        /// <summary>
        /// Read-only, and set only from the combined profile without a change notification, so
        /// bound views do not hear when it changes.
        /// </summary>
        public bool HistoryViewable
        {
            get { return mHistoryViewable; }
        }

        private bool mCanUserChangePermissions; 
        public bool CanUserChangePermissions
        {
            get { return mCanUserChangePermissions; }

            private set
            {
                if(mCanUserChangePermissions != value)
                {
                    mCanUserChangePermissions = value;
                    OnPropertyChanged("CanUserChangePermissions", true);
                }
            }
        }

        //LocationsAssigned
        private List<LocationDisplay> mLocationsAssigned = new List<LocationDisplay>();
        /// <summary>
        /// The value must not be null. Except uses default equality: locations in the new list but
        /// not the old are told to add this device, and locations in the old list but not the new
        /// are told to remove it.
        /// </summary>
        public List<LocationDisplay> LocationsAssigned
        {
            get { return mLocationsAssigned; }
            set 
            {
                //determine which locations are getting device added
                foreach (LocationDisplay l in value.Except(mLocationsAssigned))
                {
                    l.ChangeDeviceAssociation(this, true);
                }

                //determine which locations are getting device removed
                foreach (LocationDisplay l in mLocationsAssigned.Except(value))
                {
                    l.ChangeDeviceAssociation(this, false);
                }

                //set the current location flag is assigned
                if (IsAssignedToSelectedLocation == mLocationsAssigned.Any(loc => (loc == SelectedLocation)))
                {
                    IsAssignedToSelectedLocation = value.Any(loc => (loc == SelectedLocation));
                    IsAssignedToSelectedLocationFreeze = IsAssignedToSelectedLocation;
                }

                // Assigned last because every check above needs the old list.
                mLocationsAssigned = value;
            }
        }
        //EmployeeAccess
        private List<EmployeeProfileDisplay> mEmployeeAccess = new List<EmployeeProfileDisplay>();
        /// <summary>
        /// The value must not be null. An entry counts as added when it is not equal to any old
        /// entry. It counts as removed only when its Employee appears nowhere in the new list, and
        /// removed employees are given NoAccess.
        /// </summary>
        public List<EmployeeProfileDisplay> EmployeeAccess
        {
            get { return mEmployeeAccess; }
            set 
            {
                //determine which employees are getting device added
                foreach (EmployeeProfileDisplay e in value.Except(mEmployeeAccess))
                {
                    e.Employee.ChangeDeviceAssociation(this, e.Profile);
                }

                //determine which employees are getting device removed
                foreach (EmployeeProfileDisplay e in mEmployeeAccess.Where(ea=>!value.Any(n=>(n.Employee== ea.Employee))))
                {
                    e.Employee.ChangeDeviceAssociation(this, DefaultProfile.NoAccessProfile);
                }

                //set the current employee profile display
                if (SelectedEmployeeProfile != null)
                {
                    EmployeeProfileDisplay selectedProfileOnDevice = mEmployeeAccess.FirstOrDefault(ea => (ea.Employee == SelectedEmployee));
                    // The displayed profile is replaced only when it still matches the old stored
                    // one, with NoAccess standing in for "no entry". A profile the user changed
                    // but has not saved is kept.
                    if ((selectedProfileOnDevice == null && SelectedEmployeeProfile == DefaultProfile.NoAccessProfile) ||
                        (selectedProfileOnDevice != null && SelectedEmployeeProfile.Equals(selectedProfileOnDevice.Profile)))
                    {
                        //is a noaccess or are the profiles equal
                        EmployeeProfileDisplay valueProfile = value.FirstOrDefault(ea => (ea.Employee == SelectedEmployee));
                        if (valueProfile == null)
                            SelectedEmployeeProfile = DefaultProfile.NoAccessProfile;
                        else
                            SelectedEmployeeProfile = valueProfile.Profile;
                        
                        EmployeeProfileFreeze = SelectedEmployeeProfile;
                    }
                }
                mEmployeeAccess = value;
            }
        }
        //GroupMemberships
        private List<GroupDisplay> mGroupMemberships = new List<GroupDisplay>();
        /// <summary>
        /// Follows the same added/removed and flag-agreement pattern as LocationsAssigned.
        /// </summary>
        public List<GroupDisplay> GroupMemberships
        {
            get { return mGroupMemberships; }
            set 
            {
                //determine which groups are getting device added
                foreach (GroupDisplay g in value.Except(mGroupMemberships))
                {
                    g.ChangeDeviceAssociation(this, true);
                }

                //determine which groups are getting device removed
                foreach (GroupDisplay g in mGroupMemberships.Except(value))
                {
                    g.ChangeDeviceAssociation(this, false);
                }

                //set the current group is member flag
                if (IsMemberOfSelectedGroup == mGroupMemberships.Any(grp => (grp == SelectedGroup)))
                {
                    IsMemberOfSelectedGroup = value.Any(grp => (grp == SelectedGroup));
                    IsGroupMemberFreeze = IsMemberOfSelectedGroup;
                }

                mGroupMemberships = value; 
                // The applied summaries read GroupMemberships, so they are rebuilt only after the
                // field is replaced. The combined profile is not recomputed here;
                // UpdateRelationshipsFrom does that after all three lists are set.
                UpdateAppliedEmployeeProfiles();
                UpdateAppliedLocationsSelections();
            }
        }

        private GroupDisplay mSelectedGroup;
        public GroupDisplay SelectedGroup
        {
            get { return mSelectedGroup; }
            // Membership is checked against the incoming value before it is stored, and the freeze
            // copy takes the same value as its baseline. No notification is raised for
            // SelectedGroup itself.
            set
            {
                IsMemberOfSelectedGroup = mGroupMemberships.Any(g => (g == value));
                IsGroupMemberFreeze = IsMemberOfSelectedGroup;
                mSelectedGroup = value;
            }
        }

        private bool mIsMemberOfSelectedGroup; 
        /// <summary>
        /// Has a public setter. The list-driven code treats "flag equals old list membership" as
        /// meaning nothing is pending, and only then overwrites the flag.
        /// </summary>
        public bool IsMemberOfSelectedGroup
        {
            get { return mIsMemberOfSelectedGroup; }
            set 
            {
                if (value != mIsMemberOfSelectedGroup)
                {
                    mIsMemberOfSelectedGroup = value;
                    OnPropertyChanged("IsMemberOfSelectedGroup", true); 
                }
            }
        }

        private bool mIsGroupMemberFreeze;
        /// <summary>
        /// Holds the membership value last taken from the association list. It changes only where
        /// IsMemberOfSelectedGroup is set from the list.
        /// </summary>
        public bool IsGroupMemberFreeze
        {
            get { return mIsGroupMemberFreeze; }

            private set
            {
                if(value != mIsGroupMemberFreeze)
                { 
                    mIsGroupMemberFreeze = value;
                    OnPropertyChanged("IsGroupMemberFreeze", true);
                }
            }
        }
        
        private LocationDisplay mSelectedLocation;
        public LocationDisplay SelectedLocation
        {
            get { return mSelectedLocation; }
            // As with SelectedGroup, except that mSelectedLocation must be stored before
            // UpdateAppliedLocationsSelections runs, because that method reads SelectedLocation.
            set 
            {
                IsAssignedToSelectedLocation = mLocationsAssigned.Any(loc=>(loc == value));
                IsAssignedToSelectedLocationFreeze = IsAssignedToSelectedLocation;
                mSelectedLocation = value;
                UpdateAppliedLocationsSelections();
            }
        }
        private bool mIsAssignedToSelectedLocation;
        public bool IsAssignedToSelectedLocation
        {
            get { return mIsAssignedToSelectedLocation; }
            set
            {
                if (mIsAssignedToSelectedLocation != value)
                {
                    mIsAssignedToSelectedLocation = value;
                    OnPropertyChanged("IsAssignedToSelectedLocation", true);
                }
            }
        }

        private bool mIsAssignedToSelectedLocationFreeze;
        public bool IsAssignedToSelectedLocationFreeze
        {
            get { return mIsAssignedToSelectedLocationFreeze; }

            private set
            {
                if (mIsAssignedToSelectedLocationFreeze != value)
                {
                    mIsAssignedToSelectedLocationFreeze = value;
                    OnPropertyChanged("IsAssignedToSelectedLocationFreeze", true);
                }
            }
        }

        private string mAppliedLocationSelections; 
        /// <summary>
        /// Newline-separated names of this device's groups that have the selected location
        /// assigned; empty when there are none.
        /// </summary>
        public string AppliedLocationSelections
        {
            get { return mAppliedLocationSelections; }
            set 
            {
                mAppliedLocationSelections = value;
                OnPropertyChanged("AppliedLocationSelections", true);
            }
        }

        private EmployeeDisplay mSelectedEmployee;
        public EmployeeDisplay SelectedEmployee
        {
            get { return mSelectedEmployee; }
            // Takes the employee's device-level profile, or NoAccess if they have no entry, and
            // makes it the freeze baseline. The employee is stored before the summary is rebuilt
            // because UpdateAppliedEmployeeProfiles reads SelectedEmployee.
            set 
            {
               
                EmployeeProfileDisplay ep = mEmployeeAccess.FirstOrDefault(ea => (ea.Employee == value));
                if (ep == null)
                    SelectedEmployeeProfile = DefaultProfile.NoAccessProfile;
                else
                    SelectedEmployeeProfile = ep.Profile;
                
                EmployeeProfileFreeze = SelectedEmployeeProfile;
                mSelectedEmployee = value;
                UpdateAppliedEmployeeProfiles();
            }
        }

        private ProfileDisplay mSelectedEmployeeProfile; 
        public ProfileDisplay SelectedEmployeeProfile
        {
            get { return mSelectedEmployeeProfile; }
            set 
            {
                if (value != mSelectedEmployeeProfile)
                {
                    mSelectedEmployeeProfile = value;
                    OnPropertyChanged("SelectedEmployeeProfile", true);
                }
            }
        }

        private ProfileDisplay mEmployeeProfileFreeze;
        /// <summary>
        /// The profile last taken from the access list for the selected employee, kept next to the
        /// editable SelectedEmployeeProfile.
        /// </summary>
        public ProfileDisplay EmployeeProfileFreeze
        {
            get { return mEmployeeProfileFreeze; }
            set 
            {
                if (value != mEmployeeProfileFreeze)
                {
                    mEmployeeProfileFreeze = value;
                    OnPropertyChanged("EmployeeProfileFreeze", true);
                }
            }
        }
        
        private string mAppliedEmployeeProfiles;
        /// <summary>
        /// Newline-separated "profile (source)" lines built by UpdateAppliedEmployeeProfiles.
        /// </summary>
        public string AppliedEmployeeProfiles
        {
            get { return mAppliedEmployeeProfiles; }
            set 
            {
                mAppliedEmployeeProfiles = value; 
                OnPropertyChanged("AppliedEmployeeProfiles", true);
            }
        }
    
        public ObservableCollection<ProfilePermission> ProfilesEnabled { get; set; }
        
        #region Associations
        /// <summary>
        /// The incoming side of a group link: it edits the list directly and makes no
        /// ChangeDeviceAssociation call. A duplicate add and removing an absent group both do
        /// nothing. For the selected group the flags are overwritten even if a toggle is pending.
        /// The summaries and the combined profile are rebuilt because zone-admin checks and merged
        /// profiles depend on group membership, so EmployeeCurrent must already be set.
        /// </summary>
        public void ChangeGroupAssociation(GroupDisplay group, bool isMember)
        {
            if (isMember)
            {
                if (!mGroupMemberships.Any(g => (g == group)))
                {
                    mGroupMemberships.Add(group);
                }
            }
            else
            {
                mGroupMemberships.Remove(group);
            }
            if (group == mSelectedGroup)
            {
                IsMemberOfSelectedGroup = isMember;
                IsGroupMemberFreeze = IsMemberOfSelectedGroup;
            }
            UpdateAppliedEmployeeProfiles();
            UpdateAppliedLocationsSelections();
            EmployeeCurrentCombinedProfileUpdate();
        }

        /// <summary>
        /// The incoming side of a location link, with the same duplicate and absent rules. Unlike
        /// ChangeGroupAssociation, it rebuilds no summary strings.
        /// </summary>
        public void ChangeLocationAssociation(LocationDisplay location, bool isAssigned)
        {
            if (isAssigned)
            {
                if (!mLocationsAssigned.Any(loc => (loc == location)))
                {
                    mLocationsAssigned.Add(location);
                }
            }
            else
            {
                mLocationsAssigned.Remove(location);
            }
            if (SelectedLocation != null && location == SelectedLocation)
            {
                IsAssignedToSelectedLocation = isAssigned;
                IsAssignedToSelectedLocationFreeze = IsAssignedToSelectedLocation;
            }
        }

        /// <summary>
        /// Passing NoAccess means "remove the entry", so no NoAccess entries are stored. The old
        /// profile id is captured first. The selected employee's displayed profile follows the
        /// change only if it still showed that id. Example: stored id 5, displayed id 5, new
        /// profile 7 gives displayed and freeze 7; a pending pick of 9 is kept.
        /// </summary>
        public void ChangeEmployeeAssociation(EmployeeDisplay employee, ProfileDisplay profile)
        {
            bool profileSetNoAccess = (profile == DefaultProfile.NoAccessProfile);
            EmployeeProfileDisplay employeeAccess = mEmployeeAccess.FirstOrDefault(access => (access.Employee == employee));
            int originalProfileId;
            if (employeeAccess == null)
            {
                originalProfileId = DefaultProfile.NoAccessProfile.Id;
                if (!profileSetNoAccess)
                {
                    mEmployeeAccess.Add(new EmployeeProfileDisplay(employee, profile));
                }
            }
            else
            {
                originalProfileId = employeeAccess.Profile.Id;
                if (profileSetNoAccess)
                {
                    mEmployeeAccess.Remove(employeeAccess);
                }
                else
                {
                    // The existing entry object is changed in place, so the list itself keeps its
                    // order and its members.
                    employeeAccess.Profile = profile;
                }
            }
            if (employee == mSelectedEmployee && SelectedEmployeeProfile.Id == originalProfileId)
            {
                SelectedEmployeeProfile = profile;
                EmployeeProfileFreeze = SelectedEmployeeProfile;
            }
            // mEmployeeCurrent must be set; the current user's own permissions are recomputed when
            // their access changes.
            if (employee == mEmployeeCurrent.EmployeeCurrent)
            {
                EmployeeCurrentCombinedProfileUpdate();
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Leaves the config, current employee and associations unset, so Config is null unless a
        /// group is inherited. Methods that recompute permissions, copy the config or read
        /// mEmployeeCurrent need those values first.
        /// </summary>
        public DeviceDisplay(string name)
        {
            mName = name;
            mSerialNumber = string.Empty;
        }
        public DeviceDisplay(string serialNumber,
                bool deactivated,
                string name,
                string deviceId,
                DateTime? deviceInspectionDueDate,
                string notes,
                bool online,
                EmployeeDisplay responsibleEmployee,
                DeviceHardwareTypes deviceHardware,
                string softwareVersion,
                DeviceConfigDisplay config,
                EmployeeCurrentDisplay employeeCurrent,
                GroupDisplay inheritedConfigGroup,
                ZoneDisplay zone)
        {
            mSerialNumber = serialNumber;
            mDeactivated = deactivated;
            mName = name;
            mDeviceId = deviceId;
            mDeviceInspectionDueDate = deviceInspectionDueDate;
            mNotes = notes;
            mConfig = config;
            mOnline = online;
            mResponsibleEmployee = responsibleEmployee;
            mDeviceHardwareType = deviceHardware;
            // Computed once; the hardware type and serial number are readonly, so it never needs
            // refreshing.
            mDeviceHardwareLocalized = string.Format("{0} - {1}",DeviceHardware.ConvertToLocalizedString(mDeviceHardwareType), SerialNumberValidator.GetModelDescription(serialNumber));
            mSoftwareVersion = softwareVersion;
            mZone = zone;
            // Assigned through the property so the permission flags are computed during
            // construction. GetCombinedProfile reads Zone, so mZone is set before it.
            EmployeeCurrent = employeeCurrent;
            // Set after the permission computation and without a notification. GetCombinedProfile
            // does not read it.
            mInheritedConfigGroup = inheritedConfigGroup;

            // Any change reported by the device's own config marks this device as changed. No such
            // hook is made for an inherited group's config.
            if (mConfig != null)
                mConfig.Changed += (s, e) => { IsChanged = true; };
        }
        /// <summary>
        /// Builds from the service data contract. Online always starts false, and the configuration
        /// is wrapped in a new DeviceConfigDisplay that uses the given file server.
        /// </summary>
        public DeviceDisplay(WCF.WcfDevice wcfData,
            EmployeeDisplay responsibleEmployee,
            LocalFileServerDisplay lfs,
            EmployeeCurrentDisplay employeeCurrent,
            GroupDisplay inheritedConfigGroup,
            ZoneDisplay zone)
            : this(wcfData.SerialNumber,
                wcfData.Deactivated,
                wcfData.BoxName,
                wcfData.BoxId, 
                wcfData.InspectionDate,
                wcfData.Notes,
                false,
                responsibleEmployee,
                wcfData.DeviceHardware,
                wcfData.SoftwareVersion,
                new DeviceConfigDisplay(wcfData.BoxConfiguration, lfs),
                employeeCurrent,
                inheritedConfigGroup,
                zone)
        { }

        #endregion
        #region Applied items
        /// <summary>
        /// Returns empty text for a deactivated device. Otherwise the admin line, if any, comes
        /// first, then one "profile (group)" line for each group with an entry for the selected
        /// employee. Example: groups A and B give "Operator (A)\nViewer (B)". The zone match here
        /// compares Ids of the employee's zone and the device's zone.
        /// </summary>
        public void UpdateAppliedEmployeeProfiles()
        {
            StringBuilder employeeProfileString = new StringBuilder();
            if (!Deactivated)
            {
                //check for an admin
                if (SelectedEmployee != null && SelectedEmployee.AdminProfile != null)
                {
                    if (SelectedEmployee.AdminProfile.GetPermission(AdminProfileTasks.FullBoxAccess))
                    {
                        //global admin
                        employeeProfileString.Append(string.Format("{0} ({1})", ProfileConsts.Administrator, SelectedEmployee.AdminProfile.Name));
                    }
                    else if (SelectedEmployee.Zone != null && Zone != null && SelectedEmployee.Zone.Id == Zone.Id &&
                        SelectedEmployee.AdminProfile.GetPermission(AdminProfileTasks.ZoneAdmin))
                    {
                        //zone admin for the equipment zone
                        employeeProfileString.Append(string.Format("{0} ({1})", ProfileConsts.Administrator, SelectedEmployee.AdminProfile.Name));
                    }
                }

                //add profile for each group
                foreach (GroupDisplay g in GroupMemberships)
                {
                    // With no selected employee, this matches group entries whose Employee is
                    // null.
                    EmployeeProfileDisplay singleProfile = g.EmployeeAccess.FirstOrDefault(e => (e.Employee == SelectedEmployee));
                    if (singleProfile != null)
                    {
                        // Newlines go only between items, so the result never starts or ends with
                        // one.
                        if (employeeProfileString.Length > 0)
                            employeeProfileString.Append("\n");

                        employeeProfileString.Append(string.Format("{0} ({1})", singleProfile.Profile.Name, g.Name));
                    }
                }
            }
            AppliedEmployeeProfiles = employeeProfileString.ToString();
        }
        /// <summary>
        /// Lists, in GroupMemberships order, each group whose LocationsAssigned contains the
        /// selected location.
        /// </summary>
        public void UpdateAppliedLocationsSelections()
        {
            StringBuilder locationsSelectionString = new StringBuilder();
            foreach (GroupDisplay g in GroupMemberships)
            {
                if (g.LocationsAssigned.FirstOrDefault(loc => (loc == SelectedLocation)) != null)
                {
                    if (locationsSelectionString.Length > 0)
                        locationsSelectionString.Append("\n");

                    locationsSelectionString.Append(string.Format("{0}",g.Name));
                    
                }
            }
            AppliedLocationSelections = locationsSelectionString.ToString();
        }
        #endregion

        /// <summary>
        /// When adding a new item, the lists go through the setters, so groups, locations and
        /// employees are told and the flags and summaries are set. Otherwise the given list
        /// instances are stored directly, with no callbacks and no recomputation. In both cases the
        /// caller's lists are kept by reference, not copied.
        /// </summary>
        public void InitializeAssociations(List<GroupDisplay> groups, List<LocationDisplay> locations, List<EmployeeProfileDisplay> employeeAccessList, bool addingNewItemToList)
        {
            //initialize item associations
            if (addingNewItemToList)
            {
                GroupMemberships = groups;
                LocationsAssigned = locations;
                EmployeeAccess = employeeAccessList;
            }
            else
            {
                mGroupMemberships = groups;
                mLocationsAssigned = locations;
                mEmployeeAccess = employeeAccessList;
            }
        }

        /// <summary>
        /// Built through the full constructor, so the copy computes its own permission flags, and
        /// its config is a separate edit copy, which requires mConfig to be set. The association
        /// lists are not passed, so the copy's lists start empty.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new DeviceDisplay(
                mSerialNumber,
                mDeactivated,
                mName,
                mDeviceId,
                mDeviceInspectionDueDate,
                mNotes,
                mOnline,
                mResponsibleEmployee,
                mDeviceHardwareType,
                mSoftwareVersion,
                (DeviceConfigDisplay)mConfig.GetEditCopy(),
                mEmployeeCurrent,
                mInheritedConfigGroup,
                mZone
                );
        }

        /// <summary>
        /// Copies the editable fields straight into the backing fields, so no notifications are
        /// raised. Serial number and hardware stay as they are because they are readonly, and
        /// Online is not copied. The config is updated in place, so the Changed subscription made
        /// in the constructor stays attached.
        /// </summary>
        protected override void ShallowCopyFrom(object copy)
        {
            DeviceDisplay device = (DeviceDisplay)copy;
            mName = device.Name;
            mDeactivated = device.mDeactivated;
            mDeviceId = device.DeviceId;
            mDeviceInspectionDueDate = device.DeviceInspectionDueDate;
            mNotes = device.Notes;
            mResponsibleEmployee = device.ResponsibleEmployee;
            mSoftwareVersion = device.SoftwareVersion;
            mInheritedConfigGroup = device.InheritedConfigGroup;
            mZone = device.mZone;
            mConfig.Update(device.mConfig);
        }

        /// <summary>
        /// A three-way merge: an edit-copy field is replaced only if it still equals this
        /// instance's value, meaning it was not edited. Example: this "A", copy "A", update "B"
        /// gives copy "B"; copy "C" stays "C". Online and the config are not merged here.
        /// </summary>
        private void PostUpdatesToEditCopy(DeviceDisplay update)
        {
            DeviceDisplay editCopy = (DeviceDisplay)EditCopy;
            if (editCopy != null)
            {
                if (editCopy.mName == mName)
                    editCopy.mName = update.mName;
                if (editCopy.mDeactivated == mDeactivated)
                    editCopy.mDeactivated = update.mDeactivated;
                if (editCopy.mDeviceId == mDeviceId)
                    editCopy.mDeviceId = update.mDeviceId;
                if (editCopy.mDeviceInspectionDueDate == mDeviceInspectionDueDate)
                    editCopy.mDeviceInspectionDueDate = update.mDeviceInspectionDueDate;
                if (editCopy.mNotes == mNotes)
                    editCopy.mNotes = update.mNotes;
                if (editCopy.mResponsibleEmployee == mResponsibleEmployee)
                    editCopy.mResponsibleEmployee = update.mResponsibleEmployee;
                
                //read only "ui" displays don't pay attention to if it was changed...
                editCopy.mSoftwareVersion = update.mSoftwareVersion;

                if (editCopy.mInheritedConfigGroup == mInheritedConfigGroup)
                    editCopy.mInheritedConfigGroup = update.mInheritedConfigGroup;
                if (editCopy.mZone == mZone)
                    editCopy.mZone = update.mZone;
                editCopy.Refresh();
            }
        }
        
        private void UpdateRelationshipsFrom(DeviceDisplay update)
        {
            // Adopts the update's list instances through the setters, which notify the counterpart
            // objects, then recomputes permissions against the new memberships.
            LocationsAssigned = update.LocationsAssigned;
            GroupMemberships = update.GroupMemberships;
            EmployeeAccess = update.EmployeeAccess;
            EmployeeCurrentCombinedProfileUpdate();
        }

        //This method is looking for changes to this Device object from a completely separate instance of
        //the same device.  It assumes no views have any editable data.
        public void Update(DeviceDisplay update) // update comes from database fetch or a separate view
        {
            PostUpdatesToEditCopy(update); //have to update edit copy first or we would overwrite a good pristine with a bad edited
            // Runs after the edit-copy merge, which compares against the old values this call
            // replaces.
            ShallowCopyFrom(update);
            // Relationships come after the fields so that the permission recomputation reads the
            // Zone just copied in.
            UpdateRelationshipsFrom(update);
            Refresh();
        }

        
        public override void DoneWithEdits()
        {
            //specialized since device config is not a standard EditableCopy type
            Config.DoneWithEdits();
            base.DoneWithEdits();
        }

        /// <summary>
        /// Takes the config through Config, so an inheriting device sends its group's
        /// configuration. Missing references become null ids, and group, location and employee
        /// links are not included.
        /// </summary>
        public WCF.WcfDevice ToWcfNoRelationships()
        {
            WCF.BoxConfigurationData wcfConfig = Config.ToWcf();
            return new WCF.WcfDevice(wcfConfig,
                                SerialNumber,
                                Name,
                                DeviceId,
                                SoftwareVersion,
                                ResponsibleEmployee != null ? ResponsibleEmployee.Id : (int?)null,
                                DeviceInspectionDueDate,
                                Notes,
                                DeviceHardwareType,
                                InheritedConfigGroup != null ? InheritedConfigGroup.Id : (int?)null,
                                mZone != null ? mZone.Id : (int?)null,
                                mDeactivated);
        }
        
        #region Group Inheritance
        /// <summary>
        /// Sets this instance through the property, which notifies only on change. The edit copy's
        /// field is set directly and both of its notifications are always raised.
        /// </summary>
        public void SetGroupInheritance(GroupDisplay group)
        {
            InheritedConfigGroup = group;
            DeviceDisplay ec = (DeviceDisplay)EditCopy;
            if (ec != null)
            {
                ec.mInheritedConfigGroup = group;
                ec.OnPropertyChanged("InheritedConfigGroup", true);
                ec.OnPropertyChanged("Config", true);
            }
        }
        #endregion

        /// <summary>
        /// Clears the zone on both instances with unconditional notifications. Permissions that
        /// depend on Zone are not recomputed here.
        /// </summary>
        public void ClearZone()
        {
            mZone = null;
        
            if (EditCopy != null)
            {
                DeviceDisplay ec = (DeviceDisplay)EditCopy;
                ec.mZone = null;
                ec.OnPropertyChanged("Zone", true);
            }
            OnPropertyChanged("Zone", true);
        }

        #region IDataErrorInfo

        public string Error
        {
            // Only per-property messages are used; the object-level error is always empty.
            get { return String.Empty; }
        }
        
        /// <summary>
        /// Returns a resource message for a blank or whitespace DeviceId or Name and null, meaning
        /// valid, for every other property. It reads this instance's own fields.
        /// </summary>
        public string this[string propertyName]
        {
            get 
            {

                string ret = null;
                switch (propertyName)
                {
                    case "DeviceId":
                        if (String.IsNullOrWhiteSpace(mDeviceId))
                            ret = Common.Resources.GUIStrings.InvalidBoxID;
                        break;
                    case "Name":
                        if (String.IsNullOrWhiteSpace(mName))
                            ret = Common.Resources.GUIStrings.InvalidBoxName;
                        break;
                        
                }

                return ret;
            }
        }

        #endregion
    }
}
