using ATCGUI.BusinessClasses;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace ATCGUI
{
    /// <summary>
    /// GUI for displaying error message for hand not present in hand presence check
    /// </summary>
    public partial class LoginErrorWindow : Window
    {
        /// <summary>
        ///     main mediator to use for communicating with BOX
        /// </summary>
        private MediatorGUI mMediator;

        /// <summary>
        /// count down to close window (seconds)
        /// </summary>
        private const int TIMEOUT_SECONDS = 15;

        /// <summary>
        /// timer object for counting down to close the window
        /// </summary>
        private DispatcherTimer mCloseTimer;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mediator"></param>
        /// <param name="errorMessage"></param>
        public LoginErrorWindow(MediatorGUI mediator, string errorMessage)
        {
            // ErrorMessage and DataContext are set before InitializeComponent so the TextBlock
            // binding finds the text on first evaluation.
            this.mMediator = mediator;
            this.ErrorMessage = errorMessage;
            this.DataContext = this;
            InitializeComponent();

            // register to receive unlock requests from the mediator
            mMediator.BoxEventAggregator.GetEvent<MediatorInputMonitorRequestedUnlock>().Subscribe(OnMediatorUnlockRequested, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);

            // start the window close countdown
            mCloseTimer = new DispatcherTimer();
            // DispatcherTimer ticks on the UI thread, so the tick handler can call Close directly.
            mCloseTimer.Interval = TimeSpan.FromSeconds(TIMEOUT_SECONDS);
            mCloseTimer.Tick += new EventHandler(OnCloseTimerElapsed);
            mCloseTimer.Start();
        }

        /// <summary>
        /// text to display in error window indicating hands were removed
        /// </summary>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// window is about to close
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // stop the countdown timer
            mCloseTimer.Stop();
            // Removes the handler by delegate equality; the timer is dropped just after, so this
            // only matters if the timer outlives the window.
            mCloseTimer.Tick -= new EventHandler(OnCloseTimerElapsed);
            mCloseTimer = null;

            // no longer need updates from mediator
            mMediator.BoxEventAggregator.GetEvent<MediatorInputMonitorRequestedUnlock>().Unsubscribe(OnMediatorUnlockRequested);
            
            // Cleanup runs before base.OnClosing, so a Closing handler that cancels the close
            // still leaves this window with no timer and no unlock subscription.
            base.OnClosing(e);
        }

        /// <summary>
        /// countdown has expired, close the window
        /// </summary>
        private void OnCloseTimerElapsed(System.Object sender, EventArgs e)
        {
            // Close throws if the window is already closing, which can happen when the timer, OK
            // and an unlock request arrive together; the exception is swallowed.
            try
            {
                Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// mediator has requested that the toplevel window be unlocked
        /// </summary>
        /// <param name="data"></param>
        private void OnMediatorUnlockRequested(object data)
        {
            // Invoked on the UI thread because the subscription asks for ThreadOption.UIThread;
            // Close must not be called from another thread.
            try
            {
                // hand presence has detected that cards are no longer present
                Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ok button clicked
        /// </summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
