using System;
using System.ComponentModel;
using System.Windows;
using ATC_Admin.BusinessClasses;
using System.Windows.Threading;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATC_Admin
{
    /// <summary>
    /// Window to prompt a user to scan their user ID badge
    /// </summary>
    public partial class ScanBadgeWindow : Window, INotifyPropertyChanged
    {
        private AdminMediator mMediator;
        private AdminInputMonitor mInputMonitor;
        /// <summary>
        /// This value is both the tick count and the tick interval in milliseconds, so the timeout
        /// is 100 ticks of 100 ms, about 10 seconds. It also serves as the progress bar's full
        /// value.
        /// </summary>
        private const int TIMEOUT_PERIOD = 100;
        private bool mCancelClose = true;
        private int mTimeout;
        private string mDisplayText = "";
        private readonly DispatcherTimer mTimer = new DispatcherTimer();
        private string mScanBadgeText;

        /// <summary>
        /// Constructor that waits for a user to scan their badge.  
        /// </summary>
        /// <param name="mediator"></param>
        /// <param name="inputMonitor"></param>
        public ScanBadgeWindow(AdminMediator mediator, AdminInputMonitor inputMonitor)
        {
            mMediator = mediator;
            mInputMonitor = inputMonitor;
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Start function for the window to tell it what text to show the user and start processing events. 
        /// </summary>
        /// <param name="displayText">String to be displayed to the user.</param>
        public void Start(string displayText)
        {
            mDisplayText = displayText;
            this.ScanBadgeText = mDisplayText;

            // The subscription holds a strong reference, so UserScanCleanup must unsubscribe.
            // Otherwise scans keep reaching this window after it closes. The UIThread option lets
            // the handler touch the window.
            mMediator.BoxEventAggregator.GetEvent<UserScanReceived>().Subscribe(OnUserScan, ThreadOption.UIThread, true);
            // Show throws on a window that has already closed, so Start can succeed only once per
            // instance.
            mInputMonitor.Connect();
            Show();

            // Start the timer, and wait for a user to scan their badge.  If the timeout expires, return a null scan.                       
            mTimeout = TIMEOUT_PERIOD;

            // Each Start adds another handler, and only UserScanCleanup removes it.
            mTimer.Tick += OnTimerTick;
            mTimer.Interval = new System.TimeSpan(0, 0, 0, 0, TIMEOUT_PERIOD);
            mTimer.Start();
        }

        /// <summary>
        /// This is used to stop the user from dismissing the window, so that the time can run out if they don't take any other action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScanBadgeWindow_Closing(object sender, CancelEventArgs e)
        {
            // mCancelClose stays true until a scan or the timeout has run cleanup, so user close
            // requests are ignored until then.
            e.Cancel = mCancelClose;
        }

        /// <summary>
        /// Update the progress bar to represent the timeout time remaining.
        /// </summary>
        /// <param name="timeLeft_ms"></param>
        public void UpdateScanBadgeWindowTimeleft(int timeLeft_ms)
        {
            // The bar shows elapsed ticks. For example, 40 ticks left gives a value of 60.
            TheProgressBar.Value = TIMEOUT_PERIOD - timeLeft_ms;
        }

        /// <summary>
        /// The variable for the text displayed to the user to make them scan their badge.
        /// </summary>
        public string ScanBadgeText
        {
            get
            {
                return mScanBadgeText;
            }
            set
            {
                mScanBadgeText = value;
                OnPropertyChanged("ScanBadgeText");
            }
        }

        /// <summary>
        /// Timer Tick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerTick(object sender, System.EventArgs e)
        {
            // This guard stops any tick that arrives after zero from publishing a second result.
            if (mTimeout > 0)
            {
                --mTimeout;
                UpdateScanBadgeWindowTimeleft(mTimeout);

                if (mTimeout == 0)
                {
                    // Cleanup clears mCancelClose first, so the Close below is not cancelled. A
                    // null result means the time ran out.
                    UserScanCleanup();
                    mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Publish(null);
                    Close();
                }
            }
        }

        /// <summary>
        /// Clean up the events that the user is waiting for badge scans, and let the window close. 
        /// </summary>
        private void UserScanCleanup()
        {
            mCancelClose = false;
            mMediator.BoxEventAggregator.GetEvent<UserScanReceived>().Unsubscribe(OnUserScan);
            mInputMonitor.Disconnect();
            mTimer.Stop();
            mTimer.Tick -= OnTimerTick;
        }

        /// <summary>
        /// When a user scans their badge, close the window and return the barcode data to the main window.
        /// </summary>
        /// <param name="scan"></param>
        private void OnUserScan(string scan)
        {
            // Scans are acted on only while the window is shown.
            if (this.Visibility == Visibility.Visible)
            {
                UserScanCleanup();
                mMediator.BoxEventAggregator.GetEvent<UserScanResult>().Publish(scan);
                Close();
            }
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
