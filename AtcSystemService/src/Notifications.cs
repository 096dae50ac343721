/*
 * Turns device and admin events into email and text messages about tool status changes, box system
 * errors, devices coming online or going offline, and tools issued past due. Online and offline
 * changes are queued with UTC timestamps and settled by a one-minute timer, so a device that flips
 * back inside the wait produces no message; a separate 90-second timer polls for past-due issued
 * tools. Before any send, CacheRefresh reloads subscriptions and, when someone watches the event
 * and the data is over a minute old, the device, employee, group and permission data that
 * recipient lookup reads. Recipients are resolved per device serial number, and texts go through
 * the same email sender using carrier gateway domains. mCacheLockObject serializes cache reads and
 * recipient lookup, while mLockObject guards the pending online/offline queues.
 */
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AtcDataContracts;
using AtcAdminDatabase;
using DranoRio;
using Common.Resources;
using System.Net.Mail;
using System.ServiceModel;
using ElnoNia;
using System.Timers;
using System.ServiceModel.Description;

namespace AtcSystemService
{
    /// <summary>
    /// Both timers use System.Timers.Timer without a synchronizing object, so their handlers run on
    /// thread-pool threads alongside the public methods; the two lock objects below order that
    /// shared access.
    /// </summary>
    internal class Notifications
    {
        /// <summary>
        /// Subscriptions, null until the first CacheRefresh; each one lists the EmailEvents and
        /// TextEvents it watches and the device, device group, employee or employee group it
        /// targets.
        /// </summary>
        private List<AtcDataContracts.WcfNotification> mNotifications;
        private List<AtcDataContracts.WcfDevice> mDevices;
        /// <summary>
        /// Keyed by serial number ignoring case; indexing an ILookup with an absent key yields an
        /// empty sequence rather than throwing, which EmployeesAssociated relies on.
        /// </summary>
        private ILookup<string, AtcDataContracts.WcfGroupDeviceAssociation> mGroupDevicesAssociations;
        /// <summary>
        /// Employee id to every group id the employee belongs to, whatever the profile; used to
        /// match subscriptions that name an employee group.
        /// </summary>
        private ILookup<int, int> mEmployeeGroupAssociations;
        /// <summary>
        /// The same memberships, but only those whose profile has device view permission; used for
        /// the permission check, not for subscription matching.
        /// </summary>
        private ILookup<int, int> mEmployeeGroupAssociationsWithViewPermission;
        private ILookup<string, AtcDataContracts.WcfEmployeeBoxes> mEmployeeDeviceAssociationsWithViewPermission;
        /// <summary>
        /// Employees whose AdminProfileId is in this list pass the viewing check for every device.
        /// </summary>
        private List<int> mAdminProfileIdsWithViewAllPermission;
        /// <summary>
        /// Both lists start empty and are replaced wholesale on each full cache load, split from
        /// one query by non-blank Email or CellPhone, so an employee with both appears in both.
        /// </summary>
        private List<WcfEmployee> mEmployeesWithEmail = new List<WcfEmployee>();
        private List<WcfEmployee> mEmployeesWithText = new List<WcfEmployee>();
        private List<WcfStatusType> mStatusTypes;
        /// <summary>
        /// Employee id to display name for message bodies; ids missing here fall back to a
        /// placeholder string in each sender.
        /// </summary>
        private Dictionary<int, string> mEmployeeNames = new Dictionary<int, string>();
        /// <summary>
        /// Cut-off lengths applied only to the part number and tool name in tool status messages.
        /// </summary>
        private const int PART_NUMBER_LENGTH_MAX = 20;
        private const int TOOL_NAME_LENGTH_MAX = 55;
        private string mPastDueTimeLengthString;
        /// <summary>
        /// Starts true so the first CacheRefresh loads subscriptions; ProcessEventLog sets it again
        /// after box configuration or import events.
        /// </summary>
        private bool mNotificationsRefresh = true;
        /// <summary>
        /// Time of the last full cache load; reset to DateTime(0) whenever subscriptions reload, so
        /// the next watched event forces a full reload at once.
        /// </summary>
        private DateTime mCacheLastSync;
        private const int CACHE_EXPIRATION_TIME_MINUTES = 1;
        /// <summary>
        /// Held while the cache is refreshed and recipients and devices are looked up.
        /// </summary>
        private object mCacheLockObject = new object();
        /// <summary>
        /// Guards the two pending dictionaries and the online/offline timer field.
        /// </summary>
        private object mLockObject = new object();
        /// <summary>
        /// Pending state changes keyed by serial number with the UTC time first seen;
        /// NewDeviceOnline removes a serial from the offline queue and NewDeviceOffline from the
        /// online queue, so no serial sits in both at once.
        /// </summary>
        private Dictionary<string, DateTime> mDevicesComingOnline = new Dictionary<string, DateTime>();
        private Dictionary<string, DateTime> mDevicesGoingOffline = new Dictionary<string, DateTime>();
        /// <summary>
        /// Created on demand and set back to null by its own handler, which recreates it only while
        /// something is still pending.
        /// </summary>
        private Timer mDevicesOnlineOfflineTimer;
        private Timer mPastDueIssuedToolTimer;
        /// <summary>
        /// A pass reports nothing until some entry is older than the MAX wait, then reports every
        /// entry older than the MIN wait together.
        /// </summary>
        private const int ONLINE_OFFLINE_WAIT_MAX_MINUTES = 2;
        private const int ONLINE_OFFLINE_WAIT_MIN_MINUTES = 1;
        /// <summary>
        /// True from startup until the first offline batch is reported or the offline queue
        /// empties; it lets queued serials be re-queued in the other direction and switches the
        /// offline wording to "remain offline".
        /// </summary>
        private bool mServiceRestart;
        private Mediator mMediator;
        private EmailSupport mEmailSupport;

