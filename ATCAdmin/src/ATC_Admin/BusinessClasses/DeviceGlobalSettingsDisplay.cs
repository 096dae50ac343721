/*
 * Exposes the charger shutdown delay in seconds as an editable copy with IDataErrorInfo
 * validation, and converts it to and from WcfDeviceGlobalConfigParams. Update merges a service
 * value into the edit copy only when the user has not changed it.
 */
using System.ComponentModel;
using DranoRio.DisplayClasses;
using AtcDataContracts;
using AlriTra.Common;

namespace ATC_Admin.BusinessClasses
{
	public class DeviceGlobalSettingsDisplay : EditableCopy, IDataErrorInfo
    {
        private int mShutdownDelaySeconds;

		public int ShutdownDelaySeconds
        {
            get
            {
                return mShutdownDelaySeconds;
            }

            set
            {
                // This setter raises PropertyChanged on every assignment, including when the value
                // is unchanged.
                mShutdownDelaySeconds = value;
                OnPropertyChanged("ShutdownDelaySeconds");
            }
        }

		public DeviceGlobalSettingsDisplay(WcfDeviceGlobalConfigParams settings) : this(settings.ChargerShutdownDelay)
        { }

		public DeviceGlobalSettingsDisplay(int shutdownDelay)
        {
            mShutdownDelaySeconds = shutdownDelay;
        }

		public WcfDeviceGlobalConfigParams ToWcf()
        {
            return new WcfDeviceGlobalConfigParams(ShutdownDelaySeconds);
        }

		protected override void ShallowCopyFrom(object source)
        {
            DeviceGlobalSettingsDisplay d = (DeviceGlobalSettingsDisplay) source;
            mShutdownDelaySeconds = d.mShutdownDelaySeconds;
        }

		protected override object MakeEditCopy()
        {
            return new DeviceGlobalSettingsDisplay(mShutdownDelaySeconds);
        }

		/// <summary>Update changes to reference copy and reference copy to edit copy.</summary>
		public void Update(DeviceGlobalSettingsDisplay update)
		{
			PostUpdatesToEditCopy(update);
			ShallowCopyFrom(update);
			Refresh();
		}

		private void PostUpdatesToEditCopy(DeviceGlobalSettingsDisplay update)
		{
			var editCopy = (DeviceGlobalSettingsDisplay)EditCopy;
			if (editCopy != null)
			{
				// Example: with reference 60, edit copy 60 and update 120, the edit copy becomes
				// 120; had the user typed 90, the edit copy keeps 90.
				if (editCopy.mShutdownDelaySeconds == mShutdownDelaySeconds)
				{
					editCopy.mShutdownDelaySeconds = update.mShutdownDelaySeconds;
				}
				editCopy.Refresh();
			}
		}

		public string Error => string.Empty;

		public string this[string propertyName]
		{
			get
			{
				string result = null;
				// Only ShutdownDelaySeconds is validated, through
				// EEConsts.IsChargerShutdownDelayValid. The message lists its accepted values as
				// literals, kept apart from that check. A null result tells the binding the value
				// is valid.
				if (propertyName == "ShutdownDelaySeconds" && !EEConsts.IsChargerShutdownDelayValid(mShutdownDelaySeconds))
				{ 
					result = string.Format("Valid values are 0 or {0} - {1}", 30, 600);
				}
				return result;
			}
		}
	}
}
