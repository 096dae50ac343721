/*
 * Holds the system authentication mode and domain list as an editable reference copy whose edit
 * copy the UI binds to. Service updates arrive through Update, which merges them into any open
 * edit copy and then overwrites the reference values. Every copy made here gets its own domain
 * collection.
 */
using DranoRio;
using DranoRio.DisplayClasses;
using AtcDataContracts;
using AlriTra.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ATC_Admin.BusinessClasses
{
	public class AuthenticationParameters : EditableCopy
	{
		private AuthenticationMode mSystemAuthenticationMode;
		private ObservableCollection<string> mDomains;

		public AuthenticationMode SystemAuthenticationMode
		{
			get { return mSystemAuthenticationMode; }
			set
			{
				if (value != mSystemAuthenticationMode)
				{
					mSystemAuthenticationMode = value;
					OnPropertyChanged("SystemAuthenticationMode");
				}
			}
		}

		public ObservableCollection<string> Domains
		{
			get { return mDomains; }
			set
			{
				if (value != mDomains)
				{
					mDomains = value;
					OnPropertyChanged("Domains", true);
				}
			}
		}

		public AuthenticationParameters(AuthenticationMode mode, IEnumerable<string> domains)
		{
			mSystemAuthenticationMode = mode;
			mDomains = new ObservableCollection<string>();
			foreach (var domain in domains)
			{
				mDomains.Add(domain);
			}
		}

		public AuthenticationParameters(WcfUserAuthenticationUpdate wcf)
			: this(ParseAuthenticationModeFromInt(wcf.AuthenticationMode), wcf.UserDomains)
		{
		}

		/// <summary>
		/// Enum.IsDefined guards the cast: an integer that matches no AuthenticationMode member is
		/// logged as an error and replaced by AuthenticationMode.ATC instead of becoming an
		/// undefined enum value.
		/// </summary>
		private static AuthenticationMode ParseAuthenticationModeFromInt(int number)
		{
			if (!System.Enum.IsDefined(typeof(AuthenticationMode), number))
			{
				Log.Write(Log.Type.ERROR, "Value {0} not defined for AuthenticationMode, defaulting to ATCBased", number);
				return AuthenticationMode.ATC;
			}
			return (AuthenticationMode)number;
		}

		protected override void ShallowCopyFrom(object copy)
		{
			var source = (AuthenticationParameters)copy;
			mSystemAuthenticationMode = source.mSystemAuthenticationMode;
			// A fresh collection is built so the reference copy never shares its domain list with
			// the source.
			mDomains = new ObservableCollection<string>();
			foreach (var domain in source.Domains)
            {
				mDomains.Add(domain);
            }
		}

		private void PostUpdatesToEditCopy(AuthenticationParameters update)
		{
			var editCopy = (AuthenticationParameters)EditCopy;
			if (editCopy != null)
			{
				// The mode follows the update only while the edit copy still matches the old
				// reference value, so an unsaved user change survives. The domain list below is
				// replaced with the update's list in every case.
				if (editCopy.SystemAuthenticationMode == SystemAuthenticationMode)
				{
					editCopy.SystemAuthenticationMode = update.SystemAuthenticationMode;
				}

				editCopy.mDomains = new ObservableCollection<string>();
				foreach (var domain in update.Domains)
                {
					editCopy.mDomains.Add(domain);
                }

				editCopy.Refresh();
			}
		}

		protected override object MakeEditCopy()
		{
			// The constructor copies the domains into a new collection, so edits to the edit
			// copy's list do not reach this one.
			return new AuthenticationParameters(mSystemAuthenticationMode, mDomains);
		}

		/// <summary>Update changes to reference copy and reference copy to edit copy.</summary>
		public void Update(AuthenticationParameters update)
		{
			PostUpdatesToEditCopy(update);
			ShallowCopyFrom(update);
			Refresh();
		}
	} // end class definition
} // end namespace definition
