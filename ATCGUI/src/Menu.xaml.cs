/*
 * Runs the main menu window, which opens the box's child windows and hides them again at logout or
 * shutdown. Most child windows are created on first use with this menu as Owner, cached in a field
 * and reused with Show. The batteries, service connection and non-drawer audit windows are created
 * new on every click. Two mediator events drive it: a logout event collapses owned windows,
 * closing AuditWindow instances and skipping everything while the box is auditing, and a password
 * event opens the service window. The shutdown window reports the user's choice back through
 * ShutdownResponse, which becomes a published shutdown request.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ATCGUI.BusinessClasses;
using DranoRio;
using Common.Resources;
using AlriTra.Common;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI
{
    public partial class Menu : INotifyPropertyChanged
    {
        /// <summary>
        /// The mediator is passed to every child window and is also this window's DataContext, so
        /// it is the state they all share.
        /// </summary>
        private MediatorGUI mMediator;
        /// <summary>
        /// Cached child windows start as null and are built on first use with Owner = this, which
        /// puts them in OwnedWindows so logout can find and hide them.
        /// </summary>
        private Window mTraining;
        private ToolSearchWindow mToolSearchWindow;
        private Window mOptionsWindow;
        private Window mWirelessWindow;
        private Window mAboutWindow;
        private Window mServicePasswordWindow;
        private Window mServiceWindow;
        private ShutdownWindow mShutdownWindow;
        private TolerancesWindow mTolerancesWindow;
        private BoxAuditWindow mBoxAuditWindow;

        //Menu Constructor
        public Menu(MediatorGUI mediator)
        {
            mMediator = mediator;
            // Both handlers run on the UI thread because they create and show windows. The true
            // argument keeps the subscriptions strongly referenced, so they stay alive as long as
            // the aggregator does.
            mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggingOut>().Subscribe(OnMediatorUserLoggingOut, ThreadOption.UIThread, true);
             // Listen for request to open service window
            mMediator.BoxEventAggregator.GetEvent<MediatorServicePasswordValid>().Subscribe(OnServicePasswordValid, ThreadOption.UIThread, true);

            InitializeComponent();
            // Bindings in the menu's XAML resolve against the mediator, not against this window's
            // own PropertyChanged.
            DataContext = mMediator;
        }

        // Listener for event to open service window has fired
        private void OnServicePasswordValid(object obj)
        {
            // Only one service window exists; a repeated password event shows that same instance
            // again.
            if (mServiceWindow == null)
            {
                mServiceWindow = new ServiceWindow(mMediator) {Owner = this};
            }

            mServiceWindow.Show();
        }

        // Close all windows
        private void OnMediatorUserLoggingOut(object obj)
        {
            // if the Auditing Pass Through Mode is on, don't close windows
            if (mMediator.AuditingBox)
            {
                // While auditing, the menu and every child window are left exactly as they are.
                return;
            }

            // Close owned windows
            foreach (Window window in OwnedWindows)
            {
                // Audit windows are closed because a new one is made per click. Cached windows are
                // only collapsed, since a closed WPF window cannot be shown again and their fields
                // would still hold them.
                if (window is AuditWindow)
                {
                    window.Close();
                }
                else
                {
                    window.Visibility = Visibility.Collapsed;
                }
            }

            // Hide the menu window
            this.Visibility = Visibility.Collapsed;
        }

        private void OnDoneClicked(object sender, RoutedEventArgs routedEventArgs)
        {
            // Done only hides the menu; any owned windows keep their current visibility.
            this.Visibility = Visibility.Collapsed;
        }

        private void OnPowerOffClick(object sender, RoutedEventArgs e)
        {
            if (mShutdownWindow == null)
            {
                mShutdownWindow = new ShutdownWindow(mMediator) {Owner = this};
                // The handler is attached only when the window is created, so repeated clicks do
                // not attach it more than once.
                mShutdownWindow.ShutdownResponse += OnShutdownResponse;
            }
            mShutdownWindow.Show();
        }

        private void OnShutdownResponse(ShutdownOptions response)
        {
            // The shutdown window is hidden for every response. Only Powerdown and Restart go on to
            // publish a shutdown request; any other choice just returns to the menu.
            mShutdownWindow.Visibility = Visibility.Collapsed;

            if (response == ShutdownOptions.Powerdown || response == ShutdownOptions.Restart)
            {
                // The chosen option is passed through unchanged as the shutdown type.
                ShutdownArgs args = new ShutdownArgs()
                                        {
                                            ShutdownType = response
                                        };

                mMediator.BoxEventAggregator.GetEvent<ShutdownSystemRequest>().Publish(args);
            }
        }


        // Training button click handler
        private void OnTrainingClick(object sender, RoutedEventArgs e)
        {
            if (mTraining == null)
            {
                mTraining = new TrainingWindow(mMediator) {Owner = this};
            }
            mTraining.Show();
        }

        /// <summary>
        /// Shares the cached window with OnToolSearchClick but turns the tools-out filter on before
        /// showing. OnToolSearchClick leaves the filter in whatever state it was last in.
        /// </summary>
        public void OpenToolSearchScreen()
        {
            if (mToolSearchWindow == null)
            {
                mToolSearchWindow = new ToolSearchWindow(mMediator) {Owner = this};
            }
            mToolSearchWindow.TurnOnToolsOutFilter();
			mToolSearchWindow.Show();
        }

        private void OnToolSearchClick(object sender, RoutedEventArgs e)
        {
            if (mToolSearchWindow == null)
            {
                mToolSearchWindow = new ToolSearchWindow(mMediator) {Owner = this};
            }
            mToolSearchWindow.Show();
        }

        private void OnCalTouchScreenClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested touch screen calibration from the main menu window");
            // The mediator launches the calibration; the menu stays open.
            mMediator.LaunchTouchScreenCalibration();
        }

        private void OnOptionsClick(object sender, RoutedEventArgs e)
        {
            if (mOptionsWindow == null)
            {
                mOptionsWindow = new OptionsWindow(mMediator) {Owner = this};
            }
            mOptionsWindow.Show();
        }

        private void OnDateTimeClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested Date/Time change from the main menu window.");
            // The OS date/time settings are opened through the mediator; the menu only logs the
            // request.
            mMediator.LaunchOsDateTimeSettings();
        }

        private void OnNetworkSettingsClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User requested Network Settings window from the main menu window.");
            mMediator.LaunchOsNetworkSettings();
        }

        private void OnWirelessClick(object sender, RoutedEventArgs e)
        {
            if (mWirelessWindow == null)
            {
                mWirelessWindow = new WirelessWindow(mMediator) {Owner = this};
            }
            // Refresh runs pending render work on the window's dispatcher before Show, so reused
            // content is redrawn when it reappears.
            mWirelessWindow.Refresh();
            mWirelessWindow.Show();
        }

        private void OnSystemPropertiesClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the System Properties control panel applet through the shell, maximized
                // and with no Exited event.
                System.Diagnostics.Process sysPropProcess = new System.Diagnostics.Process
                                                                {
                                                                    EnableRaisingEvents = false,
                                                                    StartInfo =
                                                                        {
                                                                            FileName = "sysdm.cpl",
                                                                            WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized
                                                                        }
                                                                };
                sysPropProcess.Start();
            }
            catch
            {
                // Any exception from Start is reported to the box as a failed MsgResponse instead
                // of propagating out of the click handler.
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(new MsgResponse
                                                                                            {
                                                                                                Description = GUIStrings.SystemPropertiesFailed,
                                                                                                Value = ReturnValue.Failed
                                                                                            });
            }
        }

        private void OnAboutClick(object sender, RoutedEventArgs e)
        {
            if (mAboutWindow == null)
            {
                mAboutWindow = new AboutWindow(mMediator) {Owner = this};
            }
            mAboutWindow.Show();
        }

        private void OnBatteriesClick(object sender, RoutedEventArgs e)
        {
            // Not cached: every click opens another BatteriesWindow, and logout collapses each one
            // rather than closing it.
            var batteryWindow = new BatteriesWindow(mMediator) { Owner = this };
            batteryWindow.Show();
        }

        private void OnServiceClick(object sender, RoutedEventArgs e)
        {
            // This only shows the password prompt. The service window itself is opened by
            // OnServicePasswordValid when MediatorServicePasswordValid is published.
            if (mServicePasswordWindow == null)
            {
                mServicePasswordWindow = new ServicePasswordWindow(mMediator) {Owner = this};
            }
            mServicePasswordWindow.Show();
        }

        private void OnToolTolerancesClick(object sender, RoutedEventArgs e)
        {
            // Unlike the other cached windows, this one is opened through LoadAndShow, which
            // reloads its value and undo baseline from the mediator on every open.
            if (mTolerancesWindow == null)
            {
                mTolerancesWindow = new TolerancesWindow(mMediator) {Owner = this};
            }

            // Force an update of the tolerances window and display it
            mTolerancesWindow.LoadAndShow();
        }

        /// <summary>
        /// Opens the audit window that matches the box hardware type
        /// </summary>
        private void OnBoxAuditClick(object sender, RoutedEventArgs e)
        {
            // Boxes with drawers (the camera toolboxes) reuse one BoxAuditWindow. Other hardware
            // gets a new AuditWindow per click, which logout closes rather than hides.
            if (DeviceHardware.HasDrawers(mMediator.HardwareType))
            {
                if (mBoxAuditWindow == null)
                {
                    // The drawer-box audit window is cached, so logout collapses it and the next
                    // click shows the same instance.
                    mBoxAuditWindow = new BoxAuditWindow(mMediator) { Owner = this };
                }

                mBoxAuditWindow.Show();
            }
            else
            {
                AuditWindow auditWindow = new AuditWindow(mMediator) { Owner = this };
                auditWindow.Show();
            }
        }

        private void OnServiceConfigurationClick(object sender, RoutedEventArgs e)
        {
            // A new connection window is made per click; at logout it is collapsed like the other
            // non-audit owned windows.
            ServiceConnectionWindow serviceWindow = new ServiceConnectionWindow(mMediator, false) { Owner = this };
            serviceWindow.Show();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property when there are subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// When the mouse is clicked anywhere in the window, notify the Logout Monitor to reset timer
        /// </summary>
        private void WindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LogoutMonitor.ResetAutoLogoffTimer();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
