using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;
using DranoRio;
using DranoRio.DisplayClasses;
using Common.Resources;
using Preferences = AtcAdminDatabase.Preferences;

namespace ATC_Admin.BusinessClasses
{
    /// <summary>
    /// The mediator's members that its other two files use and do not hold: the database connection,
    /// the cache of everything in the system (CacheDbInfoNew), the handlers that apply the service's
    /// pushes to that cache, the look-ups by id and the selection and count helpers of the views.
    /// </summary>
    public partial class AdminMediator
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Startup, login and connection

        /// <summary>
        /// The service's preferences, as AdminUpdater loads them at connect and the service pushes them.
        /// </summary>
        public Preferences StartupPreferences
        {
            get { return mStartupPreferences; }
        }

        public bool UserLoggedIn
        {
            get { return mUserLoggedIn; }
            set
            {
                mUserLoggedIn = value;
                OnPropertyChanged("UserLoggedIn");
            }
        }

        /// <summary>
        /// Thread start of the sound monitor: it plays what MediatorPlaySound asks for.
        /// </summary>
        private void InitSoundMonitor()
        {
            mSoundMonitor = new AdminSoundMonitor(this);
        }

        /// <summary>
        /// A data access layer for reads: through the service's streaming endpoint when the service
        /// says so (UseServiceForDbCalls), else straight to the database the service announced. The
        /// caller disposes it. Null when none can be made.
        /// </summary>
        public IAdminClientDal GetDbConnection()
        {
            try
            {
                if (StartupPreferences.UseServiceForDbCalls)
                {
                    return new ServiceDAL(mAdminUpdater.GetStreamChannel());
                }
                return new AdminSqlDal(StartupPreferences.DatabaseServer, StartupPreferences.DatabaseName,
                    StartupPreferences.DatabaseUser, StartupPreferences.DatabasePassword);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.Error, "Failed to open a database connection: {0}", e);
                return null;
            }
        }

        #endregion Startup, login and connection

        #region Cache

        /// <summary>
        /// Loads everything the admin shows from the database, in dependency order (zones, servers,
        /// statuses and profiles before the employees, groups and devices that refer to them, those
        /// before the tools, events, notifications and reports).
        /// </summary>
        public void CacheDbInfoNew()
        {
            var dal = GetDbConnection();
            if (dal == null)
            {
                throw new InvalidOperationException("No database connection");
            }
            try
            {
                lock (mUpdateLock)
                {
                    ZonesInSystemDisplay.Clear();
                    ZonesInSystemDisplay.AddRange(dal.GetZones().Select(z => new ZoneDisplay(z)));

                    StatusTypeArray = dal.GetStatusTypes().OrderBy(s => s.Id).Select(s => new StatusTypeDisplay(s)).ToArray();
                    CreateStatusButtonCollection();

                    LoadAdminParameters(dal.GetAdminParameters());

                    AdminProfilesInSystemDisplay.Clear();
                    AdminProfilesInSystemDisplay.AddRange(dal.GetAdminProfiles().Select(p => new ProfileDisplay(p)));
                    DeviceProfilesInSystemDisplay.Clear();
                    DeviceProfilesInSystemDisplay.AddRange(dal.GetDeviceProfiles().Select(p => new ProfileDisplay(p)));

                    // The protected profiles every system has, by their fixed names.
                    DefaultProfile.NoAccessProfile = DeviceProfilesInSystemDisplay.FirstOrDefault(p => p.Name == ProfileConsts.NoAccess);
                    DefaultProfile.AdministratorProfile = DeviceProfilesInSystemDisplay.FirstOrDefault(p => p.Name == ProfileConsts.Administrator);
                    DefaultProfile.AdminToolboxOnlyAccessProfile = AdminProfilesInSystemDisplay.FirstOrDefault(p => p.Name == ProfileConsts.ToolBoxOnlyAccess);

                    mEmployeesInSystemDictionary.Clear();
                    EmployeesInSystemDisplay.Clear();
                    foreach (var wcf in dal.GetEmployees())
                    {
                        var employee = new EmployeeDisplay(wcf, AdminProfilesInSystemDisplay.FirstOrDefault(p => p.Id == wcf.AdminProfileId), ZoneGet(wcf.ZoneId), EmployeeCurrent);
                        EmployeesInSystemDisplay.Add(employee);
                        mEmployeesInSystemDictionary[employee.Id] = employee;
                    }

                    GroupsInSystemDisplay.Clear();
                    GroupsInSystemDisplay.AddRange(dal.GetGroups().Select(GroupDisplayCreate).ToList());

                    ParentLocationsInSystemDisplay.Clear();
                    ParentLocationsInSystemDisplay.AddRange(dal.GetParentLocations().Select(l => new LocationDisplay(l, ZoneGet(l.ZoneId), EmployeeCurrent)).ToList());
                    ChildLocationsInSystemDisplay.Clear();
                    ChildLocationsInSystemDisplay.AddRange(dal.GetChildLocations().Select(l => new LocationDisplay(l, ZoneGet(l.ZoneId), EmployeeCurrent)).ToList());

                    DevicesInSystemDisplay.Clear();
                    DevicesInSystemDisplay.AddRange(dal.GetDevices().Select(DeviceDisplayCreate).ToList());

                    InitializeCachedAssociations(dal);

                    InventoryAliasesInSystemDisplay.Clear();
                    InventoryAliasesInSystemDisplay.AddRange(dal.GetToolAliases().Select(a => new InventoryAliasDisplay(a)).ToList());

                    mInventoryInSystemDictionary.Clear();
                    InventoryInSystemDisplay.Clear();
                    var inventory = dal.GetTools().Select(InventoryDisplayCreate).ToList();
                    foreach (var tool in inventory)
                    {
                        InventoryDictionaryAdd(tool);
                    }
                    InventoryInSystemDisplay.AddRange(inventory);

                    var originalPartNumbers = dal.GetWcfOriginalPartNumbers();
                    foreach (var alias in InventoryAliasesInSystemDisplay)
                    {
                        alias.InitializeAssociations(
                            InventoryInSystemDisplay.Where(t => t.AliasAssigned == alias).ToList(),
                            originalPartNumbers.Where(o => o.PartNumber == alias.PartNumber).Select(o => o.OriginalPartNumber).ToList(),
                            true);
                    }

                    EventDisplayLoad(dal, DateTime.UtcNow.AddDays(-7), null);

                    NotificationsInSystemDisplay.Clear();
                    NotificationsInSystemDisplay.AddRange(dal.GetNotifications().Select(NotificationDisplayCreate).ToList());

                    ReportsInSystemDisplay.Clear();
                    ReportsInSystemDisplay.AddRange(Enum.GetValues(typeof(ReportTypes)).Cast<ReportTypes>().Select(t => new ReportDisplay(t)).ToList());
                    ReportsInSystemDisplay.AddRange(dal.GetReports().Select(r => new ReportDisplay(r)).ToList());
                    ScheduledReportsInSystemDisplay.Clear();
                    ScheduledReportsInSystemDisplay.AddRange(dal.GetScheduledReports().Select(BuildScheduledReportDisplay).ToList());

                    SystemInitialized = true;
                }

                // Permissions of everything just loaded follow the employee signed in.
                EmployeeCurrentSet(EmployeeCurrent.EmployeeCurrent);
            }
            finally
            {
                dal.Dispose();
            }
        }

        /// <summary>
        /// Links the cached employees, groups, devices and locations to each other.
        /// </summary>
        private void InitializeCachedAssociations(IAdminClientDal dal)
        {
            var employeeBoxes = dal.GetEmployeesBoxesInSystem();
            var employeeGroups = dal.GetEmployeesGroupsInSystem();
            var groupDevices = dal.GetGroupDeviceAssociations();
            var locationDevices = dal.GetLocationDeviceAssociations();
            var locationGroups = dal.GetLocationGroupAssociations();
            var locationLocations = dal.GetLocationLocationAssociations();

            foreach (var employee in EmployeesInSystemDisplay)
            {
                employee.InitializeAssociations(
                    employeeGroups.Where(g => g.EmployeeId == employee.Id).Select(g => new GroupProfileDisplay(GroupGet(g.GroupId), DeviceProfileGet(g.ProfileId))).ToList(),
                    employeeBoxes.Where(b => b.EmployeeId == employee.Id).Select(b => new DeviceProfileDisplay(DeviceGet(b.SerialNumber), DeviceProfileGet(b.ProfileId))).ToList(),
                    true);
            }

            foreach (var device in DevicesInSystemDisplay)
            {
                device.InitializeAssociations(
                    groupDevices.Where(a => string.Equals(a.SerialNumber, device.SerialNumber, StringComparison.OrdinalIgnoreCase)).Select(a => GroupGet(a.GroupId)).Where(g => g != null).ToList(),
                    locationDevices.Where(a => string.Equals(a.SerialNumber, device.SerialNumber, StringComparison.OrdinalIgnoreCase)).Select(a => LocationGet(a.LocationId, ParentLocationsInSystemDisplay)).Where(l => l != null).ToList(),
                    EmployeeProfilesGet(employeeBoxes.Where(b => string.Equals(b.SerialNumber, device.SerialNumber, StringComparison.OrdinalIgnoreCase)).ToList()),
                    true);
            }

            foreach (var group in GroupsInSystemDisplay)
            {
                group.InitializeAssociations(
                    groupDevices.Where(a => a.GroupId == group.Id).Select(a => DeviceGet(a.SerialNumber)).Where(d => d != null).ToList(),
                    locationGroups.Where(a => a.GroupId == group.Id).Select(a => LocationGet(a.LocationId, ParentLocationsInSystemDisplay)).Where(l => l != null).ToList(),
                    EmployeeProfilesGet(employeeGroups.Where(g => g.GroupId == group.Id).ToList()),
                    true);
            }

            foreach (var parent in ParentLocationsInSystemDisplay)
            {
                parent.InitializeAssociations(
                    locationGroups.Where(a => a.LocationId == parent.Id).Select(a => GroupGet(a.GroupId)).Where(g => g != null).ToList(),
                    locationLocations.Where(a => a.ParentId == parent.Id).Select(a => ChildLocationGet(a.ChildId)).Where(l => l != null).ToList(),
                    locationDevices.Where(a => a.LocationId == parent.Id).Select(a => DeviceGet(a.SerialNumber)).Where(d => d != null).ToList(),
                    true);
            }

            foreach (var child in ChildLocationsInSystemDisplay)
            {
                child.InitializeAssociations(
                    new List<GroupDisplay>(),
                    locationLocations.Where(a => a.ChildId == child.Id).Select(a => ParentLocationGet(a.ParentId)).Where(l => l != null).ToList(),
                    new List<DeviceDisplay>(),
                    true);
            }
        }

        private void LoadAdminParameters(WcfAdminParameters parameters)
        {
            if (parameters.DeviceBannerParams != null)
            {
                if (mBannerParameters == null) mBannerParameters = new DeviceBanner(parameters.DeviceBannerParams);
                else mBannerParameters.Update(new DeviceBanner(parameters.DeviceBannerParams));
            }
            if (parameters.SmtpParams != null)
            {
                if (mEmailAccessParameters == null) mEmailAccessParameters = new SmtpParameters(parameters.SmtpParams);
                else mEmailAccessParameters.Update(new SmtpParameters(parameters.SmtpParams));
            }
            if (parameters.DeviceServiceAccessParams != null)
            {
                if (mServiceAccessParameters == null) mServiceAccessParameters = new DeviceServiceAccessDisplay(parameters.DeviceServiceAccessParams);
                else mServiceAccessParameters.Update(new DeviceServiceAccessDisplay(parameters.DeviceServiceAccessParams));
            }
            if (parameters.DeviceGlobalParams != null)
            {
                if (mDeviceGlobalSettings == null) mDeviceGlobalSettings = new DeviceGlobalSettingsDisplay(parameters.DeviceGlobalParams);
                else mDeviceGlobalSettings.Update(new DeviceGlobalSettingsDisplay(parameters.DeviceGlobalParams));
            }
            if (parameters.UserDefinedFields != null)
            {
                if (mUserDefinedFields == null) mUserDefinedFields = new UserDefinedFieldsDisplay(parameters.UserDefinedFields);
                else mUserDefinedFields.Update(new UserDefinedFieldsDisplay(parameters.UserDefinedFields));
            }
            if (parameters.UserAuthenticationParams != null)
            {
                if (mAuthenticationParams == null) mAuthenticationParams = new AuthenticationParameters(parameters.UserAuthenticationParams);
                else mAuthenticationParams.Update(new AuthenticationParameters(parameters.UserAuthenticationParams));
            }
            if (parameters.IssuedToolPastDueTimeLength.HasValue)
            {
                if (mIssuedToolsPastDueTimeLengthParameters == null) mIssuedToolsPastDueTimeLengthParameters = new IssuedToolsPastDueTimeLengthDisplay(parameters.IssuedToolPastDueTimeLength.Value);
                else mIssuedToolsPastDueTimeLengthParameters.Update(new IssuedToolsPastDueTimeLengthDisplay(parameters.IssuedToolPastDueTimeLength.Value));
            }
        }

        /// <summary>
        /// Applies the pushes queued while the cache was loading.
        /// </summary>
        public void FlushQueuedUpdates()
        {
            OnZoneUpdated(null);
            OnStatusTypeUpdated(null);
            OnAdminParametersUpdated(null);
            OnProfilesUpdated(null);
            EmployeeUpdated(null);
            GroupUpdated(null);
            LocationUpdated(null);
            DeviceUpdated(null);
            OnLocalFileServerUpdated(null);
            OnInventoryAliasUpdated(null);
            InventoryUpdated(null);
            OnEventLogCreated(null);
            OnNotificationUpdated(null);
            OnScheduledReportUpdated(null);
        }

        #endregion Cache

        #region Look-ups

        public GroupDisplay GroupGet(int? id)
        {
            return id.HasValue ? GroupsInSystemDisplay.FirstOrDefault(g => g.Id == id.Value) : null;
        }

        private List<GroupDisplay> GroupsGet(int[] ids)
        {
            return ids == null ? null : GroupsInSystemDisplay.Where(g => ids.Contains(g.Id)).ToList();
        }

        public ZoneDisplay ZoneGet(int? id)
        {
            return id.HasValue ? ZonesInSystemDisplay.FirstOrDefault(z => z.Id == id.Value) : null;
        }

        /// <summary>
        /// Id -1 is the "(None)" entry.
        /// </summary>
        public LocalFileServerDisplay LocalFileServerGet(int id)
        {
            return LocalFileServersInSystem.FirstOrDefault(s => s.Id == id);
        }

        public ProfileDisplay DeviceProfileGet(int id)
        {
            return DeviceProfilesInSystemDisplay.FirstOrDefault(p => p.Id == id);
        }

        private LocationDisplay LocationGet(int? id, IEnumerable<LocationDisplay> locations)
        {
            return id.HasValue ? locations.FirstOrDefault(l => l.Id == id.Value) : null;
        }

        private List<LocationDisplay> LocationsGet(int[] ids, IEnumerable<LocationDisplay> locations)
        {
            return ids == null ? null : locations.Where(l => ids.Contains(l.Id)).ToList();
        }

        public LocationDisplay ParentLocationGet(int? id)
        {
            return LocationGet(id, ParentLocationsInSystemDisplay);
        }

        public LocationDisplay ChildLocationGet(int? id)
        {
            return LocationGet(id, ChildLocationsInSystemDisplay);
        }

        private List<GroupProfileDisplay> GroupProfilesGet(IEnumerable<WcfEmployeeGroups> groups)
        {
            return groups == null ? null : groups.Select(g => new GroupProfileDisplay(GroupGet(g.GroupId), DeviceProfileGet(g.ProfileId))).ToList();
        }

        /// <summary>
        /// The tool with this id on this device (serial numbers match without regard to case).
        /// </summary>
        public InventoryDisplay InventoryGet(int? toolId, string serialNumber)
        {
            if (!toolId.HasValue || serialNumber == null)
            {
                return null;
            }
            Dictionary<int, InventoryDisplay> tools;
            InventoryDisplay tool;
            return mInventoryInSystemDictionary.TryGetValue(serialNumber, out tools) && tools.TryGetValue(toolId.Value, out tool) ? tool : null;
        }

        public InventoryDisplay InventoryGetByTag(string tag)
        {
            if (string.IsNullOrWhiteSpace(tag))
            {
                return null;
            }
            return InventoryInSystemDisplay.FirstOrDefault(t => string.Equals(t.RfidTag, tag, StringComparison.OrdinalIgnoreCase));
        }

        private void InventoryDictionaryAdd(InventoryDisplay tool)
        {
            string serialNumber = tool.Device == null ? string.Empty : tool.Device.SerialNumber;
            Dictionary<int, InventoryDisplay> tools;
            if (!mInventoryInSystemDictionary.TryGetValue(serialNumber, out tools))
            {
                tools = new Dictionary<int, InventoryDisplay>();
                mInventoryInSystemDictionary.Add(serialNumber, tools);
            }
            tools[tool.Id] = tool;
        }

        private InventoryDisplay InventoryDisplayCreate(WcfTool tool)
        {
            var issued = tool.IssuedTool;
            var statuses = new ObservableCollection<InventoryStatusDisplay>(
                (tool.Statuses ?? new WcfToolStatus[0])
                    .Where(s => s.Status >= 1 && StatusTypeArray != null && s.Status <= StatusTypeArray.Length)
                    .Select(s => new InventoryStatusDisplay(StatusGet(s.Status), EmployeeGet(s.EmployeeId), s.DateEffective)));
            var alias = InventoryAliasesInSystemDisplay.FirstOrDefault(a => a.IsAppliedToDefaultPartNumber(tool.DefaultPartNumber));

            return new InventoryDisplay(tool.ToolId, tool.Drawer, tool.Tag, tool.ColorTag, tool.DetectionType,
                tool.ToolName, tool.DefaultToolName, tool.PartNumber, tool.DefaultPartNumber,
                issued == null ? null : EmployeeGet(issued.EmployeeId), issued == null ? (DateTime?)null : issued.DateIssued,
                issued == null ? null : ParentLocationGet(issued.ParentId), issued == null ? null : ChildLocationGet(issued.ChildId),
                issued == null ? null : issued.WorkOrder, DeviceGet(tool.SerialNumber),
                tool.UserDefinedField01, tool.UserDefinedField02, tool.VerificationRequired, tool.ImageUpdated,
                tool.CalibrationDate, tool.InspectionDate, tool.Deactivated, alias, statuses,
                string.Join(", ", statuses.Select(s => s.Status.NameCommon == null ? string.Empty : s.Status.NameCommon.ToString())));
        }

        private NotificationDisplay NotificationDisplayCreate(WcfNotification wcf)
        {
            return new NotificationDisplay(wcf, EmployeeGet(wcf.AssociatedEmployeeId), GroupGet(wcf.AssociatedEmployeeGroupId),
                DeviceGet(wcf.AssociatedDeviceSerialNumber), GroupGet(wcf.AssociatedDeviceGroupId), EmployeeCurrent, StatusTypeArray);
        }

        private void UpdateLocationForCurrentEmployee(LocationDisplay location)
        {
            location.EmployeeCurrent = EmployeeCurrent;
        }

        #endregion Look-ups

        #region Pushes from the service

        private void OnGroupUpdated(WcfGroupUpdateData data)
        {
            GroupUpdated(data);
        }

        public void GroupUpdated(WcfGroupUpdateData data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    Log.Write(Log.Type.INFO, "Received Group Update Callback - data: {0}", data.LogInfo());
                    mGroupUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                bool renamed = false;
                while (mGroupUpdateQueue.Count > 0)
                {
                    var update = mGroupUpdateQueue.Dequeue();
                    var temp = GroupDisplayCreate(update.Group);
                    var devices = update.DeviceSerialNumbers == null ? null : DevicesGet(update.DeviceSerialNumbers);
                    var locations = LocationsGet(update.LocationIds, ParentLocationsInSystemDisplay);
                    var profiles = EmployeeProfilesGet(update.GroupEmployeeProfiles);

                    var group = GroupGet(update.Group.Id);
                    if (group == null)
                    {
                        GroupsInSystemDisplay.Add(temp);
                        temp.InitializeAssociations(devices, locations, profiles, true);
                        UpdateGroupForCurrentEmployee(temp);
                        temp.SelectedDevice = mSelectedDevice;
                        temp.SelectedEmployee = mSelectedEmployee;
                        temp.SelectedLocation = mSelectedParentLocation;
                    }
                    else
                    {
                        temp.InitializeAssociations(devices, locations, profiles, false);
                        renamed |= group.Name != temp.Name;
                        group.Update(temp);
                        UpdateGroupForCurrentEmployee(group);
                        GroupsInSystemDisplay.RefreshSingleItem(group);
                    }
                }

                if (renamed)
                {
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.Group);
                }
            }
        }

        private void OnLocationUpdated(WcfLocation data)
        {
            LocationUpdated(data);
        }

        /// <summary>
        /// A parent location (Type = Parent) or a child location.
        /// </summary>
        public void LocationUpdated(WcfLocation data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    Log.Write(Log.Type.INFO, "Received Location Update Callback - location: {0}", data.Name);
                    mLocationUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                bool parentChanged = false, childChanged = false;
                while (mLocationUpdateQueue.Count > 0)
                {
                    var update = mLocationUpdateQueue.Dequeue();
                    var temp = new LocationDisplay(update, ZoneGet(update.ZoneId), EmployeeCurrent);
                    bool isParent = temp.Type == LocationTypes.Parent;
                    var collection = isParent ? ParentLocationsInSystemDisplay : ChildLocationsInSystemDisplay;
                    var groups = GroupsGet(update.Groups) ?? new List<GroupDisplay>();
                    var devices = update.Devices == null ? new List<DeviceDisplay>() : DevicesGet(update.Devices);
                    var linked = LocationsGet((update.Locations ?? new WcfLocation[0]).Select(l => l.Id).ToArray(),
                        isParent ? (IEnumerable<LocationDisplay>)ChildLocationsInSystemDisplay : ParentLocationsInSystemDisplay);

                    var location = LocationGet(update.Id, collection);
                    if (location == null)
                    {
                        collection.Add(temp);
                        temp.InitializeAssociations(groups, linked, devices, true);
                        UpdateLocationForCurrentEmployee(temp);
                    }
                    else
                    {
                        temp.InitializeAssociations(groups, linked, devices, false);
                        location.Update(temp);
                        UpdateLocationForCurrentEmployee(location);
                        collection.RefreshSingleItem(location);
                    }
                    parentChanged |= isParent;
                    childChanged |= !isParent;
                }

                if (parentChanged)
                {
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.ParentLocation);
                }
                if (childChanged)
                {
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.ChildLocation);
                }
            }
        }

        private void OnInventoryUpdated(WcfTool[] data)
        {
            InventoryUpdated(data);
        }

        /// <summary>
        /// Tools changed by the service (null: only the tools already queued).
        /// </summary>
        public void InventoryUpdated(WcfTool[] data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    foreach (var tool in data)
                    {
                        mInventoryUpdateQueue.Enqueue(tool);
                    }
                }
                if (mQueueCallback)
                    return;

                bool changed = false;
                while (mInventoryUpdateQueue.Count > 0)
                {
                    var update = mInventoryUpdateQueue.Dequeue();
                    var temp = InventoryDisplayCreate(update);
                    var tool = InventoryGet(update.ToolId, update.SerialNumber);
                    if (tool == null)
                    {
                        InventoryDictionaryAdd(temp);
                        InventoryInSystemDisplay.Add(temp);
                    }
                    else
                    {
                        tool.Update(temp);
                        InventoryInSystemDisplay.RefreshSingleItem(tool);
                    }
                    changed = true;
                }

                if (changed)
                {
                    InitializeStatusButtonCounts();
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.Inventory);
                }
            }
        }

        private void OnInventoryAliasUpdated(WcfToolAlias data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    mInventoryAliasUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                bool changed = false;
                while (mInventoryAliasUpdateQueue.Count > 0)
                {
                    var update = mInventoryAliasUpdateQueue.Dequeue();
                    var alias = InventoryAliasesInSystemDisplay.FirstOrDefault(a => a.Id == update.Id || (update.OriginalId != 0 && a.Id == update.OriginalId));
                    if (update.Delete)
                    {
                        if (alias != null)
                        {
                            InventoryAliasesInSystemDisplay.Remove(alias);
                        }
                        changed = true;
                        continue;
                    }

                    var temp = new InventoryAliasDisplay(update);
                    var defaultPartNumbers = (update.DefaultPartNumbers ?? new string[0]).ToList();
                    var inventory = InventoryInSystemDisplay.Where(t => defaultPartNumbers.Any(d => string.Equals(d, t.DefaultPartNumber, StringComparison.OrdinalIgnoreCase))).ToList();
                    if (alias == null)
                    {
                        InventoryAliasesInSystemDisplay.Add(temp);
                        temp.InitializeAssociations(inventory, defaultPartNumbers, true);
                    }
                    else
                    {
                        temp.InitializeAssociations(inventory, defaultPartNumbers, false);
                        alias.Update(temp);
                        InventoryAliasesInSystemDisplay.RefreshSingleItem(alias);
                    }
                    changed = true;
                }

                if (changed)
                {
                    BoxEventAggregator.GetEvent<ViewRefreshForUpdate>().Publish(ViewRefreshTarget.Alias);
                }
            }
        }

        private void OnEventLogCreated(WcfEventLog[] data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    foreach (var evt in data)
                    {
                        mEventUpdateQueue.Enqueue(evt);
                    }
                }
                if (mQueueCallback)
                    return;

                while (mEventUpdateQueue.Count > 0)
                {
                    var display = EventDisplayCreate(mEventUpdateQueue.Dequeue());
                    EventsInSystemDisplay.Add(display);
                    if (display.ViewableByCurrentEmployee(mEmployeeCurrent))
                    {
                        RecentEventsInSystemDisplay.Insert(0, display);
                        while (RecentEventsInSystemDisplay.Count > RECENT_EVENTS_IN_SYSTEM_MAX_EVENTS)
                        {
                            RecentEventsInSystemDisplay.RemoveAt(RecentEventsInSystemDisplay.Count - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A notification is known by what it is attached to (employee or employee group, device or
        /// device group): a pushed one replaces the one attached alike; one without any e-mail or
        /// text trigger is gone.
        /// </summary>
        private void OnNotificationUpdated(WcfNotification[] data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    foreach (var notification in data)
                    {
                        mNotificationUpdateQueue.Enqueue(notification);
                    }
                }
                if (mQueueCallback)
                    return;

                while (mNotificationUpdateQueue.Count > 0)
                {
                    var display = NotificationDisplayCreate(mNotificationUpdateQueue.Dequeue());
                    var existing = NotificationsInSystemDisplay.FirstOrDefault(n =>
                        n.AssociatedEmployee == display.AssociatedEmployee && n.AssociatedEmployeeGroup == display.AssociatedEmployeeGroup
                        && n.AssociatedDevice == display.AssociatedDevice && n.AssociatedDeviceGroup == display.AssociatedDeviceGroup);
                    if (existing != null)
                    {
                        NotificationsInSystemDisplay.Remove(existing);
                    }
                    if ((display.EmailEventTriggers != null && display.EmailEventTriggers.Count > 0)
                        || (display.TextEventTriggers != null && display.TextEventTriggers.Count > 0))
                    {
                        UpdateNotificationForCurrentEmployee(display);
                        NotificationsInSystemDisplay.Add(display);
                    }
                }
            }
        }

        private void OnLocalFileServerUpdated(WcfLocalFileServer data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    mLocalFileServerUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                while (mLocalFileServerUpdateQueue.Count > 0)
                {
                    var update = mLocalFileServerUpdateQueue.Dequeue();
                    var temp = new LocalFileServerDisplay(update.Id, update.ServerPath, update.Notes);
                    var server = LocalFileServerGet(update.Id);
                    if (server == null)
                    {
                        temp.Selected = LocalFileServersForAdmin.Contains(temp.ServerPath);
                        LocalFileServersInSystem.Add(temp);
                    }
                    else
                    {
                        server.Update(temp);
                        LocalFileServersInSystem.RefreshSingleItem(server);
                    }
                }
            }
        }

        private void OnProfilesUpdated(WcfProfileData[] data)
        {
            UpdateProfiles(data);
        }

        /// <summary>
        /// Administrator and device profiles, added or changed.
        /// </summary>
        public void UpdateProfiles(WcfProfileData[] data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    foreach (var profile in data)
                    {
                        mProfileUpdateQueue.Enqueue(profile);
                    }
                }
                if (mQueueCallback)
                    return;

                bool changed = false;
                while (mProfileUpdateQueue.Count > 0)
                {
                    var temp = new ProfileDisplay(mProfileUpdateQueue.Dequeue());
                    var collection = temp.Type == ProfileTypes.Administrator ? AdminProfilesInSystemDisplay : DeviceProfilesInSystemDisplay;
                    var profile = collection.FirstOrDefault(p => p.Id == temp.Id);
                    if (profile == null)
                    {
                        collection.Add(temp);
                        profile = temp;
                    }
                    else
                    {
                        profile.Update(temp);
                        collection.RefreshSingleItem(profile);
                    }
                    UpdateProfileForCurrentEmployee(profile);
                    changed = true;
                }

                if (changed)
                {
                    BoxEventAggregator.GetEvent<ProfilesRefreshed>().Publish(null);
                }
            }
        }

        /// <summary>
        /// data[0] is removed; its users have been moved to data[1] by the service.
        /// </summary>
        private void OnProfileRemoved(WcfProfileData[] data)
        {
            lock (mUpdateLock)
            {
                var removed = new ProfileDisplay(data[0]);
                var collection = removed.Type == ProfileTypes.Administrator ? AdminProfilesInSystemDisplay : DeviceProfilesInSystemDisplay;
                var profile = collection.FirstOrDefault(p => p.Id == removed.Id);
                if (profile != null)
                {
                    collection.Remove(profile);
                }
                BoxEventAggregator.GetEvent<ProfilesRefreshed>().Publish(null);
            }
        }

        private void OnAdminParametersUpdated(WcfAdminParameters data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    mAdminParametersQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                while (mAdminParametersQueue.Count > 0)
                {
                    LoadAdminParameters(mAdminParametersQueue.Dequeue());
                }
            }
        }

        private void OnStatusTypeUpdated(WcfStatusType data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    mStatusTypeUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                bool changed = false;
                while (mStatusTypeUpdateQueue.Count > 0)
                {
                    var temp = new StatusTypeDisplay(mStatusTypeUpdateQueue.Dequeue());
                    var status = StatusTypeArray == null ? null : StatusTypeArray.FirstOrDefault(s => s.Id == temp.Id);
                    if (status == null)
                    {
                        StatusTypeArray = (StatusTypeArray ?? new StatusTypeDisplay[0]).Concat(new[] { temp }).OrderBy(s => s.Id).ToArray();
                        CreateStatusButtonCollection();
                    }
                    else
                    {
                        status.Update(temp);
                    }
                    changed = true;
                }

                if (changed)
                {
                    InitializeStatusButtonCounts();
                    BoxEventAggregator.GetEvent<CustomStatusUpdated>().Publish(null);
                }
            }
        }

        private void OnCustomReportUpdated(WcfReportUpdatedData data)
        {
            lock (mUpdateLock)
            {
                var existing = GetReport(true, data.Report.Id);
                if (existing != null)
                {
                    ReportsInSystemDisplay.Remove(existing);
                }
                if (data.Added)
                {
                    ReportsInSystemDisplay.Add(new ReportDisplay(data.Report));
                }
            }
        }

        private void OnZoneUpdated(WcfZone data)
        {
            UpdateZone(data);
        }

        public void UpdateZone(WcfZone data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    mZoneUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                while (mZoneUpdateQueue.Count > 0)
                {
                    var update = mZoneUpdateQueue.Dequeue();
                    var temp = new ZoneDisplay(update);
                    var zone = ZoneGet(temp.Id);
                    if (!update.Active)
                    {
                        // an inactive zone is a deleted one
                        if (zone != null) ZonesInSystemDisplay.Remove(zone);
                    }
                    else if (zone == null)
                    {
                        ZonesInSystemDisplay.Add(temp);
                    }
                    else
                    {
                        zone.Update(temp);
                        ZonesInSystemDisplay.RefreshSingleItem(zone);
                    }
                }
            }
        }

        private void OnScheduledReportUpdated(WcfScheduledReport data)
        {
            UpdateScheduledReport(data);
        }

        public void UpdateScheduledReport(WcfScheduledReport data)
        {
            lock (mUpdateLock)
            {
                if (data != null)
                {
                    mScheduledReportUpdateQueue.Enqueue(data);
                }
                if (mQueueCallback)
                    return;

                while (mScheduledReportUpdateQueue.Count > 0)
                {
                    var update = mScheduledReportUpdateQueue.Dequeue();
                    var temp = BuildScheduledReportDisplay(update);
                    var report = ScheduledReportsInSystemDisplay.FirstOrDefault(r => r.Id == temp.Id);
                    if (update.Deactivated)
                    {
                        // a deactivated report is a deleted one
                        if (report != null) ScheduledReportsInSystemDisplay.Remove(report);
                    }
                    else if (report == null)
                    {
                        ScheduledReportsInSystemDisplay.Add(temp);
                    }
                    else
                    {
                        report.Update(temp);
                        ScheduledReportsInSystemDisplay.RefreshSingleItem(report);
                    }
                }
            }
        }

        #endregion Pushes from the service

        #region Selections

        public void ChangeSelectedDevice(DeviceDisplay device)
        {
            lock (mSelectionChangedLock)
            {
                mSelectedDevice = device;
                foreach (var employee in EmployeesInSystemDisplay) employee.SelectedDevice = device;
                foreach (var group in GroupsInSystemDisplay) group.SelectedDevice = device;
                foreach (var location in ParentLocationsInSystemDisplay) location.SelectedDevice = device;
            }
        }

        public void ChangeSelectedEmployee(EmployeeDisplay employee)
        {
            lock (mSelectionChangedLock)
            {
                mSelectedEmployee = employee;
                foreach (var device in DevicesInSystemDisplay) device.SelectedEmployee = employee;
                foreach (var group in GroupsInSystemDisplay) group.SelectedEmployee = employee;
            }
        }

        public void ChangeSelectedGroup(GroupDisplay group)
        {
            lock (mSelectionChangedLock)
            {
                mSelectedGroup = group;
                foreach (var device in DevicesInSystemDisplay) device.SelectedGroup = group;
                foreach (var employee in EmployeesInSystemDisplay) employee.SelectedGroup = group;
                foreach (var location in ParentLocationsInSystemDisplay) location.SelectedGroup = group;
            }
        }

        public void ChangeSelectedParentLocation(LocationDisplay location)
        {
            lock (mSelectionChangedLock)
            {
                mSelectedParentLocation = location;
                foreach (var device in DevicesInSystemDisplay) device.SelectedLocation = location;
                foreach (var group in GroupsInSystemDisplay) group.SelectedLocation = location;
                foreach (var child in ChildLocationsInSystemDisplay) child.SelectedLocation = location;
            }
        }

        public void ChangeSelectedChildLocation(LocationDisplay location)
        {
            lock (mSelectionChangedLock)
            {
                mSelectedChildLocation = location;
                foreach (var parent in ParentLocationsInSystemDisplay) parent.SelectedLocation = location;
            }
        }

        #endregion Selections

        #region Checks and counts for the views

        /// <summary>
        /// Empty when the current user may add tools: some active device takes manually added tools
        /// and lets the user change tool information. Else the reason to show.
        /// </summary>
        public string InventoryAddPermissionCheck()
        {
            var devices = DevicesInSystemDisplay.Where(d => !d.Deactivated && DeviceHardware.CanManuallyAddInventoryItem(d.DeviceHardwareType)).ToList();
            if (devices.Count == 0)
            {
                return GUIStrings.InventoryAddDeviceDoesNotSupport;
            }
            if (!devices.Any(d => d.CanUserChangeToolInfo))
            {
                return GUIStrings.InventoryAddInsufficientDevicePermissions;
            }
            return string.Empty;
        }

        /// <summary>
        /// The active employees who may take tools of the device, directly or through a group the
        /// device is in, with a profile other than "No Access" (null device: every active employee).
        /// </summary>
        public List<EmployeeDisplay> CreateEmployeeAccessList(DeviceDisplay device)
        {
            var active = EmployeesInSystemDisplay.Where(e => !e.Deactivated);
            if (device == null)
            {
                return active.ToList();
            }

            var access = (device.EmployeeAccess ?? new List<EmployeeProfileDisplay>())
                .Concat(GroupsInSystemDisplay.Where(g => !g.Deactivated && g.DevicesAssigned != null && g.DevicesAssigned.Contains(device))
                    .SelectMany(g => g.EmployeeAccess ?? new List<EmployeeProfileDisplay>()))
                .Where(a => a.Profile != null && a.Profile != DefaultProfile.NoAccessProfile)
                .Select(a => a.Employee)
                .ToList();
            return active.Where(access.Contains).ToList();
        }

        private IEnumerable<InventoryDisplay> IssuedTools
        {
            get { return InventoryInSystemDisplay.Where(t => t.IssuedToEmployee != null && !t.Deactivated); }
        }

        private static bool IssuedAt(InventoryDisplay tool, LocationDisplay location)
        {
            return location != null && (tool.ParentLocation == location || tool.ChildLocation == location);
        }

        /// <summary>
        /// Tools issued to a location.
        /// </summary>
        public int LocationIssuedToolsCount(LocationDisplay location)
        {
            return IssuedTools.Count(t => IssuedAt(t, location));
        }

        /// <summary>
        /// Tools issued to the location together with one of the linked locations (its removed
        /// children, or removed parents).
        /// </summary>
        public int LocationsIssuedToolsFromLocationCount(IEnumerable<LocationDisplay> linkedLocations, LocationDisplay location)
        {
            var linked = linkedLocations.ToList();
            return IssuedTools.Count(t => IssuedAt(t, location) && linked.Any(l => IssuedAt(t, l)));
        }

        public int LocationIssuedToolsFromDevicesCount(LocationDisplay location, IEnumerable<DeviceDisplay> devices)
        {
            var list = devices.ToList();
            return IssuedTools.Count(t => IssuedAt(t, location) && list.Contains(t.Device));
        }

        public int LocationIssuedToolsFromGroupsCount(LocationDisplay location, IEnumerable<GroupDisplay> groups)
        {
            var devices = groups.Where(g => g.DevicesAssigned != null).SelectMany(g => g.DevicesAssigned).ToList();
            return IssuedTools.Count(t => IssuedAt(t, location) && devices.Contains(t.Device));
        }

        public int LocationsIssuedToolsFromDeviceCount(IEnumerable<LocationDisplay> locations, DeviceDisplay device)
        {
            var list = locations.ToList();
            return IssuedTools.Count(t => t.Device == device && list.Any(l => IssuedAt(t, l)));
        }

        public int LocationsIssuedToolsFromGroupCount(IEnumerable<LocationDisplay> locations, GroupDisplay group)
        {
            var list = locations.ToList();
            var devices = group.DevicesAssigned ?? new List<DeviceDisplay>();
            return IssuedTools.Count(t => devices.Contains(t.Device) && list.Any(l => IssuedAt(t, l)));
        }

        #endregion Checks and counts for the views

        #region Image regions

        public WcfRoiCoordinates RoiCoordinatesFromInventory(InventoryDisplay inventory)
        {
            if (inventory == null || inventory.Device == null)
            {
                return null;
            }
            var dal = GetDbConnection();
            try
            {
                return dal.GetRoiFromToolIdentifier(new ToolIdentifier { SerialNumber = inventory.Device.SerialNumber, ToolId = inventory.Id });
            }
            finally
            {
                dal.Dispose();
            }
        }

        public WcfRoiCoordinates RoiCoordinatesFromEvent(EventDisplay evt)
        {
            if (evt == null)
            {
                return null;
            }
            var dal = GetDbConnection();
            try
            {
                return dal.GetRoiFromEventId(evt.Id);
            }
            finally
            {
                dal.Dispose();
            }
        }

        /// <summary>
        /// Where the tool followed in forensics mode was at the time of the event.
        /// </summary>
        public WcfRoiCoordinates RoiCoordinatesForForensicsEvent(EventDisplay evt, InventoryDisplay inventory)
        {
            if (evt == null || inventory == null || inventory.Device == null)
            {
                return null;
            }
            var dal = GetDbConnection();
            try
            {
                return dal.GetRoiForForensics(new RoiRequestParams { SerialNumber = inventory.Device.SerialNumber, ToolId = inventory.Id, eventTime = evt.EventTime });
            }
            finally
            {
                dal.Dispose();
            }
        }

        #endregion Image regions
    }
}
