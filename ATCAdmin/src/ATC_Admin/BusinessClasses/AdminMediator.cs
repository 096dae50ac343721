/*
 * Holds the admin client's shared state: bindable collections of display objects for inventory,
 * employees, devices, groups, locations, profiles, events, notifications, reports, file servers
 * and zones, plus global parameters, per-type update queues and a private event aggregator. The
 * constructor marks the mediator uninitialized, applies the locked placeholder employee, starts a
 * low-priority background sound thread and subscribes one handler per update event, each delivered
 * on the UI thread. EmployeeCurrentSet is the central path when the signed-in employee changes: it
 * swaps the photo, stores the employee, then walks devices, groups, notifications, admin profiles,
 * locations and employees so their permission state reflects that employee, and finally rebuilds
 * status counts and the recent events list. The profile helpers keep per-profile access maps,
 * keyed by device serial number or group id, in step with what the current employee may set.
 */
namespace ATC_Admin.BusinessClasses
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Events;
    using DranoRio;
    using DranoRio.DisplayClasses;
    using AtcAdminDatabase;
    using AtcDataContracts;
    using AlriTra.Common;
    using Ionic.Zip;
    using Preferences = AtcAdminDatabase.Preferences;

    /// <summary>
    /// Mediate between the Data table classes and the UI classes.
    /// </summary>
    public partial class AdminMediator : INotifyPropertyChanged
    {

        #region Fields

        // These fields are for use in the basic parameter gui
        private ObservableCollection<StatusCounterDisplay> mStatusButtonCollection;

        /// <summary>
        /// The setter raises PropertyChanged because the whole collection can be replaced; bound
        /// views then re-read the new instance instead of keeping the old one.
        /// </summary>
        public ObservableCollection<StatusCounterDisplay> StatusButtonCollection
        {
            get { return mStatusButtonCollection; }
            set { mStatusButtonCollection = value; this.OnPropertyChanged("StatusButtonCollection"); }
        }

        #region Events in System Fields

        #region Date Range parameters

        /// <summary>
        /// Upper bound on RecentEventsInSystemDisplay: EmployeeCurrentSet keeps only this many of
        /// the newest events the current employee may view.
        /// </summary>
        public const int RECENT_EVENTS_IN_SYSTEM_MAX_EVENTS = 100;

        #endregion Date Range parameters

        #endregion Events in System Fields

        #region Authentication Parameters

        private bool mUserLoggedIn;

        public bool UserLoggingOut { get; set; }

        private AuthenticationParameters mAuthenticationParams;

        #endregion Authentication Parameters

        #region Selected<LocationChild, Device, Group, Employee, Inventory, Event, Notification>

        /// <summary>
        /// Created with the mediator and never replaced, since it is readonly; the constructor
        /// subscribes every update handler to it, and BoxEventAggregator exposes it so publishers
        /// reach the same instance.
        /// </summary>
        private readonly IEventAggregator mBoxEventAggregator = new EventAggregator();
        public object mUpdateLock = new object();
        public bool mScannerSdkEnabled = true;
        /// <summary>
        /// Declared without an initializer, so it is null by default; EmployeeCurrentSet calls it
        /// only for employees other than the locked placeholder.
        /// </summary>
        public AdminUpdater mAdminUpdater;
        private TypeConverter mLogActionConverter;
        private AdminSoundMonitor mSoundMonitor;
        public bool mQueueCallback;

        private LocationDisplay mSelectedParentLocation;
        private LocationDisplay mSelectedChildLocation;
        private DeviceDisplay mSelectedDevice;
        private GroupDisplay mSelectedGroup;
        private EmployeeDisplay mSelectedEmployee;

        #endregion Selected<LocationChild, Device, Group, Employee, Inventory, Event, Notification>

        #region Set Parameter Values (Global)

        /// <summary>
        /// The global parameter properties below are getter-only views of fields declared without
        /// initializers, so each returns null by default.
        /// </summary>
        public IssuedToolsPastDueTimeLengthDisplay IssuedToolsPastDueTimeLengthParameters
        {
            get { return mIssuedToolsPastDueTimeLengthParameters; }
        }

        public DeviceBanner BannerParameters
        {
            get { return mBannerParameters; }
        }

        public SmtpParameters EmailAccessParameters
        {
            get { return mEmailAccessParameters; }
        }

        public DeviceServiceAccessDisplay ServiceAccessParameters
        {
            get { return mServiceAccessParameters; }
        }

        public DeviceGlobalSettingsDisplay DeviceGlobalSettings
        {
            get { return mDeviceGlobalSettings; }
        }

        public UserDefinedFieldsDisplay UserDefinedFields
        {
            get { return mUserDefinedFields; }
        }

        private IssuedToolsPastDueTimeLengthDisplay mIssuedToolsPastDueTimeLengthParameters;
        private DeviceBanner mBannerParameters;
        private SmtpParameters mEmailAccessParameters;
        private DeviceServiceAccessDisplay mServiceAccessParameters;
        private DeviceGlobalSettingsDisplay mDeviceGlobalSettings;
        private UserDefinedFieldsDisplay mUserDefinedFields;

        #endregion Set Parameter Values (Global)

        #region What Is In The System

        #region Inventory in System

        private RangeObservableCollection<DranoRio.DisplayClasses.InventoryDisplay> mInventoryInSystemDisplay = new RangeObservableCollection<DranoRio.DisplayClasses.InventoryDisplay>();
        /// <summary>
        /// Two-level lookup: the outer string key is compared with OrdinalIgnoreCase, so keys such
        /// as "AB12" and "ab12" share one inner dictionary, which maps an int to an inventory
        /// display.
        /// </summary>
        private Dictionary<string, Dictionary<int, InventoryDisplay>> mInventoryInSystemDictionary = new Dictionary<string, Dictionary<int, InventoryDisplay>>(StringComparer.OrdinalIgnoreCase);
        private RangeObservableCollection<InventoryAliasDisplay> mInventoryAliasesInSystemDisplay = new RangeObservableCollection<InventoryAliasDisplay>();

        /// <summary>
        /// Collection properties like this one have no setter, so bindings keep one instance and
        /// content changes are made in place, as EmployeeCurrentSet does with Clear and AddRange.
        /// </summary>
        public RangeObservableCollection<InventoryDisplay> InventoryInSystemDisplay
        {
            get { return mInventoryInSystemDisplay; }
        }

        public RangeObservableCollection<InventoryAliasDisplay> InventoryAliasesInSystemDisplay
        {
            get { return mInventoryAliasesInSystemDisplay; }
        }

        #endregion Inventory in System

        #region Employees in System

        private RangeObservableCollection<DranoRio.DisplayClasses.EmployeeDisplay> mEmployeesInSystemDisplay = new RangeObservableCollection<DranoRio.DisplayClasses.EmployeeDisplay>();
        /// <summary>
        /// Lookup by int key kept alongside the bindable EmployeesInSystemDisplay list.
        /// </summary>
        private Dictionary<int, EmployeeDisplay> mEmployeesInSystemDictionary = new Dictionary<int, DranoRio.DisplayClasses.EmployeeDisplay>();

        public RangeObservableCollection<EmployeeDisplay> EmployeesInSystemDisplay
        {
            get { return mEmployeesInSystemDisplay; }
        }

        #endregion Employees in System

        #region Devices in System

        private RangeObservableCollection<DeviceDisplay> mDevicesInSystemDisplay = new RangeObservableCollection<DeviceDisplay>();

        public RangeObservableCollection<DeviceDisplay> DevicesInSystemDisplay
        {
            get { return mDevicesInSystemDisplay; }
        }

        #endregion Devices in System

        #region Groups in System

        private RangeObservableCollection<GroupDisplay> mGroupsInSystemDisplay = new RangeObservableCollection<GroupDisplay>();

        public RangeObservableCollection<GroupDisplay> GroupsInSystemDisplay
        {
            get { return mGroupsInSystemDisplay; }
        }

        #endregion Groups in System

        #region Locations in System

        private RangeObservableCollection<LocationDisplay> mParentLocationsInSystemDisplay = new RangeObservableCollection<LocationDisplay>();
        private RangeObservableCollection<LocationDisplay> mChildLocationsInSystemDisplay = new RangeObservableCollection<LocationDisplay>();

        public RangeObservableCollection<LocationDisplay> ParentLocationsInSystemDisplay
        {
            get { return mParentLocationsInSystemDisplay; }
        }

        public RangeObservableCollection<LocationDisplay> ChildLocationsInSystemDisplay
        {
            get { return mChildLocationsInSystemDisplay; }
        }

        #endregion Locations in System

        #region DeviceProfiles in System

        /// <summary>
        /// Device and admin profiles are kept apart: device profiles drive the per-device and
        /// per-group access maps, while admin profiles are checked against the employee's
        /// AdminProfile.
        /// </summary>
        private RangeObservableCollection<ProfileDisplay> mDeviceProfilesInSystemDisplay = new RangeObservableCollection<ProfileDisplay>();
        private RangeObservableCollection<ProfileDisplay> mAdminProfilesInSystemDisplay = new RangeObservableCollection<ProfileDisplay>();

        public RangeObservableCollection<ProfileDisplay> DeviceProfilesInSystemDisplay
        {
            get { return mDeviceProfilesInSystemDisplay; }
        }

        public RangeObservableCollection<ProfileDisplay> AdminProfilesInSystemDisplay
        {
            get { return mAdminProfilesInSystemDisplay; }
        }

        #endregion DeviceProfiles in System

        #region Events in System

        /// <summary>
        /// EventsInSystemDisplay is the full source that EmployeeCurrentSet filters into
        /// RecentEventsInSystemDisplay.
        /// </summary>
        private RangeObservableCollection<EventDisplay> mEventsInSystemDisplay = new RangeObservableCollection<EventDisplay>();
        private RangeObservableCollection<EventDisplay> mRecentEventsInSystemDisplay = new RangeObservableCollection<EventDisplay>();
        private RangeObservableCollection<EventDisplay> mReportEventsInSystemDisplay = new RangeObservableCollection<EventDisplay>();

        public RangeObservableCollection<EventDisplay> EventsInSystemDisplay
        {
            get { return mEventsInSystemDisplay; }
        }

        public RangeObservableCollection<EventDisplay> RecentEventsInSystemDisplay
        {
            get { return mRecentEventsInSystemDisplay; }
        }

        public RangeObservableCollection<EventDisplay> ReportEventsInSystemDisplay
        {
            get { return mReportEventsInSystemDisplay; }
        }

        #endregion Events in System

        #region Notifications in System

        private RangeObservableCollection<NotificationDisplay> mNotificationsInSystemDisplay = new RangeObservableCollection<NotificationDisplay>();

        public RangeObservableCollection<NotificationDisplay> NotificationsInSystemDisplay
        {
            get { return mNotificationsInSystemDisplay; }
        }

        #endregion Notifications in System

        #region Reports in System

        private RangeObservableCollection<ReportDisplay> mReportsInSystemDisplay = new RangeObservableCollection<ReportDisplay>();
        private RangeObservableCollection<ScheduledReportDisplay> mScheduledReportsInSystemDisplay = new RangeObservableCollection<ScheduledReportDisplay>();
        /// <summary>
        /// Both bounds are nullable and null by default, so either end of the range can be absent.
        /// </summary>
        private DateTime? mReportEventsInSystemStartDate;
        private DateTime? mReportEventsInSystemEndDate;

        public RangeObservableCollection<ReportDisplay> ReportsInSystemDisplay
        {
            get { return mReportsInSystemDisplay; }
        }

        public RangeObservableCollection<ScheduledReportDisplay> ScheduledReportsInSystemDisplay
        {
            get { return mScheduledReportsInSystemDisplay; }
        }

        #endregion Reports in System

        #region LocalFileServers in System

        private RangeObservableCollection<LocalFileServerDisplay> mLocalFileServersInSystem = new RangeObservableCollection<LocalFileServerDisplay>();

        /// <summary>
        /// Unlike most collection properties here, this one is replaceable and raises
        /// PropertyChanged when replaced.
        /// </summary>
        public RangeObservableCollection<LocalFileServerDisplay> LocalFileServersInSystem
        {
            get { return mLocalFileServersInSystem; }
            set { mLocalFileServersInSystem = value; OnPropertyChanged("LocalFileServersInSystem"); }
        }

        private List<string> mLocalFileServersForAdmin = new List<string>();

        /// <summary>
        /// Plain list with no change notification; the setter replaces it without raising
        /// PropertyChanged, so bound views would not see a new instance.
        /// </summary>
        public List<string> LocalFileServersForAdmin
        {
            get { return mLocalFileServersForAdmin; }
            set { mLocalFileServersForAdmin = value; }
        }

        #endregion LocalFileServers in System

        #region StatusTypes in System

        /// <summary>
        /// Private setter: only this class replaces the array, other code only reads it.
        /// </summary>
        public StatusTypeDisplay[] StatusTypeArray { get; private set; }

        #endregion StatusTypes in System

        #region Zones in System

        private RangeObservableCollection<ZoneDisplay> mZonesInSystemDisplay = new RangeObservableCollection<ZoneDisplay>();

        public RangeObservableCollection<ZoneDisplay> ZonesInSystemDisplay
        {
            get { return mZonesInSystemDisplay; }
        }

        #endregion Zones in System

        #endregion What Is In The System

        #region MediatorInternals

        /// <summary>
        /// Am I done initializing?
        /// </summary>
        public bool SystemInitialized { get; set; }

        #region SystemIssues
        /// <summary>
        /// No initializer, so null by default.
        /// </summary>
        public List<SystemIssues>  CurrentSystemIssues { get; set; }
        #endregion SystemIssues

        public IEventAggregator BoxEventAggregator
        {
            get { return mBoxEventAggregator; }
        }

        #region EmployeeCurrent

        /// <summary>
        /// Switches the signed-in employee and re-evaluates everything that depends on who is
        /// signed in. Passing EmployeeDefaults.EmployeeLocked shows the padlock; any other
        /// employee's photo is fetched through mAdminUpdater by id and image update time.
        /// </summary>
        public void EmployeeCurrentSet(EmployeeDisplay newEmployee)
        {
            // Save the picture/image associated with the current Employee. Updating the image requires a query to the service.
            // If the image is the locked value, we can use a globally defined value
            if (newEmployee == EmployeeDefaults.EmployeeLocked)
            {
                // The padlock comes from an application resource via a pack URI, so no service
                // call is made while locked; the constructor relies on this when it passes the
                // locked employee.
                EmployeeCurrent.ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Padlock.png"));
            }
            // If not locked, we query the database for the Image
            else
            {
                EmployeeCurrent.ImageSource = mAdminUpdater.GetEmployeePhoto(newEmployee.Id, newEmployee.ImageUpdateTime);
            }

            // Stored after the image and before the loops because the helpers read
            // EmployeeCurrent, and UpdateProfileForCurrentEmployee reads
            // EmployeeCurrent.EmployeeCurrent.AdminProfile; moving this later would evaluate
            // permissions for the previous employee.
            EmployeeCurrent.EmployeeCurrent = newEmployee;

            // During construction every collection is still empty, so these loops do nothing on
            // that first call.
            foreach (DeviceDisplay device in DevicesInSystemDisplay)
            {
                UpdateDeviceForCurrentEmployee(device);
            }

            foreach (GroupDisplay group in GroupsInSystemDisplay)
            {
                UpdateGroupForCurrentEmployee(group);
            }
            foreach (NotificationDisplay notification in NotificationsInSystemDisplay)
            {
                UpdateNotificationForCurrentEmployee(notification);
            }

            // Only admin profiles are walked here; device profiles are reached per device and per
            // group by the two loops above.
            foreach (ProfileDisplay profile in AdminProfilesInSystemDisplay)
            {
                UpdateProfileForCurrentEmployee(profile);
            }

            foreach (LocationDisplay location in ParentLocationsInSystemDisplay)
            {
                UpdateLocationForCurrentEmployee(location);
            }

            foreach (LocationDisplay childLocation in ChildLocationsInSystemDisplay)
            {
                UpdateLocationForCurrentEmployee(childLocation);
            }

            foreach (EmployeeDisplay employee in EmployeesInSystemDisplay)
            {
                UpdateEmployeeForCurrentEmployee(employee);
            }

            // Update the status button counts
            InitializeStatusButtonCounts();


            // Update Recent Events
            // Update Filtered Event List
            RecentEventsInSystemDisplay.Clear();
            // Rebuilt from scratch: keep events ViewableByCurrentEmployee, sort newest first, cap
            // at RECENT_EVENTS_IN_SYSTEM_MAX_EVENTS. Example: 250 events of which 180 are viewable
            // yields the 100 newest of those 180; with 30 viewable, all 30 appear.
            RecentEventsInSystemDisplay.AddRange(
                  EventsInSystemDisplay.Where(ev => ev.ViewableByCurrentEmployee(mEmployeeCurrent))
                   .OrderByDescending( x => x.EventTime)
                   .Take(RECENT_EVENTS_IN_SYSTEM_MAX_EVENTS)
                   .ToList());
        }

        /// <summary>
        /// Points the device at the shared current-employee holder, then re-evaluates every device
        /// profile against it so the device's ProfilesEnabled entries and each profile's
        /// serial-number map are current.
        /// </summary>
        private void UpdateDeviceForCurrentEmployee(DeviceDisplay device)
        {
            device.EmployeeCurrent = EmployeeCurrent;
            foreach (var profile in mDeviceProfilesInSystemDisplay)
            {
                UpdateProfileSettableForDeviceCurrentEmployee(profile, device);
            }
        }

        /// <summary>
        /// Syncs one profile/device pair. Results land in two places: the ProfilePermission on the
        /// device, and profile.DeviceProfileAccess keyed by SerialNumber, where presence of a key
        /// means settable and its value is only ever written as true.
        /// </summary>
        private void UpdateProfileSettableForDeviceCurrentEmployee(ProfileDisplay profile, DeviceDisplay device)
        {
            if (device.ProfilesEnabled == null)
            {
                // Lazy first fill with one ProfilePermission per device profile present at that
                // moment.
                device.ProfilesEnabled = new ObservableCollection<ProfilePermission>(mDeviceProfilesInSystemDisplay.Select(p => new ProfilePermission(p)).ToList());
            }

            // Matched by Profile.Id rather than by object; a profile not yet listed gets a new
            // entry appended below.
            var profilePermission = device.ProfilesEnabled.FirstOrDefault(p => p.Profile.Id == profile.Id);
            if (profilePermission == null)
            {
                profilePermission = new ProfilePermission(profile);
                device.ProfilesEnabled.Add(profilePermission);
            }

            // CurrentUserCanSet depends only on the combined profile, while canSet also requires
            // device.CanUserChangePermissions. Example: profile allowed but
            // CanUserChangePermissions false gives CurrentUserCanSet true yet no
            // DeviceProfileAccess entry for that serial number.
            profilePermission.CurrentUserCanSet = profilePermission.Profile.CanBeSetByProfile(device.EmployeeCurrentCombinedProfile);

            bool canSet = profile.CanBeSetByProfile(device.EmployeeCurrentCombinedProfile) && device.CanUserChangePermissions;

            // Created on demand so the map need not exist before the first sync.
            if (profile.DeviceProfileAccess == null)
            {
                profile.DeviceProfileAccess = new Dictionary<string, bool>();
            }

            // The map changes only when the state flips; the ContainsKey checks keep
            // Dictionary.Add from meeting an existing key, which would throw. When canSet already
            // matches presence, nothing changes.
            if (!canSet && profile.DeviceProfileAccess.ContainsKey(device.SerialNumber))
            {
                profile.DeviceProfileAccess.Remove(device.SerialNumber);
            }
            else if (canSet && !profile.DeviceProfileAccess.ContainsKey(device.SerialNumber))
            {
                profile.DeviceProfileAccess.Add(device.SerialNumber, true);
            }
        }

        /// <summary>
        /// Group counterpart of the device sync: the profile checked is what GroupProfileGet
        /// returns for the current employee, and GroupProfileAccess is keyed by group Id, presence
        /// meaning settable.
        /// </summary>
        private void UpdateProfileSettableForGroupCurrentEmployee(ProfileDisplay profile, GroupDisplay group)
        {
            bool canSet = profile.CanBeSetByProfile(group.GroupProfileGet(EmployeeCurrent)) && group.CanUserChangePermissions;

            if (profile.GroupProfileAccess == null)
            {
                profile.GroupProfileAccess = new Dictionary<int, bool>();
            }

            if (!canSet && profile.GroupProfileAccess.ContainsKey(group.Id))
            {
                profile.GroupProfileAccess.Remove(group.Id);
            }
            else if (canSet && !profile.GroupProfileAccess.ContainsKey(group.Id))
            {
                profile.GroupProfileAccess.Add(group.Id, true);
            }
        }

        /// <summary>
        /// Public entry point for one group: attaches the holder and re-checks every device profile
        /// against that group.
        /// </summary>
        public void UpdateGroupForCurrentEmployee(GroupDisplay group)
        {
            group.EmployeeCurrent = EmployeeCurrent;
            foreach (var profile in mDeviceProfilesInSystemDisplay)
            {
                UpdateProfileSettableForGroupCurrentEmployee(profile, group);
            }
        }

        /// <summary>
        /// Notifications only receive the holder reference; no profile maps are kept for them.
        /// </summary>
        public void UpdateNotificationForCurrentEmployee(NotificationDisplay notification)
        {
            notification.EmployeeCurrent = EmployeeCurrent;
        }

        /// <summary>
        /// Administrator profiles are judged against the employee's AdminProfile and return early,
        /// so they never get device or group access entries; every other profile type is checked
        /// against each device and group.
        /// </summary>
        private void UpdateProfileForCurrentEmployee(ProfileDisplay profile)
        {
            // Handle AdminProfiles
            if (profile.Type == ProfileTypes.Administrator)
            {
                profile.CanAssignProfileToUser = profile.CanBeSetByProfile(EmployeeCurrent.EmployeeCurrent.AdminProfile);
                return;
            }

            foreach (var device in mDevicesInSystemDisplay)
            {
                UpdateProfileSettableForDeviceCurrentEmployee(profile, device);
            }
            foreach (var group in mGroupsInSystemDisplay)
            {
                UpdateProfileSettableForGroupCurrentEmployee(profile, group);
            }
        }

        /// <summary>
        /// The property has no setter, so devices, groups and notifications given EmployeeCurrent
        /// all hold this same instance.
        /// </summary>
        private EmployeeCurrentDisplay mEmployeeCurrent = new EmployeeCurrentDisplay();

        public EmployeeCurrentDisplay EmployeeCurrent { get { return mEmployeeCurrent; } }

        #endregion EmployeeCurrent

        #region Event Queues

        /// <summary>
        /// FIFO of strings; the setter lets the whole queue be replaced.
        /// </summary>
        private Queue<string> mSoundQueue = new Queue<string>();

        public Queue<string> SoundQueue
        {
            get { return mSoundQueue; }
            set { mSoundQueue = value; }
        }

        private Preferences mStartupPreferences = new AtcAdminDatabase.Preferences();

        /// <summary>
        /// One FIFO per incoming data-contract type. The device and event queues are readonly so
        /// their instances never change; the others can be reassigned.
        /// </summary>
        private readonly Queue<WcfDeviceUpdateData> mDeviceUpdateQueue = new Queue<WcfDeviceUpdateData>();
        private Queue<WcfEmployee> mEmployeeUpdateQueue = new Queue<WcfEmployee>();
        private readonly Queue<WcfEventLog> mEventUpdateQueue = new Queue<WcfEventLog>();
        private Queue<WcfGroupUpdateData> mGroupUpdateQueue = new Queue<WcfGroupUpdateData>();
        private Queue<WcfLocalFileServer> mLocalFileServerUpdateQueue = new Queue<WcfLocalFileServer>();
        private Queue<WcfLocation> mLocationUpdateQueue = new Queue<WcfLocation>();
        private object mSelectionChangedLock = new object();
        private Queue<WcfTool> mInventoryUpdateQueue = new Queue<WcfTool>();
        private Queue<WcfToolAlias> mInventoryAliasUpdateQueue = new Queue<WcfToolAlias>();
        private Queue<WcfNotification> mNotificationUpdateQueue = new Queue<WcfNotification>();
        private Queue<WcfProfileData> mProfileUpdateQueue = new Queue<WcfProfileData>();
        private Queue<WcfStatusType> mStatusTypeUpdateQueue = new Queue<WcfStatusType>();
        private Queue<WcfScheduledReport> mScheduledReportUpdateQueue = new Queue<WcfScheduledReport>();
        private Queue<WcfZone> mZoneUpdateQueue = new Queue<WcfZone>();
        private Queue<WcfAdminParameters> mAdminParametersQueue = new Queue<WcfAdminParameters>();

        #endregion Event Queues

        #endregion MediatorInternals

        #endregion Fields

        #region Methods

        #region Constructor And Sound Functions

        /// <summary>
        /// Order matters: SystemInitialized is cleared first, and the locked employee is applied
        /// while all collections are still empty, so no photo fetch or permission work happens yet.
        /// </summary>
        public AdminMediator()
        {
            SystemInitialized = false;
            EmployeeCurrentSet(EmployeeDefaults.EmployeeLocked);

            // Background so it does not keep the process alive at exit, lowest priority so it
            // yields to the UI, and given the creating thread's UI culture so culture-dependent
            // lookups match the UI.
            Thread soundThread = new Thread(InitSoundMonitor)
            {
                Name = "ATC Admin SoundMonitor Thread",
                IsBackground = true,
                Priority = ThreadPriority.Lowest,
                CurrentUICulture = Thread.CurrentThread.CurrentUICulture
            };
            soundThread.Start();


            // Each update event uses ThreadOption.UIThread, so handlers run on the UI thread and
            // can touch bound collections; the true argument keeps a strong reference to each
            // handler so the subscription is not dropped by garbage collection.
            mBoxEventAggregator.GetEvent<DeviceUpdated>().Subscribe(OnDeviceUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<EmployeeUpdated>().Subscribe(OnEmployeeUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<ReportEventLogEvent>().Subscribe(OnEventLogCreated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<GroupUpdated>().Subscribe(OnGroupUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<InventoryAliasUpdated>().Subscribe(OnInventoryAliasUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<InventoryUpdated>().Subscribe(OnInventoryUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<NotificationUpdated>().Subscribe(OnNotificationUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<LocalFileServerUpdated>().Subscribe(OnLocalFileServerUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<LocationUpdated>().Subscribe(OnLocationUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<ProfilesUpdated>().Subscribe(OnProfilesUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<ProfileRemoved>().Subscribe(OnProfileRemoved, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<AdminParametersUpdated>().Subscribe(OnAdminParametersUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<StatusTypeUpdated>().Subscribe(OnStatusTypeUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<ReportUpdated>().Subscribe(OnCustomReportUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<ZoneUpdated>().Subscribe(OnZoneUpdated, ThreadOption.UIThread, true);
            mBoxEventAggregator.GetEvent<ScheduledReportUpdated>().Subscribe(OnScheduledReportUpdated, ThreadOption.UIThread, true);
        }

        #endregion Constructor And Sound Functions

        #endregion Methods
    }
}