        public Notifications(Mediator mediator)
        {
            mMediator = mediator;
            // The email sender must exist before either timer can fire a send; if SMTP parameters
            // cannot be read it stays null and every send is skipped.
            EmailSupportInitialize();

            var allDevices = mMediator.DeviceGetAll();

            // Let's decide that all devices are going offline, and wait to see if all checkin
            // that way we can then decide if we need to send "offline" messages.
            DateTime currentTime = DateTime.UtcNow;
            // All active devices get the same timestamp, so after the wait those that never
            // checked in are reported together in one batch.
            allDevices
                .Where(d => !d.Deactivated)
                .Select(d => d.SerialNumber)
                .ToList()
                .ForEach(d =>
                {
                    // Dictionary.Add throws on a repeated key, so serial numbers returned by
                    // DeviceGetAll must be distinct here.
                    mDevicesGoingOffline.Add(d, currentTime);
                });

            if (mDevicesGoingOffline.Count > 0)
            {
                // Devices are already out there in went they where active, so we need to
                // wait (2) minutes for them to be marked as "offline" before sending the
                // logical "devices offline" notification.
                StartTheDevicesOnlineOfflineTimer();
                // NewDeviceOnline checks this flag, so a device that checks in during startup is
                // queued as online as well as removed from the offline queue.
                mServiceRestart = true;
            }

            // Past-due polling starts whether or not any devices exist.
            StartThePastDueIssuedToolsTimer();
        }


        #region public members

        /// <summary>
        /// Dispatches admin event-log entries by action; actions not listed in the switch are
        /// ignored.
        /// </summary>
        public void ProcessEventLog(WcfEventLog eventLog)
        {
            LogActions action = (LogActions)eventLog.ActionId;
            switch (action)
            {
                case LogActions.SystemError:

                    // A system error entry with no serial number is dropped, since recipients are
                    // resolved per device.
                    if (eventLog.SerialNumber != null)
                    {
                        SendBoxSystemErrorNotification(eventLog.SerialNumber);
                    }
                    break;

                case LogActions.ToolIssued:
                case LogActions.ToolReturned:
                    // Issued and returned entries are rebuilt as tool status changes and go
                    // through the same path as device-reported changes.
                    SendToolStatusChangeNotificationFromAdmin(eventLog);
                    break;

                case LogActions.BoxConfigUpdated:
                case LogActions.DataImportBoxProfile:
                case LogActions.DataImportBoxShadow:
                case LogActions.DataImportBoxShadowDrawers:
                    // Only marks subscriptions stale; the reload happens on the next CacheRefresh,
                    // and because it resets mCacheLastSync the rest of the cache reloads with it.
                    mNotificationsRefresh = true;
                    break;
            }
        }

        public void RefreshSmtpParams()
        {
            // Disposes the current sender and builds a new one from freshly read SMTP parameters;
            // if they cannot be read, sending stays disabled until the next call.
            EmailSupportInitialize();
        }

        public void ProcessInventoryStatusChangeFromDevice(WcfToolStatusChange change)
        {
            Log.Write("Sending: {0}", change.LogInfo());
            SendToolStatusChangeNotification(change);
        }

        /// <summary>
        /// Example outside startup: offline at 10:00:00, online at 10:00:30; the serial is not
        /// queued as online and its offline entry is removed, so no message is sent at all.
        /// </summary>
        public void NewDeviceOnline(string serialNumber)
        {
            lock (mLockObject)
            {
                // Queued as online unless an offline change for this serial is still pending;
                // during startup the pending offline entry does not block it, so the device is
                // reported online after the wait.
                if (!(mDevicesGoingOffline.ContainsKey(serialNumber) && !mServiceRestart))
                {
                    Log.Write("Device {0} coming online.  Putting that status in the queue", serialNumber);
                    if (!mDevicesComingOnline.ContainsKey(serialNumber))
                    {
                        mDevicesComingOnline.Add(serialNumber, DateTime.UtcNow);
                    }
                    // Does nothing if the timer already exists, so the wait is measured from each
                    // entry's timestamp, not from when the timer started.
                    StartTheDevicesOnlineOfflineTimer();
                }

                if (mDevicesGoingOffline.ContainsKey(serialNumber))
                {
                    Log.Write("Device {0} coming online but recently ({1}) went offline.  Removing the offline notification from the queue.", serialNumber, mDevicesGoingOffline[serialNumber].ToString());
                    mDevicesGoingOffline.Remove(serialNumber);
                }
            }
        }

        /// <summary>
        /// Mirror of NewDeviceOnline: a pending online change and a new offline change cancel each
        /// other outside startup.
        /// </summary>
        public void NewDeviceOffline(string serialNumber)
        {
            lock (mLockObject)
            {
                // Queued as offline unless an online change for this serial is still pending and
                // startup is over.
                if (!(mDevicesComingOnline.ContainsKey(serialNumber) && !mServiceRestart))
                {
                    Log.Write("Device {0} going offline.  Putting that status in the queue", serialNumber);
                    if (!mDevicesGoingOffline.ContainsKey(serialNumber))
                    {
                        mDevicesGoingOffline.Add(serialNumber, DateTime.UtcNow);
                    }
                    StartTheDevicesOnlineOfflineTimer();
                }

                if (mDevicesComingOnline.ContainsKey(serialNumber))
                {
                    Log.Write("Device {0} going offline but recently ({1}) came online.  Removing the online notification from the queue.", serialNumber, mDevicesComingOnline[serialNumber].ToString());
                    mDevicesComingOnline.Remove(serialNumber);
                }
            }
        }

