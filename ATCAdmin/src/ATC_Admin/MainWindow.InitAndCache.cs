using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using ATC_Admin.BusinessClasses;
using DranoRio.DisplayClasses;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using System;
using System.ComponentModel;
using System.Windows.Resources;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using AtcDataContracts;
using Common;
using DranoRio;
using Common.Resources;
using ElnoNia;
using AtcAdminDatabase;
using Ionic.Zip;
using AlriTra.Common;

namespace ATC_Admin
{
    public partial class MainWindow : INotifyPropertyChanged
    {
        #region Notifications

        private bool mNotificationTabFirstTime = true;
        #endregion

        #region Preferences

        // Indicates whether this is the first time the user has viewed the preferences tab.
        private bool mFirstTimePreferencesTab = true;

        // Dupe of the admin preferences object, for isolated editing.
        private Preferences mCurrentPreferences = new Preferences();

        private bool mSystemLogsIncludeDeviceLogs = true;

        #endregion Preferences

        #region History

        // Indicates whether this is the first time the user has viewed the history tab.
        private bool mFirstTimeHistoryTab = true;

        // Variables for the image overlay.
        private string mHistoryTabNoOpenImageMessage = GUIStrings.NotAvailable;
        private string mHistoryTabNoCloseImageMessage = GUIStrings.NotAvailable;

        #endregion History

        #region Tool Location

        // Holds the wpf coordinates of a tool while an image is displayed.
        private WcfRoiCoordinates mToolLocation = new WcfRoiCoordinates();

        #endregion

        #region BoxesWithTools

        private ObservableCollection<Bar> mEmployeesWithTools = new ObservableCollection<Bar>();

        private ObservableCollection<Bar> mBoxesWithTools = new ObservableCollection<Bar>();

        #endregion Boxes Chart

        #region Dashboard

        private List<Int32> mDashboardStatusFilterIncludedStatuses = new List<Int32>();
        private bool mDashboardFilterShowAllStatus = true;

        #endregion Dashboard

        #region Audits

        // Indicates whether this is the first time the user has viewed the audits tab.
        private bool mFirstTimeAuditsTab = true;

        private bool mFirstTimeDeviceTab = true;

        #endregion Audits

        #region Boxes

        private DranoRio.BiometricsGui mBiometricsManager = new DranoRio.BiometricsGui();

        #endregion

        #region Employees

        private bool mFirstTimeEmployeeTab = true;

        #endregion

        #region Groups

        private bool mFirstTimeGroupTab = true;

        #endregion

        #region Profiles

        private bool mProfileAdminSelected = true;

        public bool UserLoggedIn
        {
            get { return mMediator.EmployeeCurrent.EmployeeCurrent != EmployeeDefaults.EmployeeLocked; }
        }

        public bool AbortStartup { get; set; } // Flag for when the service cannot be contacted.

        private string mCurrentUserProfileName;
        public string CurrentUserProfileName
        {
            get{ return mCurrentUserProfileName; }
            set
            {
                mCurrentUserProfileName = value;
                OnPropertyChanged("CurrentUserProfileName");
            }
        }

        #endregion

        #region Reports

        private bool mReportFilteredDeviceHasDrawers = true;

        // File list of the dll's that need to be bundled with the customreport.rdlx.
        private readonly string[] mReportDlls = { 
            "GrapeCity.ActiveReports.Chart.v7.dll",
            "GrapeCity.ActiveReports.Design.Win.v7.dll",
            "GrapeCity.ActiveReports.Diagnostics.v7.dll",
            "GrapeCity.ActiveReports.Document.v7.dll",
            "GrapeCity.ActiveReports.Export.Excel.v7.dll",
            "GrapeCity.ActiveReports.Export.Html.v7.dll",
            "GrapeCity.ActiveReports.Export.Image.v7.dll",
            "GrapeCity.ActiveReports.Export.Pdf.v7.dll",
            "GrapeCity.ActiveReports.Export.Word.v7.dll",
            "GrapeCity.ActiveReports.Export.Xml.v7.dll",
            "GrapeCity.ActiveReports.Extensibility.v7.dll",
            "GrapeCity.ActiveReports.v7.dll",
            "GrapeCity.ActiveReports.Viewer.Win.v7.dll",
            "Korzh.EasyQuery.Db.NET40.dll",
            "Korzh.EasyQuery.NET40.dll",
            "Korzh.EasyQuery.WinControls.NET40.dll",
            "GrapeCity.ActiveReports.Export.Rdf.v7.dll"
        };

