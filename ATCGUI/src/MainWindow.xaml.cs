/*
 * Hosts the main window of the tool-box/locker GUI. At startup it takes a named mutex so only one
 * instance runs, shows a splash screen and builds the GUI mediator. It then subscribes to the
 * mediator's aggregated events with UI-thread delivery and starts initialization. Later events
 * drive the rest of the window: initialization results, login steps (biometrics, banner, work
 * location), tool issue/return summaries, RFID scan progress, errors and battery eject mode. The
 * bound overlay properties and two timers show and clear transient messages. Shutdown runs in two
 * stages: the mediator stops the hardware first, then calls back into OnCompleteShutdown, which
 * may restart or power off Windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using AlriTra.Common;
using ATCGUI.BusinessClasses;
using ATCGUI.BusinessClasses.Tools;
using DranoRio;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.Win32;
using SystemTimer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using System.Windows.Media.Animation;

namespace ATCGUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Central mediator that owns box state, the database connection and the event aggregator;
        /// almost every handler here reads or publishes through it. It also serves as the window's
        /// DataContext.
        /// </summary>
        private readonly BusinessClasses.MediatorGUI mMediator;
        private Menu mMenu;
        private ToolOptionsWindow mToolOptions;
        private ErrorWindow mErrorWindow;
        /// <summary>
        /// Single-shot timer (AutoReset is set false where it starts) that hides the tool-count
        /// overlay 3000 ms after it is shown.
        /// </summary>
        private readonly System.Timers.Timer mOverlayTimer = new System.Timers.Timer(3000);
        /// <summary>
        /// Ticks every 1000 ms while battery eject mode is pending or active. The same handler
        /// first counts down the confirmation timeout, then the eject countdown.
        /// </summary>
        private readonly System.Timers.Timer mBatteryEjectTimer = new System.Timers.Timer(1000);
        /// <summary>
        /// Runs on the dispatcher, so its Tick fires on the UI thread; it detects a one-second
        /// press on a tool grid row.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer mLongPressTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Number of one-second ticks that battery eject mode stays active after the charger
        /// confirms it.
        /// </summary>
        private readonly int mBatteryEjectCountdownReset = 10;
        /// <summary>
        /// Number of one-second ticks to wait for the charger's eject confirmation before reporting
        /// a communication error.
        /// </summary>
        private readonly int mBatteryEjectTimeoutReset = 5;
        /// <summary>
        /// Seconds the post-login banner waits for an answer, passed to ShowWithTimeout.
        /// </summary>
        private readonly int LOGON_BANNER_TIMEOUT_SECONDS = 15;
        private string mOverlayText = "";
        private string mOverlayText2 = "";
        private string mOverlayText3 = "";
        private Visibility mOverlayVisibility = Visibility.Collapsed;
        private AlertsWindow mAlertsWindow;
        private AreYouSureWindow mLogonBanner;
        private WorkLocationWindow mLocationsWindow;
        private EnterSerialNumberWindow mEnterSerialNumber;
        private LogOutWarningWindow mLogOutWarningWindow;
        private LockerSummaryWindow mLockerSummaryWindow;
        private BiometricsManager mBiometricsManager;
        /// <summary>
        /// Held in a field for the window's lifetime so the named mutex created in the constructor
        /// stays open while the GUI runs.
        /// </summary>
        private System.Threading.Mutex mMutex;

        /// <summary>
        /// Remaining eject-mode ticks; it only counts down once mBatteryEjectTimeout has reached
        /// zero.
        /// </summary>
        private int mBatteryEjectCountdown;
        /// <summary>
        /// Remaining ticks to wait for confirmation. It is nonzero only between the eject click and
        /// the confirmation or the timeout.
        /// </summary>
        private int mBatteryEjectTimeout;

        private System.Windows.SplashScreen mSplashScreen;
        /// <summary>
        /// Set when Windows itself is ending the session, so OnCompleteShutdown does not start
        /// another OS restart or shutdown.
        /// </summary>
        private bool mWindowsIsShuttingDown = false;
        private bool mShowProgressBar = false;
        /// <summary>
        /// Created on the first qualifying scan request and reused afterwards, with only its
        /// Duration changed.
        /// </summary>
        DoubleAnimation mProgressFillAnimation;
        /// <summary>
        /// Holds the most recent summary that arrived during kit or other-user tool verification,
        /// so its counts can be merged into the next summary.
        /// </summary>
        ToolStatusSummary mDelayedToolStatusSummary;
       
        // Properties that control the overlay for the UI.
        public string OverlayText
        {
            // The three overlay text properties and OverlayVisibility raise PropertyChanged on
            // every set, even when the value is unchanged, so bound overlay elements always
            // refresh.
            get { return mOverlayText; }
            set
            {
                mOverlayText = value;
                OnPropertyChanged("OverlayText");
            }
        }

        public string OverlayText2
        {
            get { return mOverlayText2; }
            set
            {
                mOverlayText2 = value;
                OnPropertyChanged("OverlayText2");
            }
        }

        public string OverlayText3
        {
            get { return mOverlayText3; }
            set
            {
                mOverlayText3 = value;
                OnPropertyChanged("OverlayText3");
            }
        }

        public Visibility OverlayVisibility
        {
            get { return mOverlayVisibility; }
            set
            {
                mOverlayVisibility = value;
                OnPropertyChanged("OverlayVisibility");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies bindings that use this window as their source; the overlay screen is bound this
        /// way in the constructor.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>   
        /// Constructor
        /// </summary>   
        public MainWindow()
        {
            // Enable Logging
            Log.SelfHost((DranoRio.WpfConsts.BoxLogParms));
            // Startup order matters: the mutex check comes before any hardware work, and event
            // subscriptions come before mMediator.Initialize so the initialization status is
            // delivered to OnInitializationComplete. Every failure path logs, shows a message box
            // and calls Application.Shutdown.
            Log.Write("*************************************************************************************************************");
            Log.Write("Starting ATC GUI version {0}", "8.12.0.0");
            Log.Write("*************************************************************************************************************");
            
            try
            {
                Log.Write("Local Time = {0}", System.DateTime.Now);
                bool hold;
                // A Local\ name scopes the mutex to the current login session. The out flag is
                // false when the mutex already existed, meaning another ATC program holds it.
                mMutex = new System.Threading.Mutex(false, "Local\\ATC", out hold);
                if (!hold)
                {
                    Log.Write(Log.Type.Error, "Could not acquire mutex - notifying user before exit");
                    MessageBox.Show("Another instance of an ATC program is currently running.  You must close any other open ATC programs before running this application.");
                    System.Windows.Application.Current.Shutdown();
                    // Returning here skips building the mediator and subscriptions, so nothing is
                    // initialized in the instance that is exiting.
                    return;
                }

                // Resolve paths relative to the directory of the executable
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));

                ShowSplashScreen();

                // The mediator receives this window and reports hardware shutdown completion
                // through MediatorHardwareShutdownComplete, which leads into OnCompleteShutdown.
                mMediator = new BusinessClasses.MediatorGUI(this);
                mMediator.MediatorHardwareShutdownComplete += new MsgResponseDelegate(OnCompleteShutdown);
                // Each subscription asks for UIThread delivery so handlers can touch controls
                // directly, and passes true to keep a strong reference to the subscriber.
                mMediator.BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Subscribe(OnInitializationComplete, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<MediatorReportToolStatusSummary>().Subscribe(OnMediatorReportToolStatusSummary, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().Subscribe(OnBoxErrorReported, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<MediatorBoxStateChanged>().Subscribe(OnBoxStateChanged, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<MediatorInputMonitorRequestedUnlock>().Subscribe(OnInputMonitorRequestedUnlock, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<MediatorUserLoggedInOut>().Subscribe(OnMediatorUserLoggedInOut, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<GhostToolCheckInSummary>().Subscribe(OnGhostToolCheckInSummary, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<DisplayLogOutWarningScreen>().Subscribe(OnDisplayLogOutWarningScreen, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<RequestRfidScan>().Subscribe(OnRfidScanRequested, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<SessionStatusSummary>().Subscribe(OnSessionStatusSummary, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                
                // Static SystemEvents handler; OnWindowsSessionEnding removes it so it runs at
                // most once.
                SystemEvents.SessionEnding += new SessionEndingEventHandler(OnWindowsSessionEnding);

                mMediator.Initialize();

                mBiometricsManager = new BiometricsManager();
                mBiometricsManager.Initialize();

                try
                {
                    // XAML controls are only created here, after the mediator has started
                    // initializing. A failure returns before DataContext and the overlay binding
                    // are set.
                    InitializeComponent();
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.Error, "Failed in initialize component : {0}", ex);
                    MessageBox.Show("Failed in initialize component");
                    System.Windows.Application.Current.Shutdown();
                    return;
                }

                try
                {
                    // Wrapped separately so a failure to record the startup event does not stop
                    // the window from coming up.
                    mMediator.CreateLogEvent(LogActions.Startup, null);
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.Error, "Failed to create startup log event, likely due to an earlier error: {0}", ex);
                }

                // Bindings in the XAML resolve against the mediator, except the overlay screen,
                // which is re-pointed at this window below so its Visibility follows
                // OverlayVisibility.
                DataContext = mMediator;

                this.OverlayScreen.DataContext = this;
                Binding overLayScreenBinding = new Binding("OverlayVisibility");
                this.OverlayScreen.SetBinding(UIElement.VisibilityProperty, overLayScreenBinding);
            }
            catch (Exception exception)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", exception);
                MessageBox.Show("Failed to Initialize");
                System.Windows.Application.Current.Shutdown();
            }
        }

        private void ShowSplashScreen()
        {
            try
            {
                // The second argument of SplashScreen.Show is the topmost flag, so with a debugger
                // attached the splash is not kept above other windows.
                bool fadeout = true;
                if (Debugger.IsAttached)
                {
                    // Eliminate fadeout if we're in debugging
                    fadeout = false;
                }
                // autoClose is false, so the splash stays up until RemoveSplashScreen closes it
                // after the initialization result arrives.
                mSplashScreen = new System.Windows.SplashScreen("Resources/SplashScreen1920x1080.PNG");
                mSplashScreen.Show(false, fadeout);
            }
            catch (Exception exception)
            {
                Log.Write(Log.Type.Error, "There was an error displaying the splash screen: {0}", exception);
                MessageBox.Show("There was an error displaying the splash screen");
            }
        }

        private void RemoveSplashScreen()
        {
            // The null check makes repeated calls harmless; clearing the field lets
            // ShowSplashScreen create a fresh splash when initialization is rerun.
            if (mSplashScreen != null)
            {
                // Fades the splash out over one second.
                mSplashScreen.Close(new TimeSpan(0, 0, 0, 1));
                mSplashScreen = null;
            }
        }

        private void OnDisplayLogOutWarningScreen(bool keepAlive)
        {
            try
            {
                // Only one warning window exists at a time; further warnings while it is open
                // restart its timer instead of stacking windows. keepAlive is only used when the
                // window is first created.
                if (mLogOutWarningWindow == null)
                {
                    mLogOutWarningWindow = new LogOutWarningWindow(mMediator, keepAlive)
                    {
                        ShowActivated = true,
                        Owner = this
                    };
                    mLogOutWarningWindow.Closed += new EventHandler(OnLogOutWarningWindowClosed);
                    mLogOutWarningWindow.Show();
                }
                else
                {
                    mLogOutWarningWindow.RestartTimer();
                }
            }
            catch (Exception exception)
            {
                Log.Write(Log.Type.Error, exception);
            }
        }

        private void OnLogOutWarningWindowClosed(object sender, EventArgs e)
        {
            try
            {
                // Detaching and clearing the field means the next warning builds a new window
                // rather than reusing a closed one.
                mLogOutWarningWindow.Closed -= new EventHandler(OnLogOutWarningWindowClosed);
                mLogOutWarningWindow = null;
            }
            catch (Exception exception)
            {
                Log.Write(Log.Type.Error, exception);
            }
        }

        private void OnEnterSerialNumberResponse(string response)
        {
            // A null response means serial number entry was cancelled; any non-null string is
            // treated as the entered serial number.
            if (response != null)
            {
                // The user entered a serial number - we need to write it to the registry, parse it and save its attributes
                // to the parameters table for later use
                SerialNumberValidator validator = new SerialNumberValidator();
                // Derives hardware type and charger configuration from the serial number text. For
                // example, a config with ChargerConfig 0 stores 0 as the long parameter and false
                // as the boolean parameter.
                HardwareConfigurationValues config = validator.SerialNumberToHardwareConfig(response);

                // The parameters must be saved before Initialize is rerun so that it reads the new
                // hardware configuration. The boolean ChargerConfiguration is true whenever the numeric
                // config is nonzero.
                mMediator.SetLongParameter(BoxParameterNames.DeviceHardwareType, (int)config.HardwareType);
                mMediator.SetLongParameter(BoxParameterNames.ChargerConfiguration, (int)config.ChargerConfig);
                mMediator.SetBooleanParameter(BoxParameterNames.ChargerConfiguration, ((int)config.ChargerConfig != 0));
                mMediator.SetTextParameter(BoxParameterNames.BoxSerialNumber, response);
                Log.Write(Log.Type.Info, "System serial number changed to {0}", response);

                // Rerun the initialize method
                ShowSplashScreen();
                // Reinitializing publishes a new initialization status, so
                // OnInitializationComplete runs again with the new configuration.
                mMediator.Initialize();
            }
            else
            {
                // The user failed to enter a serial number.  Force a shutdown of the box.
                DranoRio.MsgResponse message = new MsgResponse();
                // Fed straight into OnInitializationComplete. The value matches neither the
                // serial-not-found nor the restart case, so unless IsSuccess accepts it, the grid
                // is hidden and the error text is shown.
                message.Value = ReturnValue.SerialNumberEntryCancelled;
                message.Description = Common.Resources.GUIStrings.SerialNumEntryCancelled;
                OnInitializationComplete(message);
            }

            // Runs for both outcomes, so the entry window is always closed and released once it
            // has answered.
            mEnterSerialNumber.Close();
            mEnterSerialNumber = null;
        }

        private void DisplayToolsIssuedToUserForDrawer(int employeeID, int drawerNum)
        {
            // don't show animation if batch audit is running
            if (
                (!mMediator.ShowingBadToolStatus)
                &&
                (null != mMediator.DbConnection)
                )
            {
                // Skipped while a bad-tool status display is active or when there is no database
                // connection; the context is disposed before the tool list is used.
                List<int> toolsOutInDrawer;
                using (AtcBoxEntities entities = new AtcBoxEntities(mMediator.DbConnection))
                {
                    // Issued tool IDs for this employee limited to the given drawer; an empty list
                    // shows nothing.
                    toolsOutInDrawer = entities.IssuedTools
                      .Where(t => t.EmployeeId == employeeID && t.Tool.Drawer == drawerNum)
                      .Select(t => t.ToolID)
                      .ToList();
                }
                if (toolsOutInDrawer.Count() > 0)
                {
                    // Maps the issued tool IDs to their on-screen ROI coordinates from the
                    // mediator's display list. Tools absent from that list contribute no
                    // rectangle.
                    List<RoiCoordinateDisplay> roiCoordinates = mMediator.ToolDisplayList.Where(t => toolsOutInDrawer.Contains(t.ToolId))
                                                                                         .Select(t => t.RoiCoordinates)
                                                                                         .ToList();

                    List<ToolIdDisplaySet> issuedTools = new List<ToolIdDisplaySet>();
                    issuedTools.Add(new ToolIdDisplaySet
                    {
                        rois = roiCoordinates,
                        colorBrush = Brushes.Red,
                        offset = 0.0,
                        caption = string.Format("{0} - {1} {2}", Common.Resources.GUIStrings.ToolsIssued, Common.Resources.GUIStrings.Drawer, drawerNum)
                    });

                    // Builds the highlight window with one red set captioned with the drawer
                    // number, owned by the main window.
                    ToolIdWindow idWindow = new ToolIdWindow(mMediator, drawerNum, issuedTools);
                    idWindow.Owner = this;
                }
            }
        }

        private void OnBoxStateChanged(BoxStateMsg msg)
        {
            // Every state other than InterfaceClosed is treated as an open drawer whose number is
            // the enum's integer value. For example, a state with value 3 highlights drawer 3.
            // Training and box audits suppress the highlight.
            if (
              (BoxState.InterfaceClosed != msg.State)
              && (!mMediator.TrainingActive)
              && (!mMediator.AuditingBox))
            {
                DisplayToolsIssuedToUserForDrawer(mMediator.CurrentEmployee.EmployeeId, (int)msg.State);
            }
        }

        private void OnBoxErrorReported(MsgResponse error)
        {
            // One error window is created on demand and reused for all later errors.
            if (mErrorWindow == null)
            {
                try
                {
                    mErrorWindow = new ErrorWindow(mMediator);
                    mErrorWindow.Owner = this;
                }
                catch (Exception exception)
                {
                    // If creating or owning the window throws, another is created without an owner
                    // so the error can still be shown.
                    Log.Write(exception);
                    mErrorWindow = new ErrorWindow(mMediator);
                }
            }
            mErrorWindow.OnBoxErrorReported(error);
        }

        /// <summary>
        /// This handler is invoked when the system learns that one or more ghost tools has been checked in.
        /// </summary>
        /// <param name="drawerArray">array pointing to the toosl checked in from each drawer</param>
        private void OnGhostToolCheckInSummary(int[] drawerArray)
        {
            // Adds the per-drawer counts; for example [2, 0, 1] gives 3, and an all-zero or empty
            // array does nothing.
            int count = drawerArray.Sum();
            if (count > 0)
            {
                mMediator.PlaySound(SoundFiles.Missing_Tool);

                // Make a best effort to play a sound for the count.  If there are too many returns just play a generic sound.
                if (count <= 50)
                {
                    // Chooses the enum value count - 1 steps after Tool_Return_Count_1, so this
                    // depends on the count sounds being consecutive enum values. A count of 3
                    // plays Tool_Return_Count_1 + 2.
                    mMediator.PlaySound((SoundFiles)((int)SoundFiles.Tool_Return_Count_1 + count - 1));
                }
                else
                {
                    mMediator.PlaySound(SoundFiles.Tools_Returned);
                }

                // Display result
                if (OverlayVisibility != System.Windows.Visibility.Visible)
                {
                    OverlayText = Common.Resources.GUIStrings.ResolvingUnconfirmedTools;
                    OverlayText2 = string.Format("{0} {1}", Common.Resources.GUIStrings.Returned, count);
                    OverlayText3 = "";
                    OverlayVisibility = System.Windows.Visibility.Visible;

                    this.mOverlayTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnOverlayTimerElapsed);
                    // Set to fire once; OnOverlayTimerElapsed hides the overlay 3 seconds later.
                    mOverlayTimer.AutoReset = false;
                    mOverlayTimer.Start();
                }
            }
        }
         
        /// <summary>
        /// Bound from the window; the progress bar shows during an RFID scan and hides when the
        /// fill animation completes.
        /// </summary>
        public Boolean ShowProgressBar
        {
            get { return mShowProgressBar; }
            set
            {
                mShowProgressBar = value;
                OnPropertyChanged("ShowProgressBar");
            }
        }


        private void OnRfidScanRequested(int milliSecondsToRead)
        {
            // Integer division truncates: 1999 ms gives 1 and is ignored, 2500 ms gives 2 and
            // drives a two-second fill.
            int secondsToRead = milliSecondsToRead / 1000;

            // ignore spurious events that use < 2 second reads.
            if (secondsToRead > 1)
            {
                // program and start animation
                if (mProgressFillAnimation == null)
                {
                    Duration durationFill = new Duration(TimeSpan.FromSeconds(secondsToRead));

                    // Animates the bar's Value from 0 to 100 over the scan time;
                    // doubleanimation_Completed then hides the overlay and the bar.
                    mProgressFillAnimation = new DoubleAnimation(0, 100, durationFill);

                    mProgressFillAnimation.Completed += new EventHandler(doubleanimation_Completed);
                }
                else
                {
                    mProgressFillAnimation.Duration = new Duration(TimeSpan.FromSeconds(secondsToRead));
                }

                // Restarts the animation from 0 on each accepted request, even if a previous fill
                // is still running.
                this.ScanProgressBar.BeginAnimation(System.Windows.Controls.Primitives.RangeBase.ValueProperty, mProgressFillAnimation);
                
                ShowProgressBar = true;
                OverlayText = Common.Resources.GUIStrings.ScanningForInventory;
                OverlayText2 = "";
                OverlayText3 = "";
                OverlayVisibility = System.Windows.Visibility.Visible;
            }
        }
                
        private void doubleanimation_Completed(object sender, EventArgs e)
        {
            // Runs when the fill reaches 100, regardless of whether the scan itself has finished.
            OverlayVisibility = Visibility.Collapsed;
            ShowProgressBar = false;
        }


        /// <summary>
        /// This method gets called in response to tool issue/return activity.
        /// </summary>
        /// <param name="summary"></param>
        private void OnMediatorReportToolStatusSummary(ToolStatusSummary summary)
        {
            // Counts are copied into locals because a delayed summary may be added to them below.
            int returnedTools = summary.ReturnedTools;
            int issuedTools = summary.IssuedTools;

            // During kit or other-user tool verification, no sound or overlay is produced. The
            // latest summary is parked instead, and each new one replaces any parked earlier.
            if (mMediator.VerifyingKit || mMediator.VerifyingOtherUsersTool)
            {
                mDelayedToolStatusSummary = summary;
                return;
            }

            if (mDelayedToolStatusSummary != null)
            {
                // A parked summary is merged only when it refers to the same drawer; otherwise it
                // is dropped. Example: parked drawer 2 with 1 returned, then drawer 2 with 2
                // returned and 1 issued, gives 3 returned and 1 issued.
                if (mDelayedToolStatusSummary.Drawer == summary.Drawer)
                {
                    returnedTools += mDelayedToolStatusSummary.ReturnedTools;
                    issuedTools += mDelayedToolStatusSummary.IssuedTools;
                }
                mDelayedToolStatusSummary = null;
            }

            if (returnedTools > 0)
            {
                // Make a best effort to play a sound for the count.  If there are too many returns just play a generic sound.
                if (returnedTools <= 50)
                {
                    // Same consecutive-enum selection as the ghost tool handler: 3 returns plays
                    // Tool_Return_Count_1 + 2.
                    mMediator.PlaySound((SoundFiles)((int)SoundFiles.Tool_Return_Count_1 + returnedTools - 1));
                }
                else
                {
                    mMediator.PlaySound(SoundFiles.Tools_Returned);
                }
            }

            if (issuedTools > 0)
            {
                // Make a best effort to play a sound for the count.  If there are too many issues just play a generic sound.
                if (issuedTools <= 50)
                {
                    // Issue sounds start at Take_Out_1; for example 2 issued tools plays
                    // Take_Out_1 + 1.
                    mMediator.PlaySound((SoundFiles)((int)SoundFiles.Take_Out_1 + issuedTools - 1));
                }
                else
                {
                    mMediator.PlaySound(SoundFiles.Issue_Tools);
                }
            }

            // FinalNotification forces the overlay even when both counts are zero, so the user
            // still sees a 0/0 result.
            if (issuedTools > 0 || returnedTools > 0 || summary.FinalNotification)
            {
                if (OverlayVisibility != System.Windows.Visibility.Visible)
                {
                    // A drawer number of 0 or below leaves the first overlay line blank.
                    if (summary.Drawer > 0)
                    {
                        OverlayText = string.Format("{0} {1}", Common.Resources.GUIStrings.Drawer, summary.Drawer);
                    }
                    else
                    {
                        OverlayText = "";
                    }
                    OverlayText2 = string.Format("{0} {1}", Common.Resources.GUIStrings.Returned, returnedTools);
                    OverlayText3 = string.Format("{0} {1}", Common.Resources.GUIStrings.Issued, issuedTools);
                    OverlayVisibility = System.Windows.Visibility.Visible;

                    this.mOverlayTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnOverlayTimerElapsed);
                    mOverlayTimer.AutoReset = false;
                    mOverlayTimer.Start();
                }
            }
        }

        private void OnMediatorUserLoggedInOut(bool userLoggedIn)
        {
            if (userLoggedIn)
            {
                // On login the prompt-clearing flag is reset. On logout any open log-out warning
                // is closed, and its Closed handler clears the field.
                mMediator.ClearUserPrompts = false;
            }
            else
            {
                try
                {
                    if (mLogOutWarningWindow != null)
                    {
                        mLogOutWarningWindow.Close();
                    }
                }
                catch (Exception exception)
                {
                    Log.Write(Log.Type.Error, exception);
                }
            }
        }

        private void OnInputMonitorRequestedUnlock(Object obj)
        {
            // Unlock requests are ignored until initialization has succeeded. PendingEmployee is
            // the employee being logged in, not yet the current one.
            if (mMediator.SystemInitialized)
            {
                // Login steps run in this order: biometric scan unless the employee may bypass it,
                // then the optional banner, then the work location window.
                if (!mMediator.PendingEmployee.TaskPermissions[BoxProfileTasks.BypassBiometricScan])
                {
                    try
                    {
                        mBiometricsManager.BiometricLogin(mMediator.PendingEmployee, OnBiometricsResponse);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        if (ex.InnerException != null)
                        {
                            Log.Write(ex.InnerException);
                        }
                        MsgResponse response = new MsgResponse();
                        response.Value = ReturnValue.FailedScanFingerprints;
                        response.Description = "Fingerprint scanner could not initialize";
                        // A scanner failure ends the pending login by publishing a failed login
                        // result, the same way a rejected scan does.
                        mMediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>().Publish(response);
                    }
                }
                else
                {
                    CheckForBannerAtLogin();
                }
            }
        }

        private void CheckForBannerAtLogin()
        {
            string banner = mMediator.LoadTextParameter(BoxParameterNames.BannerAfterLogin);
            // An empty or whitespace-only banner parameter counts as no banner and goes straight
            // to location selection.
            if (!string.IsNullOrWhiteSpace(banner))
            {
                // The banner window is kept and reused if it still exists; OnLogonBannerResponse
                // clears it after an answer.
                if (mLogonBanner == null)
                {
                    mLogonBanner = new AreYouSureWindow(mMediator)
                    {
                        Owner = this,
                        TitleText = "",
                        SureText = banner,
                        TrueText = Common.Resources.GUIStrings.Accept,
                        FalseText = Common.Resources.GUIStrings.Decline,
                        SureTextFont = 16
                    };
                    mLogonBanner.AreYouSureResponse += new AreYouSureDelegate(OnLogonBannerResponse);
                }
                mLogonBanner.ShowWithTimeout(LOGON_BANNER_TIMEOUT_SECONDS);
            }
            else
            {
                LocationsWindowLaunch();
            }
        }

        private void OnBiometricsResponse(BiometricLoginResults response)
        {
            Log.Write("User biometrics response {0}", response.ToString());
            if (response.Success)
            {
                // A passed biometric scan continues into the banner check; a failure logs an
                // access-denied event with the current UTC time and shows the failure reason.
                CheckForBannerAtLogin();
            }
            else
            {
                mMediator.CreateLogEvent(LogActions.AccessDeniedBiometrics, DateTime.UtcNow, mMediator.PendingEmployee.EmployeeId);
                new LoginErrorWindow(mMediator, response.ToString()).Show();

                // Make sure the stuff in the queue gets purged
                MsgResponse loginResponse = new MsgResponse();
                loginResponse.Value = ReturnValue.FailedScanFingerprints;
                loginResponse.Description = "Fingerprint scan did not pass";
                mMediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>().Publish(loginResponse);
            }
        }

        private void OnLogonBannerResponse(bool response)
        {
            // The banner is detached, hidden, closed and cleared before acting on the answer, so
            // the next login builds a fresh banner.
            mLogonBanner.AreYouSureResponse -= new AreYouSureDelegate(OnLogonBannerResponse);
            mLogonBanner.Visibility = System.Windows.Visibility.Collapsed;
            mLogonBanner.Close();
            mLogonBanner = null;
            if (response)
            {
                Log.Write(Log.Type.Warning, "User accepted banner");
                LocationsWindowLaunch();
            }
            else
            {
                Log.Write("User declined banner acceptance");

                // Make sure the stuff in the queue gets purged
                MsgResponse loginResponse = new MsgResponse();
                // Declining reuses the fingerprint failure code so the pending login is ended like
                // any other failed login.
                loginResponse.Value = ReturnValue.FailedScanFingerprints;
                loginResponse.Description = "User cancelled login at logon banner screen";
                mMediator.BoxEventAggregator.GetEvent<MediatorLogInComplete>().Publish(loginResponse);
            }
        }

        private void LocationsWindowLaunch()
        {
            // The location window is created once and reused; InitializeAndShow reloads it for
            // each login.
            if (mLocationsWindow == null)
            {
                mLocationsWindow = new WorkLocationWindow(mMediator);
                mLocationsWindow.Owner = this;
            }
            mLocationsWindow.InitializeAndShow();
        }

        private void OnMenuClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // The menu window is created once and kept, and each click shows the same instance.
            if (mMenu == null)
            {
                mMenu = new Menu(mMediator);
                mMenu.Owner = this;
            }
            mMenu.Show();
        }

        private void BatteryEjectClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Does nothing on hardware without external battery bays.
            if (mMediator.AreExternalBatteryBaysPresent)
            {
                Log.Write(Log.Type.Info, "Battery Eject Mode Requested");
                // The charger response subscription is added before the activate command is
                // published, so the confirmation cannot be missed. OnChargerResponse removes it
                // after confirmation.
                mMediator.BoxEventAggregator.GetEvent<MediatorChargerResponse>().Subscribe(OnChargerResponse, Microsoft.Practices.Composite.Presentation.Events.ThreadOption.UIThread, true);
                mMediator.BoxEventAggregator.GetEvent<MediatorSetBatteryEjectMode>().Publish(BatteryEjectModeCommand.Activate);
                mBatteryEjectTimeout = mBatteryEjectTimeoutReset;
                // Removing before adding keeps exactly one Elapsed handler even if eject is
                // clicked repeatedly.
                mBatteryEjectTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.OnBatteryEjectTimerElapsed);
                mBatteryEjectTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnBatteryEjectTimerElapsed);
                mBatteryEjectTimer.AutoReset = true;
                mBatteryEjectTimer.Start();
            }
        }

        private void OnChargerResponse(ChargerResponse response)
        {
            // Only an eject-set reply whose first payload byte is the confirm value counts; other
            // charger replies are ignored and the subscription stays.
            if ((response.command == (byte)MessageType.ChargerBatteryEjectSet) && (response.payload[0] == (byte)ChargerConstants.BatteryEjectConfirm))
            {
                Log.Write(Log.Type.Info, "Battery Eject Mode Confirmation Received");
                // Setting the timeout to zero moves the shared tick handler from the waiting
                // branch to the countdown branch. The timer is not restarted, so the countdown
                // begins on its next tick.
                mBatteryEjectTimeout = 0;
                mMediator.BoxEventAggregator.GetEvent<MediatorChargerResponse>().Unsubscribe(OnChargerResponse);
                mBatteryEjectCountdown = mBatteryEjectCountdownReset;
                OverlayVisibility = Visibility.Visible;
                OverlayText2 = string.Format("{0} - {1}", Common.Resources.GUIStrings.BatteryEjectMode, mBatteryEjectCountdown);
            }
        }

        /// <summary>
        /// Clears the overlay text so the next display starts blank.
        /// </summary>
        private void OnOverlayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            mOverlayTimer.Stop();
            OverlayVisibility = System.Windows.Visibility.Collapsed;
            OverlayText = "";
            OverlayText2 = "";
            OverlayText3 = "";
        }

        private void OnBatteryEjectTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timeout branch runs first. Example: after a click the timeout is 5; with no
            // confirmation, the fifth tick reaches 0, stops the timer and publishes a charger
            // communication error.
            if (mBatteryEjectTimeout > 0)
            {
                mBatteryEjectTimeout--;
                if (mBatteryEjectTimeout == 0)
                {
                    Log.Write(Log.Type.Error, "We timed out trying to set the battery eject mode.  Announcing error.");
                    mBatteryEjectTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.OnBatteryEjectTimerElapsed);
                    mBatteryEjectTimer.Stop();
                    MsgResponse response = new MsgResponse()
                    {
                        Buttons = ButtonOptions.OKButton,
                        Value = ReturnValue.CommError,
                        Description = Common.Resources.GUIStrings.ChargerCommunicationFailed
                    };
                    mMediator.BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(response);
                }
            }
            else if (mBatteryEjectCountdown > 0)
            {
                mBatteryEjectCountdown--;
                if (mBatteryEjectCountdown == 0)
                {
                    Log.Write(Log.Type.Info, "Battery Eject Mode Released");
                    mBatteryEjectTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.OnBatteryEjectTimerElapsed);
                    OverlayVisibility = Visibility.Collapsed;
                    mBatteryEjectTimer.Stop();
                    mMediator.BoxEventAggregator.GetEvent<MediatorSetBatteryEjectMode>().Publish(BatteryEjectModeCommand.Release);
                }
                else
                {
                    OverlayText2 = string.Format("{0} - {1}", Common.Resources.GUIStrings.BatteryEjectMode, mBatteryEjectCountdown);
                }
            }
        }

        private void OnTableSort(object sender, EventArgs e)
        {
            // The scroll waits for the grid's next layout pass, which places the rows in their
            // sorted order.
            MainGrid.LayoutUpdated += new EventHandler(OnTableSorted);
        }

        private void OnTableSorted(object sender, EventArgs e)
        {
            if (MainGrid.SelectedIndex >= 0)
            {
                // Brings the selected row back into view after sorting; with no selection (index
                // -1) nothing scrolls.
                MainGrid.ScrollIntoView(MainGrid.Items[MainGrid.SelectedIndex]);
            }
            // The handler removes itself so it runs once per sort.
            MainGrid.LayoutUpdated -= new EventHandler(OnTableSorted);
        }

        private void OnWindowsSessionEnding(object sender, SessionEndingEventArgs e)
        {
            // Set first so OnCompleteShutdown will not start its own Windows restart while the OS
            // is already ending the session.
            mWindowsIsShuttingDown = true;
            Log.Write("GUI: Someone told the Windows OS to shutdown!");
            Log.Flush();
            mMediator.CreateLogEvent(LogActions.Shutdown);
            SystemEvents.SessionEnding -= new SessionEndingEventHandler(OnWindowsSessionEnding);
            // Cancels the OS session end and asks the system to shut down through the normal
            // request path with a restart type, so the mediator can stop the hardware first.
            e.Cancel = true;
            mMediator.BoxEventAggregator.GetEvent<ShutdownSystemRequest>().Publish(new ShutdownArgs { ShutdownType = ShutdownOptions.Restart });
        }

        public void OnCompleteShutdown(object response)
        {
            // IMPORTANT:  This event handler is invoked by the mediator when it has completed its shutdown.  Now the UI shutdown can proceed.
            if (this.CheckAccess())
            {
                // Owned windows are closed before the mediator is closed, and logs are flushed
                // before any OS command, since the process may end right after.
                Log.Write("GUI : Entered OnCompleteShutdown");

                // Close all out windows that the GUI might have opened.  We have to do this to free up the memory.
                foreach (Window window in this.OwnedWindows)
                {
                    // Closes every window owned by the main window, including the reused menu,
                    // alerts, error and tool option windows.
                    window.Close();
                }

                bool softwareUpdate = mMediator.mShutdownType == ShutdownOptions.SoftwareUpdate;
                bool shutdownWindows;

                // Under a debugger or during an OS-initiated session end, Windows is neither
                // restarted nor shut down; only the GUI closes.
                if (Debugger.IsAttached || this.mWindowsIsShuttingDown)
                {
                    //Do not attempt to restart windows if there is a debugger attached.  This will prevent some
                    //problems we see when we are trying to attach to a service process right after it shuts down
                    //with a restart request.  This scenario effectively disables the mShutdownType = Restart
                    //operation from occurring while the debugger is attached.
                    //Also, do not attempt to restart or shutdown windows if it is already shutting down anyway.
                    //If you attempt to do so, windows gets very confused and perpetually tries to restart itself without
                    //logging the user in.
                    shutdownWindows = false;
                }
                else
                {
                    shutdownWindows = mMediator.ShutdownWindows;
                }

                // A service-open shutdown only stops the application; Windows is left running even
                // when ShutdownWindows is set.
                bool justStop = mMediator.mShutdownType == ShutdownOptions.ServiceOpenShutdown;

                Log.Write("Closing gui mediator");
                mMediator.Close();
                Log.Write("Final log flush before close: SoftwareUpdate = {0}, ShutdownWindows = {1}, ServiceScreenShutdown = {2}", softwareUpdate, shutdownWindows, justStop);
                Log.Flush();

                try
                {
                    // A software update or Restart type restarts Windows (/r); any other type
                    // powers it off (/s). /t 0 removes the delay.
                    if (shutdownWindows && !justStop)
                    {
                        if (softwareUpdate || mMediator.mShutdownType == ShutdownOptions.Restart)
                        {
                            // Users request a restart 
                            Log.Write(Log.Type.Info, "System restarting due to either pending software update or user request.");
                            Log.Flush();
                            System.Diagnostics.Process.Start("C:\\Windows\\system32\\shutdown", "/r /t 0");
                        }
                        else
                        {
                            Log.Write(Log.Type.Info, "System shutting down.");
                            Log.Flush();
                            System.Diagnostics.Process.Start("C:\\Windows\\system32\\shutdown", "/s /t 0");
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Log.Write(Log.Type.Error, "Exception thrown while trying to shutdown.  Will try again. {0}", Ex);
                    Log.Flush();
                    // If starting the command threw, a power-off is attempted once more; an
                    // exception here is not caught.
                    System.Diagnostics.Process.Start("C:\\Windows\\system32\\shutdown", "/s /t 0");
                }
                // Closes the main window in every case once shutdown handling is done.
                Close();
            }
            else
            {
                // Invoke down the UI thread if we're in a class that doesn't own the UI
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new System.Threading.WaitCallback(OnCompleteShutdown), response);
            }
        }

        private void OnInitializationComplete(MsgResponse result)
        {
            // The initialization result selects one of four outcomes: success, serial number not
            // found, restart needed, or any other failure. All except the restart case remove the
            // splash at the end.
            if (MediatorGUI.IsSuccess(result.Value))
            {
                if (mMediator.HardwareType == DeviceHardwareTypes.Toolbox)
                {
                    ToolBoxIndicator toolBoxIndicator = new ToolBoxIndicator();
                    // The path resolves against the inherited DataContext, which is the mediator,
                    // so the indicator follows the box's drawer display collection.
                    Binding toolBoxDisplayBinding = new Binding("Box.DrawerDisplayCollection");
                    toolBoxIndicator.SetBinding(ToolBoxIndicator.ItemsSourceProperty, toolBoxDisplayBinding);
                    this.MenuButton.Content = toolBoxIndicator;
                }
                else
                {
                    // Display the locker icon
                    Image lockerImage = new System.Windows.Controls.Image();
                    // Hardware other than a toolbox gets a static locker image on the menu button.
                    lockerImage.Source = ImageOps.GetImageSourceFromResource("locker2.png");
                    lockerImage.Stretch = System.Windows.Media.Stretch.Uniform;
                    MenuButton.Content = lockerImage;
                }

                // Battery displays are bound only when a charger exists; otherwise they keep their
                // earlier context.
                if (mMediator.Charger != null)
                {
                    BatteryLeft.DataContext = mMediator.Charger.BatteryDisplayCollectionLeft;
                    BatteryRight.DataContext = mMediator.Charger.BatteryDisplayCollectionRight;
                }

                ErrorDisplayBlock.Visibility = Visibility.Collapsed;
                MainGrid.Visibility = Visibility.Visible;
                // The initialized event is published before the SystemInitialized flag is set.
                // From this point, unlock requests are accepted.
                mMediator.BoxEventAggregator.GetEvent<MediatorSystemInitialized>().Publish(new object());
                mMediator.SystemInitialized = true;
            }
            else if (result.Value == ReturnValue.SerialNumberRecordNotFound)
            {
                // Serial number entry is deferred until the window has loaded, so the entry window
                // can take this window as its owner.
                this.Loaded += new RoutedEventHandler(OnLoadedShowSerialNumberEntry);
                Log.Write(Log.Type.Warning, "Box serial number does not exist in the dB.  The user will now be prompted for the serial number.");
            }
            else if (result.Value == ReturnValue.RestartForPrivilegeChange)
            {
                System.Windows.MessageBox.Show(Common.Resources.GUIStrings.RestartRequired);
                Log.Write(Log.Type.Warning, "Restart system after registry update");
                Log.Flush();
                // Reboots Windows immediately and returns, leaving the splash screen to be closed
                // by the application shutdown.
                System.Diagnostics.Process.Start("C:\\Windows\\system32\\shutdown", "/r /t 0");
                System.Windows.Application.Current.Shutdown();
                return;
            }
            else
            {
                // Any other result clears the initialized flag, hides the tool grid, shows the
                // failure description in its place and records a system error event.
                mMediator.SystemInitialized = false;
                MainGrid.Visibility = Visibility.Collapsed;
                ErrorDisplayBlock.Visibility = Visibility.Visible;
                ErrorDisplayBlock.Text = Common.Resources.GUIStrings.InitializeFailure + "\n" + result.Description;
                mMediator.CreateLogEvent(LogActions.SystemError, Common.Resources.GUIStrings.InitializeFailure + " " + result.Description);
            }
            RemoveSplashScreen();
        }

        private void OnToolGridRowMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Log.Write("User Input");
            // A double-click opens the same options window as a long press.
            LaunchToolOptions();
        }

        private void OnToolGridRowMouseDownPreview(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Log.Write("User Input");
            // Each press restarts the one-second timer; if the button is released before it ticks,
            // mouse-up cancels it.
            mLongPressTimer.Stop();
            mLongPressTimer.Interval = TimeSpan.FromSeconds(1);
            mLongPressTimer.Tick += new EventHandler(OnLongPressTimerElapsed);
            mLongPressTimer.Start();
        }

        private void OnToolGridMouseUpPreview(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Log.Write("User Input");
            // Stopping and detaching on release means a short click never opens tool options.
            mLongPressTimer.Stop();
            mLongPressTimer.Tick -= new EventHandler(OnLongPressTimerElapsed);
        }


        private void OnLongPressTimerElapsed(object sender, EventArgs e)
        {
            Log.Write("Timer Expired");
            // The button was held for one second; open options for the selected row.
            LaunchToolOptions();
        }

        private void LaunchToolOptions()
        {
            // The timer is stopped and detached first, so a long press followed by a double-click
            // does not open the window twice from the timer.
            mLongPressTimer.Stop();
            mLongPressTimer.Tick -= new EventHandler(OnLongPressTimerElapsed);
            if (MainGrid.SelectedItem == null)
            {
                // With no selected row there is nothing to open.
                return;
            }
            BoxToolDisplay tool = (BoxToolDisplay)MainGrid.SelectedItem;

            if (mToolOptions == null)
            {
                // The options window is created once with the main inventory view and then reused,
                // with the newly selected tool passed to Show each time.
                mToolOptions = new ToolOptionsWindow(mMediator, mMediator.InventoryViewMainScreen, tool);
                mToolOptions.Owner = this;
            }
            mToolOptions.Show(tool);
        }

        private void OnLogoutClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");

            // Logging out from the main screen is disabled for lockers: their session ends with
            // the scan after the door is locked again.
            if (mMediator.HardwareType == DeviceHardwareTypes.Locker)
            {
                return;
            }

            // The button only requests a normal log-out: not a resolution log-out, and not forced.
            mMediator.LogOutUser(Resolution: false, forceLogOut: false);
        }

        private void OnAlertsClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");
            // The alerts window is created on first use and reused afterwards.
            if (mAlertsWindow == null)
            {
                mAlertsWindow = new AlertsWindow(mMediator);
                mAlertsWindow.Owner = this;
            }
            mAlertsWindow.Show();
        }

        private void OnToolsOutClick(object sender, RoutedEventArgs e)
        {
            Log.Write("User Input");

            // Reuses the same menu instance as OnMenuClick, so both paths share one window.
            if (mMenu == null)
            {
                mMenu = new Menu(mMediator);
                mMenu.Owner = this;
            }
            mMenu.Show();
            
            // the menu is being made visible and then invisible to allow
            // the backend pattern to take place while deactivating the userinput on the menu
            mMenu.Visibility = Visibility.Collapsed;
            mMenu.OpenToolSearchScreen();

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The error window is created once the main window is loaded and available as an
            // owner, unless an error has already created it.
            if (mErrorWindow == null)
            {
                mErrorWindow = new ErrorWindow(mMediator);
                mErrorWindow.Owner = this;
            }
            Activate();
            this.Focus();
        }

        private void OnLoadedShowSerialNumberEntry(object sender, RoutedEventArgs e)
        {
            // Detaches itself so the serial number prompt appears only for this load.
            this.Loaded -= new RoutedEventHandler(OnLoadedShowSerialNumberEntry);
            mEnterSerialNumber = new EnterSerialNumberWindow(mMediator);
            mEnterSerialNumber.Owner = this;
            // The response handler applies or cancels the serial number and then closes this
            // window.
            mEnterSerialNumber.EnterSerialNumberResponse += new EnterSerialNumberDelegate(OnEnterSerialNumberResponse);
            mEnterSerialNumber.Show();
        }

        private void WindowMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Any mouse press in the main window counts as activity and restarts the automatic
            // log-off timer.
            LogoutMonitor.ResetAutoLogoffTimer();
        }

        private void OnSessionStatusSummary(SessionSummary summary)
        {
            // Session summaries are ignored while the box is being audited.
            if (!mMediator.AuditingBox)
            {
                // The summary window is created and shown once; later summaries refresh the same
                // window through ShowSummary.
                if (mLockerSummaryWindow == null)
                {
                    mLockerSummaryWindow = new LockerSummaryWindow(mMediator);
                    mLockerSummaryWindow.Owner = this;
                    mLockerSummaryWindow.Show();
                }

                mLockerSummaryWindow.ShowSummary(summary);
            }
        }

        private void ReopenButton_Click(object sender, RoutedEventArgs e)
        {
            // Reopening is requested only for a logged-in user whose log-out is not already
            // underway.
            if (mMediator.UserLoggedIn && !mMediator.UserLoggingOut)
            {
                mMediator.BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Publish(true);
            }
        }
    }
}
