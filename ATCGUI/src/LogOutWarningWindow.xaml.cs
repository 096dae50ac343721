/*
 * Shows a ten-second countdown before the current user is logged out, together with the system
 * alerts that belong to that user. A one-second timer decrements TimeRemaining, and at zero the
 * logout and close are dispatched to the UI thread. The countdown stops on Fix or on a box state
 * change, and a mouse click restarts it while it is running. Closing re-arms the session
 * auto-logoff timer unless this window performed the logout.
 */
using ATCGUI.BusinessClasses;
using AlriTra.Common;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using DranoRio;
using System.Timers;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for LogOutWarningWindow.xaml
    /// </summary>
    public partial class LogOutWarningWindow : Window, INotifyPropertyChanged
    {
		private bool mKeepAlive;
        private MediatorGUI mMediator;
		private System.Timers.Timer mTimer;
		private System.ComponentModel.ICollectionView mAlertsCurrentEmployeeView;

		public System.ComponentModel.ICollectionView AlertsCurrentEmployeeView
		{
			get { return mAlertsCurrentEmployeeView; }
			set
			{
				mAlertsCurrentEmployeeView = value;
				OnPropertyChanged("AlertsCurrentEmployeeView");
			}
		}

		/// <summary>
		/// Stays true unless this window logs the user out (Log Out or the countdown reaching 0),
		/// so every other close re-arms the auto-logoff.
		/// </summary>
		private bool mRestartAutoLogoutAtClose = true, mTimerEnabled;
		private int mTimeRemaining = 10;
		public int TimeRemaining
		{
			get { return mTimeRemaining; }
			set
			{
				mTimeRemaining = value; 
				OnPropertyChanged("TimeRemaining");
			}
		}
		/// <summary>
		/// Starts or stops the countdown timer too; after OnClosing has released the timer, only
		/// the flag changes.
		/// </summary>
		public bool TimerEnabled
		{
			get { return mTimerEnabled; }
			set
			{
				mTimerEnabled = value;
				OnPropertyChanged("TimerEnabled");

				if (mTimer != null)
				{
					if (value)
						mTimer.Start();
					else
						mTimer.Stop();
				}
			}
		}

        public LogOutWarningWindow(MediatorGUI mediator, bool keepAlive)
        {
            mMediator = mediator;
			mKeepAlive = keepAlive;
			mTimer = new System.Timers.Timer(1000);
			mTimer.AutoReset = true;
			mTimer.Elapsed += OnTimerElapsed;
			// The countdown starts as soon as the window is constructed, before it is shown.
			TimerEnabled = true;

			mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>().Subscribe(OnBoxStateChanged, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
			
			//build a collection view of the alert messages for the current employee
			AlertsCurrentEmployeeView = new System.Windows.Data.CollectionViewSource { Source = mMediator.SystemAlerts }.View;
			// The filter shows only alerts whose EmployeeId matches the current employee's.
			AlertsCurrentEmployeeView.Filter += AlertsForCurrentEmployeeFilter;			

			this.DataContext = this;
            InitializeComponent();
        }

		public void RestartTimer()
		{
			Log.Write("Restarting timer");
			TimeRemaining = 10;
			TimerEnabled = true;
		}

		/// <summary>
		/// Runs on a timer thread; only the tick that reaches exactly zero triggers the logout.
		/// </summary>
		private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			TimeRemaining -= 1;
			if (TimeRemaining == 0)
			{
				Log.Write("Timer elapsed");
				// Logging out and closing must happen on the UI thread, and clearing the flag
				// first keeps OnClosing from re-arming the auto-logoff.
				Application.Current.Dispatcher.BeginInvoke(
					DispatcherPriority.Normal,
					new Action(() =>
					{
						mRestartAutoLogoutAtClose = false;
						mMediator.LogOutUser(mKeepAlive, firedFromTimerThread: true);
						this.Close();
					}));
			}
		}

		/// <summary>
		/// Releases the timer before the unsubscribe and the auto-logoff decision, so no tick can
		/// arrive after the window is closed.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (mTimer != null)
			{
				mTimer.Stop();
				mTimer.Elapsed -= OnTimerElapsed;
				mTimer = null;
			}

			mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>().Unsubscribe(OnBoxStateChanged);
			if (mRestartAutoLogoutAtClose)
				LogoutMonitor.StartAutoLogoffTimer("UserSession");

            base.OnClosing(e);
        }
		#region PropertyChanged Event Handlers
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
		private void OnDoneClicked(object sender, RoutedEventArgs e)
        {
			Log.Write("User input");
            Close();
        }

		private void OnFixClick(object sender, RoutedEventArgs e)
		{
			Log.Write("User input");
			// stop the countdown timer 
			TimerEnabled = false;
		}

        private void OnLogOutClick(object sender, RoutedEventArgs e)
        {
			Log.Write("User input");
			mRestartAutoLogoutAtClose = false;
			mMediator.LogOutUser(mKeepAlive, true);
            Close();
        }

		/// <summary>
		/// Any box state change stops the countdown without logging the user out.
		/// </summary>
		private void OnBoxStateChanged(BoxStateMsg data)
		{
			if (TimerEnabled)
			{
				Log.Write("Disabling timer due to box state change");
				TimerEnabled = false;
			}
		}

		private bool AlertsForCurrentEmployeeFilter(object item)
		{
			AlertItem alert = item as AlertItem;
			if (alert != null)
			{
				return alert.EmployeeId == mMediator.CurrentEmployee.EmployeeId;
			}
			return false;
		}

		/// <summary>
		/// User activity resets the global auto-logoff and, while the countdown runs, restarts it
		/// at 10.
		/// </summary>
		private void WindowMouseDown(object sender, MouseButtonEventArgs e)
		{
			LogoutMonitor.ResetAutoLogoffTimer();

			if (TimerEnabled)
			{
				RestartTimer();
			}
		}
    }
}