        #endregion


        #region Notification timers
        /// <summary>
        /// The timer is built once and reused; the elapsed handler stops it during each pass and
        /// calls this again to resume.
        /// </summary>
        private void StartThePastDueIssuedToolsTimer()
        {
            if (mPastDueIssuedToolTimer == null)
            {
                // 90000 ms is a 90-second polling interval.
                mPastDueIssuedToolTimer = new Timer(90000);
                mPastDueIssuedToolTimer.Elapsed += OnPastDueIssuedToolTimerElapsed;
            }

            mPastDueIssuedToolTimer.Start();
        }

        private void OnPastDueIssuedToolTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Past-due tools are fetched anew on every pass and sent to whoever is subscribed at
            // that moment.
            try
            {
                // Stopped for the duration of the work so a slow pass cannot overlap with the next
                // 90-second tick; restarted when the pass ends, including after an exception.
                mPastDueIssuedToolTimer.Stop();

                lock (mCacheLockObject)
                {
                    // Pulling issued tools and cache are both done at differnt times, and we need to determine
                    // if we got the data or not, and only then will we continue
                    List<WcfTool> tools = mMediator.PastDueIssuedToolsGet();
                    // The count is checked first, so CacheRefresh only runs when there are
                    // past-due tools; a false refresh result means no one watches this event and
                    // nothing is sent.
                    if (tools.Count > 0 && CacheRefresh(NotificationEvents.PastDueIssuedTool))
                    {
                        // Devices that need to notified
                        List<string> deviceSerNums = tools
                            .Select(t => t.SerialNumber)
                            .Distinct(StringComparer.OrdinalIgnoreCase)
                            .ToList();

                        Dictionary<string, List<string>> emails = GetEmailAddressesForNotificationEvent(NotificationEvents.PastDueIssuedTool, deviceSerNums);
                        Dictionary<string, List<string>> texts = GetTextAddressesForNotificationEvent(NotificationEvents.PastDueIssuedTool, deviceSerNums);

                        // mDevices comes from the refreshed cache; the sender must find every
                        // tool's serial in it.
                        SendPastDueIssuedToolNotifications(tools, mDevices, emails, texts);
                    }
                }

                StartThePastDueIssuedToolsTimer();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                StartThePastDueIssuedToolsTimer();
            }
        }

        /// <summary>
        /// Repeated calls leave an existing timer running untouched, so they never push back the
        /// next pass.
        /// </summary>
        private void StartTheDevicesOnlineOfflineTimer()
        {
            if (mDevicesOnlineOfflineTimer == null)
            {
                Log.Write("Starting the DevicesOnlineOffline timer");
                // 60000 ms gives one evaluation pass per minute while changes are pending.
                mDevicesOnlineOfflineTimer = new Timer(60000);
                mDevicesOnlineOfflineTimer.Elapsed += OnDevicesOnlineOfflineTimerElapsed;
                mDevicesOnlineOfflineTimer.Start();
            }
        }

        private void OnDevicesOnlineOfflineTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                List<string> deviceSerNumsOnline = new List<string>();
                List<string> deviceSerNumsOffline = new List<string>();

                Log.Write("DevicesOnlineOffline timer elapsed");

                List<NotificationEvents> eventsToRefresh;
                lock (mLockObject)
                {
                    // stop & remove timer, we're going to re-evaluate ALL devices
                    mDevicesOnlineOfflineTimer.Stop();
                    mDevicesOnlineOfflineTimer.Elapsed -= OnDevicesOnlineOfflineTimerElapsed;
                    mDevicesOnlineOfflineTimer = null;

                    // Fire off events for all devices that are past due
                    DateTime currentTime = DateTime.UtcNow;

                    // Example: A went offline at 10:00:00 and B at 10:01:30; a pass at 10:02:40
                    // finds A past two minutes, so A (2:40) and B (1:10) are reported together,
                    // while C, queued at 10:02:10, waits for a later pass.
                    if (mDevicesComingOnline.Any(d => d.Value < currentTime.Subtract(new TimeSpan(0, ONLINE_OFFLINE_WAIT_MAX_MINUTES, 0))))
                    {
                        deviceSerNumsOnline.AddRange(
                            mDevicesComingOnline
                                .Where(d => d.Value < currentTime.Subtract(new TimeSpan(0, ONLINE_OFFLINE_WAIT_MIN_MINUTES, 0)))
                                .Select(d => d.Key));

                        // Reported serials leave the queue here, before sending, so they are not
                        // reported again on the next pass.
                        deviceSerNumsOnline.ForEach(d =>
                        {
                            mDevicesComingOnline.Remove(d);
                        });
                    }

                    if (mDevicesGoingOffline.Any(d => d.Value < currentTime.Subtract(new TimeSpan(0, ONLINE_OFFLINE_WAIT_MAX_MINUTES, 0))))
                    {
                        deviceSerNumsOffline.AddRange(
                            mDevicesGoingOffline
                                .Where(d => d.Value < currentTime.Subtract(new TimeSpan(0, ONLINE_OFFLINE_WAIT_MIN_MINUTES, 0)))
                                .Select(d => d.Key));

                        deviceSerNumsOffline.ForEach(d =>
                        {
                            mDevicesGoingOffline.Remove(d);
                        });
                    }

                    // The timer is recreated only while entries remain; otherwise it stays null
                    // until the next NewDeviceOnline or NewDeviceOffline call.
                    if (mDevicesComingOnline.Count > 0 || mDevicesGoingOffline.Count > 0)
                    {
                        // resume timer
                        StartTheDevicesOnlineOfflineTimer();
                    }
                }

