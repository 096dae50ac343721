/*
 * Holds one inventory item's data for display and editing, and raises a change notification from
 * each setter whose value actually changes. While an alias is assigned, Description, PartNumber,
 * VerificationRequired and ImageUpdateTime are read from the alias and their setters do nothing,
 * but the item's own fields are kept and are what ToWcf sends. MakeEditCopy builds an edit copy
 * with its own statuses collection. Update must merge incoming values into that copy first,
 * keeping any field the user changed there, and only then overwrite this instance and call
 * Refresh. The class also converts to WcfTool and checks clear-status permissions through the
 * device's combined employee profile.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using AlriTra.Common;
using AtcDataContracts;

#pragma warning disable 1591

namespace DranoRio.DisplayClasses
{
    public class InventoryDisplay : EditableCopy
    {
        #region Properties

        readonly int mId;
        public int Id { get { return mId; } }

        readonly int mDrawer;
        public int Drawer { get { return mDrawer; } }
        
        string mRfidTag;
        public string RfidTag
        {
            get { return mRfidTag; }
            set
            {
                if (value != mRfidTag)
                {
                    mRfidTag = value;
                    OnPropertyChanged("RfidTag");
                }
            }
        }

        int? mColorTag;
        public int? ColorTag
        {
            get { return mColorTag; }
            set
            {
                int? val = value;
                if (val != mColorTag)
                {
                    mColorTag = val;
                    OnPropertyChanged("ColorTag");
                }
            }
        }

        DetectionTypeFlags mDetectionType;
        public DetectionTypeFlags DetectionType
        {
            get { return mDetectionType; }
            set
            {
                if (value != mDetectionType)
                {
                    mDetectionType = value;
                    // The localized text is recomputed before the DetectionType notification is
                    // raised, so listeners reacting to DetectionType already see the matching
                    // text. The private setter below raises its own notification only if the text
                    // differs.
                    DetectionTypeLocalized = DeviceHardware.ConvertToLocalizedString(mDetectionType);
                    OnPropertyChanged("DetectionType");
                }
            }
        }

        string mDetectionTypeLocalized;
        public string DetectionTypeLocalized
        {
            get { return mDetectionTypeLocalized; }
            // Private, so the text can only change through the DetectionType setter, which keeps
            // it in line with mDetectionType.
            private set
            {
                if (value != mDetectionTypeLocalized)
                {
                    mDetectionTypeLocalized = value;
                    OnPropertyChanged("DetectionTypeLocalized");
                }
            }
        }

        string mDescription;
        public string Description
        {
            // With an alias assigned, the alias text is returned and mDescription is left
            // untouched, so the item's own text shows again once ChangeAliasAssociation clears the
            // alias.
            get { return AliasAssigned == null ? mDescription : AliasAssigned.Description; }
            // While an alias is assigned, writes are dropped with no notification and mDescription
            // keeps its old value.
            set
            {
                // The description is modified by the alias it was assigned.
                if (AliasAssigned == null && value != mDescription)
                {
                    mDescription = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        string mDefaultDescription;
        public string DefaultDescription
        {
            // Has no setter; it changes only through the constructor, ShallowCopyFrom or the
            // edit-copy merge.
            get { return mDefaultDescription; }
        }

        string mPartNumber;
        public string PartNumber
        {
            // Follows the same alias rule as Description: the alias part number wins while
            // assigned, and mPartNumber is kept for ToWcf.
            get { return AliasAssigned == null ? mPartNumber : AliasAssigned.PartNumber; }
            set
            {
                // The part number is modified by the alias
                if (AliasAssigned == null && value != mPartNumber)
                {
                    mPartNumber = value;
                    OnPropertyChanged("PartNumber");
                }
            }
        }

        string mDefaultPartNumber;
        public string DefaultPartNumber { get { return mDefaultPartNumber; } }

        EmployeeDisplay mIssuedToEmployee;
        public EmployeeDisplay IssuedToEmployee
        {
            get { return mIssuedToEmployee; }
            set
            {
                if (value != mIssuedToEmployee)
                {
                    mIssuedToEmployee = value;
                    OnPropertyChanged("IssuedToEmployee");
                }
            }
        }

        DateTime? mIssuedTime;
        public DateTime? IssuedTime { get { return mIssuedTime; } }

        LocationDisplay mParentLocation;
        public LocationDisplay ParentLocation { get { return mParentLocation; } }

        LocationDisplay mChildLocation;
        public LocationDisplay ChildLocation { get { return mChildLocation; } }

        string mWorkOrder;
        public string WorkOrder { get { return mWorkOrder; } }
        
        DeviceDisplay mDevice;
        public DeviceDisplay Device { get { return mDevice; } }

        string mUserDefined01;
        public string UserDefined01
        {
            get { return mUserDefined01; }
            set
            {
                if (value != mUserDefined01)
                {
                    // Empty text is stored as null. For example, setting "" while the field holds
                    // "A" stores null, and a notification is still raised. The constructor stores
                    // its argument as given.
                    mUserDefined01 = value == string.Empty ? null : value;
                    OnPropertyChanged("UserDefined01");
                }
            }
        }

        string mUserDefined02;
        public string UserDefined02
        {
            get { return mUserDefined02; }
            set
            {
                if (value != mUserDefined02)
                {
                    mUserDefined02 = value == string.Empty ? null : value;
                    OnPropertyChanged("UserDefined02");
                }
            }
        }

        bool mVerificationRequired;
        public bool VerificationRequired
        {
            // Alias-driven like Description, so a checkbox bound here shows the alias value and
            // cannot change the item's own flag while an alias is assigned.
            get { return AliasAssigned == null ? mVerificationRequired : AliasAssigned.VerificationRequired; }
            set
            {
                // When assigned, overridden by alias.
                if (AliasAssigned == null && value != mVerificationRequired)
                {
                    mVerificationRequired = value;
                    OnPropertyChanged("VerificationRequired");
                }
            }
        }
        DateTime? mImageUpdateTime;
        public DateTime? ImageUpdateTime
        {
            // Reads the alias image time while an alias is assigned. Writes are ignored in that
            // state.
            get { return AliasAssigned == null ? mImageUpdateTime : AliasAssigned.ImageUpdateTime; }
            set
            {
                // The image update time is changed by the alias
                if (AliasAssigned == null)
                {
                    if (value != mImageUpdateTime)
                    {
                        mImageUpdateTime = value;
                        OnPropertyChanged("ImageUpdateTime");
                    }
                }
            }
        }
        
        DateTime? mCalibrationDate;
        public DateTime? CalibrationDate
        {
            get { return mCalibrationDate; }
            set
            {
                if (value != mCalibrationDate)
                {
                    mCalibrationDate = value;
                    OnPropertyChanged("CalibrationDate");
                }
            }
        }

        DateTime? mInspectionDate;
        public DateTime? InspectionDate
        {
            get { return mInspectionDate; }
            set
            {
                if (value != mInspectionDate)
                {
                    mInspectionDate = value;
                    OnPropertyChanged("InspectionDate");
                }
            }
        }

        string mStatusLocalized;
        public string StatusLocalized
        {
            get { return mStatusLocalized; }
            set
            {
                if (mStatusLocalized != value)
                {
                    mStatusLocalized = value;
                    OnPropertyChanged("StatusLocalized", true);
                }
            }
        }
        /// <summary>
        /// Joins the NameCommon text of each status with a newline. A null or empty list gives an
        /// empty string. For example, statuses named A and B give "A\nB".
        /// </summary>
        static string LocalizeStatusToString(System.Collections.Generic.IList<InventoryStatusDisplay> statuses)
        {
            const string lineFeed = "\n";
            return statuses != null && statuses.Count > 0
                ? string.Join(lineFeed, from st in statuses
                                                  select st.Status.NameCommon.ToString())
                : string.Empty;
        }

        /// <summary>
        /// Needs to be called after the statuses change, because neither the Statuses setter nor
        /// changes inside the collection update StatusLocalized.
        /// </summary>
        public void RefreshLocalizedStatusString()
        {
            StatusLocalized = LocalizeStatusToString(Statuses);
        }

        ObservableCollection<InventoryStatusDisplay> mStatuses;
        public ObservableCollection<InventoryStatusDisplay> Statuses
        {
            get { return mStatuses; }
            // Raises a notification on every set, even when the same collection is assigned again.
            set
            {
                mStatuses = value;
                OnPropertyChanged("Statuses");
            }
        }
        
        bool mDeactivated;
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

        InventoryAliasDisplay mAliasAssigned;
        public InventoryAliasDisplay AliasAssigned
        {
            get { return mAliasAssigned; }
            // The same alias is pushed to the edit copy first, through its own setter, so both
            // objects read alias-driven values and raise notifications. Notifications then follow
            // for the alias and for the properties whose getters depend on it.
            private set
            {
                var editCopy = EditCopy as InventoryDisplay;
                if (editCopy != null)
                {
                    editCopy.AliasAssigned = value;
                }
                mAliasAssigned = value;
                OnPropertyChanged("AliasAssigned", true);
                OnPropertyChanged("PartNumber", true);
                OnPropertyChanged("Description", true);
                OnPropertyChanged("VerificationRequired", true);
            }
        }
        
        /// <summary>
        /// With isMember true the given alias is assigned. With false the alias is cleared whatever
        /// alias is passed in, and the item's own description, part number and flags show again.
        /// </summary>
        public void ChangeAliasAssociation(InventoryAliasDisplay alias, bool isMember)
        {
            if (isMember)
                AliasAssigned = alias;
            else
                AliasAssigned = null;
        }

        #endregion

        #region Construction/initializers/assign/copy methods

        /// <summary>
        /// Arguments are stored as given, including the statuses collection reference. Only the
        /// localized detection type is computed, from detectionType, rather than passed in.
        /// </summary>
        public InventoryDisplay(int id, int drawer, string tag, int? colorTag, DetectionTypeFlags detectionType, string description, string defaultDescription,
            string partNumber, string defaultPartNumber, EmployeeDisplay issuedToEmployee, DateTime? issuedTime, LocationDisplay parentLocation, 
            LocationDisplay childLocation, string workOrder, DeviceDisplay device, string userDefined01, string userDefined02, bool verificationRequired, 
            DateTime? imageUpdatedTime, DateTime? calibrationDate, DateTime? inspectionDate, bool deactivated, InventoryAliasDisplay alias, 
            ObservableCollection<InventoryStatusDisplay> statuses, string statusLocalized)
        {
            mId = id;
            mDrawer = drawer;
            mRfidTag = tag;
            mColorTag = colorTag;
            mDetectionType = detectionType;
            mDetectionTypeLocalized = DeviceHardware.ConvertToLocalizedString(mDetectionType);
            mDescription = description;
            mDefaultDescription = defaultDescription;
            mPartNumber = partNumber;
            mDefaultPartNumber = defaultPartNumber;
            mIssuedToEmployee = issuedToEmployee;
            mIssuedTime = issuedTime;
            mParentLocation = parentLocation;
            mChildLocation = childLocation;
            mWorkOrder = workOrder;
            mDevice = device;
            mUserDefined01 = userDefined01;
            mUserDefined02 = userDefined02;
            mVerificationRequired = verificationRequired;
            mImageUpdateTime = imageUpdatedTime;
            mCalibrationDate = calibrationDate;
            mInspectionDate = inspectionDate;
            mDeactivated = deactivated;
            mAliasAssigned = alias;
            mStatuses = statuses;
            mStatusLocalized = statusLocalized;
        }

        /// <summary>
        /// The copy shares every referenced object (employee, locations, device, alias and the
        /// status items) but gets a new ObservableCollection. Adding or removing statuses on the
        /// copy therefore leaves this list unchanged.
        /// </summary>
        protected override object MakeEditCopy()
        {
            return new InventoryDisplay(mId, mDrawer, mRfidTag, mColorTag, mDetectionType, mDescription, mDefaultDescription, mPartNumber,
                mDefaultPartNumber, mIssuedToEmployee, mIssuedTime, mParentLocation, mChildLocation, mWorkOrder, mDevice, 
                mUserDefined01, mUserDefined02, mVerificationRequired, mImageUpdateTime, mCalibrationDate, mInspectionDate, 
                mDeactivated, mAliasAssigned, mStatuses == null ? null : new ObservableCollection<InventoryStatusDisplay>(mStatuses), 
                mStatusLocalized);
        }

        /// <summary>
        /// Overwrites every field except the readonly Id and Drawer, which keep this instance's
        /// values. It raises no notifications, so callers such as Update call Refresh afterwards. A
        /// source that is not an InventoryDisplay fails the cast.
        /// </summary>
        protected override void ShallowCopyFrom(Object copy)
        {
            var src = (InventoryDisplay)copy;
            mRfidTag = src.mRfidTag;
            mColorTag = src.mColorTag;
            mDetectionType = src.mDetectionType;
            mDetectionTypeLocalized = src.mDetectionTypeLocalized;
            mDescription = src.mDescription;
            mDefaultDescription = src.mDefaultDescription;
            mPartNumber = src.mPartNumber;
            mDefaultPartNumber = src.mDefaultPartNumber;
            mIssuedToEmployee = src.mIssuedToEmployee;
            mIssuedTime = src.mIssuedTime;
            mParentLocation = src.mParentLocation;
            mChildLocation = src.mChildLocation;
            mWorkOrder = src.mWorkOrder;
            mDevice = src.mDevice;
            mUserDefined01 = src.mUserDefined01;
            mUserDefined02 = src.mUserDefined02;
            mVerificationRequired = src.mVerificationRequired;
            mImageUpdateTime = src.mImageUpdateTime;
            mCalibrationDate = src.mCalibrationDate;
            mInspectionDate = src.mInspectionDate;
            mDeactivated = src.mDeactivated;
            mAliasAssigned = src.mAliasAssigned;
            // A fresh collection is made so this instance never holds the same list object as the
            // source.
            mStatuses = src.mStatuses == null ? null : new ObservableCollection<InventoryStatusDisplay>(src.mStatuses);
            mStatusLocalized = src.StatusLocalized;
        }
        
        /// <summary>
        /// Merges in three ways. Each edit-copy field is compared with this instance's value from
        /// before the update. If they match, the user has not changed it, so the update's value is
        /// taken; otherwise the user's edit is kept. For example, with "Wrench" here and in the
        /// copy and "Hex wrench" in the update, the copy becomes "Hex wrench"; if the copy held "My
        /// wrench", it stays. This only works while this instance still holds its old values, hence
        /// the call before ShallowCopyFrom.
        /// </summary>
        void PostUpdatesToEditCopy(InventoryDisplay update)
        {
            var editCopy = (InventoryDisplay)EditCopy;
            if (editCopy != null)
            {
                // Update only if not changed in the editCopy
                if (editCopy.mDescription == mDescription)
                    editCopy.mDescription = update.mDescription;
                if (editCopy.mRfidTag == mRfidTag)
                    editCopy.mRfidTag = update.mRfidTag;
                if (editCopy.mColorTag == mColorTag)
                    editCopy.mColorTag = update.mColorTag;
                // The detection type and its localized text move together so the copy never pairs
                // one type with another type's text.
                if (editCopy.mDetectionType == mDetectionType)
                {
                    editCopy.mDetectionType = update.mDetectionType;
                    editCopy.mDetectionTypeLocalized = update.mDetectionTypeLocalized;
                }
                if (editCopy.mDefaultDescription == mDefaultDescription)
                    editCopy.mDefaultDescription = update.mDefaultDescription;
                if (editCopy.mPartNumber == mPartNumber)
                    editCopy.mPartNumber = update.mPartNumber;
                if (editCopy.mDefaultPartNumber == mDefaultPartNumber)
                    editCopy.mDefaultPartNumber = update.mDefaultPartNumber;
                if (editCopy.mIssuedToEmployee == mIssuedToEmployee)
                    editCopy.mIssuedToEmployee = update.mIssuedToEmployee;
                if (editCopy.mIssuedTime == mIssuedTime)
                    editCopy.mIssuedTime = update.mIssuedTime;
                if (editCopy.mParentLocation == mParentLocation)
                    editCopy.mParentLocation = update.mParentLocation;
                if (editCopy.mChildLocation == mChildLocation)
                    editCopy.mChildLocation = update.mChildLocation;
                if (editCopy.mWorkOrder == mWorkOrder)
                    editCopy.mWorkOrder = update.mWorkOrder;
                if (editCopy.mDevice == mDevice)
                    editCopy.mDevice = update.mDevice;
                if (editCopy.mUserDefined01 == mUserDefined01)
                    editCopy.mUserDefined01 = update.mUserDefined01;
                if (editCopy.mUserDefined02 == mUserDefined02)
                    editCopy.mUserDefined02 = update.mUserDefined02;
                if (editCopy.mVerificationRequired == mVerificationRequired)
                    editCopy.mVerificationRequired = update.mVerificationRequired;
                if (editCopy.mImageUpdateTime == mImageUpdateTime)
                    editCopy.mImageUpdateTime = update.mImageUpdateTime;
                if (editCopy.mCalibrationDate == mCalibrationDate)
                    editCopy.mCalibrationDate = update.mCalibrationDate;
                if (editCopy.mInspectionDate == mInspectionDate)
                    editCopy.mInspectionDate = update.mInspectionDate;
                if (editCopy.mDeactivated == mDeactivated)
                    editCopy.mDeactivated = update.mDeactivated;
                if (editCopy.mAliasAssigned == mAliasAssigned)
                    editCopy.mAliasAssigned = update.mAliasAssigned;
                // Remove those that are no longer in the statuses list
                if (mStatuses != null)
                {
                    // For each status here that the update no longer has, the entry with equal
                    // fields is removed from the copy. Matching uses AreFieldsEqual, so type,
                    // employee and date must all agree. An entry the user already removed from the
                    // copy is simply not found.
                    foreach (var status in mStatuses.ToList())
                    {
                        var matchingStatus = update.mStatuses
                                                ?.FirstOrDefault(s => s.AreFieldsEqual(status));
                        if (matchingStatus == null)
                        {
                            var cpyStatus = editCopy.mStatuses.FirstOrDefault(s => s.AreFieldsEqual(status));
                            if (cpyStatus != null)
                                editCopy.mStatuses.Remove(cpyStatus);
                                    
                        }
                    }
                }
                // A status in the update with no equal entry in this instance's old list is new
                // and is added to the copy. It is skipped if the copy already holds a status of
                // the same Status type, matched by == rather than by all fields. A status present
                // in both the old list and the update counts as unchanged and is not re-added,
                // even if the user deleted it from the copy.
                if (update.mStatuses != null)
                {
                    if (editCopy.mStatuses == null)
                        editCopy.mStatuses = new ObservableCollection<InventoryStatusDisplay>();
                    // add those that are new.
                    foreach (var status in update.mStatuses.ToList())
                    {
                        var matchingStatus = mStatuses?.FirstOrDefault(s => s.AreFieldsEqual(status));
                        if (matchingStatus == null)
                        {
                            var statusExists = editCopy.mStatuses.Any(s => s.Status == status.Status);
                            if (statusExists == false) // don't allow duplicate status inserts
                                editCopy.mStatuses.Add(status);
                        }
                    }
                }

                // The fields above were written directly, bypassing the setters, so the copy is
                // refreshed once after all of them.
                editCopy.Refresh();
            }
        }

        /// <summary>
        /// The order matters. The merge needs this instance's old values, ShallowCopyFrom then
        /// replaces them, and Refresh runs last.
        /// </summary>
        public void Update(InventoryDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }
        #endregion

        #region Convenience-conversion routines

        /// <summary>
        /// Part number, tool name, verification flag and image time come from the item's own fields
        /// rather than the alias-driven properties, so the item's own values are sent even while an
        /// alias is assigned. IssuedTool is built only when an employee is set, and a missing
        /// location gives a null id.
        /// </summary>
        public WcfTool ToWcf()
        {
            return new WcfTool
            {
                CalibrationDate = CalibrationDate,
                Deactivated = Deactivated,
                DefaultPartNumber = DefaultPartNumber,
                DefaultToolName = DefaultDescription,
                DetectionType = mDetectionType,
                Drawer = Drawer,
                InspectionDate = InspectionDate,
                IssuedTool = IssuedToEmployee == null ? null : new WcfIssuedTool
                {
                    ChildId = ChildLocation == null ? (int?)null : ChildLocation.Id,
                    DateIssued = IssuedTime.Value,
                    EmployeeId = IssuedToEmployee.Id,
                    ParentId = ParentLocation == null ? (int?)null : ParentLocation.Id,
                    WorkOrder = WorkOrder
                },
                PartNumber = mPartNumber,
                Tag = mRfidTag,
                ColorTag = mColorTag,
                SerialNumber = Device == null ? null : Device.SerialNumber,
                Statuses = Statuses?.Select(s => s.ToWcf()).ToArray(),
                ToolId = Id,
                ToolName = mDescription,
                UserDefinedField01 = UserDefined01,
                UserDefinedField02 = UserDefined02,
                VerificationRequired = mVerificationRequired,
                ImageUpdated = mImageUpdateTime,
            };
        }
        /// <summary>
        /// Returns false when there is no device. Each listed status id is checked against its own
        /// BoxProfileTasks permission in the device's current combined employee profile. For
        /// example, statusId 2 checks Clear2. Ids 9, 10 and 11, and any id not listed, give false.
        /// </summary>
        public bool CanCurrentEmployeeClearInventoryStatus(int statusId)
        {
            if (Device == null)
            {
                return false;
            }
            bool canClear = false;
            switch (statusId)
            {
                case 1: // smart sharps
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear1);
                    break;
                case 2: // calibrate
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear2);
                    break;
                case 3: // PRESERVE
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear3);
                    break;
                case 4: // inspect
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear4);
                    break;
                case 5: // missing
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear5);
                    break;
                case 6: // service
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear6);
                    break;
                case 7: // aog
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear7);
                    break;
                case 8: // repair
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear8);
                    break;
                case 9: // hard coded in DB as 9
                case 10:
                case 11: // hard coded in DB as 11
                    canClear = false; // no direct method exists to clear this status
                    break;
                case 12: // hard coded in DB as 12
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear12);
                    break;
                case 13: // hardcoded in DB as 13
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear13);
                    break;
                case 14: // sterilize
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear14);
                    break;
                case 15: // salvage
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear15);
                    break;
                case 16: // md
                    canClear = Device.EmployeeCurrentCombinedProfile.GetPermission(BoxProfileTasks.Clear16);
                    break;
                default:
                    break;
            }
            return canClear;
        }

        #endregion
    }
}