        // Indicates whether this is the first time the user has viewed the reports tab.
        private bool mFirstTimeReportsTab = true;

        #endregion Reports

        #region System Alerts

        // Previously played sound type -1, 0, or 1.
        private int mPreviousStatusId = -1;

        private System.Media.SoundPlayer mStatusPlayer = new System.Media.SoundPlayer();
        private bool mStatusSoundNotPlaying = true;

        #endregion System Alerts

        #region Tool Alias

        // Indicates whether this is the first time the user has viewed the tool alias tab.
        private bool mFirstTimeToolAliasTab = true;

        #endregion

        #region Tools

        // Indicates whether this is the first time the user has viewed the tools tab.
        private bool mFirstTimeToolTab = true;

        private List<ToolState> mFilterMatchingStates = new List<ToolState>();

        #endregion

        #region Locations

        private bool mFirstTimeLocationsTab = true;

        #endregion

        #region Timer

        private readonly DispatcherTimer mFilterDelay = new DispatcherTimer();

        #endregion Timer

        #region Please Wait

        private List<PleaseWaitClient> mPleaseWaitClients = new List<PleaseWaitClient>();

        #endregion Please Wait

        #region Custom Report Designers

        private List<System.Diagnostics.Process> mCustomReportDesigners = new List<System.Diagnostics.Process>();

        #endregion Custom Report Designers

        #region Service Connection

        private object mSerialNumbersOnlineLock = new object();

        // Heartbeat used to monitor the service connection status.
        private readonly System.Timers.Timer mServiceHeartbeat = new System.Timers.Timer(60000d);
        private readonly DispatcherTimer mServiceHeartbeatWait = new DispatcherTimer();

        private object mIssueLock = new object();

        #endregion Service Connection

        #region Init, Cache and Shutdown

        public MainWindow()
        {
            AlriTra.Common.Log.SelfHost();
            AlriTra.Common.Log.Write("*************************************************************************************************************");
            AlriTra.Common.Log.Write("Admin Initialization beginning. (Version {0})", "8.10.2.0");
            AlriTra.Common.Log.Write("*************************************************************************************************************");

            mForceServiceSelector = (App.Args.Length > 0 && App.Args[0] == "-config");

            // Set the directory to the same one the executable is in.
            System.IO.Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            AdminPreferences tempAdminPreferences;
            mForceServiceSelector |= !AdminPreferencesManager.GetAdminPreferences(out tempAdminPreferences);
            CurrentAdminPreferences = tempAdminPreferences;
            mOriginalAdminLanguage = CurrentAdminPreferences.AdminLanguageSafe;

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Admin preferences loaded: Language={0}", CurrentAdminPreferences.AdminLanguageSafe);

            // Check culture BEFORE model instantiates...
            SetGuiCulture();

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Culture set");

            // If an admin preferences file doesn't exist then a dialog window will be shown for the user to configure a new one.
            // If all it takes to start and stop the application is to show the window then exit because another instance is already running.
            if (!DisplayServiceSelectorScreen())
            {
                Application.Current.Shutdown();
                return;
            }

            //verify that other versions of this application are not running
            var serialString = @"Local\ATC_Admin" + CurrentAdminPreferences.SelectedServiceConnectionConfig.MachineName + CurrentAdminPreferences.SelectedServiceConnectionConfig.Port;
            try
            {
                bool currentInstanceIsOnlyInstance;
                mMutex = new System.Threading.Mutex(false, serialString, out currentInstanceIsOnlyInstance);
                if (!currentInstanceIsOnlyInstance)
                {
                    MessageBox.Show(GUIStrings.AnotherInstanceAlreadyRunning);
                    MessageBox.Show(GUIStrings.AnotherInstanceAlreadyRunning);
                    Application.Current.Shutdown();
                    return;
                }
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write("Failed to check the mutex properly. String = [{0}] ex = {1}", serialString, ex);
                MessageBox.Show(GUIStrings.BadServicePath);
                Application.Current.Shutdown();
                return;
            }

            try
            {
                // In certain situation, updater file won't be updated until admin shuts down.
                // To fix situation, detect new updater file & move it to overwrite old.
                if (File.Exists(".\\NewUpdater.exe"))
                {
                    AlriTra.Common.Log.Write("New updater file detected.  Replacing old file...");

                    // Remove original updater
                    if (File.Exists(".\\Updater.exe"))
                    {
                        File.Delete(".\\Updater.exe");
                    }

                    File.Move(".\\NewUpdater.exe", ".\\Updater.exe");
                }
            }
            catch (Exception e)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Failed to replace old updater file with new: {0}", e);
            }