                // Sending happens after mLockObject is released, so device online/offline calls
                // are not held up while messages go out.
                eventsToRefresh = new List<NotificationEvents>();

                if (deviceSerNumsOnline.Count > 0)
                {
                    eventsToRefresh.Add(NotificationEvents.DevicesAreOnline);
                }

                if (deviceSerNumsOffline.Count > 0)
                {
                    eventsToRefresh.Add(NotificationEvents.DevicesAreOffline);
                }

                if (eventsToRefresh.Count > 0)
                {
                    // Pulling issued tools and cache are both done at differnt times, and we need to determine
                    // if we got the data or not, and only then will we continue
                    lock (mCacheLockObject)
                    {
                        // When no subscription watches these events, CacheRefresh returns false
                        // and the serials already taken from the queue are dropped without a
                        // message.
                        if (CacheRefresh(eventsToRefresh))
                        {
                            if (deviceSerNumsOnline.Count > 0)
                            {
                                Dictionary<string, List<string>> onlineEmails = GetEmailAddressesForNotificationEvent(NotificationEvents.DevicesAreOnline, deviceSerNumsOnline);
                                Dictionary<string, List<string>> onlineTexts = GetTextAddressesForNotificationEvent(NotificationEvents.DevicesAreOnline, deviceSerNumsOnline);
                                SendOnlineOfflineNotifications(NotificationEvents.DevicesAreOnline, deviceSerNumsOnline, onlineEmails, onlineTexts);
                            }

                            if (deviceSerNumsOffline.Count > 0)
                            {
                                Dictionary<string, List<string>> offlineEmails = GetEmailAddressesForNotificationEvent(NotificationEvents.DevicesAreOffline, deviceSerNumsOffline);
                                Dictionary<string, List<string>> offlineTexts = GetTextAddressesForNotificationEvent(NotificationEvents.DevicesAreOffline, deviceSerNumsOffline);
                                SendOnlineOfflineNotifications(NotificationEvents.DevicesAreOffline, deviceSerNumsOffline, offlineEmails, offlineTexts);
                            }
                        }
                    }
                }

