/*
 * A confirmation prompt that raises AreYouSureResponse with the user's answer: true for OK and
 * false for Cancel. ShowWithTimeout can also answer false when its timer expires. While the window
 * is visible, a box state other than NONE or a user logout answers false after setting the
 * mediator's ClearUserPrompts. SendResponse tears down any pending timer before raising the event.
 * The displayed texts and font size are bindable properties on the window itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using DranoRio;
using ATCGUI.BusinessClasses;
using AlriTra.Common;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    /// <summary>
    /// Receives true for OK, and false for Cancel, a timeout, a box state change or a logout.
    /// </summary>
    public delegate void AreYouSureDelegate(bool response);

    public partial class AreYouSureWindow : Window, INotifyPropertyChanged
    {
        private MediatorGUI mMediator;
        private DispatcherTimer mCloseTimer;

        private string mTitleText;
        private string mSureText;
        private int mSureTextFont = 40;
        private string mTrueText;
        private string mFalseText;

        public event AreYouSureDelegate AreYouSureResponse;

        public AreYouSureWindow(MediatorGUI mediator)
        {
            mMediator = mediator;
            // Both handlers run on the UI thread, and the final true keeps a strong reference to
            // this window in the aggregator.
            mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>().Subscribe(OnBoxStateChanged, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Subscribe(OnUserLoggingOut, ThreadOption.UIThread, true);

            InitializeComponent();
            DataContext = this;
        }

        public void ShowWithTimeout(int timeoutSeconds)
        {
            // A timer is built only when none is pending. SendResponse nulls it, so after an
            // answer the next call starts with the new timeout.
            if (mCloseTimer == null)
            {
                mCloseTimer = new DispatcherTimer
                {
                    Interval = System.TimeSpan.FromSeconds(timeoutSeconds)
                };
                mCloseTimer.Tick += OnCloseTimerElapsed;
            }
            mCloseTimer.Start();

            Show();
        }

        private void OnCloseTimerElapsed(object sender, System.EventArgs e)
        {
            Log.Write("AreYouSure time elasped");
            SendResponse(false);
        }

        private void SendResponse(bool response)
        {
            // Detaching Tick and dropping the timer keep an old countdown from answering again
            // later, and let the next ShowWithTimeout build a fresh timer.
            if(mCloseTimer != null)
            {
                mCloseTimer.Stop();
                mCloseTimer.Tick -= OnCloseTimerElapsed;
                mCloseTimer = null;
            }
            // With no subscriber, the answer is dropped.
            if (AreYouSureResponse != null)
                AreYouSureResponse(response);
        }

        private void OnBoxStateChanged(BoxStateMsg boxState)
        {
            // Reacts only while the prompt is shown and someone is listening; a change to
            // BoxState.NONE leaves the prompt open.
            if (Visibility == Visibility.Visible && boxState.State != BoxState.NONE)
            {
                if (AreYouSureResponse != null)
                {
                    // Set before the response, so its handlers already see ClearUserPrompts as
                    // true.
                    mMediator.ClearUserPrompts = true;
                    SendResponse(false);
                }
            }
        }

        private void OnUserLoggingOut(object obj)
        {
            if (Visibility == Visibility.Visible && AreYouSureResponse != null)
            {
                mMediator.ClearUserPrompts = true;
                SendResponse(false);
            }
        }

        public string TitleText
        {
            get
            {
                return mTitleText;
            }
            set
            {
                mTitleText = value; 
                OnPropertyChanged("TitleText");
            }
        }

        public string SureText
        {
            get
            {
                return mSureText;
            }
            set
            {
                mSureText = value;
                OnPropertyChanged("SureText");
            }
        }

        public int SureTextFont
        {
            get { return mSureTextFont; }
            set
            {
                mSureTextFont = value;
                OnPropertyChanged("SureTextFont");
            }
        }

        public string TrueText
        {
            get
            {
                return mTrueText;
            }
            set
            {
                mTrueText = value;
                OnPropertyChanged("TrueText");
            }
        }

        public string FalseText
        {
            get
            {
                return mFalseText;
            }
            set
            {
                mFalseText = value;
                OnPropertyChanged("FalseText");
            }
        }

        #region UI Events

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            SendResponse(true);
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            SendResponse(false);
        }

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #pragma warning disable 1591
        #region For AutoLogoff Timeouts

        /// <summary>
        /// Any mouse press on the prompt resets the auto-logoff timer.
        /// </summary>
        private void WindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LogoutMonitor.ResetAutoLogoffTimer();
        }
        #endregion
    }
}
