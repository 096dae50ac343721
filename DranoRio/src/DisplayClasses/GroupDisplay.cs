/*
 * Holds a group's editable display state: its scalar settings and device configuration, the
 * devices, locations and employee profiles linked to it, the current employee's permissions on it,
 * and flags for a selected device, location or employee. The relationship setters notify each
 * added, kept or dropped device, location or employee. The Change…Association methods adjust this
 * group's own lists in place. Permission flags are recomputed through GroupProfileGet whenever the
 * current employee is set, that employee's profile here changes, or Update runs. Update merges
 * server data in a fixed order: untouched fields of the edit copy first, then this object's
 * scalars, then relationships and permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtcDataContracts;
using System.ComponentModel;
using AlriTra.Common;

namespace DranoRio.DisplayClasses
{
    #region GroupDisplay
    /// <summary>
    /// Relies on EditableCopy for EditCopy, IsChanged, Refresh and OnPropertyChanged;
    /// IDataErrorInfo supplies Name validation through the indexer at the end of the class.
    /// </summary>
    public class GroupDisplay : EditableCopy, IDataErrorInfo
    {
        #region Backing Fields
        /// <summary>
        /// Fixed at construction, -2 for groups built from a name only, and the sole key used by
        /// Equals and GetHashCode.
        /// </summary>
        private readonly int mId;
        private bool mDeactivated;
        private string mName;
        private bool mConfigEnabled;
        private DeviceConfigDisplay mConfig;
        private ZoneDisplay mZone;
        private bool mCanUserChangeNotifications;
        private bool mCanUserChangeInfo;
        private bool mCanUserChangeOptions;
        private bool mCanUserChangePermissions;
        private EmployeeCurrentDisplay mEmployeeCurrent;
        /// <summary>
        /// True only when history is viewable and the group is not deactivated, as computed in
        /// EmployeeCurrentPermissionUpdate.
        /// </summary>
        private bool mViewableToCurrentEmployee;
        /// <summary>
        /// Written directly without a change notification; HistoryViewable exposes it read-only.
        /// </summary>
        private bool mHistoryViewable;
        private DeviceDisplay mSelectedDevice;
        private LocationDisplay mSelectedLocation;
        private EmployeeDisplay mSelectedEmployee;
        private bool mIsSelectedDeviceMember;
        /// <summary>
        /// Each Freeze field holds the value its live flag had when the selection was made or last
        /// synchronized from a list; the live flags have public setters and can differ from it.
        /// </summary>
        private bool mDeviceIsMemberFreeze;
        private bool mIsAssignedToSelectedLocation;
        private bool mIsAssignedToSelectedLocationFreeze;
        private ProfileDisplay mSelectedEmployeeProfile;
        private ProfileDisplay mEmployeeProfileFreeze;
        #endregion

        #region Properties
        #region Continuously Observed Fields
        #region Name
        public int Id
        {
            get { return mId; }
        }

        //! CAPTION #GROUP_DEACTIVATED
        public bool Deactivated
        {
            get { return mDeactivated; }
            set
            {
                // Changing this does not recompute ViewableToCurrentEmployee; that happens only in
                // EmployeeCurrentPermissionUpdate.
                if (value != mDeactivated)
                {
                    mDeactivated = value;
                    OnPropertyChanged("Deactivated");
                }
            }
        }

        //! CAPTION #GROUP_NAME
        public string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    mName = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion

        #region ConfigEnabled
        public bool ConfigEnabled
        {
            get { return mConfigEnabled; }

            set
            {
                if (mConfigEnabled != value)
                {
                    mConfigEnabled = value;
                    OnPropertyChanged("ConfigEnabled");
                }
            }
        }
        #endregion

        #region Config
        public DeviceConfigDisplay Config
        {
            get { return mConfig; }
        }
        #endregion

        #region Zone
        public ZoneDisplay Zone
        {
            get { return mZone; }
            // Unlike the other setters, this one notifies even when the same zone is assigned
            // again. Zone feeds the admin check in GroupProfileGet, but setting it does not
            // recompute permissions.
            set
            {
                mZone = value;
                OnPropertyChanged("Zone");
            }
        }
        #endregion

        /// <summary>
        /// Resolves an employee's profile on this group in three steps: no employee gives
        /// NoAccessProfile; full box access or admin rights for Zone give AdministratorProfile
        /// without consulting the access list; otherwise the first EmployeeAccess entry for that
        /// employee supplies the profile, or NoAccessProfile if there is none.
        /// </summary>
        public ProfileDisplay GroupProfileGet(EmployeeCurrentDisplay employeeCurrent)
        {
            EmployeeDisplay employee = employeeCurrent.EmployeeCurrent;

            if (employee == null)
            {
                return DefaultProfile.NoAccessProfile;
            }

            if (employee.AdminProfile.GetPermission(AdminProfileTasks.FullBoxAccess) ||
                employeeCurrent.IsAdminForZone(Zone))
            {
                return DefaultProfile.AdministratorProfile;
            }
            else
            {
                EmployeeProfileDisplay employeeAccess = EmployeeAccess.FirstOrDefault(ep => ep.Employee == employee);

                if (employeeAccess == null)
                {
                    return DefaultProfile.NoAccessProfile;
                }
                else
                {
                    return employeeAccess.Profile;
                }
            }
        }

        /// <summary>
        /// Recomputes every permission-derived property for the current employee. The four
        /// CanUserChange setters and ViewableToCurrentEmployee notify only on change;
        /// mHistoryViewable must be written before ViewableToCurrentEmployee because that value
        /// reads it.
        /// </summary>
        private void EmployeeCurrentPermissionUpdate()
        {
            ProfileDisplay profile = GroupProfileGet(mEmployeeCurrent);

            CanUserChangeNotifications = profile.GetPermission(BoxProfileTasks.NotificationsEdit);
            CanUserChangeInfo = profile.GetPermission(BoxProfileTasks.ChangeBoxGroupInfo);
            CanUserChangeOptions = profile.GetPermission(BoxProfileTasks.ChangeBoxGroupOptions);
            CanUserChangePermissions = profile.GetPermission(BoxProfileTasks.ChangeBoxGroupPermissions);
            // History is also visible to anyone holding the full box viewer admin right, even
            // without a group permission.
            mHistoryViewable = profile.GetPermission(BoxProfileTasks.ViewInfo) || mEmployeeCurrent.EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.FullBoxViewer);
            // Example: ViewInfo granted on a deactivated group gives HistoryViewable true but
            // ViewableToCurrentEmployee false.
            ViewableToCurrentEmployee = mHistoryViewable && !Deactivated;
        }

        public bool CanUserChangeNotifications
        {
            get { return mCanUserChangeNotifications; }
            private set
            {
                if (mCanUserChangeNotifications != value)
                {
                    mCanUserChangeNotifications = value;
                    OnPropertyChanged("CanUserChangeNotifications", true);
                }
            }
        }

        //! CAPTION #CAN_USER_CHANGE_INFO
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

        //! CAPTION #CAN_USER_CHANGE_OPTIONS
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

        public bool CanUserChangePermissions
        {
            get { return mCanUserChangePermissions; }
            private set
            {
                if (mCanUserChangePermissions != value)
                {
                    mCanUserChangePermissions = value;
                    OnPropertyChanged("CanUserChangePermissions", true);
                }
            }
        }

        public EmployeeCurrentDisplay EmployeeCurrent
        {
            // Write-only; assigning it immediately recomputes every permission flag from the zone
            // and access list as they stand at that moment.
            set
            {
                mEmployeeCurrent = value;
                EmployeeCurrentPermissionUpdate();
            }
        }

        public bool ViewableToCurrentEmployee
        {
            get { return mViewableToCurrentEmployee; }
            set
            {
                if (value != mViewableToCurrentEmployee)
                {
                    mViewableToCurrentEmployee = value;
                    OnPropertyChanged("ViewableToCurrentEmployee", true);
                }
            }
        }

        public bool HistoryViewable
        {
            get { return mHistoryViewable; }
        }
        #endregion

        #region Relationship Fields
        private List<LocationDisplay> mLocationsAssigned = new List<LocationDisplay>();
        public List<LocationDisplay> LocationsAssigned
        {
            get { return mLocationsAssigned; }
            // Every location in the new list is told it belongs to this group, including ones
            // already present, and each location found only in the old list is told it no longer
            // does.
            set
            {
                foreach (LocationDisplay location in value)
                {
                    location.ChangeGroupAssociation(this, true);
                }

                foreach (LocationDisplay locationDelta in mLocationsAssigned.Except(value))
                {
                    locationDelta.ChangeGroupAssociation(this, false);
                }

                // The selection flags are resynced only when the live flag still agrees with the
                // old list, and this must read mLocationsAssigned before it is replaced below.
                // Example: old [A], new [], SelectedLocation A and flag true, so the flag and its
                // Freeze value both become false; had the flag already been false, nothing
                // changes.
                if (IsAssignedToSelectedLocation == mLocationsAssigned.Any(loc => loc == SelectedLocation))
                {
                    IsAssignedToSelectedLocation = value.Any(loc => loc == SelectedLocation);
                    IsAssignedToSelectedLocationFreeze = IsAssignedToSelectedLocation;
                }

                mLocationsAssigned = value;
            }
        }

        private List<EmployeeProfileDisplay> mEmployeeAccess = new List<EmployeeProfileDisplay>();
        public List<EmployeeProfileDisplay> EmployeeAccess
        {
            get { return mEmployeeAccess; }
            set
            {
                foreach (EmployeeProfileDisplay pair in value)
                {
                    pair.Employee.ChangeGroupAssociation(this, pair.Profile);
                }

                // Entries are matched by Employee alone, so an employee whose profile merely
                // changed is not reset to NoAccessProfile here; the loop above already passed the
                // new profile.
                foreach (EmployeeProfileDisplay employeeAccessDelta in mEmployeeAccess.Where(ea => !value.Any(n => n.Employee == ea.Employee)))
                {
                    employeeAccessDelta.Employee.ChangeGroupAssociation(this, DefaultProfile.NoAccessProfile);
                }

                // Mirrors the location logic: the selected profile follows the new list only if it
                // still equals what the old list implied, NoAccessProfile when the selected
                // employee had no entry. Permission flags are not recomputed here;
                // UpdateRelationshipsFrom does that afterwards.
                if (SelectedEmployeeProfile != null)
                {
                    EmployeeProfileDisplay oldEmployeeProfile = mEmployeeAccess.FirstOrDefault(ea => ea.Employee == SelectedEmployee);

                    if ((oldEmployeeProfile == null && SelectedEmployeeProfile == DefaultProfile.NoAccessProfile) ||
                        (oldEmployeeProfile != null && SelectedEmployeeProfile.Equals(oldEmployeeProfile.Profile)))
                    {
                        EmployeeProfileDisplay newEmployeeProfile = value.FirstOrDefault(ea => ea.Employee == SelectedEmployee);

                        if (newEmployeeProfile == null)
                        {
                            SelectedEmployeeProfile = DefaultProfile.NoAccessProfile;
                        }
                        else
                        {
                            SelectedEmployeeProfile = newEmployeeProfile.Profile;
                        }

                        EmployeeProfileFreeze = SelectedEmployeeProfile;
                    }
                }

                mEmployeeAccess = value;
            }
        }

        private List<DeviceDisplay> mDevicesAssigned = new List<DeviceDisplay>();
        public List<DeviceDisplay> DevicesAssigned
        {
            get
            {
                return mDevicesAssigned;
            }
            // Same pattern as LocationsAssigned: notify every device in the new list, then the
            // dropped ones, then resync the membership flag only if it still matches the old list.
            set
            {
                foreach (DeviceDisplay device in value)
                {
                    device.ChangeGroupAssociation(this, true);
                }

                foreach (DeviceDisplay deviceDelta in mDevicesAssigned.Except(value))
                {
                    deviceDelta.ChangeGroupAssociation(this, false);
                }

                if (IsSelectedDeviceMember == mDevicesAssigned.Any(dev => dev == SelectedDevice))
                {
                    IsSelectedDeviceMember = value.Any(dev => dev == SelectedDevice);
                    DeviceIsMemberFreeze = IsSelectedDeviceMember;
                }

                mDevicesAssigned = value;
            }
        }
        #endregion

        #region Searching Helpers
        public DeviceDisplay SelectedDevice
        {
            get { return mSelectedDevice; }
            set
            {
                // Membership is computed against the incoming value before it is stored, and the
                // Freeze value then records it as the baseline.
                IsSelectedDeviceMember = mDevicesAssigned.Any(g => (g == value));
                mSelectedDevice = value;
                DeviceIsMemberFreeze = IsSelectedDeviceMember;
            }
        }

        public LocationDisplay SelectedLocation
        {
            get { return mSelectedLocation; }
            set
            {
                IsAssignedToSelectedLocation = mLocationsAssigned.Any(loc => loc == value);
                IsAssignedToSelectedLocationFreeze = IsAssignedToSelectedLocation;
                mSelectedLocation = value;
            }
        }

        public EmployeeDisplay SelectedEmployee
        {
            get { return mSelectedEmployee; }
            set
            {
                // An employee with no access entry shows NoAccessProfile, and the Freeze value
                // records the result.
                EmployeeProfileDisplay employeeProfile = mEmployeeAccess.FirstOrDefault(ea => ea.Employee == value);

                if (employeeProfile == null)
                {
                    SelectedEmployeeProfile = DefaultProfile.NoAccessProfile;
                }
                else
                {
                    SelectedEmployeeProfile = employeeProfile.Profile;
                }

                EmployeeProfileFreeze = SelectedEmployeeProfile;
                mSelectedEmployee = value;
            }
        }

        #region Searching
        public bool IsSelectedDeviceMember
        {
            get { return mIsSelectedDeviceMember; }
            set
            {
                if (value != mIsSelectedDeviceMember)
                {
                    mIsSelectedDeviceMember = value;
                    OnPropertyChanged("IsSelectedDeviceMember", true);
                }
            }
        }
        public bool DeviceIsMemberFreeze
        {
            get { return mDeviceIsMemberFreeze; }
            private set
            {
                if (value != mDeviceIsMemberFreeze)
                {
                    mDeviceIsMemberFreeze = value;
                    OnPropertyChanged("DeviceIsMemberFreeze", true);
                }
            }
        }

        public bool IsAssignedToSelectedLocation
        {
            get { return mIsAssignedToSelectedLocation; }
            set
            {
                if (value != mIsAssignedToSelectedLocation)
                {
                    mIsAssignedToSelectedLocation = value;
                    OnPropertyChanged("IsAssignedToSelectedLocation", true);
                }
            }
        }

        public bool IsAssignedToSelectedLocationFreeze
        {
            get { return mIsAssignedToSelectedLocationFreeze; }
            private set
            {
                if (value != mIsAssignedToSelectedLocationFreeze)
                {
                    mIsAssignedToSelectedLocationFreeze = value;
                    OnPropertyChanged("IsAssignedToSelectedLocationFreeze", true);
                }
            }
        }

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

        /// <summary>
        /// Unlike the other Freeze properties, this one has a public setter.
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
        #endregion
        #endregion
        #endregion

        #region Specialized Use
        /// <summary>
        /// Applies one membership change to this group's own list without notifying the device.
        /// Adding never creates a duplicate, and removing drops the first match. For the selected
        /// device only the live IsSelectedDeviceMember changes; DeviceIsMemberFreeze is left as it
        /// was.
        /// </summary>
        public void ChangeDeviceAssociation(DeviceDisplay device, bool isMember)
        {
            if (isMember)
            {
                if (!mDevicesAssigned.Any(g => (g == device)))
                {
                    mDevicesAssigned.Add(device);
                }
            }
            else
            {
                mDevicesAssigned.Remove(device);
            }

            if (SelectedDevice != null && device == SelectedDevice)
            {
                IsSelectedDeviceMember = isMember;//I am member
            }
        }

        /// <summary>
        /// Same as ChangeDeviceAssociation, except that for the selected location the Freeze value
        /// is updated along with the live flag.
        /// </summary>
        public void ChangeLocationAssociation(LocationDisplay location, bool isAssigned)
        {
            if (isAssigned)
            {
                if (!mLocationsAssigned.Any(loc => loc == location))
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
        /// Records one employee's profile on this group. NoAccessProfile means the entry is
        /// removed, and a missing entry counts as NoAccessProfile.
        /// </summary>
        public void ChangeEmployeeAssociation(EmployeeDisplay employee, ProfileDisplay profile)
        {
            bool needToRemove = profile == DefaultProfile.NoAccessProfile;
            EmployeeProfileDisplay employeeProfile = mEmployeeAccess.FirstOrDefault(access => access.Employee == employee);
            // Holds the profile Id the employee had before this change, used below to tell whether
            // the selected profile still matched it.
            int oldId;

            if (employeeProfile == null)
            {
                oldId = DefaultProfile.NoAccessProfile.Id;

                if (!needToRemove)
                {
                    mEmployeeAccess.Add(new EmployeeProfileDisplay(employee, profile));
                }
            }
            else
            {
                oldId = employeeProfile.Profile.Id;

                if (needToRemove)
                {
                    mEmployeeAccess.Remove(employeeProfile);
                }
                else
                {
                    employeeProfile.Profile = profile;
                }
            }

            // The selection follows the new profile only if it still matched the old one by Id.
            // Example: old Id 3 and selected Id 3, new Id 5, so both the selection and its Freeze
            // value move to 5; a selected Id of 4 is left alone.
            if (employee == mSelectedEmployee && SelectedEmployeeProfile.Id == oldId)
            {
                SelectedEmployeeProfile = profile;
                EmployeeProfileFreeze = SelectedEmployeeProfile;
            }

            // A change for the current employee alters their own rights on this group, so the
            // permission flags are recomputed.
            if (employee == mEmployeeCurrent.EmployeeCurrent)
            {
                EmployeeCurrentPermissionUpdate();
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds a group with Id -2 and no current employee, config or zone, so every permission
        /// flag stays false.
        /// </summary>
        public GroupDisplay(string name)
        {
            mName = name;
            mId = -2;
        }

        /// <summary>
        /// Converts a service group, wrapping its box configuration with the given local file
        /// server display.
        /// </summary>
        public GroupDisplay(WcfGroup group, LocalFileServerDisplay lfs, EmployeeCurrentDisplay employeeCurrent, ZoneDisplay zone)
            : this(group.Id, group.Deactivated, group.Name, new DeviceConfigDisplay(group.BoxConfiguration, lfs), employeeCurrent, group.ConfigEnabled, zone)
        { }

        /// <summary>
        /// Fields are written directly, so no notifications fire. Zone and Deactivated are stored
        /// before EmployeeCurrent, whose setter computes permissions from them; EmployeeAccess is
        /// still empty then, so an employee without admin rights starts with NoAccessProfile flags.
        /// </summary>
        public GroupDisplay(int id, bool deactivated, string name, DeviceConfigDisplay config, EmployeeCurrentDisplay employeeCurrent, bool configEnabled, ZoneDisplay zone)
        {
            mId = id;
            mDeactivated = deactivated;
            mName = name;
            mConfig = config;
            mZone = zone;
            EmployeeCurrent = employeeCurrent;
            mConfigEnabled = configEnabled;

            if (mConfig != null)
            {
                // Any change inside the configuration marks the whole group as changed.
                mConfig.Changed += delegate { IsChanged = true; };
            }
        }

        /// <summary>
        /// With addingNewItemToList the lists go through the relationship setters, notifying every
        /// related device, location and employee and syncing the selection flags. Otherwise the
        /// fields are assigned directly with no notifications, flag sync or permission
        /// recalculation. Either way the lists are stored as given, not copied.
        /// </summary>
        public void InitializeAssociations(List<DeviceDisplay> devices, List<LocationDisplay> locations, List<EmployeeProfileDisplay> employeeAccessList, bool addingNewItemToList)
        {
            if (addingNewItemToList)
            {
                DevicesAssigned = devices;
                LocationsAssigned = locations;
                EmployeeAccess = employeeAccessList;
            }
            else
            {
                mDevicesAssigned = devices;
                mLocationsAssigned = locations;
                mEmployeeAccess = employeeAccessList;
            }
        }
        #endregion

        #region Copying
        /// <summary>
        /// Pushes server values into the open edit copy field by field, but only where the copy
        /// still equals this object's current value, so edits made in the copy survive. Example:
        /// this Name "A", copy "A", update "B" gives the copy "B"; a copy Name of "C" stays. It
        /// must run before ShallowCopyFrom overwrites the values it compares against.
        /// </summary>
        private void PostUpdatesToEditCopy(GroupDisplay update)
        {
            GroupDisplay mCopy = (GroupDisplay)EditCopy;

            if (mCopy != null)
            {
                if (mCopy.mName == mName)
                {
                    mCopy.mName = update.mName;
                }

                if (mCopy.mDeactivated == mDeactivated)
                {
                    mCopy.mDeactivated = update.mDeactivated;
                }

                if (mCopy.mConfigEnabled == mConfigEnabled)
                {
                    mCopy.mConfigEnabled = update.mConfigEnabled;
                }

                if (mCopy.mZone == mZone)
                {
                    mCopy.mZone = update.mZone;
                }
                mCopy.Refresh();
            }
        }

        protected override object MakeEditCopy()
        {
            // The copy gets its own config edit copy but shares the current employee and zone
            // objects; its relationship lists start empty.
            return new GroupDisplay(mId, mDeactivated, mName, (DeviceConfigDisplay)mConfig.GetEditCopy(), mEmployeeCurrent, mConfigEnabled, mZone);
        }

        /// <summary>
        /// Copies every scalar except Id. An existing config is updated in place, keeping the
        /// Changed subscription made in the constructor; a new one is built only when this group
        /// had none.
        /// </summary>
        protected override void ShallowCopyFrom(object copy)
        {
            GroupDisplay mCopy = (GroupDisplay)copy;
            mDeactivated = mCopy.mDeactivated;
            mName = mCopy.mName;
            mConfigEnabled = mCopy.mConfigEnabled;
            mZone = mCopy.mZone;

            if (mConfig != null)
            {
                mConfig.Update(mCopy.mConfig);
            }
            else if (mCopy.mConfig != null)
            {
                mConfig = new DeviceConfigDisplay(mCopy.mConfig);
            }
        }

        /// <summary>
        /// Goes through the setters so related objects are notified and selection flags resynced.
        /// Permissions are recomputed last because the access list may have changed.
        /// </summary>
        private void UpdateRelationshipsFrom(GroupDisplay update)
        {
            LocationsAssigned = update.LocationsAssigned;
            DevicesAssigned = update.DevicesAssigned;
            EmployeeAccess = update.EmployeeAccess;
            EmployeeCurrentPermissionUpdate();
        }

        /// <summary>
        /// Merges a fresh server copy in a fixed order: edit copy first, then scalars, then
        /// relationships and permissions, then a refresh.
        /// </summary>
        public void Update(GroupDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            UpdateRelationshipsFrom(update);
            Refresh();
        }
        #endregion

        #region WCF
        /// <summary>
        /// Sends only scalar data and the config, with a missing config or zone sent as null;
        /// forceMemberInheritance fills ApplyOptionsToMemberDevices.
        /// </summary>
        public WcfGroupUpdateData ToWcfNoRelationships(int currentEmployeeId, bool forceMemberInheritance)
        {
            return new WcfGroupUpdateData()
            {
                Group = new WcfGroup(mId, mDeactivated, mName, mConfig == null ? null : mConfig.ToWcf(), mConfigEnabled, Zone == null ? (int?)null : Zone.Id),
                CurrentEmployeeId = currentEmployeeId,
                ApplyOptionsToMemberDevices = forceMemberInheritance
            };
        }
        #endregion

        /// <summary>
        /// Clears the zone on this object and on any open edit copy, overriding a pending zone edit
        /// there, and notifies both.
        /// </summary>
        public void ClearZone()
        {
            mZone = null;

            if (EditCopy != null)
            {
                GroupDisplay editCopy = (GroupDisplay)EditCopy;
                editCopy.mZone = null;
                editCopy.OnPropertyChanged("Zone", true);
            }

            OnPropertyChanged("Zone", true);
        }

        /// <summary>
        /// Equality and hashing use Id alone, so any two groups made with the name-only constructor
        /// (Id -2) count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            GroupDisplay other = obj as GroupDisplay;

            if (other == null)
            {
                return false;
            }
            else
            {
                return this.Id == other.Id;
            }
        }

        public override int GetHashCode()
        {
            return this.Id;
        }

        #region IDataErrorInfo
        public string Error
        {
            // Always empty; errors are reported per property through the indexer.
            get { return string.Empty; }
        }

        /// <summary>
        /// Only Name is validated, and any other property returns null, meaning no error. The
        /// length check runs second, so a name of 60 spaces reports the length message rather than
        /// the missing-name one.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string errorMessage = null;

                if (propertyName == "Name")
                {
                    if (string.IsNullOrWhiteSpace(mName))
                    {
                        errorMessage = Common.Resources.GUIStrings.GroupNameMissing;
                    }

                    if (mName != null && mName.Length > 50)
                    {
                        errorMessage = Common.Resources.GUIStrings.NameExceedsMaximumLength;
                    }
                }

                return errorMessage;
            }
        }

        #endregion
    }

    /// <summary>
    /// Hashes by Id, with 0 for null, but Equals uses the == operator rather than the overridden
    /// Equals method.
    /// </summary>
    public class GroupIdComparer : IEqualityComparer<GroupDisplay>
    {
        #region IEqualityComparer<GroupDisplay> Members
        public int GetHashCode(GroupDisplay grp)
        {
            if (grp == null)
            {
                return 0;
            }
            return grp.Id.GetHashCode();
        }

        public bool Equals(GroupDisplay x1, GroupDisplay x2)
        {
            return x1 == x2;
        }
        #endregion
    }
    #endregion
}