                // Restart service logic only needs to be executed once
                if ((mServiceRestart && deviceSerNumsOffline.Count > 0) || mDevicesGoingOffline.Count == 0)
                {
                    // The offline-at-startup handling runs once: cleared after the first offline
                    // batch is reported, or as soon as no offline entries remain.
                    mServiceRestart = false;
                }
            }
            catch (Exception ex)
            {
                // Serials removed from the queues before the failure are not requeued, so their
                // changes are not retried.
                Log.Write(Log.Type.DataError, "Failed: {0}", ex);
            }
        }
        #endregion

        private void EmailSupportInitialize()
        {
            // The previous sender is disposed before being replaced, so only one instance is live
            // at a time.
            if (mEmailSupport != null)
            {
                mEmailSupport.Dispose();
                mEmailSupport = null;
            }

            WcfSmtpParameters smtpParam = mMediator.SmtpParametersGet();
            if (smtpParam != null)
            {
                mEmailSupport = new EmailSupport(smtpParam, mMediator);
            }
            else
            {
                Log.Write(Log.Type.DataError, "Failed to pull SMTP parameters.  Notifications not possible.");
            }
        }

        /// <summary>
        /// Returns true when any subscription watches any event in the list by email or text;
        /// callers send only on true, and a full data reload happens only then, and only when the
        /// last load is older than the expiry.
        /// </summary>
        private bool CacheRefresh(List<NotificationEvents> events)
        {
            bool refreshRequired = false;

            // First check to see if we even have any data to refresh.
            if (mNotifications == null || mNotificationsRefresh)
            {
                Log.Write("Caching Notifications information");
                mNotificationsRefresh = false;
                mNotifications = mMediator.NotificationsGet();

                // Pull a new sync time to ensure that we refresh notification data every time one has changed
                mCacheLastSync = new DateTime(0);
            }

            // With a null list, subscriptions may reload but the result is always false.
            if (events != null)
            {
                // See if any of these events are being paid attention by someone
                foreach (var evt in events)
                {
                    // Stops at the first watched event; one is enough to require current data.
                    if (mNotifications.Any(n => n.EmailEvents.Contains(evt) || n.TextEvents.Contains(evt)))
                    {
                        refreshRequired = true;
                        break;
                    }
                }
            }

            // Example: last load at 10:00:30; an event at 10:01:10 fails the test (10:01:30 is not
            // earlier) and uses cached data, while one at 10:01:40 reloads everything.
            if (refreshRequired && mCacheLastSync.AddMinutes(CACHE_EXPIRATION_TIME_MINUTES) < DateTime.UtcNow)
            {
                Log.Write("Caching information");
                mAdminProfileIdsWithViewAllPermission = mMediator.AdminProfileIdsWithViewAllPermissionGet();
                mDevices = mMediator.DeviceGetAll();
                List<WcfEmployee> employees = mMediator.EmployeesWithEmailOrTextGet();
                mEmployeesWithEmail = employees
                    .Where(e => !string.IsNullOrWhiteSpace(e.Email))
                    .ToList();
                mEmployeesWithText = employees
                    .Where(e => !string.IsNullOrWhiteSpace(e.CellPhone))
                    .ToList();
                mEmployeeNames = mMediator.EmployeeNameGet();
                // Case-insensitive keys match the case-insensitive serial comparisons used
                // elsewhere in this class.
                mGroupDevicesAssociations = mMediator.GroupDeviceAssociationsGet().ToLookup(a => a.SerialNumber, StringComparer.OrdinalIgnoreCase);
                List<WcfEmployeeGroups> groupsAsociations = mMediator.EmployeeGroupAssociationsGet();
                mEmployeeGroupAssociations = groupsAsociations.ToLookup(a => a.EmployeeId, a => a.GroupId);
                List<int> deviceProfileIdsWithViewAllPermission = mMediator.DeviceProfileIdsWithViewPermissionGet();
                // Reuses the same membership rows, keeping only those whose profile appears in the
                // device-profile view-permission list.
                mEmployeeGroupAssociationsWithViewPermission = groupsAsociations
                    .Where(a => deviceProfileIdsWithViewAllPermission.Contains(a.ProfileId))
                    .ToLookup(a => a.EmployeeId, a => a.GroupId);
                mEmployeeDeviceAssociationsWithViewPermission = mMediator.EmployeeDeviceAssociationsWithViewingPermissionGet().ToLookup(a => a.SerialNumber, StringComparer.OrdinalIgnoreCase);
                mStatusTypes = mMediator.StatusTypesGet();
                mPastDueTimeLengthString = mMediator.PastDueTimeLengthTextGet();
                // The stamp is set last, so if any mediator call above throws it is not updated
                // and the next watched event retries the full load.
                mCacheLastSync = DateTime.UtcNow;
            }

            return refreshRequired;
        }

        private bool CacheRefresh(NotificationEvents evt)
        {
            return CacheRefresh(new List<NotificationEvents> { evt });
        }

        /// <summary>
        /// A subscription applies when it names this serial, names a group containing the device,
        /// or names neither device nor group (all devices). An employee is returned when an
        /// applicable subscription names them or a group they are in, and they may view the device:
        /// view-all admin profile, direct device view permission, or a view-permitted membership in
        /// one of the device's groups. Example: subscription for group 7, employee in group 7 with
        /// no permission anywhere is excluded.
        /// </summary>
        private List<WcfEmployee> EmployeesAssociated(List<WcfNotification> notifications, string deviceSerialNumber, List<WcfEmployee> employeesWithContactInfo)
        {
            // A serial with no group associations gives an empty list, so only subscriptions
            // naming the serial directly or all devices can match.
            List<int> associatedGroupsIds = mGroupDevicesAssociations[deviceSerialNumber].Select(g => g.GroupId).ToList();

            // Notifications that directly apply to this device
            List<WcfNotification> associatedNotifications = notifications
                .Where(n => deviceSerialNumber.Equals(n.AssociatedDeviceSerialNumber, StringComparison.OrdinalIgnoreCase) ||
                    (n.AssociatedDeviceGroupId.HasValue && associatedGroupsIds.Contains(n.AssociatedDeviceGroupId.Value)) ||
                    (!n.AssociatedDeviceGroupId.HasValue && n.AssociatedDeviceSerialNumber == null))
                .ToList();

            // Return all employees that: o have associated notifications
            //                            o Have viewing permission
            return employeesWithContactInfo
                .Where(e => associatedNotifications.Any(n =>
                    (n.AssociatedEmployeeId == e.EmployeeId || (n.AssociatedEmployeeGroupId.HasValue && mEmployeeGroupAssociations[e.EmployeeId].Contains(n.AssociatedEmployeeGroupId.Value)))) &&
                    (mAdminProfileIdsWithViewAllPermission.Contains(e.AdminProfileId) ||
                        mEmployeeDeviceAssociationsWithViewPermission[deviceSerialNumber].Any(a => a.EmployeeId == e.EmployeeId) ||
                        mEmployeeGroupAssociationsWithViewPermission[e.EmployeeId].Intersect(associatedGroupsIds).Any()))
                .ToList();
        }

        /// <summary>
        /// Resolves one device's email and text addresses for one event; returns an empty list when
        /// no one watches the event, and callers hold mCacheLockObject around this call.
        /// </summary>
        private List<string> GetAddressesForNotificationEvent(NotificationEvents evt, string serialNumber)
        {
            List<string> calledList = new List<string>();


            if (CacheRefresh(evt))
            {
                // This set includes the email and carriers
                Dictionary<string, List<string>> emails = GetEmailAddressesForNotificationEvent(evt, new List<string> { serialNumber });
                Dictionary<string, List<string>> texts = GetTextAddressesForNotificationEvent(evt, new List<string> { serialNumber });
                // Both dictionaries are keyed by the exact serial passed in; Union drops an
                // address found in both lists.
                calledList = emails[serialNumber].Union(texts[serialNumber]).ToList();
            }

            return calledList;
        }

        /// <summary>
        /// Returns one entry per serial, possibly with an empty list; callers pass distinct
        /// serials, since Dictionary.Add throws on a repeat.
        /// </summary>
        private Dictionary<string, List<string>> GetEmailAddressesForNotificationEvent(NotificationEvents notificationEvent, List<string> deviceSerialNumbers)
        {
            Dictionary<string, List<string>> returnValue = new Dictionary<string, List<string>>();

            // Subscriptions are filtered by event first, so EmployeesAssociated only sees those
            // that deliver this event by email.
            List<WcfNotification> relevantNotifications = mNotifications.Where(n => n.EmailEvents.Contains(notificationEvent)).ToList();
            foreach (string device in deviceSerialNumbers)
            {
                List<WcfEmployee> employees = EmployeesAssociated(relevantNotifications, device, mEmployeesWithEmail);
                returnValue.Add(device, employees.Select(e => e.Email).ToList());
            }

            return returnValue;
        }

        /// <summary>
        /// Same shape as the email version, but each address is the stored cell phone joined to a
        /// carrier gateway domain.
        /// </summary>
        private Dictionary<string, List<string>> GetTextAddressesForNotificationEvent(NotificationEvents notificationEvent, List<string> deviceSerialNumbers)
        {
            Dictionary<string, List<string>> returnValue = new Dictionary<string, List<string>>();

            List<WcfNotification> relevantNotifications = mNotifications.Where(n => n.TextEvents.Contains(notificationEvent)).ToList();
            foreach (string device in deviceSerialNumbers)
            {
                List<WcfEmployee> employees = EmployeesAssociated(relevantNotifications, device, mEmployeesWithText);

                List<string> textList = new List<string>();
                foreach (var text in employees)
                {
                    string textDomain;
                    // A null or unlisted carrier gives an empty domain, and that employee is
                    // skipped without an address or log entry.
                    if (text.Carrier.HasValue)
                    {
                        switch (text.Carrier)
                        {
                            case 1: textDomain = "txt.att.net"; break;          // AT&T
                            case 2: textDomain = "vtext.com"; break;            // Verizon
                            case 3: textDomain = "messaging.sprintpcs.com"; break; // Sprint
                            case 4: textDomain = "tmomail.net"; break;          // T-Mobile
                            default: textDomain = string.Empty; break;
                        }
                    }
                    else
                    {
                        textDomain = string.Empty;
                    }

                    if (!string.IsNullOrEmpty(textDomain))
                    {
                        string textPhone = string.Format("{0}@{1}", text.CellPhone, textDomain);
                        textList.Add(textPhone);
                    }
                }
                returnValue.Add(device, textList);
            }

            return returnValue;
        }

        /// <summary>
        /// Turns per-device recipient lists into per-recipient box lists, so each address gets one
        /// message covering all of its boxes.
        /// </summary>
        private void SendOnlineOfflineNotifications(NotificationEvents type, List<string> deviceSerNums, Dictionary<string, List<string>> emails, Dictionary<string, List<string>> texts)
        {
            if (mEmailSupport != null)
            {
                Log.Write("Sending {0} notifications for {1} devices", type.ToString(), deviceSerNums.Count);
                
                // Assemble recipient email addresses, and location messages
                Dictionary<string, List<string>> recepientEmail = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> recepientTexts = new Dictionary<string, List<string>>();
                foreach (string deviceSerNum in deviceSerNums)
                {
                    // Each serial must be in the cached device list; First throws otherwise, and
                    // the timer handler logs the exception.
                    WcfDevice device = mDevices.First(d => d.SerialNumber.Equals(deviceSerNum, StringComparison.OrdinalIgnoreCase));
                    // Each box is labelled "BoxId/BoxName" in both emails and texts.
                    string boxBoxId = string.Format("{0}/{1}", device.BoxId, device.BoxName);
                    foreach (string email in emails[deviceSerNum])
                    {
                        if (!recepientEmail.ContainsKey(email))
                        {
                            recepientEmail.Add(email, new List<string>());
                        }
                        recepientEmail[email].Add(boxBoxId);
                    }

                    foreach (string txtPhone in texts[deviceSerNum])
                    {
                        if (!recepientTexts.ContainsKey(txtPhone))
                        {
                            recepientTexts.Add(txtPhone, new List<string>());
                        }
                        recepientTexts[txtPhone].Add(boxBoxId);
                    }
                }

                // send email to each recipient
                string message = type == NotificationEvents.DevicesAreOnline ? GUIStrings.DevicesOnline : mServiceRestart ? GUIStrings.DevicesRemainOffline : GUIStrings.DevicesOffline;
                // The message is the online text for online events; for offline it is the "remain
                // offline" text while startup is still flagged, otherwise the plain offline text.
                foreach (KeyValuePair<string, List<string>> recepient in recepientEmail)
                {
                    // Sorting makes the listed box order independent of device order in the queue.
                    List<String> sortedBoxes = recepient.Value.OrderBy(d => d).ToList();
                    StringBuilder emailBody = new StringBuilder();
                    emailBody.AppendLine(message);
                    sortedBoxes.ForEach(d => { emailBody.AppendLine(d); });
                    
                    mEmailSupport.SendEmail(GUIStrings.AtcSystemNotification, emailBody.ToString(), recepient.Key);
                }

                foreach (KeyValuePair<string, List<string>> recepient in recepientTexts)
                {
                    List<String> sortedBoxes = recepient.Value.OrderBy(d => d).ToList();
                    StringBuilder emailBody = new StringBuilder(string.Format("{0}: ", message));
                    // One box is named in the text; for several, only a count is sent, e.g. three
                    // boxes gives "<message>: <Devices> 3", so text length does not grow with the
                    // box count.
                    if (recepient.Value.Count == 1)
                    {
                        sortedBoxes.ForEach(d => { emailBody.Append(string.Format("{0} ", d)); });
                    }
                    else
                    {
                        emailBody.AppendLine(string.Format("{0} {1}", GUIStrings.Devices, sortedBoxes.Count));
                    }

                    mEmailSupport.SendEmail(GUIStrings.AtcSystemNotification, emailBody.ToString(), recepient.Key);
                }
                Log.Write("Finished Sending {0} notifications for {1} devices", type.ToString(), deviceSerNums.Count);
            }
        }

        /// <summary>
        /// Recipients and the device are read under the cache lock, then a single email goes to all
        /// recipients after the lock is released.
        /// </summary>
        private void SendBoxSystemErrorNotification(string serialNumber)
        {
            if (mEmailSupport != null)
            {
                List<string> emailRecepients;
                WcfDevice device = null;
                lock (mCacheLockObject)
                {
                    emailRecepients = GetAddressesForNotificationEvent(NotificationEvents.SystemError, serialNumber);
                    // The device is looked up only when there is someone to notify.
                    if (emailRecepients.Count() > 0)
                    {
                        device = mDevices.First(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase));
                    }
                }

                if (emailRecepients.Count() > 0)
                {
                    string emailBody = string.Format("{0}  {1}/{2}", GUIStrings.SystemError, device.BoxId, device.BoxName);

                    mEmailSupport.SendEmail(GUIStrings.AtcSystemNotification,
                                            emailBody,
                                            emailRecepients.ToArray());
                }
            }
        }

        /// <summary>
        /// Every tool status change goes to StatusAlert subscribers plus subscribers of the event
        /// mapped from the new status; the body is built outside the cache lock from values
        /// captured inside it.
        /// </summary>
        private void SendToolStatusChangeNotification(WcfToolStatusChange update)
        {
            Log.Write("Sending: {0}", update.LogInfo());

            if (mEmailSupport != null)
            {
                // The status type id is mapped to its notification event, which selects the second
                // set of subscribers and the status wording in the body.
                NotificationEvents evt = NotificationSupport.ConvertStatusTypeIdToEvent(update.Status.Status);
                List<string> emailRecepients;
                WcfDevice device = null;
                // Placeholder used when the change has no employee id or the id has no cached
                // name.
                string employee = string.Format("{0}: {1}", GUIStrings.NotFound, update.Status.EmployeeId);

                lock (mCacheLockObject)
                {
                    // Get Notifications for both this particular Status, and those anytime a Tool is touched (StatusAlert)
                    emailRecepients = GetAddressesForNotificationEvent(NotificationEvents.StatusAlert, update.SerialNumber);

                    // If this wasn't a "StatusAlert" then Alert anyway since we are here
                    if (evt != NotificationEvents.StatusAlert)
                    {
                        // Addresses from both lookups are merged, so someone subscribed to both
                        // events still gets one copy.
                        emailRecepients = emailRecepients.Union(GetAddressesForNotificationEvent(evt, update.SerialNumber)).Distinct().ToList();
                    }

                    // Only pull details and return if we are going to be sending off an email
                    if (emailRecepients.Count() > 0)
                    {
                        device = mDevices.First(d => d.SerialNumber.Equals(update.SerialNumber, StringComparison.OrdinalIgnoreCase));
                        // EmployeeId is nullable, so it is checked before the cast.
                        if (update.Status.EmployeeId != null && mEmployeeNames.ContainsKey((int)update.Status.EmployeeId))
                        {
                            employee = mEmployeeNames[(int)update.Status.EmployeeId];
                        }
                    }
                }

                if (emailRecepients.Count() > 0)
                {
                    StringBuilder emailBody = new StringBuilder();

                    // Here is where we swap from using the InventoryId to Tool
                    WcfTool tool = mMediator.InventoryGet(update.ToolId, update.SerialNumber);
                    // Example: a 25-character part number keeps its first 20 characters; tool
                    // names are cut to 55 the same way.
                    string partNumber = tool.PartNumber.Length > PART_NUMBER_LENGTH_MAX ? tool.PartNumber.Substring(0, PART_NUMBER_LENGTH_MAX) : tool.PartNumber;
                    string toolName = tool.ToolName.Length > TOOL_NAME_LENGTH_MAX ? tool.ToolName.Substring(0, TOOL_NAME_LENGTH_MAX) : tool.ToolName;

                    if (emailBody.Length > 0)
                    {
                        emailBody.Append("\n");
                    }
                    // One line: set or cleared wording, employee, part number/tool name, box name
                    // and localized status.
                    emailBody.Append(string.Format("  {0} {1}. {2}-{3}/{4}. {5}-{6}. {7}-{8}",
                        update.Effect ? GUIStrings.ToolStatusSet : GUIStrings.ToolStatusCleared,
                        employee,
                        GUIStrings.Tool,
                        partNumber,
                        toolName,
                        GUIStrings.BoxName,
                        device.BoxName,
                        GUIStrings.Status,
                        NotificationSupport.ConvertEventToLocalizedString(evt, mStatusTypes)));

                    if (emailBody.Length > 0)
                    {
                        mEmailSupport.SendEmail(GUIStrings.AtcSystemNotification,
                                                emailBody.ToString(),
                                                emailRecepients.ToArray());
                    }

                }
            }
        }

        /// <summary>
        /// Rebuilds an admin issue or return as a status change; Data must parse as the integer
        /// status id and ToolId must be present, otherwise nothing is sent.
        /// </summary>
        private void SendToolStatusChangeNotificationFromAdmin(WcfEventLog logData)
        {
            int eventLogStatus;
            if (logData.ToolId != null && int.TryParse(logData.Data, out eventLogStatus))
            {
                WcfToolStatusChange update = new WcfToolStatusChange(
                                                new WcfToolStatus(eventLogStatus, logData.EmployeeId, logData.EventTime),
                                                (int)logData.ToolId,
                                                logData.SerialNumber,
                                                logData.ActionId == (int)LogActions.ToolIssued,
                                                false);

                SendToolStatusChangeNotification(update);
            }
        }

        /// <summary>
        /// Each email recipient gets one message with the summary header and, per box, that box's
        /// past-due tools with holder and issue date; each text recipient gets the text summary
        /// plus one line per box.
        /// </summary>
        private void SendPastDueIssuedToolNotifications(List<WcfTool> tools, List<WcfDevice> devicesAll, Dictionary<string, List<string>> emails, Dictionary<string, List<string>> texts)
        {
            if (mEmailSupport != null)
            {
                Log.Write("Sending past due issued tool notifications for {0} tools", tools.Count);

                // devices
                ILookup<string, WcfTool> devicesTools = tools.ToLookup(t => t.SerialNumber, StringComparer.OrdinalIgnoreCase);

                // Assemble recipient emails
                string emailBody = string.Format(GUIStrings.IssuedToolPastDueEmailSummary, mPastDueTimeLengthString);
                // The email header includes the past-due length text loaded by CacheRefresh; the
                // text header takes no arguments.
                string emailText = string.Format(GUIStrings.IssuedToolPastDueTextSummary);
                Dictionary<string, StringBuilder> recepientEmails = new Dictionary<string, StringBuilder>();
                Dictionary<string, StringBuilder> recepientTexts = new Dictionary<string, StringBuilder>();
                foreach (string deviceSerNum in tools.Select(t => t.SerialNumber).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    // Each tool's serial must be in the device list passed in; First throws
                    // otherwise and the timer handler logs it.
                    WcfDevice device = devicesAll.First(dev => dev.SerialNumber.Equals(deviceSerNum, StringComparison.OrdinalIgnoreCase));
                    string boxBoxId = string.Format("{0}/{1}", device.BoxId, device.BoxName);

                    // Emails
                    List<string> recepientAddresses = emails[deviceSerNum];
                    // The tool section is built only when the box has email recipients; texts are
                    // assembled independently below.
                    if (recepientAddresses.Count > 0)
                    {
                        StringBuilder devicesTools2 = new StringBuilder();
                        foreach (WcfTool tool in devicesTools[deviceSerNum])
                        {

                            string employee = GUIStrings.None;
                            // Falls back to the localized "none" text when the holder has no
                            // cached name.
                            if (mEmployeeNames.ContainsKey(tool.IssuedTool.EmployeeId))
                            {
                                employee = mEmployeeNames[tool.IssuedTool.EmployeeId];
                            }

                            // Here is where we swap from using the InventoryId to Tool
                            WcfTool tool2 = mMediator.InventoryGet(tool.ToolId, tool.SerialNumber);

                            // Part number and tool name come from a fresh InventoryGet per tool
                            // and, unlike status messages, are not truncated.
                            devicesTools2.AppendLine(string.Format("  {0}/{1}", tool2.PartNumber, tool2.ToolName));
                            // The issue date is written with the default DateTime formatting.
                            devicesTools2.AppendLine(string.Format("    {0} ({1})", employee, tool.IssuedTool.DateIssued));
                        }

                        foreach (string email in recepientAddresses)
                        {
                            // A recipient's first box seeds the header and two spacer lines; later
                            // boxes are appended to the same builder.
                            if (!recepientEmails.ContainsKey(email))
                            {
                                recepientEmails.Add(email, new StringBuilder(emailBody));
                                recepientEmails[email].AppendLine(" ");
                                recepientEmails[email].AppendLine(" ");
                            }
                            recepientEmails[email].AppendLine(boxBoxId);
                            recepientEmails[email].AppendLine(devicesTools2.ToString());
                        }
                    }


                    // Text messages
                    foreach (string txtPhone in texts[deviceSerNum])
                    {
                        // Texts carry only the summary and box labels, never tool details.
                        if (!recepientTexts.ContainsKey(txtPhone))
                        {
                            recepientTexts.Add(txtPhone, new StringBuilder(emailText));
                        }
                        recepientTexts[txtPhone].AppendLine(boxBoxId);
                    }

                }

                // send email to all relevant recipients
                foreach (KeyValuePair<string, StringBuilder> recepient in recepientEmails)
                {
                    // One message per address, carrying every box collected for it.
                    mEmailSupport.SendEmail(GUIStrings.AtcSystemNotification, recepient.Value.ToString(), recepient.Key);
                }

                // send text to all relevant recipients
                foreach (KeyValuePair<string, StringBuilder> recepient in recepientTexts)
                {
                    mEmailSupport.SendEmail(GUIStrings.AtcSystemNotification, recepient.Value.ToString(), recepient.Key);
                }
                Log.Write("Finished Sending past due notifications for {0} issued tools", tools.Count);
            }
        }


    }
}
