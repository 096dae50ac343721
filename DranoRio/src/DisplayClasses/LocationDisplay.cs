/*
 * Wraps one location as an editable display object whose name, deactivation flag, work-order flag
 * and zone come from the WcfLocation contract. It also tracks links to groups, other locations and
 * devices. Assigning a whole relationship list compares it with the current one and calls
 * ChangeLocationAssociation on each partner gained or lost, while the ChangeXAssociation methods
 * adjust this side one item at a time. For the selected group, location and device it keeps an
 * IsAssignedTo flag with a public setter and a privately set Freeze copy of the last value
 * computed from the lists. Visibility comes from the current employee's permissions and zone.
 */
using AtcDataContracts;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Common.Resources;

namespace DranoRio.DisplayClasses
{
    public class LocationDisplay : EditableCopy, IDataErrorInfo
    {
        /// <summary>
        /// Id and Type are readonly, so ShallowCopyFrom and Update never change them.
        /// </summary>
        private readonly int mId;
        private readonly LocationTypes mType;
        private string mName;
        private bool mDeactivated;
        private bool mWorkOrderEntryEnabled;
        private ZoneDisplay mZone;
        private GroupDisplay mSelectedGroup;
        private LocationDisplay mSelectedLocation;
        private DeviceDisplay mSelectedDevice;
        private bool mIsAssignedToSelectedGroup;
        private bool mGroupIsAssignedFreeze;
        private bool mIsAssignedToSelectedLocation;
        private bool mLocationIsAssignedFreeze;
        private bool mIsAssignedToSelectedDevice;
        private bool mDeviceIsAssignedFreeze;
        private string mAppliedGroupSelections;
        private EmployeeCurrentDisplay mEmployeeCurrent;
        private bool mViewableToCurrentEmployee;
        private bool mHistoryViewable;

        public int Id { get { return mId; } }
        public LocationTypes Type { get { return mType; } }

        /// <summary>
        /// Raises a notification only when the text actually changes; Deactivated and
        /// WorkOrderEntryEnabled follow the same rule.
        /// </summary>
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

        public bool Deactivated
        {
            get { return mDeactivated; }
            set
            {
                if (mDeactivated != value)
                {
                    mDeactivated = value;
                    OnPropertyChanged("Deactivated");
                }
            }
        }
        public bool WorkOrderEntryEnabled
        {
            get { return mWorkOrderEntryEnabled; }
            set
            {
                if (mWorkOrderEntryEnabled != value)
                {
                    mWorkOrderEntryEnabled = value;
                    OnPropertyChanged("WorkOrderEntryEnabled");
                }
            }
        }

        /// <summary>
        /// Unlike Name, this raises a notification on every assignment; it does not re-run
        /// IsVisibleRefresh, which depends on Zone.
        /// </summary>
        public ZoneDisplay Zone
        {
            get { return mZone; }
            set
            {
                mZone = value;
                OnPropertyChanged("Zone");
            }
        }

        public List<LocationDisplay> LocationsAssigned
        {
            get { return mLocationsAssigned; }
            // Both the current list and value must be non-null, since Except throws on null;
            // Except with LocationIdComparer yields distinct items, and the comparer equates only
            // the same instance.
            set
            {
                // Add newly assigned locations
                foreach (var removed in value.Except(mLocationsAssigned, new LocationIdComparer()))
                {
                    removed.ChangeLocationAssociation(this, true);
                }

                // Remove locations that are no longer assigned
                foreach (var added in mLocationsAssigned.Except(value, new LocationIdComparer()))
                {
                    added.ChangeLocationAssociation(this, false);
                }

                // Refresh IsAssignedToSelectedLocation
                if (IsAssignedToSelectedLocation == mLocationsAssigned.Any(g => g == SelectedLocation))
                {
                    IsAssignedToSelectedLocation = value.Any(g => g == SelectedLocation);
                    LocationIsAssignedFreeze = IsAssignedToSelectedLocation;
                }

                // The caller's list is stored by reference, not copied.
                mLocationsAssigned = value;
            }
        }

