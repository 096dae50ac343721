using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows.Data;
using AlriTra.Common;
using ATCGUI.BusinessClasses.Logout;
using ATCGUI.BusinessClasses.Tools;
using DranoRio;
using DranoRio.DisplayClasses;
using LockerHW;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;

namespace ATCGUI.BusinessClasses
{
    /// <summary>
    /// The kiosk's hub. It owns the event aggregator every part talks through, the local database
    /// connection and the box parameters, and it creates and joins the parts by hardware type:
    /// the camera middleware (MediatorAgent) or the locker hardware (LockerAgent), the matching tool
    /// monitor, the status lights, alerts, logout, the auto-logoff monitor and the service side.
    /// </summary>
    public partial class MediatorGUI : INotifyPropertyChanged
    {
        /// <summary>
        /// The kiosk's MainWindow, held as its dispatcher object so this class loads without the
        /// screen assemblies (null when run without a screen).
        /// </summary>
        private readonly System.Windows.Threading.DispatcherObject mMainWindow;
        private readonly IEventAggregator mEventAggregator = new EventAggregator();

        private MediatorAgent mMediatorAgent;
        private LockerAgent mLockerAgent;
        private ToolMonitor mToolMonitor;
        private ToolMonitorLocker mToolMonitorLocker;
        private ToolMonitorEmulator mToolMonitorEmulator;
        private AndonLights mAndonLights;
        private AlertsManager mAlertsManager;
        private LogOutManagerBox mLogOutManager;
        private ToolListManager mToolListManager;
        private BoxDisplay mBox;
        private ICollectionView mInventoryViewMainScreen;
        private Login.KeyboardInputMonitor mInputMonitor;
        private Login.RfIdeasInputMonitor mBadgeReader;

        private Employee mCurrentEmployee;
        private Employee mPendingEmployee;
        private readonly Employee mLockedEmployee = CreateLockedEmployee();
        private bool mUserLoggedIn;
        private bool mUserLoggingOut;
        private bool mConnectedToService;
        private bool mBlockNewUser;
        private ParentLocation mCurrentParentLocation;
        private ChildLocation mCurrentChildLocation;
        private string mCurrentWorkOrder;
        private string mParentLocationString = "";
        private string mChildLocationString = "";
        private string mWorkOrderOrLocationString = "";

        /// <summary>
        /// Taken around every tool status change written to the database, so the tool monitor and
        /// the service callbacks never interleave their updates.
        /// </summary>
        public readonly object mStatusSyncLocker = new object();

        /// <summary>
        /// The kind of shutdown last requested; read by the main window once the hardware has shut down.
        /// </summary>
        public ShutdownOptions mShutdownType = ShutdownOptions.Cancel;

        /// <summary>
        /// Raised when the hardware reports it is safe to close; the main window then closes and
        /// runs the OS shutdown.
        /// </summary>
        public event MsgResponseDelegate MediatorHardwareShutdownComplete;

        /// <summary>
        /// Asks the middleware to lock the box; the EventArgs is a boolEventArgs carrying keep-alive.
        /// </summary>
        public event EventHandler MediatorRequestLockOfBox;

        /// <summary>
        /// Asks the hardware layer (middleware or locker) to shut down.
        /// </summary>
        public event EventHandler MediatorRequestSystemShutdown;