            mMediator = new AdminMediator();

            if (null != CurrentAdminPreferences.LocalFileServers)
            {
                string[] serverPaths = CurrentAdminPreferences.LocalFileServers.Split(',');
                mMediator.LocalFileServersForAdmin.AddRange(serverPaths);
            }

            RegisterDataGridColumnsToDataContext();

            InitializeComponent();
            LanguageComboBox.SelectedIndex = (int)CurrentAdminPreferences.AdminLanguageSafe;

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Component initialized.");

            GetRequiredFilesVersion();

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "GetRequiredFilesVersion completed.");

            // Subscribe to queues.
            mMediator.BoxEventAggregator.GetEvent<PreferencesUpdated>().Subscribe(OnPreferencesUpdated, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<BoxesOnlineUpdated>().Subscribe(OnBoxesOnlineUpdated, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<ServiceFailure>().Subscribe(OnServiceFailure, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<ServiceReconnect>().Subscribe(OnServiceReconnect, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<ServiceHeartbeatSuccess>().Subscribe(OnServiceHeartbeatSuccess, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<NewSystemIssue>().Subscribe(OnNewSystemIssue, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<MediatorReportAdminError>().Subscribe(OnReportAdminError, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<CustomStatusUpdated>().Subscribe(NotificationOnCustomStatusUpdated, ThreadOption.UIThread, true);
            mMediator.BoxEventAggregator.GetEvent<CustomDescriptionUpdated>().Subscribe(ReportsOnCustomDescriptionUpdated, ThreadOption.UIThread, true);

            mMediator.BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Subscribe(OnViewRefreshedForUpdate, ThreadOption.UIThread, true);

#if DEBUG
            // Enable all of the devel tabs.
            DevelTabs.Visibility = Visibility.Visible;
#endif

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Event subscriptions completed.");

            // Create an instance of a startup splash screen.
            var splash = new SplashScreen("splashscreen.png");
            splash.Show(true);

            // Configure Admin and Auto-Updater
            mMediator.mAdminUpdater = new AdminUpdater(mMediator, CurrentAdminPreferences);

            // Load version numbers from service.
            if (mMediator.StartupPreferences == null || mMediator.StartupPreferences.ServiceVersion == null)
            {
                MessageBox.Show(GUIStrings.ServiceConnectionFailed);
                ApplicationShutdown();
                return;
            }

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Successfully connected to service.");
            // Begin heart beat timer used to monitor service connection status.
            mServiceHeartbeat.Elapsed += OnServiceTimerElapsed;
            mServiceHeartbeat.Start();
            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Service connection heartbeat started.");

            // Update the service machine pref text if the machine and port match the user's configuration.
            var match = CurrentAdminPreferences.ServiceConnectionConfigs.FirstOrDefault(c => c.MachineName == CurrentAdminPreferences.SelectedServiceConnectionConfig.MachineName && c.Port == CurrentAdminPreferences.SelectedServiceConnectionConfig.Port.ToString() && c.DisplayName != mMediator.StartupPreferences.ServiceName);
            if (match != null)
            {
                match.DisplayName = mMediator.StartupPreferences.ServiceName;
                if (!AdminPreferencesManager.SaveAdminPreferences(CurrentAdminPreferences))
                {
                    MessageBox.Show(GUIStrings.FailedToSaveAdminPreferences);
                    MessageBox.Show(GUIStrings.FailedToSaveAdminPreferences);
                }
            }

            // Check to see if a new GUI software release version is available.
            if (CheckForNewSoftwareVersion(true))
            {
                AlriTra.Common.Log.Flush();
                Application.Current.Shutdown();
                return;
            }

            // Check for missing files.
            CheckForAdminFiles();

            if (!CacheDbInfo())
            {
                MessageBox.Show(GUIStrings.DatabaseServerNotFound);
                MessageBox.Show(GUIStrings.DatabaseServerNotFound);
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Failed to cache information from the dB.  The application will now close.");
                AlriTra.Common.Log.Flush();
                Application.Current.Shutdown();
                return;
            }

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Successfully cached information from the dB.");

            // InputMonitor primes the media player with an old sound to
            // reduce latency in the future.
            mInputMonitor = new AdminInputMonitor(mMediator);

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "AdminInputMonitor initialized.");

            // Initialize the History tab.
            HistoryPageInit();

            // Initialize Dashboard
            ListOfRecentEventsView = CollectionViewSource.GetDefaultView(mMediator.RecentEventsInSystemDisplay);
            ListOfRecentEventsView.Filter = ListOfRecentEventsViewFilter;
            ListOfRecentEventsView.SortDescriptions.Add(new SortDescription("EventTime", ListSortDirection.Descending));
            ListOfRecentEventsView.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Descending));

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Dashboard recent events initialized.");

            InventoryWithStatusView = new CollectionViewSource { Source = mMediator.InventoryInSystemDisplay }.View;
            InventoryWithStatusView.Filter = DashboardInventoryAlertsFilter;
            InventoryWithStatusView.SortDescriptions.Add(new SortDescription("PartNumber", ListSortDirection.Ascending));

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Dashboard tool alerts initialized.");

            BoxesOnlineView = new CollectionViewSource { Source = mMediator.DevicesInSystemDisplay }.View;
            BoxesOnlineView.Filter = BoxesOnlineViewFilter;
            BoxesOnlineView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            BoxesOfflineView = new CollectionViewSource { Source = mMediator.DevicesInSystemDisplay }.View;
            BoxesOfflineView.Filter = BoxesOfflineViewFilter;
            BoxesOfflineView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            
            EmployeeAdminProfilesListView = new CollectionViewSource { Source = mMediator.AdminProfilesInSystemDisplay }.View;
            EmployeeAdminProfilesListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            AdminProfilesListView = new CollectionViewSource { Source = mMediator.AdminProfilesInSystemDisplay }.View;
            AdminProfilesListView.SortDescriptions.Add(new SortDescription("IsSystemDefault", ListSortDirection.Descending));
            AdminProfilesListView.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            ListOfDeviceProfiles = CollectionViewSource.GetDefaultView(mMediator.DeviceProfilesInSystemDisplay);
            ListOfDeviceProfiles.SortDescriptions.Add(new SortDescription("IsSystemDefault", ListSortDirection.Descending));
            ListOfDeviceProfiles.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Dashboard BoxesOnline initialized.");

            StatusAlertsListBox.SelectedIndex = 0;


            PleaseWaitRequest(false, GUIStrings.PleaseWait);
            

            DataContext = this;
            LogoutPrompt.DataContext = mMediator;
            EmployeeImage.DataContext = mMediator;
            UserName.DataContext = mMediator;
            UserId.DataContext = mMediator;
            LogoutButton.DataContext = mMediator;
            PreferencesAdminClientGrid.DataContext = this;
            PreferencesDeviceGrid.DataContext = this;
            PreferencesServiceGrid.DataContext = this;
            PreferencesSystemGrid.DataContext = this;
            HistoryGridContextMenu.DataContext = this;

            DashboardStatusGrid.DataContext = this;

            // History context menu handlers are implemented in xaml.
            CreateCustomReportButton.DataContext = mMediator;

            LocalFileServerGrid.DataContext = this;
            LocalFileServerCombobox.DataContext = this;
            EmployeesWithToolsChart.DataContext = EmployeesWithTools;
            SystemsWithToolsChart.DataContext = BoxesWithTools;

            EmailNotConfiguredWarning.DataContext = mMediator;

            ServiceMachineDisplay.Text = string.Format("{0} - {1}:{2},{3}", GUIStrings.ATCServiceMachine, CurrentAdminPreferences.SelectedServiceConnectionConfig.MachineName, mMediator.StartupPreferences.AtcServicePort, mMediator.StartupPreferences.AtcServiceStreamingPort);
            SoftwareVersionDisplay.Text = string.Format("{0} - {1}", GUIStrings.ATCSoftwareReleaseVersion, "8.10.2.0");

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Admin initialization completed.");

            mLogin = new LoginWindow(mMediator, this, mMediator.AuthenticationParams.SystemAuthenticationMode);
            DisplayLoginScreen();

            AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Initial login screen completed.");
        }

        /// <summary>
        /// Handlers defined in the xaml for all of the grids that need to be usable from the
        /// data grid context menu.  This doesn't seem to happen unless it is specified.
        /// </summary>
        private static void RegisterDataGridColumnsToDataContext()
        {
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataGridColumn));
            FrameworkElement.DataContextProperty.OverrideMetadata(typeof(DataGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnDataContextChanged));
        }

        public static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = d as DataGrid;

            if (dataGrid != null)
            {
                foreach (var column in dataGrid.Columns)
                {
                    column.SetValue(FrameworkElement.DataContextProperty, e.NewValue);
                }
            }
        }