        public List<DeviceDisplay> DevicesAssigned
        {
            get { return mDevicesAssigned; }
            set
            {
                // Add newly assigned devices
                foreach (var removed in value.Except(mDevicesAssigned, new DeviceIdComparer()))
                {
                    removed.ChangeLocationAssociation(this, true);
                }

                // Remove devices that are no longer assigned
                foreach (var added in mDevicesAssigned.Except(value, new DeviceIdComparer()))
                {
                    added.ChangeLocationAssociation(this, false);
                }

                // Refresh IsAssignedToSelectedDevice
                if (IsAssignedToSelectedDevice == mDevicesAssigned.Any(g => g == SelectedDevice))
                {
                    IsAssignedToSelectedDevice = value.Any(g => g == SelectedDevice);
                }

                mDevicesAssigned = value;
            }
        }

        public List<GroupDisplay> GroupsAssigned
        {
            get { return mGroupsAssigned; }
            set
            {
                // Add newly assigned groups
                foreach (var removed in value.Except(mGroupsAssigned, new GroupIdComparer()))
                {
                    removed.ChangeLocationAssociation(this, true);
                }

                // Remove groups that are no longer assigned
                foreach (var added in mGroupsAssigned.Except(value, new GroupIdComparer()))
                {
                    added.ChangeLocationAssociation(this, false);
                }

                // Refresh IsAssignedToSelectedGroup
                if (IsAssignedToSelectedGroup == mGroupsAssigned.Any(g => g == SelectedGroup))
                {
                    IsAssignedToSelectedGroup = value.Any(g => g == SelectedGroup);
                    GroupIsAssignedFreeze = IsAssignedToSelectedGroup;
                }

                mGroupsAssigned = value;
                // The group list feeds AppliedGroupSelections, so that text is rebuilt after the
                // new list is stored.
                UpdateAppliedGroupSelections();
            }
        }

        public GroupDisplay SelectedGroup
        {
            get { return mSelectedGroup; }
            set
            {
                // Membership is computed for the incoming value before it is stored; null gives
                // false unless the list holds a null entry.
                IsAssignedToSelectedGroup = mGroupsAssigned.Any(g => g == value);
                GroupIsAssignedFreeze = IsAssignedToSelectedGroup;
                mSelectedGroup = value;
            }
        }

        public LocationDisplay SelectedLocation
        {
            get { return mSelectedLocation; }
            set
            {
                IsAssignedToSelectedLocation = mLocationsAssigned.Any(loc => loc == value);
                LocationIsAssignedFreeze = IsAssignedToSelectedLocation;
                mSelectedLocation = value;
            }
        }

        public DeviceDisplay SelectedDevice
        {
            get { return mSelectedDevice; }
            set
            {
                // The flags are set from the device list before the device is stored.
                IsAssignedToSelectedDevice = mDevicesAssigned.Any(dev => dev == value);
                DeviceIsAssignedFreeze = IsAssignedToSelectedDevice;

                mSelectedDevice = value;
                // UpdateAppliedGroupSelections reads SelectedDevice, so it must run after
                // mSelectedDevice is set.
                UpdateAppliedGroupSelections();
            }
        }

        public bool IsAssignedToSelectedGroup
        {
            get { return mIsAssignedToSelectedGroup; }
            set
            {
                if (value != mIsAssignedToSelectedGroup)
                {
                    mIsAssignedToSelectedGroup = value;
                    // These selection flags pass suppressIsChanged: true, whereas Name,
                    // Deactivated and WorkOrderEntryEnabled use the plain overload.
                    OnPropertyChanged("IsAssignedToSelectedGroup", suppressIsChanged: true);
                }
            }
        }

        public bool GroupIsAssignedFreeze
        {
            get { return mGroupIsAssignedFreeze; }
            // Only this class sets the Freeze value, each time membership is recomputed from the
            // lists, so it holds the last computed answer while IsAssignedToSelectedGroup may be
            // toggled from outside.
            private set
            {
                if (value != mGroupIsAssignedFreeze)
                {
                    mGroupIsAssignedFreeze = value;
                    OnPropertyChanged("GroupIsAssignedFreeze", suppressIsChanged: true);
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
                    OnPropertyChanged("IsAssignedToSelectedLocation", suppressIsChanged: true);
                }
            }
        }

