/*
 * Holds the device service-access lockout settings and an access-code-changed flag as an editable
 * copy. It validates the lockout fields for the UI through IDataErrorInfo and builds the
 * WcfDeviceServiceAccess sent to the service. Update merges incoming lockout values into any open
 * edit copy field by field, then copies every field, including the access code and its flag, into
 * the reference copy.
 */
using System.ComponentModel;
using DranoRio.DisplayClasses;
using AtcDataContracts;

namespace ATC_Admin.BusinessClasses
{
    public class DeviceServiceAccessDisplay : EditableCopy, IDataErrorInfo
    {
        private bool mEnableLockOut;
        private int mLockOutAttempts;
        private int mLockOutDurationMinutes;
        private string mAccessCode;
        /// <summary>
        /// Decides whether mAccessCode goes out in ToWcfDeviceServiceAccess; it starts false in
        /// every constructed instance, including each new edit copy.
        /// </summary>
        private bool mAccessCodeChanged;

        public bool EnableLockOut
        {
            get { return mEnableLockOut; }
            set
            {
                if (mEnableLockOut != value)
                {
                    mEnableLockOut = value;
                    OnPropertyChanged("EnableLockOut");
                }
            }
        }

        public int LockOutAttempts
        {
            get { return mLockOutAttempts; }
            set
            {
                if (mLockOutAttempts != value)
                {
                    mLockOutAttempts = value;
                    OnPropertyChanged("LockOutAttempts");
                }
            }
        }

        public int LockOutDurationMinutes
        {
            get { return mLockOutDurationMinutes; }
            set
            {
                if (mLockOutDurationMinutes != value)
                {
                    mLockOutDurationMinutes = value;
                    OnPropertyChanged("LockOutDurationMinutes");
                }
            }
        }

        public bool AccessCodeChanged
        {
            get { return mAccessCodeChanged; }
            set
            {
                if (mAccessCodeChanged != value)
                {
                    mAccessCodeChanged = value;
                    OnPropertyChanged("AccessCodeChanged");
                }
            }
        }

        public DeviceServiceAccessDisplay(bool enableLockout, int maxAttempts, int lockoutDurationMinutes)
        {
            mEnableLockOut = enableLockout;
            mLockOutAttempts = maxAttempts;
            mLockOutDurationMinutes = lockoutDurationMinutes;
            // Establish that the service access code has not changed.
            mAccessCodeChanged = false;
        }

        /// <summary>
        /// The WCF payload carries no access code into this object, so a display built from the
        /// service starts with AccessCodeChanged false.
        /// </summary>
        public DeviceServiceAccessDisplay(WcfDeviceServiceAccess wcfData) :
            this(wcfData.EnableLockOut, wcfData.LockOutAttempts, wcfData.LockOutDurationMinutes)
        { }

        /// <summary>Convert a DeviceServiceAccess to a WcfDeviceServiceAccess for sending to the service.</summary>
        public WcfDeviceServiceAccess ToWcfDeviceServiceAccess()
        {
            var service = new WcfDeviceServiceAccess();
            service.AccessChanged = mAccessCodeChanged;
            service.EnableLockOut = mEnableLockOut;
            service.LockOutAttempts = mLockOutAttempts;
            service.LockOutDurationMinutes = mLockOutDurationMinutes;
            // Without the flag an empty string is sent in place of the code, so the service
            // receives a code only after AccessCodeChanged is set.
            service.ServiceAccess = (mAccessCodeChanged) ? mAccessCode : string.Empty;
            return service;
        }

        protected override void ShallowCopyFrom(object source)
        {
            var copy = (DeviceServiceAccessDisplay)source;
            // Unlike the merge below, this also copies the access code and its flag, so Update
            // carries them from the incoming object into the reference copy.
            mAccessCode = copy.mAccessCode;
            mAccessCodeChanged = copy.AccessCodeChanged;
            mEnableLockOut = copy.EnableLockOut;
            mLockOutAttempts = copy.LockOutAttempts;
            mLockOutDurationMinutes = copy.LockOutDurationMinutes;
        }

        protected override object MakeEditCopy()
        {
            return new DeviceServiceAccessDisplay(mEnableLockOut, mLockOutAttempts, mLockOutDurationMinutes);
        }

        /// <summary>Update changes to reference copy and reference copy to edit copy.</summary>
        public void Update(DeviceServiceAccessDisplay update)
        {
            PostUpdatesToEditCopy(update);
            ShallowCopyFrom(update);
            Refresh();
        }

        private void PostUpdatesToEditCopy(DeviceServiceAccessDisplay update)
        {
            var editCopy = (DeviceServiceAccessDisplay)EditCopy;
            if (editCopy != null)
            {
                // Each lockout field takes the update only where the edit copy still equals the
                // old reference value. Example: with reference attempts 3, edit copy 5 and update
                // 4, the edit copy stays at 5, while an untouched duration of 30 moves to the
                // update's 60. AccessCodeChanged is not merged.
                if (editCopy.EnableLockOut == mEnableLockOut)
                {
                    editCopy.mEnableLockOut = update.mEnableLockOut;
                }
                if (editCopy.mLockOutAttempts == mLockOutAttempts)
                {
                    editCopy.mLockOutAttempts = update.mLockOutAttempts;
                }
                if (editCopy.mLockOutDurationMinutes == mLockOutDurationMinutes)
                {
                    editCopy.mLockOutDurationMinutes = update.mLockOutDurationMinutes;
                }
                editCopy.Refresh();
            }
        }

        /// <summary>
        /// The object-level error is always empty; errors are reported per property through the
        /// indexer.
        /// </summary>
        public string Error => string.Empty;

        public string this[string propertyName]
        {
            get
            {
                string result = null;
                switch (propertyName)
                {
                    case "LockOutAttempts":
                        {
                            // Negative attempt counts are rejected; any value from 0 upward
                            // passes.
                            if (mLockOutAttempts < 0)
                            {
                                result = "Value cannot be less than 0";
                            }
                            break;
                        }
                    case "LockOutDurationMinutes":
                        {
                            // Duration must lie between 0 and 120 minutes inclusive: 120 passes,
                            // while 121 and -1 each return a message.
                            if (mLockOutDurationMinutes < 0)
                            {
                                result = "Value cannot be less than 0";
                            }
                            else
                            if (mLockOutDurationMinutes > 120)
                            {
                                result = "Value must be less than 120";
                            }
                            break;
                        }
                }
                // Property names without a case, including EnableLockOut and AccessCodeChanged,
                // return null and so are always reported valid.
                return result;
            }
        }
    } // end class definition
} // end namespace definition