        /// <summary>
        /// After updating an object, preserve a sort order that isn't by 'name' but refresh its order
        /// because the 'name' of a profile can be modified by the user.
        /// </summary>
        /// <param name="view"></param>
        private void RefreshIfViewIsAltSorted(ICollectionView view)
        {
            if (view != null && view.SortDescriptions.Count > 0)
            {
                if (!string.Equals(view.SortDescriptions[0].PropertyName, "Name"))
                {
                    view.Refresh();
                }
            }
        }

        /// <summary>
        /// Sets the gui culture to the one specified in the preferences. In order to save before restarting if the language has changed.
        /// </summary>
        private void SetGuiCulture()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(CurrentAdminPreferences.AdminLanguageSafe.ToCultureString());
            GUIStrings.Culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
        }

        /// <summary>
        /// Method that caches the files and static DB entries from DBFile.
        /// </summary>
        /// <returns>true if successful, false if not successful.</returns>
        private bool CacheDbInfo()
        {
            try
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Preparing to cache information from the dB");

                mMediator.mQueueCallback = true;

                var connectToDb = mMediator.GetDbConnection();

                if(connectToDb == null)
                {
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "CacheDbInfo - Database Connection Error");
                    return false;
                }

                var localList = connectToDb.GetLocalFileServers().Select(s => new LocalFileServerDisplay(s.Id, s.ServerPath, s.Notes));

                mMediator.LocalFileServersInSystem.Clear();
                mMediator.LocalFileServersInSystem.Add(new LocalFileServerDisplay(-1, string.Format(" ({0})", GUIStrings.None), null));
                mMediator.LocalFileServersInSystem.AddRange(localList);
                mMediator.LocalFileServersInSystem.ToList().ForEach(s =>
                    {
                        s.Selected = mMediator.LocalFileServersForAdmin.Contains(s.ServerPath);
                    });

                ListOfLocalFileServers = new CollectionViewSource { Source = mMediator.LocalFileServersInSystem }.View;
                if (ListOfLocalFileServers != null)
                {
                    ListOfLocalFileServers.SortDescriptions.Add(new SortDescription("Notes", ListSortDirection.Ascending));
                    ListOfLocalFileServers.Filter = LocalFileServersExcludeNullObjectFilter;
                }

                SelectableLocalFileServers = new CollectionViewSource { Source = mMediator.LocalFileServersInSystem }.View;
                if (SelectableLocalFileServers != null)
                {
                    SelectableLocalFileServers.SortDescriptions.Add(new SortDescription("ServerPath", ListSortDirection.Ascending));
                }

                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "Local File Servers loaded from the dB");

                #region History Filters

                FromHistoryTabTimeFilterBox.SelectedDate = DateTime.Now.AddDays(-7).Date;

                #endregion History Filters

                connectToDb.Dispose();

                mMediator.CacheDbInfoNew();

                RefreshDeviceDisplayOnlineStatuses(mSerialNumbersOnline);

                // Create working modification parameter objects.
                BannerParameters = (DeviceBanner)mMediator.BannerParameters.GetEditCopy();
                EmailAccessParameters = (SmtpParameters)mMediator.EmailAccessParameters.GetEditCopy();
                ServiceAccessParameters = (DeviceServiceAccessDisplay)mMediator.ServiceAccessParameters.GetEditCopy();
                UserDefinedFields = (UserDefinedFieldsDisplay)mMediator.UserDefinedFields.GetEditCopy();
                AuthenticationData = (AuthenticationParameters)mMediator.AuthenticationParams.GetEditCopy();
                DeviceGlobalParameters = (DeviceGlobalSettingsDisplay)mMediator.DeviceGlobalSettings.GetEditCopy();
                IssuedToolsPastDueTimeLengthParameters = (IssuedToolsPastDueTimeLengthDisplay)mMediator.IssuedToolsPastDueTimeLengthParameters.GetEditCopy();

                ListOfZones = new CollectionViewSource { Source = mMediator.ZonesInSystemDisplay }.View;
                if (ListOfZones != null)
                {
                    ListOfZones.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }

                mMediator.mQueueCallback = false;
                mMediator.FlushQueuedUpdates();

                AlriTra.Common.Log.Write("Finished caching dB fields");

                return true;
            }
            catch (Exception ex)
            {
                var innerEx = ex.GetBaseException();

                if (innerEx is System.Data.SqlClient.SqlException)
                {
                    var sqlEx = innerEx as System.Data.SqlClient.SqlException;
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "SQL Exception: {0}", ex);

                    MessageBox.Show(GUIStrings.DatabaseFailure);

                    HandleSqlException(sqlEx);
                }
                else
                {
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.WARNING, "Failed to load dB info: {0}", ex);
                    MessageBox.Show(GUIStrings.DatabaseFailure);
                }
            }
            mMediator.mQueueCallback = false;
            return false;
        }

        /// <summary>
        /// Exclude the temporary null object used to display "None" in a combobox.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool LocalFileServersExcludeNullObjectFilter(object item)
        {
            return (item as LocalFileServerDisplay).Id != -1;
        }

        /// <summary>
        /// Attempts to display an error message based on the type of SqlException.
        /// </summary>
        /// <param name="sqlEx"></param>
        private void HandleSqlException(System.Data.SqlClient.SqlException sqlEx)
        {
            switch (sqlEx.Number)
            {
                case 262:   // No EXECUTE permission negotiated.  This happens when the database is not accessible because the data directory is not accessible.
                case 1088:  // No permissions to drop database because it does not exist.
                    MessageBox.Show(GUIStrings.DatabasePermissionError);
                    break;
                case 53:    // Could not find database server or instance.
                case -1:    // Seems to occur when no database found.
                    MessageBox.Show(GUIStrings.CouldNotFindDatabaseServer);
                    break;
                case 4060:  // Could not find database.
                    MessageBox.Show(GUIStrings.CouldNotFindDatabase);
                    break;
                case 18456: // Login failed.
                    MessageBox.Show(GUIStrings.CouldNotLogIntoDatabase);
                    break;
                default:
                    MessageBox.Show(string.Format("{0} - {1}", GUIStrings.DatabaseConnectionError, sqlEx.Number));
                    break;
            }
        }

        #endregion Init, Cache and Shutdown

        #region Server File Transfer

        List<WcfFileTransferInfo> mMissingAdminFiles = new List<WcfFileTransferInfo>();

        #endregion Server File Transfer

        #region Login and Logout

        private void OnLogoutClick(object sender, RoutedEventArgs e)
        {
            AlriTra.Common.Log.Write("User input");

            if (Profiles.IsSelected)
            {
                SystemConfiguration.IsSelected = true;
            }

            if(mMediator.AuthenticationParams.SystemAuthenticationMode == DranoRio.AuthenticationMode.WINDOWS)
            {
                AlriTra.Common.Log.Write("User logged out while system is under current Windows user mode so shut down the application.");
                if (Application.Current != null)
                {
                    Application.Current.Shutdown();
                }
            }
            else
            {
                mMediator.EmployeeCurrentSet(EmployeeDefaults.EmployeeLocked);

                UserName.Text = mMediator.EmployeeCurrent.EmployeeCurrent.Name;
                CurrentUserProfileName = String.Empty;

                mMediator.SoundQueue.Enqueue("Wavs\\LogOut.wav");
                mMediator.BoxEventAggregator.GetEvent<MediatorPlaySound>().Publish(new Object());

                // Reset initial tab visits
                mFirstTimeDeviceTab = true;
                mFirstTimeEmployeeTab = true;
                mFirstTimeToolTab = true;
                mFirstTimeGroupTab = true;
                mFirstTimeLocationsTab = true;
                mFirstTimePreferencesTab = true;
                mFirstTimeHistoryTab = true;
                mFirstTimeReportsTab = true;

                // Turn off UserLoggedIn specific admin functions
                mMediator.UserLoggedIn = false;

                SystemsWithToolsChart.Visibility = Visibility.Collapsed;
                EmployeesWithToolsChart.Visibility = Visibility.Collapsed;
                RecentEventsGrid.Visibility = Visibility.Collapsed;
                SystemAlertsGrid.Visibility = Visibility.Collapsed;
                BoxesOnlineControl.Visibility = Visibility.Collapsed;
                DashboardStatusGrid.Visibility = Visibility.Collapsed;

                if (IsForensicModeOn)
                {
                    ExitForensicsMode();
                }

                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.DEBUG, "User logout complete");

                mLogin = new LoginWindow(mMediator, this, mMediator.AuthenticationParams.SystemAuthenticationMode);
                DisplayLoginScreen();
            }
        }

        #endregion
    }
}
