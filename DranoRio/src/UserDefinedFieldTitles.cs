/*
 * Holds two user-defined tool titles and raises PropertyChanged when either setter runs. It packs
 * both titles into a WcfUserDefinedTitles for transfer.
 */
#region Using Directives

using System.ComponentModel;
using AtcDataContracts;

#endregion


namespace DranoRio
{
	public class UserDefinedFieldTitles : INotifyPropertyChanged
	{
		#region Class Data and Properties

		private string mTool01;
		private string mTool02;

		public string Tool01
		{
			get
			{
				return mTool01;
			}

			set
			{
				mTool01 = value;
				OnPropertyChanged("Tool01");
			}
		}

		public string Tool02
		{
			get
			{
				return mTool02;
			}

			set
			{
				mTool02 = value;
				OnPropertyChanged("Tool02");
			}
		}

		#endregion

		#region Constructor
		public UserDefinedFieldTitles()
		{
			// These assignments go through the setters, but no handler can be attached during
			// construction, so no event reaches anyone.
			Tool01 = null;
			Tool02 = null;
		}
		#endregion

		public WcfUserDefinedTitles CopyToWcfUserDefinedFieldTitles()
		{
			WcfUserDefinedTitles wcfTitles = new WcfUserDefinedTitles();
			// Each call builds a new two-slot array, with Tool01 at index 0 and Tool02 at index 1;
			// null titles stay null.
			wcfTitles.Tool = new string[2];
			wcfTitles.Tool[0] = Tool01;
			wcfTitles.Tool[1] = Tool02;

			return wcfTitles;
		}

		#region Property Changed Event Handling

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}
