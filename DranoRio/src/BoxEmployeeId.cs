/*
 * Holds an employee name and numeric id, raising PropertyChanged from each property setter, and
 * produces a separate copy through Copy.
 */
#region Using Directives

using System.ComponentModel;
using AtcDataContracts;

#endregion


namespace DranoRio
{
	public class BoxEmployeeId : IEmployeeId, INotifyPropertyChanged
	{
		#region Class Data and Properties

		private string mName;
		private int mId;

		public string Name
		{
			get
			{
				return mName;
			}

			set
			{
				mName = value;
				OnPropertyChanged("Name");
			}
		}

		public int Id
		{
			get
			{
				return mId;
			}

			set
			{
				mId = value;
				OnPropertyChanged("Id");
			}
		}

		#endregion

		#region Copy Method Implementation

		public IEmployeeId Copy()
		{
			// Assigns the backing fields directly, so building the copy raises no PropertyChanged
			// event; the new object also starts with no subscribers.
			return new BoxEmployeeId {mName = mName, mId = mId};
		}

		#endregion

		#region Property Changed Event Handling

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			// With no handler attached the event is null, and this check skips raising it.
			if ( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		#endregion
	}
}