        /// <param name="mainWindow">The kiosk's MainWindow; null when run without a screen.</param>
        public MediatorGUI(object mainWindow)
        {
            mMainWindow = (System.Windows.Threading.DispatcherObject)mainWindow;
            SystemAlerts = new ObservableCollection<AlertItem>();
            ShutdownWindows = true;

            BoxEventAggregator.GetEvent<ReportLogEvent>().Subscribe(OnReportLogEvent, ThreadOption.BackgroundThread, true);
            BoxEventAggregator.GetEvent<ReportLogEventList>().Subscribe(OnReportLogEventList, ThreadOption.BackgroundThread, true);
            BoxEventAggregator.GetEvent<ShutdownSystemRequest>().Subscribe(OnShutdownSystemRequest, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<MediatorUnlockToolBox>().Subscribe(OnUnlockToolBox, true);
            BoxEventAggregator.GetEvent<MediatorLogInComplete>().Subscribe(OnLogInComplete, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<MediatorLogoutComplete>().Subscribe(OnLogoutComplete, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<MediatorBlockNewUser>().Subscribe(OnBlockNewUser, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<RawBadgeScan>().Subscribe(OnRawBadgeScan, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<LockerDoorStateChange>().Subscribe(OnLockerDoorStateChange, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<ToolStatusChange>().Subscribe(OnToolStatusChange, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<SessionStatusSummary>().Subscribe(OnSessionStatusSummary, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<MediatorIncompleteDrawerScan>().Subscribe(OnIncompleteDrawerScan, ThreadOption.UIThread, true);
            BoxEventAggregator.GetEvent<UpdateBox>().Subscribe(OnBoxDataUpdated, ThreadOption.BackgroundThread, true);
            BoxEventAggregator.GetEvent<BoxAssimilated>().Subscribe(OnBoxDataUpdated, ThreadOption.BackgroundThread, true);
            SubscribeAudit();

            if (mMainWindow != null)
            {
                AttachScreen();
            }
        }

        /// <summary>
        /// With a screen: the biometric login windows (L5_Biometrics) are what BiometricsGui shows,
        /// and badges typed by keyboard-wedge readers or held to the RF IDeas USB reader are read.
        /// </summary>
        private void AttachScreen()
        {
            BiometricsGui.Windows = new L5_Biometrics.BiometricWindows();

            mInputMonitor = new Login.KeyboardInputMonitor();
            mInputMonitor.LoginAttempt += OnLoginAttempt;
            mBadgeReader = new Login.RfIdeasInputMonitor();
            mBadgeReader.LoginAttempt += OnLoginAttempt;
            mBadgeReader.Connect();
        }

        /// <summary>
        /// A badge read by an input monitor goes on as a raw badge scan.
        /// </summary>
        private void OnLoginAttempt(Login.LoginAttemptData login)
        {
            Log.Write("Badge read from {0}", login.Source);
            BoxEventAggregator.GetEvent<RawBadgeScan>().Publish(login.Badge);
        }

        #region Parts and shared state

        public IEventAggregator BoxEventAggregator { get { return mEventAggregator; } }

        public MainWindow MainWindow { get { return (MainWindow)mMainWindow; } }

        /// <summary>
        /// Entity connection string of the local database (App.config "AtcBoxEntities"); null until
        /// Initialize has found it.
        /// </summary>
        public string DbConnection { get; private set; }

        public DeviceHardwareTypes HardwareType { get; private set; }

        public string SerialNumber { get; private set; }

        public ToolListManager ToolListManager { get { return mToolListManager; } }

        public ObservableCollection<BoxToolDisplay> ToolDisplayList
        {
            get { return mToolListManager == null ? null : mToolListManager.ToolDisplayList; }
        }

        /// <summary>
        /// The main screen's view of the tool list (its sort and filter are the main grid's).
        /// </summary>
        public ICollectionView InventoryViewMainScreen
        {
            get
            {
                if (mInventoryViewMainScreen == null && ToolDisplayList != null)
                {
                    mInventoryViewMainScreen = CollectionViewSource.GetDefaultView(ToolDisplayList);
                }
                return mInventoryViewMainScreen;
            }
        }

        /// <summary>
        /// The drawers of a toolbox (or the door of a locker) as the screen shows them.
        /// </summary>
        public BoxDisplay Box { get { return mBox; } }

        /// <summary>

        public StatusTypeDisplay[] StatusTypeArray { get; private set; }

        public ObservableCollection<AlertItem> SystemAlerts { get; private set; }

        public bool SystemInitialized { get; set; }
        public bool AuditingBox { get; set; }
        public bool TestingLock { get; set; }
        public bool TrainingActive { get; set; }
        public bool ToolDetectionActive { get; set; }
        public bool ShowingBadToolStatus { get; set; }
        public bool VerifyingKit { get; set; }
        public bool VerifyingOtherUsersTool { get; set; }
        public bool ClearUserPrompts { get; set; }
        /// <summary>
        /// Whether typed keys are read as badges (the work location screen turns it off while open).
        /// </summary>
        public bool KeyCaptureActive
        {
            get { return mInputMonitor == null || mInputMonitor.CaptureActive; }
            set { if (mInputMonitor != null) { mInputMonitor.CaptureActive = value; } }
        }
        public bool ShutdownWindows { get; set; }

        public bool UserLoggedIn
        {
            get { return mUserLoggedIn; }
            private set { mUserLoggedIn = value; OnPropertyChanged("UserLoggedIn"); }
        }

        public bool UserLoggingOut
        {
            get { return mUserLoggingOut; }
            set { mUserLoggingOut = value; OnPropertyChanged("UserLoggingOut"); }
        }

        public bool ConnectedToService
        {
            get { return mConnectedToService; }
            private set
            {
                bool changed = mConnectedToService != value;
                mConnectedToService = value;
                OnPropertyChanged("ConnectedToService");
                if (changed && mAndonLights != null)
                {
                    mAndonLights.ConnectedToServiceChanged();
                }
            }
        }

        /// <summary>
        /// The employee of the current session; the locked employee while nobody is logged in.
        /// </summary>
        public Employee CurrentEmployee
        {
            get { return mCurrentEmployee ?? mLockedEmployee; }
            private set { mCurrentEmployee = value; OnPropertyChanged("CurrentEmployee"); }
        }

        /// <summary>
        /// The employee whose badge started the login in progress.
        /// </summary>
        public Employee PendingEmployee
        {
            get { return mPendingEmployee; }
            private set { mPendingEmployee = value; OnPropertyChanged("PendingEmployee"); }
        }

        /// <summary>
        /// The stand-in employee of a locked box (no id, no permissions).
        /// </summary>
        public Employee LockedEmployee { get { return mLockedEmployee; } }

        public ParentLocation CurrentParentLocation
        {
            get { return mCurrentParentLocation; }
            set { mCurrentParentLocation = value; OnPropertyChanged("CurrentParentLocation"); }
        }

        public ChildLocation CurrentChildLocation
        {
            get { return mCurrentChildLocation; }
            set { mCurrentChildLocation = value; OnPropertyChanged("CurrentChildLocation"); }
        }

        public string CurrentWorkOrder
        {
            get { return mCurrentWorkOrder; }
            set { mCurrentWorkOrder = value; OnPropertyChanged("CurrentWorkOrder"); }
        }

        public string ParentLocationString
        {
            get { return mParentLocationString; }
            set { mParentLocationString = value; OnPropertyChanged("ParentLocationString"); }
        }

        public string ChildLocationString
        {
            get { return mChildLocationString; }
            set { mChildLocationString = value; OnPropertyChanged("ChildLocationString"); }
        }

        public string WorkOrderOrLocationString
        {
            get { return mWorkOrderOrLocationString; }
            set { mWorkOrderOrLocationString = value; OnPropertyChanged("WorkOrderOrLocationString"); }
        }

        public CameraCalData[] CameraCalDataArray
        {
            get { return mMediatorAgent == null ? null : mMediatorAgent.CameraCalDataArray(); }
        }

        #endregion

        #region Start-up

        /// <summary>
        /// Reads the box's identity and settings from the local database, then creates the parts for
        /// its hardware type. The result is published on MediatorReportSystemInitializationStatus (the
        /// hardware parts publish it themselves once their hardware has answered).
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (DbConnection == null)
                {
                    ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["AtcBoxEntities"];
                    if (setting == null)
                    {
                        ReportInitialization(ReturnValue.SYSTEM_INITIALIZE_FAILURE, "No AtcBoxEntities connection string in the application configuration");
                        return;
                    }
                    DbConnection = setting.ConnectionString;
                }

                SerialNumber = LoadTextParameter(BoxParameterNames.BoxSerialNumber);
                if (string.IsNullOrWhiteSpace(SerialNumber))
                {
                    ReportInitialization(ReturnValue.SerialNumberRecordNotFound, "The box serial number is not in the database");
                    return;
                }

                HardwareType = (DeviceHardwareTypes)LoadLongParameter(BoxParameterNames.DeviceHardwareType, (int)DeviceHardwareTypes.Toolbox).Value;
                LoadSettings();
                ReadConfigFile();
                LoadStatusTypes();

                LoadLogoutTimeouts();

                CreateParts();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "GUI mediator initialization failed: {0}", e);
                ReportInitialization(ReturnValue.SYSTEM_INITIALIZE_FAILURE, e.Message);
            }
        }

        /// <summary>
        /// The cabinet's local settings file (FileConstants.ConfigFilePath): whether a shutdown of
        /// the box also shuts down the OS. Without the file the OS is shut down.
        /// </summary>
        private void ReadConfigFile()
        {
            if (!System.IO.File.Exists(FileConstants.ConfigFilePath))
            {
                return;
            }
            var config = new ConfigFileReader();
            using (var reader = new System.Xml.XmlTextReader(FileConstants.ConfigFilePath))
            {
                config.ReadXml(reader);
            }
            ShutdownWindows = config.ShutdownOS;
        }

        private void LoadLogoutTimeouts()
        {
            LogoutMonitor.InactivityTimeout = LoadLongParameter(BoxParameterNames.AutoLogOffTimeout, 0).Value;
            LogoutMonitor.DrawerOpenTimeout = LoadLongParameter(BoxParameterNames.DrawerOpenTimeout, 0).Value;
            LogoutMonitor.AutoLogOffEnabled = LogoutMonitor.InactivityTimeout > 0;
        }

        /// <summary>
        /// The service's data was written to the database (a server push, or a join): the settings
        /// are read again and the camera middleware gets the image options.
        /// </summary>
        private void OnBoxDataUpdated(object unused)
        {
            if (DbConnection == null)
            {
                return;
            }
            LoadSettings();
            LoadStatusTypes();
            LoadLogoutTimeouts();
            if (mMediatorAgent != null)
            {
                BoxEventAggregator.GetEvent<SetMiddlewareImageStorageOptions>().Publish(new ImageOptions { StorageOptions = AuditImageOption, Quality = ImageQuality });
            }
        }

        private void ReportInitialization(ReturnValue value, string description)
        {
            BoxEventAggregator.GetEvent<MediatorReportSystemInitializationStatus>().Publish(new MsgResponse { Value = value, Description = description });
        }

        /// <summary>
        /// The parts are created once; a second Initialize (after the serial number was entered)
        /// only creates what is still missing.
        /// </summary>
        private void CreateParts()
        {
            if (mToolListManager == null)
            {
                mToolListManager = new ToolListManager(this);
                OnPropertyChanged("ToolDisplayList");
            }
            if (mBox == null)
            {
                mBox = new BoxDisplay(this, HardwareType == DeviceHardwareTypes.Toolbox || HardwareType == DeviceHardwareTypes.RFID_Toolbox ? MachineInfo.NUMBER_OF_DRAWERS : 0);
                OnPropertyChanged("Box");
            }
            if (mAlertsManager == null)
            {
                mAlertsManager = new AlertsManager(this);
            }
            if (mLogOutManager == null)
            {
                mLogOutManager = new LogOutManagerBox(this);
            }
            if (mAndonLights == null)
            {
                // The lights are a USB device with its own driver dll; a box without them runs on.
                try
                {
                    mAndonLights = new AndonLights(this);
                    mAndonLights.IsLicensed = IsLicensed();
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Warning, "Status lights not available: {0}", e.Message);
                    mAndonLights = null;
                }
            }

            StartServiceConnection();

            switch (HardwareType)
            {
                case DeviceHardwareTypes.Toolbox:
                case DeviceHardwareTypes.RFID_Toolbox:
                    if (mToolMonitor == null) { mToolMonitor = new ToolMonitor(this); }
                    if (mMediatorAgent == null)
                    {
                        // The middleware keeps its trained tool data in this box's database.
                        SimpleDALFactory.SetDataAdapterLibrary(() => new BoxDal(DbConnection));
                        mMediatorAgent = new MediatorAgent(this);
                    }
                    break;
                case DeviceHardwareTypes.Locker:
                    if (mToolMonitorLocker == null) { mToolMonitorLocker = new ToolMonitorLocker(this); }
                    if (mLockerAgent == null) { mLockerAgent = new LockerAgent(this); }
                    break;
                case DeviceHardwareTypes.Tool_Crib:
                    // No detection hardware: transactions are entered by hand and emulated.
                    if (mToolMonitorEmulator == null) { mToolMonitorEmulator = new ToolMonitorEmulator(this); }
                    ReportInitialization(ReturnValue.OK, "");
                    break;
            }
        }

        /// <summary>
        /// The box's licence state for the status lights: licensed when the licence files in the
        /// Licenses folder list this box's serial number as an active device.
        /// </summary>
        private bool IsLicensed()
        {
            try
            {
                var license = new global::Common.Level5License();
                license.LoadFromFilePath(new System.IO.DirectoryInfo(FileConstants.LicenseDirectory));
                return license.Features.Any(f => f.ActiveDevices != null && f.ActiveDevices.Any(d => d.SerialNumber == SerialNumber));
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Warning, "Could not read licence files: {0}", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Releases the parts at application end.
        /// </summary>
        public void Close()
        {
            StopServiceConnection();
            LogoutMonitor.Close();
            if (mToolMonitor != null) { mToolMonitor.Close(); }
            if (mToolMonitorLocker != null) { mToolMonitorLocker.Dispose(); }
            if (mToolMonitorEmulator != null) { mToolMonitorEmulator.Dispose(); }
            if (mAlertsManager != null) { mAlertsManager.Dispose(); }
            if (mLogOutManager != null) { mLogOutManager.Dispose(); }
            if (mToolListManager != null) { mToolListManager.Dispose(); }
        }

        #endregion

        #region Shutdown

        private void OnShutdownSystemRequest(ShutdownArgs args)
        {
            if (args.ShutdownType == ShutdownOptions.Cancel)
            {
                return;
            }
            Log.Write("Shutdown requested: {0}", args.ShutdownType);
            mShutdownType = args.ShutdownType;
            CreateLogEvent(LogActions.Shutdown);

            EventHandler handler = MediatorRequestSystemShutdown;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            else
            {
                // No hardware layer to wait for (emulated box, or initialization failed).
                HardwareShutdownComplete(ReturnValue.SUCCESS, "No hardware to shut down");
            }
        }

        /// <summary>
        /// Called by the hardware layer once it is safe to close.
        /// </summary>
        public void HardwareShutdownComplete(ReturnValue value, string description)
        {
            MsgResponseDelegate handler = MediatorHardwareShutdownComplete;
            if (handler != null)
            {
                handler(new MsgResponse { Value = value, Description = description });
            }
        }

        #endregion

        #region Alerts

        public void SystemAlertsAdd(AlertItem alert)
        {
            RunOnUiThread(() =>
            {
                SystemAlerts.Add(alert);
                if (mAndonLights != null) { mAndonLights.SystemAlertsChanged(); }
            });
        }

        public void SystemAlertsRemove(AlertItem alert)
        {
            RunOnUiThread(() =>
            {
                SystemAlerts.Remove(alert);
                if (mAndonLights != null) { mAndonLights.SystemAlertsChanged(); }
            });
        }

        /// <summary>
        /// Drops the duplicate colour tag alert of the given tool (set by ColorTagUpdater).
        /// </summary>
        public void ClearDuplicateTagAlert(int toolId)
        {
            foreach (AlertItem alert in SystemAlerts.Where(a => a.AlertType == ReturnValue.DO_NOT_ISSUE && a.ToolID == toolId).ToList())
            {
                SystemAlertsRemove(alert);
            }
        }

        /// <summary>
        /// The status type with the given id (ids start at 1).
        /// </summary>
        public StatusTypeDisplay GetStatusType(int statusId)
        {
            return StatusTypeArray == null ? null : StatusTypeArray.FirstOrDefault(s => s.Id == statusId);
        }

        /// <summary>
        /// A drawer closed before its scan finished: outside training the user is told (the
        /// training window shows its own).
        /// </summary>
        private void OnIncompleteDrawerScan(BadDrawerScanPayload payload)
        {
            if (AuditingBox)
            {
                BoxEventAggregator.GetEvent<MediatorDrawerBadScanDuringAudit>().Publish(payload);
            }
            if (!payload.TrainingMode)
            {
                CreateLogEvent(LogActions.IncompleteDrawerScanUnresolved, payload.Drawer, payload.Description);
                BoxEventAggregator.GetEvent<MediatorReportBoxError>().Publish(new MsgResponse { Value = payload.Value, Description = payload.Description, Buttons = ButtonOptions.OK });
            }
        }

        private void OnToolStatusChange(ToolStatusChangeData data)
        {
            if (mAndonLights != null) { mAndonLights.SystemAlertsChanged(); }
        }

        private void RunOnUiThread(Action action)
        {
            if (mMainWindow != null)
            {
                RunOnScreenThread(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// The alert list is bound to the screen, so it changes on the screen's thread.
        /// </summary>
        private void RunOnScreenThread(Action action)
        {
            if (mMainWindow.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                mMainWindow.Dispatcher.Invoke(action);
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
