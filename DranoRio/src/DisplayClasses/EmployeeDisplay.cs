/*
 * Holds an editable, bindable view of one employee: name parts, contact details, admin profile,
 * zone, and the access profile the employee has on each device and group. Plain setters raise
 * change notifications through the EditableCopy base, while the association members keep both
 * sides in step. Assigning GroupAccess or DeviceAccess calls ChangeEmployeeAssociation on each
 * affected group or device, and ChangeGroupAssociation and ChangeDeviceAssociation are how those
 * objects update the lists here. Selecting a device or group loads its stored profile into a
 * Selected*Profile property and a *Freeze snapshot, and UpdateAppliedDeviceProfiles turns the
 * profiles that reach the selected device into display text. Update merges a newer copy of the
 * same employee into both this instance and its pending edit copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using AtcDataContracts;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Implements IDataErrorInfo so bound views can ask the indexer for a per-property error, and
    /// IEmployeeId so Copy can hand out a clone through that interface. Equality and hashing are by
    /// Id alone.
    /// </summary>
    public class EmployeeDisplay : EditableCopy, IDataErrorInfo, IEmployeeId
    {
        /// <summary>
        /// Set only in the constructors: the name-only constructor uses -2, the others take the
        /// caller's id.
        /// </summary>
        private readonly int mId;
        /// <summary>
        /// Cached display name built by GetName; constructors, ShallowCopyFrom and
        /// PostUpdatesToEditCopy refresh it after the name parts change.
        /// </summary>
        private string mName;
        /// <summary>
        /// When thinking about setting the name property, normally I suggest not making any function calls in the setter, just setting, however, we use 'Name' in the delete message function, which 
        /// is exactly where I want the name to be concrete, so if I don't make the internal value concrete, I will just make the important one.  Other option would be to assign Name to mName in 
        /// the function, but I liked this idea a little better.
        /// </summary>
        public string Name
        {
            // While the base reports IsChanged, each read rebuilds the name from the current parts
            // and stores it, so the name reflects edits in progress; otherwise the cached value is
            // returned as is.
            get { if (IsChanged) { mName = GetName(); } return mName; }
            private set { mName = value; OnPropertyChanged("Name", true); }
        }
        private string mFirstName;
        private string mMiddleInitial;
        private string mLastName;
        private string mTitle;
        private string mNumber;
        private string mBadge;
        private bool mDeactivated;
        private string mUserName;
        private string mEmailAddress;
        private string mCellNumber;
        private int? mCellCarrier;
        private ProfileDisplay mAdminProfile;
        private DateTime? mImageUpdateTime;
        private DateTime? mBiometricsUpdateTime;
        private DateTime? mBiometricsFaceUpdateTime;
        private string mPassword;
        private bool mPasswordChanged;

        /// <summary>
        /// Builds "Last, First M. , Title", adding each part only when it is non-empty. For
        /// example, Smith/Ann/B/Dr gives "Smith, Ann B. , Dr", and Smith with only the title Dr
        /// gives "Smith, Dr". A null LastName adds nothing, so an employee with no parts gets an
        /// empty string.
        /// </summary>
        private string GetName()
        {
            StringBuilder nameBuilder = new StringBuilder();
            nameBuilder.Append(LastName);
            if (!String.IsNullOrEmpty(FirstName))
            {
                nameBuilder.Append(", ");
                nameBuilder.Append(FirstName);
                nameBuilder.Append(" ");
            }
            if (!String.IsNullOrEmpty(MiddleInitial))
            {
                nameBuilder.Append(MiddleInitial);
                nameBuilder.Append(". ");
            }
            if (!String.IsNullOrEmpty(Title))
            {
                nameBuilder.Append(", ");
                nameBuilder.Append(Title);
            }
            return nameBuilder.ToString();
        }

        public int Id
        {
            get
            {
                return mId;
            }
        }

        public string FirstName
        {
            get
            {
                return mFirstName;
            }
            set
            {
                // Notification is raised only on a real change; string != compares by value, so
                // assigning an equal string raises nothing. The other plain field setters below
                // follow the same pattern.
                if (value != mFirstName)
                {
                    mFirstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        public string MiddleInitial
        {
            get
            {
                return mMiddleInitial;
            }
            set
            {
                if (value != mMiddleInitial)
                {
                    mMiddleInitial = value;
                    OnPropertyChanged("MiddleInitial");
                }
            }
        }

        public string LastName
        {
            get
            {
                return mLastName;
            }
            set
            {
                if (value != mLastName)
                {
                    mLastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                if (value != mTitle)
                {
                    mTitle = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public string Number
        {
            get
            {
                return mNumber;
            }
            set
            {
                if (value != mNumber)
                {
                    mNumber = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        public string Badge
        {
            get
            {
                return mBadge;
            }
            set
            {
                if (value != mBadge)
                {
                    mBadge = value;
                    OnPropertyChanged("Badge");
                }
            }
        }

        public bool Deactivated
        {
            get
            {
                return mDeactivated;
            }
            set
            {
                if (value != mDeactivated)
                {
                    mDeactivated = value;
                    OnPropertyChanged("Deactivated");
                }
            }
        }

        public string UserName
        {
            get
            {
                return mUserName;
            }
            set
            {
                if (value != mUserName)
                {
                    mUserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        public string EmailAddress
        {
            get
            {
                return mEmailAddress;
            }
            set
            {
                if (value != mEmailAddress)
                {
                    mEmailAddress = value;
                    OnPropertyChanged("EmailAddress");
                }
            }
        }

        public string CellNumber
        {
            get
            {
                return mCellNumber;
            }
            set
            {
                if (mCellNumber != value)
                {
                    mCellNumber = value;
                    OnPropertyChanged("CellNumber");
                }
            }
        }

        public int? CellCarrier
        {
            get
            {
                return mCellCarrier;
            }
            set
            {
                if (value != mCellCarrier)
                {
                    mCellCarrier = value;
                    OnPropertyChanged("CellCarrier");
                }
            }
        }

        public ProfileDisplay AdminProfile
        {
            get
            {
                return mAdminProfile;
            }
            set
            {
                if (value != mAdminProfile)
                {
                    mAdminProfile = value;
                    OnPropertyChanged("AdminProfile");
                }
            }
        }

        public DateTime? ImageUpdateTime
        {
            get
            {
                return mImageUpdateTime;
            }
            set
            {
                if (value != mImageUpdateTime)
                {
                    mImageUpdateTime = value;
                    OnPropertyChanged("ImageUpdateTime");
                }
            }
        }

        public DateTime? BiometricsUpdateTime
        {
            get
            {
                return mBiometricsUpdateTime;
            }
            set
            {
                if (value != mBiometricsUpdateTime)
                {
                    mBiometricsUpdateTime = value;
                    OnPropertyChanged("BiometricsUpdateTime");
                }
            }
        }

        public DateTime? BiometricsFaceUpdateTime
        {
            get
            {
                return mBiometricsFaceUpdateTime;
            }
            set
            {
                if (value != mBiometricsFaceUpdateTime)
                {
                    mBiometricsFaceUpdateTime = value;
                    OnPropertyChanged("BiometricsFaceUpdateTime");
                }
            }
        }

        /// <summary>
        /// Write-only: the value is kept only so ToWcfNoRelationships can send it, and setting it
        /// raises no notification.
        /// </summary>
        public string Password
        {
            set
            {
                mPassword = value;
            }
        }
        /// <summary>
        /// Marks that a new password is pending. It is reset to false by DoneWithEdits.
        /// </summary>
        public bool PasswordChanged
        {
            get
            {
                return mPasswordChanged;
            }
            set
            {
                if (value != mPasswordChanged)
                {
                    mPasswordChanged = value;
                    // Turning the flag off drops any pending password, so later WcfEmployee
                    // conversions carry a null Password until one is set again.
                    if (!value)
                    {
                        mPassword = null;
                    }
                    OnPropertyChanged("PasswordChanged", !value);
                }
            }
        }

        private ZoneDisplay mZone;
        public ZoneDisplay Zone
        {
            get
            {
                return mZone;
            }
            set
            {
                if (mZone != value)
                {
                    mZone = value;
                    OnPropertyChanged("Zone");
                }
            }
        }
        /// <summary>
        /// This function is going to take additional steps to updating the device ProfileDisplay and refreshing the list
        /// If it is not the access profile the language is a little off, there has been a specific assignement from the admin
        /// </summary>
        /// <param name="device">associated device</param>
        /// <param name="profile">profile associated with device</param>
        public void ChangeDeviceAssociation(DeviceDisplay device, ProfileDisplay profile)
        {
            // The no-access profile is recognised by reference. Choosing it means the device entry
            // is removed rather than stored.
            bool doDelete = ReferenceEquals(profile, DefaultProfile.NoAccessProfile);
            // Devices are matched by reference, not by Equals.
            DeviceProfileDisplay access = mDeviceAccess.FirstOrDefault(access1 => ReferenceEquals(access1.Device, device));
            // Holds the profile id stored before this change, so the code can tell whether the
            // selection was still showing that stored value.
            int accessProfileId;
            if (access == null)
            {
                // A device with no entry counts as having the no-access profile, so this id is the
                // "before" value in that case.
                accessProfileId = DefaultProfile.NoAccessProfile.Id;
                if (!doDelete)
                {
                    mDeviceAccess.Add(new DeviceProfileDisplay(device, profile));
                }
            }
            else
            {
                accessProfileId = access.Profile.Id;
                if (doDelete)
                {
                    mDeviceAccess.Remove(access);
                }
                else
                {
                    access.Profile = profile;
                }
            }
            // The selector follows the new profile only if it still showed the old stored one. For
            // example, if the selected device stored profile 5, the selector shows 5, and this
            // call sets 7, then both selector and freeze move to 7; if the user had already picked
            // 9 in the selector, that pending choice is kept.
            if (ReferenceEquals(device, mSelectedDevice) && SelectedDeviceProfile.Id == accessProfileId)
            {
                SelectedDeviceProfile = profile;
                DeviceProfileFreeze = SelectedDeviceProfile;
            }
        }

        /// <summary>
        /// Group counterpart of ChangeDeviceAssociation, with the same add, replace or remove rules
        /// and the same rule for moving the selection. It also rebuilds AppliedDeviceProfiles
        /// because group profiles appear in that text.
        /// </summary>
        public void ChangeGroupAssociation(GroupDisplay group, ProfileDisplay profile)
        {
            bool doDelete = ReferenceEquals(profile, DefaultProfile.NoAccessProfile);
            GroupProfileDisplay access = mGroupAccess.FirstOrDefault(access1 => ReferenceEquals(access1.Group, group));
            int accessProfileId;
            if (access == null)
            {
                accessProfileId = DefaultProfile.NoAccessProfile.Id;
                if (!doDelete)
                {
                    mGroupAccess.Add(new GroupProfileDisplay(group, profile));
                }
            }
            else
            {
                accessProfileId = access.Profile.Id;
                if (doDelete)
                {
                    mGroupAccess.Remove(access);
                }
                else
                {
                    access.Profile = profile;
                }
            }
            if (ReferenceEquals(group, mSelectedGroup) && SelectedGroupProfile.Id == accessProfileId)
            {
                SelectedGroupProfile = profile;
                GroupProfileFreeze = SelectedGroupProfile;
            }
            UpdateAppliedDeviceProfiles();
        }

        /// <summary>
        /// Group/profile pairs for this employee. The GroupAccess setter replaces the list as a
        /// whole, while ChangeGroupAssociation and the property getter's callers can change it in
        /// place.
        /// </summary>
        private List<GroupProfileDisplay> mGroupAccess = new List<GroupProfileDisplay>();
        public List<GroupProfileDisplay> GroupAccess
        {
            get
            {
                return mGroupAccess;
            }
            set
            {
                // Entries in the new list that the old list does not contain, by the pair type's
                // own equality, are pushed to their group so that side records the employee with
                // that profile.
                foreach (GroupProfileDisplay group in value.Except(mGroupAccess))
                {
                    group.Group.ChangeEmployeeAssociation(this, group.Profile);
                }
                // Groups that appear in the old list but have no entry in the new one, matched by
                // group reference, are told the employee now has no access.
                foreach (GroupProfileDisplay group in mGroupAccess.Where(ga => !value.Any(n => ReferenceEquals(n.Group, ga.Group))))
                {
                    group.Group.ChangeEmployeeAssociation(this, DefaultProfile.NoAccessProfile);
                }
                // The selection is updated only when a group has already been selected, since
                // SelectedGroup's setter is what first gives SelectedGroupProfile a value.
                if (SelectedGroupProfile != null)//must be exiting wizzard
                {
                    GroupProfileDisplay original = mGroupAccess.FirstOrDefault(ga => ReferenceEquals(ga.Group, SelectedGroup));
                    // This is true only if the selector still holds the stored value: no old entry
                    // and the no-access profile, or an old entry whose profile equals the
                    // selection. A choice the user has changed is left untouched.
                    if ((original == null && ReferenceEquals(SelectedGroupProfile, DefaultProfile.NoAccessProfile)) || (original != null && SelectedGroupProfile.Equals(original.Profile)))
                    {
                        GroupProfileDisplay newValIfAvail = value.FirstOrDefault(ga => ReferenceEquals(ga.Group, SelectedGroup));
                        if (newValIfAvail == null)
                        {
                            SelectedGroupProfile = DefaultProfile.NoAccessProfile;
                        }
                        else
                        {
                            SelectedGroupProfile = newValIfAvail.Profile;
                        }
                        GroupProfileFreeze = SelectedGroupProfile;
                    }
                }
                // The swap happens only after the comparisons above, which need mGroupAccess to
                // still be the old list.
                mGroupAccess = value;
                // Group entries changed, so the applied-profile text for the selected device is
                // rebuilt.
                UpdateAppliedDeviceProfiles();
            }
        }
        private List<DeviceProfileDisplay> mDeviceAccess = new List<DeviceProfileDisplay>();
        public List<DeviceProfileDisplay> DeviceAccess
        {
            get
            {
                return mDeviceAccess;
            }
            set
            {
                // Mirrors the GroupAccess setter: new or changed pairs are sent to their devices,
                // and devices that were dropped get the no-access profile.
                foreach (DeviceProfileDisplay device in value.Except(mDeviceAccess))
                {
                    device.Device.ChangeEmployeeAssociation(this, device.Profile);
                }
                foreach (DeviceProfileDisplay device in mDeviceAccess.Where(da => !value.Any(n => ReferenceEquals(n.Device, da.Device))))
                {
                    device.Device.ChangeEmployeeAssociation(this, DefaultProfile.NoAccessProfile);
                }
                // Same rule as for groups: the selection follows the new list only while it still
                // matches the value stored in the old list.
                if (SelectedDeviceProfile != null)
                {
                    DeviceProfileDisplay original = mDeviceAccess.FirstOrDefault(da => ReferenceEquals(da.Device, SelectedDevice));
                    if ((original == null && ReferenceEquals(SelectedDeviceProfile, DefaultProfile.NoAccessProfile)) || (original != null && SelectedDeviceProfile.Equals(original.Profile)))
                    {
                        DeviceProfileDisplay newValIfAvail = value.FirstOrDefault(da => ReferenceEquals(da.Device, SelectedDevice));
                        if (newValIfAvail == null)
                        {
                            SelectedDeviceProfile = DefaultProfile.NoAccessProfile;
                        }
                        else
                        {
                            SelectedDeviceProfile = newValIfAvail.Profile;
                        }
                        DeviceProfileFreeze = SelectedDeviceProfile;
                    }
                }
                // The old list must remain in mDeviceAccess until the comparisons above are done.
                mDeviceAccess = value;
            }
        }

        private DeviceDisplay mSelectedDevice;
        /// <summary>
        /// Choosing a device loads its stored profile into the selector and the freeze snapshot. A
        /// null value, or a device with no entry, gets the no-access profile.
        /// </summary>
        public DeviceDisplay SelectedDevice
        {
            get
            {
                return mSelectedDevice;
            }
            set
            {
                DeviceProfileDisplay findProfDevice = null;
                if (value != null)
                {
                    findProfDevice = mDeviceAccess.FirstOrDefault(da => ReferenceEquals(da.Device, value));
                }
                if (findProfDevice == null)
                {
                    SelectedDeviceProfile = DefaultProfile.NoAccessProfile;
                }
                else
                {
                    SelectedDeviceProfile = findProfDevice.Profile;
                }
                DeviceProfileFreeze = SelectedDeviceProfile;
                // This is assigned after the profile properties change.
                // UpdateAppliedDeviceProfiles must run after it because it reads SelectedDevice.
                mSelectedDevice = value;
                UpdateAppliedDeviceProfiles();
            }
        }

        private GroupDisplay mSelectedGroup;
        public GroupDisplay SelectedGroup
        {
            get
            {
                return mSelectedGroup;
            }
            set
            {
                // Lookup is by reference. A null value matches no entry, so it selects the
                // no-access profile.
                GroupProfileDisplay findProfGroup = mGroupAccess.FirstOrDefault(ga => ReferenceEquals(ga.Group, value));
                if (findProfGroup == null)
                {
                    SelectedGroupProfile = DefaultProfile.NoAccessProfile;
                }
                else
                {
                    SelectedGroupProfile = findProfGroup.Profile;
                }
                GroupProfileFreeze = SelectedGroupProfile;
                mSelectedGroup = value;
            }
        }

        private ProfileDisplay mSelectedDeviceProfile;
        /// <summary>
        /// The profile currently shown for the selected device, which the user can change. Its
        /// reference is compared against the stored entry by ChangeDeviceAssociation and the
        /// DeviceAccess setter.
        /// </summary>
        public ProfileDisplay SelectedDeviceProfile
        {
            get
            {
                return mSelectedDeviceProfile;
            }
            set
            {
                // Changes are detected by reference, so an equal but distinct profile object still
                // raises a notification.
                if (!ReferenceEquals(mSelectedDeviceProfile, value))
                {
                    mSelectedDeviceProfile = value;
                    OnPropertyChanged("SelectedDeviceProfile", true);
                }
            }
        }

        private ProfileDisplay mDeviceProfileFreeze;
        /// <summary>
        /// Snapshot of the selector's value when a device was selected or its stored profile last
        /// changed. It can only be set inside this class.
        /// </summary>
        public ProfileDisplay DeviceProfileFreeze
        {
            get
            {
                return mDeviceProfileFreeze;
            }
            private set
            {
                if (!ReferenceEquals(mDeviceProfileFreeze, value))
                {
                    mDeviceProfileFreeze = value;
                    OnPropertyChanged("DeviceProfileFreeze", true);
                }
            }
        }

        private string mAppliedDeviceProfiles;
        /// <summary>
        /// Raises a notification on every assignment, even when the text is unchanged.
        /// </summary>
        public string AppliedDeviceProfiles
        {
            get
            {
                return mAppliedDeviceProfiles;
            }
            set
            {
                mAppliedDeviceProfiles = value;
                OnPropertyChanged("AppliedDeviceProfiles", true);
            }
        }

        private ProfileDisplay mSelectedGroupProfile;
        public ProfileDisplay SelectedGroupProfile
        {
            get
            {
                return mSelectedGroupProfile;
            }
            set
            {
                if (!ReferenceEquals(mSelectedGroupProfile, value))
                {
                    mSelectedGroupProfile = value;
                    OnPropertyChanged("SelectedGroupProfile", true);
                }
            }
        }

        private ProfileDisplay mGroupProfileFreeze;
        /// <summary>
        /// Group counterpart of DeviceProfileFreeze, except that its setter is public.
        /// </summary>
        public ProfileDisplay GroupProfileFreeze
        {
            get
            {
                return mGroupProfileFreeze;
            }
            set
            {
                if (!ReferenceEquals(mGroupProfileFreeze, value))
                {
                    mGroupProfileFreeze = value;
                    OnPropertyChanged("GroupProfileFreeze", true);
                }
            }
        }

        private EmployeeCurrentDisplay mEmployeeCurrent;
        /// <summary>
        /// Write-only. Each assignment recomputes the viewability flags for the employee who is
        /// viewing this one.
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
        /// History can be viewed if the viewing employee's admin profile allows the employee list,
        /// if they are admin for this employee's zone, or if neither employee has a zone. The edit
        /// view also requires that this employee is not deactivated. With no viewing employee, both
        /// flags are false.
        /// </summary>
        private void IsVisibleRefresh()
        {
            //History is a little bit of a mix of permissions, normally you would be invisible if unauthorized, but we use the validation system for vistors and we decided that it would be beneficial to let them see the edit button so that they would know that there is data, but the button would just direct them to their administrator
            bool historyViewable = false;
            if (mEmployeeCurrent != null)
            {
                historyViewable = mEmployeeCurrent.EmployeeCurrent.AdminProfile.GetPermission(AlriTra.Common.AdminProfileTasks.DisplayEmployeeList)
                                 || mEmployeeCurrent.IsAdminForZone(Zone) || (Zone == null && mEmployeeCurrent.EmployeeCurrent.Zone == null);
            }
            // Assigned to the field directly, so HistoryViewable raises no change notification.
            mHistoryViewable = historyViewable;
            ViewableToCurrentEmployee = historyViewable && !Deactivated;
        }

        private bool mViewableToCurrentEmployee;
        public bool ViewableToCurrentEmployee
        {
            get
            {
                return mViewableToCurrentEmployee;
            }
            set
            {
                if (value != mViewableToCurrentEmployee)
                {
                    mViewableToCurrentEmployee = value;
                    OnPropertyChanged("ViewableToCurrentEmployee", true);
                }
            }
        }
        private bool mHistoryViewable;
        public bool HistoryViewable
        { get { return mHistoryViewable; } }

        /// <summary>
        /// Creates an entry with id -2 that has only a last name. Name therefore equals the given
        /// string, or is empty when the string is null.
        /// </summary>
        public EmployeeDisplay(string name)
        {
            mId = -2;
            mLastName = name;
            mName = GetName();
        }

        /// <summary>
        /// Provides a primary constructor for reuse
        /// </summary>
        /// <param name="id">-1 for insert</param>
        /// <param name="firstName">first name</param>
        /// <param name="middleInitial">middle initial</param>
        /// <param name="lastName">last name</param>
        /// <param name="title">job title or nickname if applicable</param>
        /// <param name="number">employee number</param>
        /// <param name="badge">badge number if applicable</param>
        /// <param name="deactivated">indicates whether employee is deletable</param>
        public EmployeeDisplay(int id, string firstName, string middleInitial, string lastName, string title, string number, string badge, bool deactivated, string userName, string emailAddress, string cellNumber, int? cellCarrier, ProfileDisplay adminProfile, DateTime? imageUpdateTime, DateTime? biometricsUpdateTime, DateTime? biometricsFaceUpdateTime, ZoneDisplay zone, EmployeeCurrentDisplay employeeCurrent)
        {
            // Fields are assigned directly, so construction raises no notifications. Associations,
            // password and selection start empty.
            mId = id;
            mFirstName = firstName;
            mMiddleInitial = middleInitial;
            mLastName = lastName;
            mTitle = title;
            mNumber = number;
            mBadge = badge;
            mDeactivated = deactivated;
            mUserName = userName;
            mEmailAddress = emailAddress;
            mCellNumber = cellNumber;
            mCellCarrier = cellCarrier;
            mAdminProfile = adminProfile;
            mImageUpdateTime = imageUpdateTime;
            mBiometricsUpdateTime = biometricsUpdateTime;
            mBiometricsFaceUpdateTime = biometricsFaceUpdateTime;
            // Computed after every name part has been assigned, because GetName reads all of them.
            mName = GetName();
            mZone = zone;
            // Set last, through the property, because IsVisibleRefresh reads Zone and Deactivated,
            // which must already hold their values.
            EmployeeCurrent = employeeCurrent;
        }

        /// <summary>
        /// Maps the service record onto the primary constructor; the field names differ, for
        /// example EmployeeNumber becomes Number, Carrier becomes CellCarrier and CellPhone becomes
        /// CellNumber.
        /// </summary>
        public EmployeeDisplay(WcfEmployee wcfData, ProfileDisplay adminProfile, ZoneDisplay zone, EmployeeCurrentDisplay employeeCurrent) :
            this(wcfData.EmployeeId, wcfData.FirstName, wcfData.MiddleInitial,
            wcfData.LastName, wcfData.Title, wcfData.EmployeeNumber, wcfData.BadgeNumber, wcfData.Deactivated,
            wcfData.UserName, wcfData.Email, wcfData.CellPhone, wcfData.Carrier, adminProfile, wcfData.ImageUpdated,
            wcfData.BiometricsUpdated, wcfData.BiometricsFaceUpdated, zone, employeeCurrent)
        {

        }
        public IEmployeeId Copy()
        {
            // MemberwiseClone makes a shallow copy, so the clone shares the access lists, profiles
            // and zone objects with this instance.
            return (IEmployeeId)MemberwiseClone();
        }

        /// <summary>
        /// When a selected(this)/group profile is changed, we trigger this function to determine whether to post this(instance) access profile on the garden or not.
        /// It doesn't need to be done in any other situation because the access for a group should not change after adding it.
        /// </summary>
        public void UpdateAppliedDeviceProfiles()
        {
            // Produces newline-separated "Profile (Owner)" lines. An administrator line comes
            // first when the admin profile has full access, or when it has zone-admin rights and
            // the selected device is in this employee's zone either directly or through one of its
            // groups. Then there is one line for each group whose assigned devices include the
            // selected device by reference. For example, full access "Ops" plus group "Dock" with
            // profile "Day" gives the administrator line with "(Ops)", then "Day (Dock)".
            StringBuilder profileGen = new StringBuilder();
            if (AdminProfile != null)
            {
                // FullBoxAccess permission always produces the administrator line, whatever device is
                // selected.
                if (AdminProfile.GetPermission(AlriTra.Common.AdminProfileTasks.FullBoxAccess))
                {
                    profileGen.Append(string.Format("{0} ({1})", AlriTra.Common.ProfileConsts.Administrator, AdminProfile.Name));
                }
                else if ((SelectedDevice != null) && (Zone != null) &&
                         ((SelectedDevice.Zone != null && SelectedDevice.Zone.Id == Zone.Id)
                          || (SelectedDevice.GroupMemberships.Any(g => g.Zone != null && g.Zone.Id == Zone.Id))))
                {//This is main garden and this employee is admin for zone
                    // Zone-admin rights produce a line only when the zone test above passed;
                    // otherwise no administrator line is written.
                    if (AdminProfile.GetPermission(AlriTra.Common.AdminProfileTasks.ZoneAdmin))
                    {
                        profileGen.Append(string.Format("{0} ({1})", AlriTra.Common.ProfileConsts.Administrator, AdminProfile.Name));
                    }
                }
            }
            foreach (GroupProfileDisplay group in GroupAccess)
            {
                // When no device is selected, the reference test matches no non-null device, so no
                // group lines are added.
                if (group.Group.DevicesAssigned.Any(d => ReferenceEquals(d, SelectedDevice)))
                {
                    // The separator goes only between lines, so the text never starts with a
                    // newline.
                    if (profileGen.Length > 0)
                    {
                        profileGen.Append("\n");
                    }
                    profileGen.Append(string.Format("{0} ({1})", group.Profile.Name, group.Group.Name));
                }
            }
            AppliedDeviceProfiles = profileGen.ToString();
        }

        /// <summary>
        /// This function simplifies the action of a special case where the relationships have to be established after base class construction.
        /// </summary>
        /// <param name="groupProfiles"></param>
        /// <param name="deviceProfiles"></param>
        /// <param name="addingNewItemToList">for debug, no other known differenece, always true when fresh employee list by the way</param>
        public void InitializeAssociations(List<GroupProfileDisplay> groupProfiles, List<DeviceProfileDisplay> deviceProfiles, bool addingNewItemToList)
        {
            // When true, the lists go through the property setters, which push each association to
            // its group or device and rebuild the applied text. When false, the fields are
            // replaced directly with no propagation and no text rebuild.
            if (addingNewItemToList)
            {
                GroupAccess = groupProfiles;
                DeviceAccess = deviceProfiles;
            }
            else
            {
                mGroupAccess = groupProfiles;
                mDeviceAccess = deviceProfiles;
            }
        }

        /// <summary>
        /// Uses the setters so that groups and devices missing from the update are told the
        /// employee has no access, and new ones are told the employee's profile.
        /// </summary>
        private void UpdateRelationshipsFrom(EmployeeDisplay update)
        {
            GroupAccess = update.GroupAccess; //GroupAccess has its own rules and processing, this is the clearest way to get that done
            DeviceAccess = update.DeviceAccess;
        }
        /// <summary>
        /// Builds the edit copy through the primary constructor. The copy gets the same id and
        /// fields but empty access lists, no password and no selection, and its visibility is
        /// computed from the shared viewing employee.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new EmployeeDisplay(mId, mFirstName, mMiddleInitial, mLastName, mTitle, mNumber, mBadge, mDeactivated, mUserName, mEmailAddress, mCellNumber, mCellCarrier, mAdminProfile, mImageUpdateTime, mBiometricsUpdateTime, mBiometricsFaceUpdateTime, mZone, mEmployeeCurrent);
        }

        /// <summary>
        /// Copies the editable scalar fields from another instance. It leaves the id, viewing
        /// employee, password, selection and access lists untouched; Update handles the lists
        /// separately.
        /// </summary>
        protected override void ShallowCopyFrom(object copy)
        {
            EmployeeDisplay copyTypd = (EmployeeDisplay)copy;
            mFirstName = copyTypd.mFirstName;
            mMiddleInitial = copyTypd.mMiddleInitial;
            mLastName = copyTypd.mLastName;
            mTitle = copyTypd.mTitle;
            mNumber = copyTypd.mNumber;
            mBadge = copyTypd.mBadge;
            mDeactivated = copyTypd.mDeactivated;
            mUserName = copyTypd.mUserName;
            mEmailAddress = copyTypd.mEmailAddress;
            mCellNumber = copyTypd.mCellNumber;
            mCellCarrier = copyTypd.mCellCarrier;
            mAdminProfile = copyTypd.mAdminProfile;
            mImageUpdateTime = copyTypd.mImageUpdateTime;
            mBiometricsUpdateTime = copyTypd.mBiometricsUpdateTime;
            mBiometricsFaceUpdateTime = copyTypd.mBiometricsFaceUpdateTime;
            mZone = copyTypd.mZone;
            // Goes through the private Name setter so bound views are told the display name may
            // have changed.
            Name = GetName();
        }
        public override void DoneWithEdits()
        {
            // Clears the pending-password flag, which also discards the password, before the base
            // finishes the edit.
            PasswordChanged = false;
            base.DoneWithEdits();
        }

        /// <summary>
        ///  Private property updates are not to be posted to the concurrent edit
        /// </summary>
        /// <param name="update"></param>
        private void PostUpdatesToEditCopy(EmployeeDisplay update)
        {
            // Does a per-field three-way merge. If the edit copy still holds this instance's
            // current value, meaning the user has not changed that field, it takes the update's
            // value; otherwise the user's edit is kept. For example, with an original Title of "A"
            // and an update of "B", an edit copy showing "A" becomes "B", while one showing "C"
            // stays "C".
            EmployeeDisplay editVersion = (EmployeeDisplay)EditCopy;
            if (editVersion != null)
            {
                #region Point passing structure

                // The comparisons use this instance's values before the update, so this method
                // must run before ShallowCopyFrom overwrites them.
                if (editVersion.mFirstName == mFirstName)
                {
                    editVersion.mFirstName = update.mFirstName;
                }

                if (editVersion.mMiddleInitial == mMiddleInitial)
                {
                    editVersion.mMiddleInitial = update.mMiddleInitial;
                }

                if (editVersion.mLastName == mLastName)
                {
                    editVersion.mLastName = update.mLastName;
                }

                if (editVersion.mTitle == mTitle)
                {
                    editVersion.mTitle = update.mTitle;
                }

                if (editVersion.mNumber == mNumber)
                {
                    editVersion.mNumber = update.mNumber;
                }

                if (editVersion.mBadge == mBadge)
                {
                    editVersion.mBadge = update.mBadge;
                }

                if (editVersion.mDeactivated == mDeactivated)
                {
                    editVersion.mDeactivated = update.mDeactivated;
                }

                if (editVersion.mUserName == mUserName)
                {
                    editVersion.mUserName = update.mUserName;
                }

                if (editVersion.mEmailAddress == mEmailAddress)
                {
                    editVersion.mEmailAddress = update.mEmailAddress;
                }
                if (editVersion.mCellNumber == mCellNumber)
                {
                    editVersion.mCellNumber = update.mCellNumber;
                }

                if (editVersion.mCellCarrier == mCellCarrier)
                {
                    editVersion.mCellCarrier = update.mCellCarrier;
                }

                if (editVersion.mAdminProfile == mAdminProfile)
                {
                    editVersion.mAdminProfile = update.mAdminProfile;
                }

                if (editVersion.mImageUpdateTime == mImageUpdateTime)
                {
                    editVersion.mImageUpdateTime = update.mImageUpdateTime;
                }

                if (editVersion.mBiometricsUpdateTime == mBiometricsUpdateTime)
                {
                    editVersion.mBiometricsUpdateTime = update.mBiometricsUpdateTime;
                }

                if (editVersion.mBiometricsFaceUpdateTime == mBiometricsFaceUpdateTime)
                {
                    editVersion.mBiometricsFaceUpdateTime = update.mBiometricsFaceUpdateTime;
                }

                if (editVersion.mZone == mZone)
                {
                    editVersion.mZone = update.mZone;
                }

                #endregion
                // Fields were written directly without notifications, so the name is rebuilt and
                // Refresh is called for the edit copy's bindings.
                editVersion.Name = editVersion.GetName();
                editVersion.Refresh();
            }
        }

        /// <summary>
        /// Order matters here: the edit copy is merged against the old values first, then this
        /// instance's fields are overwritten, then associations are diffed through their setters,
        /// and finally visibility is recomputed from the new zone and deactivation state.
        /// </summary>
        public void Update(EmployeeDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            UpdateRelationshipsFrom(update);
            IsVisibleRefresh();
            Refresh();
        }

        public WcfEmployee ToWcfNoRelationships()
        {
            // A null admin profile is sent as -1 and a null zone as a null ZoneId. Password is the
            // pending value, which is null unless it has been set since the flag was last cleared.
            return new WcfEmployee { EmployeeId = Id, AdminProfileId=AdminProfile == null ? -1 : AdminProfile.Id, BadgeNumber = Badge, Carrier = CellCarrier, CellPhone = CellNumber, Deactivated = Deactivated, EmployeeNumber = Number, Email=EmailAddress, FirstName = FirstName, MiddleInitial=MiddleInitial, LastName=LastName, ImageUpdated=this.ImageUpdateTime, BiometricsUpdated = this.BiometricsUpdateTime, BiometricsFaceUpdated = BiometricsFaceUpdateTime, Password = mPassword, Title=Title, UserName=UserName,
                ZoneId = (Zone == null ? (int?)null : Zone.Id)
            };
        }
        public WcfEmployee ToWcfWithRelationships()
        {
            WcfEmployee result = ToWcfNoRelationships();
            // Devices are identified by serial number and groups by id. No-access entries are
            // absent because the association methods remove them from the lists.
            result.Boxes = DeviceAccess.Select(dp => new WcfEmployeeBoxes { SerialNumber = dp.Device.SerialNumber, ProfileId = dp.Profile.Id }).ToArray();
            result.Groups = GroupAccess.Select(gp => new WcfEmployeeGroups { GroupId = gp.Group.Id, ProfileId = gp.Profile.Id }).ToArray();
            return result;
        }

        public WcfEmployeeProfiles SelectedProfileToWcf()
        {
            // Sends -1 when no profile has been selected.
            return new WcfEmployeeProfiles(Id, SelectedDeviceProfile == null ? -1 : SelectedDeviceProfile.Id);
        }
        /// <summary>
        /// Clears the zone on this instance and on any edit copy by writing the fields directly,
        /// then raises Zone on both so their bindings update.
        /// </summary>
        public void ClearZone()
        {
            mZone = null;
            if (EditCopy != null)
            {
                EmployeeDisplay editVersion = (EmployeeDisplay)EditCopy;
                editVersion.mZone = null;
                editVersion.OnPropertyChanged("Zone", true);
            }
            OnPropertyChanged("Zone", true);
        }

        public override bool Equals(object obj)
        {
            EmployeeDisplay employee = obj as EmployeeDisplay;
            if (employee == null)
            {
                return false;
            }
            // Only the id is compared, so an instance and its edit copy are equal, and so are any
            // two instances built by the name-only constructor, since both have id -2.
            return (this.Id == employee.Id);
        }

        public override int GetHashCode()
        {
            // Matches Equals by hashing on the id alone.
            return Id;
        }

        /// <summary>
        /// There is no object-level error; all validation is per property, through the indexer.
        /// </summary>
        public string Error { get { return String.Empty; } }
        /// <summary>
        /// A null result means the property is valid. Number must contain something besides
        /// whitespace. CellNumber may be empty, but otherwise it must be exactly 10 characters that
        /// parse as a long, so "5551234567" passes, "555123456" fails the length check, and
        /// "555-123-45" fails the parse.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                String result = null;
                switch (propertyName)
                {
                    case "Number":
                        if (String.IsNullOrWhiteSpace(mNumber))
                        {
                            result = Common.Resources.GUIStrings.InvalidEmployeeNumber;
                        }
                        break;
                    case "CellNumber":
                        if (!string.IsNullOrEmpty(mCellNumber))
                        {
                            if (mCellNumber.Length != 10)
                            {
                                result = "cell number must be 10 digits (US format support only";
                            }
                            else
                            {
                                long telNo;
                                if (!long.TryParse(mCellNumber, out telNo))
                                {
                                    result = "cell number not valid format";
                                }
                            }
                        }
                        break;
                }
                return result;
            }
        }
    }
}
