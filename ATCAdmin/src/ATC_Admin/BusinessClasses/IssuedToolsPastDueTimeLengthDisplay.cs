/*
 * Edits a duration in whole minutes as an editable copy. It exposes the duration as a TimeSpan, as
 * separate Days, Hours and Minutes fields, and as an Active flag that is true for any positive
 * length. Every component setter routes through TimeLength, which passes the value to
 * EEConsts.IssuedToolPastDueTimelengthValidate and notifies all the derived properties.
 */
using System;
using DranoRio.DisplayClasses;

namespace ATC_Admin.BusinessClasses
{
	public class IssuedToolsPastDueTimeLengthDisplay : EditableCopy
    {
        private TimeSpan mTimeLength;

		public bool Active
        {
            get { return (mTimeLength.TotalMinutes > 0.0); }

            set
            {
                // Turning Active off sets zero. Turning it on restores a 10-minute default only
                // when the length is zero, leaving an existing positive length alone.
                if (!value)
                {
                    TimeLength = TimeSpan.FromMinutes(0);
                }
                else
                {
                    if (TimeLength.TotalMinutes == 0.0)
                    {
                        TimeLength = TimeSpan.FromMinutes(10);
                    }
                }
            }
        }

		public TimeSpan TimeLength
        {
            get { return mTimeLength; }

            set
            {
                if (value != mTimeLength)
                {
                    // The change check compares the raw value before validation. Notifications go
                    // out for the derived properties, not under the name TimeLength.
                    mTimeLength = AlriTra.Common.EEConsts.IssuedToolPastDueTimelengthValidate(value);
                    OnPropertyChanged("Minutes");
                    OnPropertyChanged("Hours");
                    OnPropertyChanged("Days");
                    OnPropertyChanged("Active");
                }
            }
        }

		public int Minutes
        {
            get { return mTimeLength.Minutes; }

            set
            {
                if (value != mTimeLength.Minutes)
                {
                    // Clearing the last non-zero component would leave zero, so the length falls
                    // back to 10 minutes instead; for example, 0 days 0 hours 5 minutes set to 0
                    // minutes gives 10 minutes.
                    if ((value == 0) && (mTimeLength.Days == 0) && (mTimeLength.Hours == 0))
                    {
                        TimeLength = new TimeSpan(0, 0, 10, 0);
                        return;
                    }

                    // Seconds are dropped, and TimeSpan normalises overflow: setting 75 minutes on
                    // 1 hour 0 minutes yields 2 hours 15 minutes.
                    TimeLength = new TimeSpan(mTimeLength.Days, mTimeLength.Hours, value, 0);
                }
            }
        }

		public int Hours
        {
            get { return mTimeLength.Hours; }

            set
            {
                if (value != mTimeLength.Hours)
                {
                    if ((value == 0) && (mTimeLength.Minutes == 0) && (mTimeLength.Days == 0))
                    {
                        TimeLength = new TimeSpan(0, 0, 10, 0);
                        return;
                    }

                    TimeLength = new TimeSpan(mTimeLength.Days, value, mTimeLength.Minutes, 0);
                }
            }
        }

		public int Days
        {
            get { return mTimeLength.Days; }

            set
            {
                if (value != mTimeLength.Days)
                {
                    if ((value == 0) && (mTimeLength.Minutes == 0) && (mTimeLength.Hours == 0))
                    {
                        TimeLength = new TimeSpan(0, 0, 10, 0);
                        return;
                    }

                    TimeLength = new TimeSpan(value, mTimeLength.Hours, mTimeLength.Minutes, 0);
                }
            }
        }

		/// <summary>
		/// Takes a total minute count, so 1500 becomes 1 day 1 hour 0 minutes; this path does not
		/// go through the validation in TimeLength.
		/// </summary>
		public IssuedToolsPastDueTimeLengthDisplay(int minutesTotal)
        {
            mTimeLength = TimeSpan.FromMinutes(minutesTotal);
        }

		protected override object MakeEditCopy()
        {
            // TotalMinutes is truncated to an int, which drops any seconds.
            return new IssuedToolsPastDueTimeLengthDisplay((int)TimeLength.TotalMinutes);
        }

		protected override void ShallowCopyFrom(object copy)
        {
            IssuedToolsPastDueTimeLengthDisplay source = (IssuedToolsPastDueTimeLengthDisplay) copy;
            mTimeLength = source.TimeLength;
        }

		/// <summary>Update changes to reference copy and reference copy to edit copy.</summary>
		public void Update(IssuedToolsPastDueTimeLengthDisplay update)
		{
			PostUpdatesToEditCopy(update);
			ShallowCopyFrom(update);
			Refresh();
		}

		private void PostUpdatesToEditCopy(IssuedToolsPastDueTimeLengthDisplay update)
		{
			var editCopy = (IssuedToolsPastDueTimeLengthDisplay)EditCopy;
			if (editCopy != null)
			{
				if (editCopy.mTimeLength == mTimeLength)
				{
					editCopy.mTimeLength = update.mTimeLength;
				}
				editCopy.Refresh();
			}
		}
	} // End of class.
} // End of namespace.
