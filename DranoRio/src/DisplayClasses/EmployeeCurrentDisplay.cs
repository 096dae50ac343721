/*
 * Exposes the current employee's permissions as bindable boolean flags, recomputed from profiles
 * whenever the current employee, the selected employee or the selected inventory item is assigned.
 * Setting EmployeeCurrent runs AdminPermissionsUpdate, which reads each admin task from the
 * employee's AdminProfile and also re-runs EmployeePermissionsUpdate. Setting SelectedEmployee or
 * SelectedInventory recomputes only the flags tied to that selection. Every flag setter raises
 * PropertyChanged only when its value actually changes, so a recompute notifies just the flags
 * that flipped. EmployeeCurrent should be assigned before a non-deactivated SelectedEmployee,
 * because the employee flags read the current employee's profile.
 */
using AlriTra.Common;
using System.ComponentModel;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Data-bindable display of the current employee and their permissions.
    /// </summary>
    public class EmployeeCurrentDisplay : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised through OnPropertyChanged with the changed property's name. The two selection
        /// setters never raise it for their own names, only for the flags they recompute.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private EmployeeDisplay mEmployeeCurrent;
        /// <summary>
        /// The current employee whose admin profile drives every admin flag and whose identity
        /// drives IsSelectedEmployee and IsAdminForZone.
        /// </summary>
        public EmployeeDisplay EmployeeCurrent
        {
            get
            {
                return mEmployeeCurrent;
            }
            set
            {
                mEmployeeCurrent = value;
                // AdminPermissionsUpdate reads value.AdminProfile, so the assigned employee must
                // be non-null and carry a profile. Running it before the notification means bound
                // flags are already current when listeners hear of the new employee.
                AdminPermissionsUpdate();
                // Raised on every assignment, even when the same employee is assigned again,
                // unlike the flag setters, which compare first.
                OnPropertyChanged("EmployeeCurrent");
            }
        }

        // Held as object so the class also loads where WPF is absent (Mono runs the tests); only
        // the property uses the WPF type.
        private object mImageSource;
        /// <summary>
        /// Only this setter writes the field, so the cast in the getter only ever sees an
        /// ImageSource or null.
        /// </summary>
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return (System.Windows.Media.ImageSource)mImageSource; }
            set
            {
                mImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        private EmployeeDisplay mSelectedEmployee;
        /// <summary>
        /// Raises no PropertyChanged for itself. It recomputes EmployeeInfoChange and
        /// IsSelectedEmployee, which notify only if they change.
        /// </summary>
        public EmployeeDisplay SelectedEmployee
        {
            get { return mSelectedEmployee; }
            set
            {
                mSelectedEmployee = value;
                EmployeePermissionsUpdate();
            }
        }

        private InventoryDisplay mSelectedInventory;
        /// <summary>
        /// Like SelectedEmployee, it notifies nothing for itself. It recomputes the five Inventory
        /// flags from the profile that InventoryPermissionsUpdate picks for the new item.
        /// </summary>
        public InventoryDisplay SelectedInventory
        {
            get { return mSelectedInventory; }
            set
            {
                mSelectedInventory = value;
                InventoryPermissionsUpdate();
            }
        }

        #region Permissions
        /// <summary>
        /// Each flag below caches one profile lookup. Its setter compares first, so re-assigning an
        /// employee with identical permissions notifies none of the flags.
        /// </summary>
        private bool mAdminEventsView;
        public bool AdminEventsView
        {
            get { return mAdminEventsView; }
            private set
            {
                if (mAdminEventsView != value)
                {
                    mAdminEventsView = value;
                    OnPropertyChanged("AdminEventsView");
                }
            }
        }
        private bool mDeviceAddRemove;
        /// <summary>
        /// Comes from the AddRemoveBox admin task, so box and device rights share this flag.
        /// </summary>
        public bool DeviceAddRemove
        {
            get { return mDeviceAddRemove; }
            private set
            {
                if (mDeviceAddRemove != value)
                {
                    mDeviceAddRemove = value;
                    OnPropertyChanged("DeviceAddRemove");
                }
            }
        }
        /// <summary>
        /// The five Inventory flags are written only by InventoryPermissionsUpdate. They follow
        /// SelectedInventory, and assigning a new EmployeeCurrent does not refresh them.
        /// </summary>
        private bool mInventoryCalibrationChange;
        public bool InventoryCalibrationChange
        {
            get
            {
                return mInventoryCalibrationChange;
            }
            private set
            {
                if (mInventoryCalibrationChange != value)
                {
                    mInventoryCalibrationChange = value;
                    OnPropertyChanged("InventoryCalibrationChange");
                }
            }
        }
        private bool mInventoryInspectionChange;
        public bool InventoryInspectionChange
        {
            get
            {
                return mInventoryInspectionChange;
            }
            private set
            {
                if (mInventoryInspectionChange != value)
                {
                    mInventoryInspectionChange = value;
                    OnPropertyChanged("InventoryInspectionChange");
                }
            }
        }
        private bool mInventoryCustodyChange;
        public bool InventoryCustodyChange
        {
            get
            {
                return mInventoryCustodyChange;
            }
            private set
            {
                if (mInventoryCustodyChange != value)
                {
                    mInventoryCustodyChange = value;
                    OnPropertyChanged("InventoryCustodyChange");
                }
            }
        }
        private bool mInventoryInfoChange;
        public bool InventoryInfoChange
        {
            get
            {
                return mInventoryInfoChange;
            }
            private set
            {
                if (mInventoryInfoChange != value)
                {
                    mInventoryInfoChange = value;
                    OnPropertyChanged("InventoryInfoChange");
                }
            }
        }

        /// <summary>
        /// Comes from the box task for changing the status of a tool issued to another user.
        /// </summary>
        private bool mInventoryOtherUsersStatusChange;
        public bool InventoryOtherUsersStatusChange
        {
            get
            {
                return mInventoryOtherUsersStatusChange;
            }
            private set
            {
                if (mInventoryOtherUsersStatusChange != value)
                {
                    mInventoryOtherUsersStatusChange = value;
                    OnPropertyChanged("InventoryOtherUsersStatusChange");
                }
            }
        }

        private bool mGroupAddRemove;
        public bool GroupAddRemove
        {
            get { return mGroupAddRemove; }
            private set
            {
                if (mGroupAddRemove != value)
                {
                    mGroupAddRemove = value;
                    OnPropertyChanged("GroupAddRemove");
                }
            }
        }
        private bool mEmployeeAddRemove;
        public bool EmployeeAddRemove
        {
            get { return mEmployeeAddRemove; }
            private set
            {
                if (mEmployeeAddRemove != value)
                {
                    mEmployeeAddRemove = value;
                    OnPropertyChanged("EmployeeAddRemove");
                }
            }
        }
        private bool mEmployeeInfoChange;
        /// <summary>
        /// Written only by EmployeePermissionsUpdate. True only when a selected employee exists, is
        /// not deactivated, and the current employee's admin profile grants UpdateEmployeeInfo.
        /// </summary>
        public bool EmployeeInfoChange
        {
            get
            {
                return mEmployeeInfoChange;
            }
            private set
            {
                if (mEmployeeInfoChange != value)
                {
                    mEmployeeInfoChange = value;
                    OnPropertyChanged("EmployeeInfoChange");
                }
            }
        }

        private bool mIsSelectedEmployee;
        /// <summary>
        /// True when the selection is the current employee and is not deactivated. The match uses
        /// the == operator on EmployeeDisplay.
        /// </summary>
        public bool IsSelectedEmployee
        {
            get
            {
                return mIsSelectedEmployee;
            }
            private set
            {
                if (mIsSelectedEmployee != value)
                {
                    mIsSelectedEmployee = value;
                    OnPropertyChanged("IsSelectedEmployee");
                }
            }
        }

        private bool mLocationAddRemove;
        public bool LocationAddRemove
        {
            get
            {
                return mLocationAddRemove;
            }
            private set
            {
                if (mLocationAddRemove != value)
                {
                    mLocationAddRemove = value;
                    OnPropertyChanged("LocationAddRemove");
                }
            }
        }

        private bool mLocationUpdate;
        /// <summary>
        /// Unlike the flags above, this setter is public, but AdminPermissionsUpdate overwrites any
        /// externally set value each time EmployeeCurrent is assigned.
        /// </summary>
        public bool LocationUpdate
        {
            get
            {
                return mLocationUpdate;
            }
            set
            {
                if (mLocationUpdate != value)
                {
                    mLocationUpdate = value;
                    OnPropertyChanged("LocationUpdate");
                }
            }
        }

        private bool mPreferencesTabAccess;
        public bool PreferencesTabAccess
        {
            get { return mPreferencesTabAccess; }
            private set
            {
                if (mPreferencesTabAccess != value)
                {
                    mPreferencesTabAccess = value;
                    OnPropertyChanged("PreferencesTabAccess");
                }
            }
        }

        private bool mProfilesCreate;
        public bool ProfilesCreate
        {
            get { return mProfilesCreate; }
            private set
            {
                if (mProfilesCreate != value)
                {
                    mProfilesCreate = value;
                    OnPropertyChanged("ProfilesCreate");
                }
            }
        }

        private bool mReportsTabAccess;
        public bool ReportsTabAccess
        {
            get { return mReportsTabAccess; }
            private set
            {
                if (mReportsTabAccess != value)
                {
                    mReportsTabAccess = value;
                    OnPropertyChanged("ReportsTabAccess");
                }
            }
        }

        private bool mDisplayEmployeeList;
        /// <summary>
        /// This and the flags after it also have public setters and are likewise reset from the
        /// admin profile on the next EmployeeCurrent assignment.
        /// </summary>
        public bool DisplayEmployeeList
        {
            get
            {
                return this.mDisplayEmployeeList;
            }

            set
            {
                if (this.mDisplayEmployeeList != value)
                {
                    this.mDisplayEmployeeList = value;
                    this.OnPropertyChanged("DisplayEmployeeList");
                }
            }

        }

        private bool mFullBoxViewer;
        public bool FullBoxViewer
        {
            get
            {
                return this.mFullBoxViewer;
            }
            set
            {
                if (value != this.mFullBoxViewer)
                {
                    this.mFullBoxViewer = value;
                    this.OnPropertyChanged("FullBoxViewer");
                }
            }
        }

        private bool mFullBoxAccess;
        public bool FullBoxAccess
        {
            get
            {
                return this.mFullBoxAccess;
            }
            set
            {
                if(value != this.mFullBoxAccess)
                {
                    this.mFullBoxAccess = value;
                    this.OnPropertyChanged("FullBoxAccess");
                }
            }
        }

        private bool mAliasChange;
        /// <summary>
        /// Comes from the CreateToolAlias admin task.
        /// </summary>
        public bool AliasChange
        {
            get
            {
                return this.mAliasChange;
            }
            set
            {
                if (value != this.mAliasChange)
                {
                    this.mAliasChange = value;
                    this.OnPropertyChanged("AliasChange");
                }
            }
        }

        private bool mZoneChange;
        /// <summary>
        /// Comes from the EditZones admin task, which is separate from the ZoneAdmin task held in
        /// mIsZoneAdmin.
        /// </summary>
        public bool ZoneChange
        {
            get
            {
                return this.mZoneChange;
            }
            set
            {
                if (value != this.mZoneChange)
                {
                    this.mZoneChange = value;
                    this.OnPropertyChanged("ZoneChange");
                }
            }
        }

        private bool mEditScheduledReports;
        public bool EditScheduledReports
        {
            get
            {
                return this.mEditScheduledReports;
            }
            set
            {
                if (value != this.mEditScheduledReports)
                {
                    this.mEditScheduledReports = value;
                    this.OnPropertyChanged("EditScheduledReports");
                }
            }
        }

        /// <summary>
        /// Has no property and raises no notification. It is read only by IsAdminForZone and is
        /// refreshed together with the other admin flags.
        /// </summary>
        private bool mIsZoneAdmin;
        #endregion

        /// <summary>
        /// Copies each admin task from the current employee's AdminProfile into its flag. The order
        /// of these assignments does not matter because each writes a separate field.
        /// </summary>
        private void AdminPermissionsUpdate()
        {
            AdminEventsView = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.AdminEventsViewer);
            DeviceAddRemove = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.AddRemoveBox);
            EmployeeAddRemove = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.AddRemoveEmployee);
            // Needed here because EmployeeInfoChange and IsSelectedEmployee depend on the current
            // employee as well as the selection, so a new current employee must re-evaluate the
            // existing selection.
            EmployeePermissionsUpdate();
            GroupAddRemove = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.AddRemoveGroup);
            LocationAddRemove = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.AddRemoveLocation);
            LocationUpdate = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.UpdateLocations);
            PreferencesTabAccess = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.PreferencesTab);
            ProfilesCreate = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.CreateProfiles);
            ReportsTabAccess = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.ReportsTab);
            DisplayEmployeeList = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.DisplayEmployeeList);
            FullBoxViewer = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.FullBoxViewer);
            FullBoxAccess = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.FullBoxAccess);
            AliasChange = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.CreateToolAlias);
            ZoneChange = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.EditZones);
            // Written straight to the field, so a change in zone-admin status raises no
            // PropertyChanged.
            mIsZoneAdmin = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.ZoneAdmin);
            EditScheduledReports = EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.EditScheduledReports);
        }

        /// <summary>
        /// Recomputes the two flags that depend on both the current and the selected employee.
        /// </summary>
        private void EmployeePermissionsUpdate()
        {
            // Because of short-circuiting, EmployeeCurrent is read only when a live selection
            // exists. With SelectedEmployee null, both flags become false without touching the
            // current employee. A selected employee with Deactivated true also makes both flags
            // false, even if the current employee holds UpdateEmployeeInfo.
            var employeeNotDeactivated = SelectedEmployee != null && !SelectedEmployee.Deactivated;
            EmployeeInfoChange = employeeNotDeactivated && EmployeeCurrent.AdminProfile.GetPermission(AdminProfileTasks.UpdateEmployeeInfo);
            IsSelectedEmployee = employeeNotDeactivated && EmployeeCurrent == SelectedEmployee;
        }

        private void InventoryPermissionsUpdate()
        {
            ProfileDisplay profile;
            // Picks the profile whose box permissions apply. With no item selected it uses the
            // no-access profile. An item with no Device uses the administrator profile. Otherwise
            // it uses the device's combined profile for the current employee.
            if (SelectedInventory == null)
                profile = DefaultProfile.NoAccessProfile;
            else if (SelectedInventory.Device == null)
                profile = DefaultProfile.AdministratorProfile;
            else
                profile = SelectedInventory.Device.EmployeeCurrentCombinedProfile;

            // The five lookups run on whichever profile was chosen above, so a deselect and a
            // device-less item both yield a full set of flags rather than leaving old values.
            InventoryOtherUsersStatusChange = profile.GetPermission(BoxProfileTasks.ChangeStatusForOtherUserIssuedTool);
            InventoryInfoChange = profile.GetPermission(BoxProfileTasks.ChangeToolInfo);
            InventoryCustodyChange = profile.GetPermission(BoxProfileTasks.TransferCustody);
            InventoryCalibrationChange = profile.GetPermission(BoxProfileTasks.ChangeCalibrationDate);
            InventoryInspectionChange = profile.GetPermission(BoxProfileTasks.ChangeInspectionDate);
        }

        /// <summary>
        /// Determine whether the current user is an admin for the specified zone.
        /// </summary>
        /// <param name="zone">The zone to check.</param>
        /// <returns>true if the current user is a admin for the specified zone.</returns>
        public bool IsAdminForZone(ZoneDisplay zone)
        {
            // The checks are ordered so mEmployeeCurrent is read only when the zone-admin flag is
            // set, which happens only after EmployeeCurrent has been assigned. A null zone never
            // matches, even if the current employee's Zone is also null.
            return mIsZoneAdmin && zone != null && zone == mEmployeeCurrent.Zone;
        }

        /// <summary>
        /// Notifies those bound to the specified property that it has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property set.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised. The sender is always this object.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
