/*
 * Wraps the toolbox banner flag and text as an editable reference copy with an edit copy for the
 * UI, converting to and from WcfBannerData. Update merges service changes into the edit copy and
 * then overwrites the reference fields.
 */
using DranoRio.DisplayClasses;
using AtcDataContracts;

namespace ATC_Admin.BusinessClasses
{
	public class DeviceBanner : EditableCopy
    {
        private bool mUseBanner;
        private string mBannerText;

		public bool UseBanner
        {
            get { return mUseBanner; }
            set
            {
                if (value != mUseBanner)
                {
                    mUseBanner = value;
                    OnPropertyChanged("UseBanner");
                }
            }
        }

		public string BannerText
        {
            get { return mBannerText; }
            set
            {
                if (value != mBannerText)
                {
					mBannerText = value;
					OnPropertyChanged("BannerText");
                }
            }
        }

		public DeviceBanner(bool useBanner, string bannerText)
        {
            mUseBanner = useBanner;
            mBannerText = bannerText;
        }

		public DeviceBanner(WcfBannerData banner) : this(banner.UseToolboxBanner, banner.ToolboxBannerText)
        {
        }

		protected override object MakeEditCopy()
		{
			return new DeviceBanner(UseBanner, BannerText);
		}

		protected override void ShallowCopyFrom(object copy)
		{
			var source = (DeviceBanner)copy;
			mUseBanner = source.UseBanner;
			mBannerText = source.BannerText;
		}

		public WcfBannerData ToWcf()
        {
            return new WcfBannerData
            {
                UseToolboxBanner = mUseBanner,
                ToolboxBannerText = mBannerText
            };
        }

		/// <summary>Update changes to reference copy and reference copy to edit copy.</summary>
		public void Update(DeviceBanner update)
		{
			// Must run before ShallowCopyFrom, because the merge compares the edit copy with the
			// reference values as they were before this update.
			PostUpdatesToEditCopy(update);
			ShallowCopyFrom(update);
			Refresh();
		}

		private void PostUpdatesToEditCopy(DeviceBanner update)
		{
			var editCopy = (DeviceBanner)EditCopy;
			if (editCopy != null)
			{
				// Each field is merged on its own: if the user changed only the text, an incoming
				// UseBanner change still lands while the edited text is kept. Fields are written
				// directly, so Refresh is what notifies the bindings.
				if (editCopy.mBannerText == mBannerText)
				{
					editCopy.mBannerText = update.mBannerText;
				}
				if (editCopy.mUseBanner == mUseBanner)
				{
					editCopy.mUseBanner = update.mUseBanner;
				}
				editCopy.Refresh();
			}
		}
	} // end class definition
} // end namespace definition