        public bool LocationIsAssignedFreeze
        {
            get { return mLocationIsAssignedFreeze; }
            private set
            {
                if (value != mLocationIsAssignedFreeze)
                {
                    mLocationIsAssignedFreeze = value;
                    OnPropertyChanged("LocationIsAssignedFreeze", suppressIsChanged: true);
                }
            }
        }

        public bool IsAssignedToSelectedDevice
        {
            get { return mIsAssignedToSelectedDevice; }
            set
            {
                if (value != mIsAssignedToSelectedDevice)
                {
                    mIsAssignedToSelectedDevice = value;
                    OnPropertyChanged("IsAssignedToSelectedDevice", suppressIsChanged: true);
                }
            }
        }
        public bool DeviceIsAssignedFreeze
        {
            get { return mDeviceIsAssignedFreeze; }
            private set
            {
                if (value != mDeviceIsAssignedFreeze)
                {
                    mDeviceIsAssignedFreeze = value;
                    OnPropertyChanged("DeviceIsAssignedFreeze", suppressIsChanged: true);
                }
            }
        }
        public string AppliedGroupSelections
        {
            get { return mAppliedGroupSelections; }
            set
            {
                mAppliedGroupSelections = value;
                OnPropertyChanged("AppliedGroupSelections", suppressIsChanged: true);
            }
        }

        public void ChangeGroupAssociation(GroupDisplay group, bool isMember)
        {
            // Adds only if the same instance is not already present, so the list holds no
            // duplicates; Remove drops the first occurrence, and a missing item is a no-op.
            if (isMember)
            {
                if (!mGroupsAssigned.Any(g => g == group))
                {
                    mGroupsAssigned.Add(group);
                }
            }
            else
            {
                mGroupsAssigned.Remove(group);
            }

            // The membership check runs after the list change, so it equals isMember. The branch
            // therefore runs only when the group is selected and the flag already matches the new
            // membership, and it then syncs the Freeze copy.
            if (group == mSelectedGroup && IsAssignedToSelectedGroup == mGroupsAssigned.Any(g => g == group))
            {
                IsAssignedToSelectedGroup = isMember;
                GroupIsAssignedFreeze = IsAssignedToSelectedGroup;
            }

            UpdateAppliedGroupSelections();
        }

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

            // Same post-change check as ChangeGroupAssociation, for the selected location.
            if (location == mSelectedLocation && IsAssignedToSelectedLocation == mLocationsAssigned.Any(loc => loc == location))
            {
                IsAssignedToSelectedLocation = isAssigned;
                LocationIsAssignedFreeze = IsAssignedToSelectedLocation;
            }
        }

        /// <summary>
        /// Same add-if-absent and remove rules for devices; this method does not rebuild
        /// AppliedGroupSelections.
        /// </summary>
        public void ChangeDeviceAssociation(DeviceDisplay device, bool isAssigned)
        {
            if (isAssigned)
            {
                if (!mDevicesAssigned.Any(dev => dev == device))
                {
                    mDevicesAssigned.Add(device);
                }
            }
            else
            {
                mDevicesAssigned.Remove(device);
            }

            if (device == mSelectedDevice && IsAssignedToSelectedDevice == mDevicesAssigned.Any(dev => dev == device))
            {
                IsAssignedToSelectedDevice = isAssigned;
                DeviceIsAssignedFreeze = isAssigned;
            }
        }

        /// <summary>
        /// Write-only; each assignment recomputes visibility from the new employee.
        /// </summary>
        public EmployeeCurrentDisplay EmployeeCurrent
        {
            set
            {
                mEmployeeCurrent = value;
                IsVisibleRefresh();
            }
        }

