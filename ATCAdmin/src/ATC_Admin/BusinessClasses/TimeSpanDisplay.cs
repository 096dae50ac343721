using System;
using System.ComponentModel;

namespace ATC_Admin.BusinessClasses
{
	/// <summary>
	/// A length of time edited as days, hours and minutes (the interval of a scheduled report), kept
	/// within a minimum and maximum number of minutes.
	/// </summary>
	public class TimeSpanDisplay : INotifyPropertyChanged
	{
		private readonly int mMinimumMinutes;
		private readonly int mMaximumMinutes;
		private TimeSpan mTimeLength;

		/// <summary>
		/// Bounds and starting length in minutes.
		/// </summary>
		public TimeSpanDisplay(int minimumMinutes, int maximumMinutes, int minutes)
		{
			mMinimumMinutes = minimumMinutes;
			mMaximumMinutes = maximumMinutes;
			Reset(minutes);
		}

		public TimeSpan TimeLength
		{
			get { return mTimeLength; }
			set
			{
				double minutes = Math.Max(mMinimumMinutes, Math.Min(mMaximumMinutes, Math.Floor(value.TotalMinutes)));
				var bounded = TimeSpan.FromMinutes(minutes);
				if (bounded != mTimeLength)
				{
					mTimeLength = bounded;
					OnPropertyChanged("TimeLength");
					OnPropertyChanged("Days");
					OnPropertyChanged("Hours");
					OnPropertyChanged("Minutes");
				}
			}
		}

		public int Days
		{
			get { return mTimeLength.Days; }
			set { TimeLength = new TimeSpan(value, mTimeLength.Hours, mTimeLength.Minutes, 0); }
		}

		public int Hours
		{
			get { return mTimeLength.Hours; }
			set { TimeLength = new TimeSpan(mTimeLength.Days, value, mTimeLength.Minutes, 0); }
		}

		public int Minutes
		{
			get { return mTimeLength.Minutes; }
			set { TimeLength = new TimeSpan(mTimeLength.Days, mTimeLength.Hours, value, 0); }
		}

		/// <summary>
		/// Sets the length to the given minutes (bounded).
		/// </summary>
		public void Reset(int minutes)
		{
			TimeLength = TimeSpan.FromMinutes(minutes);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
