/*
 * Pairs one device with the profile it uses, and tells bound listeners when either side is
 * swapped. The setters raise PropertyChanged only on a change, while the constructor fills the
 * fields without raising anything. Equals compares the two references with ==. The hash is built
 * from the device serial number and the profile Id, and is zero when either half is missing.
 */
using System.ComponentModel;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// Combines a device with the profile that device is using.
    /// </summary>
    public class DeviceProfileDisplay : INotifyPropertyChanged
    {
        private DeviceDisplay mDevice;
        private ProfileDisplay mProfile;

        /**************************************************************************************************************
         *  PUBLIC VARIABLES
         **************************************************************************************************************/
        #region Public Variables

        /// <summary>
        /// The device
        /// </summary>
        public DeviceDisplay Device
        {
            get { return mDevice; }
            set
            {
                // Assigning the device already held, as judged by !=, raises no PropertyChanged,
                // so listeners hear only of real swaps.
                if (value != mDevice)
                {
                    mDevice = value;
                    OnPropertyChanged("Device");
                }
            }
        }

        /// <summary>
        /// The profile
        /// </summary>
        public ProfileDisplay Profile
        {
            get { return mProfile; }
            set
            {
                // Same rule as Device: Profile raises its event only when the new value differs
                // under !=.
                if (value != mProfile)
                {
                    mProfile = value;
                    OnPropertyChanged("Profile");
                }
            }
        }
        #endregion

        /**************************************************************************************************************
        *  PUBLIC FUNCTIONS
        **************************************************************************************************************/
        #region Public Functions
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">The device containing the specific settings for that device.</param>
        /// <param name="profile">The profile that this device is using.</param>
        public DeviceProfileDisplay(DeviceDisplay device, ProfileDisplay profile)
        {
            // Fields are set directly rather than through the setters, so constructing the object
            // notifies no one.
            mDevice = device;
            mProfile = profile;
        }

        public override int GetHashCode()
        {
            // A pair with either half missing hashes to 0, so all such incomplete pairs share one
            // hash value.
            if (Device == null || Profile == null)
                return 0;
            // Mixes the two keys as serialHash * 23 + idHash; for hashes 4 and 9 that gives 4 * 23
            // + 9 = 101. The result follows the current Device and Profile, so it changes whenever
            // either is reassigned.
            return Device.SerialNumber.GetHashCode() * 23 + Profile.Id.GetHashCode();
        }
        #endregion

        public override bool Equals(object obj)
        {
            var displayObject = obj as DeviceProfileDisplay;

            // Null or any object of another type is never equal.
            if (displayObject == null)
                return false;

            // Both halves must match under ==; two pairs holding null in the same place count as
            // equal.
            return Device == displayObject.Device && Profile == displayObject.Profile;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