        /// <summary>
        /// Whether this item should be viewable in the UI to the current employee
        /// </summary>
        void IsVisibleRefresh()
        {
            // A null employee leaves both visibility values false.
            var isVisible = false;

            if (mEmployeeCurrent != null)
            {
                // Visible if the employee's admin profile grants LocationsViewAll, the employee
                // administers this location's zone, or neither the location nor the employee has a
                // zone.
                isVisible = mEmployeeCurrent.EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.LocationsViewAll) ||
                            mEmployeeCurrent.IsAdminForZone(Zone) ||
                            (Zone == null && mEmployeeCurrent.EmployeeCurrent.Zone == null);
            }
            // History ignores deactivation, while the main view also requires an active location.
            // E.g. a zone admin viewing a deactivated location gets HistoryViewable true and
            // ViewableToCurrentEmployee false. mHistoryViewable is written without a notification.
            mHistoryViewable = isVisible;
            ViewableToCurrentEmployee = isVisible && !Deactivated;
        }

        /// <summary>
        /// Start empty so that the relationship setters and Any calls never see null before
        /// InitializeAssociations runs.
        /// </summary>
        private List<LocationDisplay> mLocationsAssigned = new List<LocationDisplay>();
        private List<DeviceDisplay> mDevicesAssigned = new List<DeviceDisplay>();
        private List<GroupDisplay> mGroupsAssigned = new List<GroupDisplay>();

        public bool ViewableToCurrentEmployee
        {
            get { return mViewableToCurrentEmployee; }
            set
            {
                if (value != mViewableToCurrentEmployee)
                {
                    mViewableToCurrentEmployee = value;
                    OnPropertyChanged("ViewableToCurrentEmployee", suppressIsChanged: true);
                }
            }
        }

        public bool HistoryViewable
        {
            get { return mHistoryViewable; }
        }

        /// <summary>
        /// Id is fixed at -2. Deactivated, WorkOrderEntryEnabled and Zone keep their defaults, and
        /// no employee is set, so both visibility values stay false.
        /// </summary>
        public LocationDisplay(string name, LocationTypes type)
        {
            mName = name;
            mType = type;
            mId = -2;
        }

        public LocationDisplay(WcfLocation location, ZoneDisplay zone, EmployeeCurrentDisplay employeeCurrent)
            : this(location.Id, (LocationTypes)location.Type, location.Name, location.Deactivated, location.WorkOrderEntryEnabled, zone, employeeCurrent)
        {
        }

        public LocationDisplay(int id, LocationTypes type, string name, bool deactivated, bool workOrder, ZoneDisplay zone, EmployeeCurrentDisplay employeeCurrent)
        {
            mId = id;
            mType = type;
            mName = name;
            mDeactivated = deactivated;
            mWorkOrderEntryEnabled = workOrder;
            mZone = zone;
            // Goes through the property last so that IsVisibleRefresh sees Zone and Deactivated
            // already assigned.
            EmployeeCurrent = employeeCurrent;
        }

        /// <summary>
        /// With addingNewItemToList the lists pass through the setters: every listed partner is
        /// told about this location through ChangeLocationAssociation, and the flags and applied
        /// group text are refreshed. Otherwise the lists are stored directly with no notifications.
        /// Null lists become empty ones in both cases.
        /// </summary>
        public void InitializeAssociations(List<GroupDisplay> groups, List<LocationDisplay> locations, List<DeviceDisplay> devices, bool addingNewItemToList)
        {
            if (addingNewItemToList)
            {
                GroupsAssigned = groups ?? new List<GroupDisplay>();
                LocationsAssigned = locations ?? new List<LocationDisplay>();
                DevicesAssigned = devices ?? new List<DeviceDisplay>();
            }
            else
            {
                mGroupsAssigned = groups ?? new List<GroupDisplay>();
                mLocationsAssigned = locations ?? new List<LocationDisplay>();
                mDevicesAssigned = devices ?? new List<DeviceDisplay>();
            }
        }

        /// <summary>
        /// Passes null for all three relationship arguments and sends the zone's Id, or null when
        /// there is no zone.
        /// </summary>
        public WcfLocation ToWcfNoRelationships(int currentEmployeeId)
        {
            return new WcfLocation(Id, (int)Type, Name, Deactivated, WorkOrderEntryEnabled, null, null, null, currentEmployeeId, Zone == null ? (int?)null : Zone.Id);
        }

        /// <summary>
        /// Joins with "\n" the names of assigned groups whose device list contains SelectedDevice,
        /// in list order. E.g. groups A and B both holding the device give "A\nB"; no match gives
        /// an empty string.
        /// </summary>
        public void UpdateAppliedGroupSelections()
        {
            var groupSelections = new StringBuilder();
            foreach (var group in GroupsAssigned.Where(g => g.DevicesAssigned.Contains(SelectedDevice)))
            {
                if (groupSelections.Length > 0)
                {
                    groupSelections.Append("\n");
                }
                groupSelections.Append(string.Format("{0}", group.Name));
            }

            AppliedGroupSelections = groupSelections.ToString();
        }

        // Shallow Copy Helper, if needed
        void PostUpdatesToEditCopy(LocationDisplay update)
        {

            // Uses the same rule as for the texts: a field the user has not changed in the edit
            // copy takes the update's value, and an edited one is kept. Zone is compared by
            // reference; fields are written directly and refreshed once.
            var editableCopy = (LocationDisplay)EditCopy;
            if (editableCopy != null)
            {
                if (editableCopy.Name == Name)
                {
                    editableCopy.mName = update.Name;
                }
                if (editableCopy.Deactivated == Deactivated)
                {
                    editableCopy.mDeactivated = update.Deactivated;
                }
                if (editableCopy.WorkOrderEntryEnabled == WorkOrderEntryEnabled)
                {
                    editableCopy.mWorkOrderEntryEnabled = update.WorkOrderEntryEnabled;
                }
                if (editableCopy.Zone == Zone)
                {
                    editableCopy.mZone = update.Zone;
                }        
                editableCopy.Refresh();
            }        
        }

        /// <summary>
        /// The edit copy gets only the scalar fields and the employee; its relationship lists start
        /// empty and nothing is selected.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new LocationDisplay(mId, mType, mName, mDeactivated, mWorkOrderEntryEnabled, mZone, mEmployeeCurrent);
        }

        protected override void ShallowCopyFrom(object copy)
        {
            // Copies only the four editable fields, reading through the getters; relationships are
            // handled separately by UpdateRelationshipsFrom.
            LocationDisplay readOnlyObj = (LocationDisplay)copy;
            mName = readOnlyObj.Name;
            mDeactivated = readOnlyObj.Deactivated;
            mWorkOrderEntryEnabled = readOnlyObj.WorkOrderEntryEnabled;
            mZone = readOnlyObj.Zone;
        }

        void UpdateRelationshipsFrom(LocationDisplay update)
        {
            // Goes through the setters so that partners are notified and the flags are refreshed;
            // afterwards this instance shares the update's list objects.
            LocationsAssigned = update.LocationsAssigned;
            GroupsAssigned = update.GroupsAssigned;
            DevicesAssigned = update.DevicesAssigned;
        }

        public void Update(LocationDisplay update)
        {
            // The order matters: the merge needs the old values, so ShallowCopyFrom comes after
            // it. Visibility is recomputed once Zone and Deactivated may have changed, and Refresh
            // runs last.
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            UpdateRelationshipsFrom(update);
            IsVisibleRefresh();
            Refresh();
        }

        /// <summary>
        /// Clears the zone on this object and on any open edit copy directly, bypassing the Zone
        /// setter, and notifies both with suppressIsChanged.
        /// </summary>
        public void ClearZone()
        {
            mZone = null;
            if (EditCopy != null)
            {
                var editableCopy = (LocationDisplay)EditCopy;
                editableCopy.mZone = null;
                editableCopy.OnPropertyChanged("Zone", suppressIsChanged: true);
            }
            OnPropertyChanged("Zone", suppressIsChanged: true);
        }

        #region IDataErrorInfo members

        /// <summary>
        /// No object-level error is reported; validation is per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        public string this[string propertyName]
        {
            get
            {
                string error = null;

                // Only Name is validated: a null, empty or whitespace name returns
                // GUIStrings.WorkLocationMissing, and every other property returns null, meaning
                // no error.
                if (propertyName == "Name" && string.IsNullOrWhiteSpace(mName))
                {
                    error = GUIStrings.WorkLocationMissing;
                }

                return error;
            }
        }

        #endregion // IDataErrorInfo members
    }

    /// <summary>
    /// Hashes by Id, with 0 for null, but Equals compares references. Except therefore treats two
    /// items as the same only when they are the same instance; instances that share an Id just
    /// share a hash bucket.
    /// </summary>
    public class LocationIdComparer : IEqualityComparer<LocationDisplay>
    {
        public int GetHashCode(LocationDisplay loc)
        {
            if (loc == null) return 0;
            return loc.Id.GetHashCode();
        }

        public bool Equals(LocationDisplay x1, LocationDisplay x2)
        {
            return x1 == x2;
        }
    }
}
