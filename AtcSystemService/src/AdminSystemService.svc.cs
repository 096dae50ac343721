/*
 * Part of the Mediator class: it applies admin edits to status types and zones, tracks connected
 * admin clients and devices, watches device heartbeats, and checks and re-encrypts stored data at
 * startup. Each update request is validated, then checked against the active employee and the
 * stored data inside one TransactionScope. Event logs come from comparing the stored record with
 * the incoming one, and logs and change notifications go to every admin connection only after the
 * commit. Device callbacks live in mDeviceConnections, keyed by serial number and guarded by a
 * lock on the dictionary itself. A box's callback stays marked busy while a thread-pool worker
 * sends its pending updates, and a timer reports devices whose last heartbeat is older than 2.5
 * minutes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Transactions;
using System.Timers;
using AtcDataContracts;
using AtcAdminDatabase;
using Common;
using AlriTra.Common;
using System.Threading;
using System.IO;
using ElnoNia;
using DranoRio;
using System.Xml.Serialization;
using Ionic.Zip;
using System.DirectoryServices.AccountManagement;
using System.Diagnostics.Contracts;


namespace AtcSystemService
{
    public partial class Mediator
    {
        #region Update_Methods

        /// <summary>
        /// Builds the audit entries for a status type edit by comparing the stored record with the
        /// incoming one, reading both without changing them. Every entry shares the single
        /// timestamp dt and names the status by its English common name taken from update. Each
        /// entry is also written to the local log before the list is returned, so the caller
        /// receives entries that have already been recorded locally.
        /// </summary>
        private List<WcfEventLog> StatusTypeGenerateUpdateEventLogs(WcfStatusType original, WcfStatusType update, int respEmpId)
        {
            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            DateTime dt = DateTime.UtcNow;
            
            // Status Type languages
            foreach (Languages lang in Enum.GetValues(typeof(Languages)).Cast<Languages>())
            {
                // Called once per value of the Languages enum for the common name and once for the
                // abbreviation. The helper takes the list and returns the list to keep, so the
                // result must be assigned back to eventLogs.
                eventLogs = StatusTypeNameAddUpdateEventLogs(LogActions.StatusTypeNameCommonChanged, original.NameCommon, update.NameCommon, lang, dt, respEmpId, eventLogs);
                eventLogs = StatusTypeNameAddUpdateEventLogs(LogActions.StatusTypeNameAbbreviationChanged, original.NameAbbreviation, update.NameAbbreviation, lang, dt, respEmpId, eventLogs);
            }

            // Misc Status Type updates
            if (original.BackgroundColor != update.BackgroundColor)
            {
                // Data reads English name, a colon, the old colour, CHANGE_SYMBOL, then the new
                // colour. For example, Red changed to Blue on a status named Damaged gives
                // "Damaged: Red", then CHANGE_SYMBOL, then "Blue".
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)LogActions.StatusTypeBackgroundColorChanged,
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}: {original.BackgroundColor}{CHANGE_SYMBOL}{update.BackgroundColor}"
                });
            }

            // Every boolean flag below follows one pattern. Nothing is logged while the value is
            // unchanged; when it differs, the action comes from the new value. For example, false
            // to true logs the Enabled action and true to false logs the Disabled one, with only
            // the English name as data.
            if (original.BlockSetWhenPresent != update.BlockSetWhenPresent)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.BlockSetWhenPresent ? LogActions.StatusTypeBlockSetWhenPresentEnabled : LogActions.StatusTypeBlockSetWhenPresentDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            // Same flag pattern: a single entry is added only when GenerateAlert differs between
            // the stored and incoming record.
            if (original.GenerateAlert != update.GenerateAlert)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.GenerateAlert ? LogActions.StatusTypeGenerateAlertEnabled : LogActions.StatusTypeGenerateAlertDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            if (original.HideIssuedToolState != update.HideIssuedToolState)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.HideIssuedToolState ? LogActions.StatusTypeHideIssuedToolStateEnabled : LogActions.StatusTypeHideIssuedToolStateDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            if (original.IssuedWarning != update.IssuedWarning)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.IssuedWarning ? LogActions.StatusTypeIssuedWarningEnabled : LogActions.StatusTypeIssuedWarningDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            // LockerEnabled uses its own pair of actions, picked the same way from the incoming
            // value.
            if (original.LockerEnabled != update.LockerEnabled)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.LockerEnabled ? LogActions.StatusTypeLockerEnabled : LogActions.StatusTypeLockerDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }
            
            if (original.ReturnClearPrompt != update.ReturnClearPrompt)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.ReturnClearPrompt ? LogActions.StatusTypeReturnClearPromptEnabled : LogActions.StatusTypeReturnClearPromptDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            // ReturnWarning is compared independently of ReturnClearPrompt, so changing both in
            // one request yields two entries.
            if (original.ReturnWarning != update.ReturnWarning)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.ReturnWarning ? LogActions.StatusTypeReturnWarningEnabled : LogActions.StatusTypeReturnWarningDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            if (original.RfidToolboxEnabled != update.RfidToolboxEnabled)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.RfidToolboxEnabled ? LogActions.StatusTypeRfidToolboxEnabled : LogActions.StatusTypeRfidToolboxDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            if (original.ToolboxEnabled != update.ToolboxEnabled)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.ToolboxEnabled ? LogActions.StatusTypeToolboxEnabled : LogActions.StatusTypeToolboxDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            // This is the last compared flag, and a status type property without a block here
            // produces no audit entry when it changes.
            if (original.ToolCribEnabled != update.ToolCribEnabled)
            {
                eventLogs.Add(new WcfEventLog
                {
                    ActionId = (int)(update.ToolCribEnabled ? LogActions.StatusTypeToolCribEnabled : LogActions.StatusTypeToolCribDisabled),
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = $"{update.NameCommon.EN}"
                });
            }

            // Log everything
            eventLogs.ForEach(l => Log.Write(l.LogInfo()));

            // The returned entries have not gone through HandleEventLogEvent; StatusTypeUpdate
            // applies that step just before sending them.
            return eventLogs;
        }

        /// <summary>
        /// Applies an admin edit to a status type and returns the trimmed update object that was
        /// passed in. Checks that need no data run first. Then the employee check, uniqueness
        /// check, lookup, tool clearing, log creation, status write and box update queuing all
        /// share one transaction. Logs and admin notifications go out only after the commit.
        /// </summary>
        public WcfStatusType StatusTypeUpdate(WcfStatusType update, int responsibleEmployeeId)
        {
            Log.Write("Got request from {0} to update status type: {1}", responsibleEmployeeId, update.LogInfo());

            // Runs before IsValid and IsUnique, so both checks see the same trimmed strings that
            // are later stored.
            update.TrimAllLocalizedStrings();

            // validation on whited out strings
            if (!update.IsValid())
            {
                // This fault is thrown before any DAL is created, so a rejected request touches no
                // data.
                Log.Write(Log.Type.ERROR, "Received update that is not valid from {0}", responsibleEmployeeId);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.StatusTypeNotValidException) { Message = "White space field is not valid" });
            }

            // A protected status type is rejected here, also before any database work.
            if (update.IsProtected())
            {
                Log.Write(Log.Type.ERROR, "Received update for a protected status from {0}", responsibleEmployeeId);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ProtectedStatusTypeUpdateException) { Message = "Cannot update protected status" });
            }

            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            List<WcfTool> updatedTools = new List<WcfTool>();
            DateTime currentTime = DateTime.UtcNow;

            // The using blocks unwind in reverse order, so the scope ends before the DAL is
            // disposed. A fault thrown anywhere inside leaves Complete uncalled, so nothing done
            // in the scope is committed.
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            using (TransactionScope transaction = new TransactionScope())
            {
                // Check that the logged in employee is active
                if (!dal.IsEmployeeIdActive(responsibleEmployeeId))
                {
                    Log.Write(Log.Type.ERROR, "Received update from unrecognized or deactivated employee ID: {0}",
                        responsibleEmployeeId);
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.EmployeeNotRecognizedOrActive){ Message = "unrecognized or deactivated employee ID" });
                }

                // All status types are loaded once; the list serves both the uniqueness check and
                // the lookup of the stored original.
                List<WcfStatusType> statusTypes = dal.GetStatusTypes();

                if (!update.IsUnique(statusTypes.ToArray()))
                {
                    Log.Write(Log.Type.ERROR, "Received update that is not unique from {0}", responsibleEmployeeId);
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.StatusTypeNotUniqueException){ Message = "Received update that is not unique" });
                }

                // First throws InvalidOperationException when no stored status has update.Id, and
                // that also leaves the transaction uncommitted.
                WcfStatusType original = statusTypes.First(t => t.Id == update.Id);

                // Clear statuses on tools of the hardware types the status is removed from
                IEnumerable<DeviceHardwareTypes> hardwareTypesToClear = original.WillRemoveFromDevices(update);
                // WillRemoveFromDevices compares original with update and yields hardware types.
                // For each type, the tools returned by the clear are collected, and after the
                // commit they feed both the clear logs and the ToolsUpdated notifications.
                foreach(DeviceHardwareTypes hardwareType in hardwareTypesToClear)
                {
                    updatedTools.AddRange(dal.ClearStatusesFromHardwareType(hardwareType, update.Id, responsibleEmployeeId, currentTime));
                }

                // Create event logs for the status update
                eventLogs = StatusTypeGenerateUpdateEventLogs(original, update, responsibleEmployeeId);

                // Update status type
                dal.StatusTypeUpdate(update);

                // Update associated boxes
                QueueBoxUpdatesForAllActiveBoxes(dal);

                // Commits only once clearing, log building, the status write and box queuing have
                // all finished without a fault.
                transaction.Complete();
            }

            // Create event logs for cleared statuses
            List<WcfEventLog> clearLogs = updatedTools.Select(t => new WcfEventLog
                {
                    ActionId = (int)LogActions.StatusUpdateAdminClear,
                    Data = update.NameCommon.EN,
                    Drawer = t.Drawer,
                    EmployeeId = responsibleEmployeeId,
                    EventTime = currentTime,
                    SerialNumber = t.SerialNumber,
                    ToolId = t.ToolId
                }).ToList();   
                
            // Send event logs
            EventLogAdminsUpdate(clearLogs);
            // The clear logs go out first, one per cleared tool, with the English name as data and
            // the shared currentTime. The field-change logs are each passed through
            // HandleEventLogEvent and sent as a second batch.
            EventLogAdminsUpdate(eventLogs.Select(e => HandleEventLogEvent(e)).ToList());

            // GetAdminConnections returns a copied array, so these callbacks run without holding
            // the connection lock. If a connection throws, the error is logged and the loop
            // continues; a throw from StatusTypeUpdated also skips ToolsUpdated for that
            // connection.
            foreach (AtcSystemService con in GetAdminConnections())
            {
                try
                {
                    con.StatusTypeUpdated(update);
                    // This call is made even when no tools were cleared, in which case the list is
                    // empty.
                    con.ToolsUpdated(updatedTools);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", e);
                }
            }

            return update;
        }

        /// <summary>
        /// Adds or edits a zone and returns whatever UpdateZone returned, which replaces the
        /// incoming object. Validation covers name presence and length limits before any database
        /// work; the employee check, name uniqueness, log creation and the write share one
        /// transaction.
        /// </summary>
        public WcfZone ZoneUpdate(WcfZone update, int responsibleEmployeeId)
        {
            Log.Write("Got request from {0} to update zone: {1}", responsibleEmployeeId, update.LogInfo());

            // A null, empty or whitespace-only name is rejected here, so the Length checks below
            // always see a non-null name.
            if (string.IsNullOrWhiteSpace(update.Name))
            {
                Log.Write(Log.Type.ERROR, "Received update that is not valid from {0}, name is empty", responsibleEmployeeId);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.StatusTypeNotValidException) { Message = "White space field is not valid" });
            }

            // The limit is 255 characters inclusive; a 255-character name passes and a
            // 256-character one is rejected.
            if (update.Name.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Received update that is not valid from {0}, name field exceeds max length", responsibleEmployeeId);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ElementExceedsMaxLength) { Message = "Name field exceeds max length" });
            }

            // Description is optional: null passes, and only a non-null value longer than 255
            // characters is rejected.
            if (update.Description != null && update.Description.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Received update that is not valid from {0}, description exceeds max length", responsibleEmployeeId);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ElementExceedsMaxLength) { Message = "Description field exceeds max length" });
            }

            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            DateTime currentTime = DateTime.UtcNow;

            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            using (TransactionScope transaction = new TransactionScope())
            {
                // Check that the logged in employee is active
                if (!dal.IsEmployeeIdActive(responsibleEmployeeId))
                {
                    Log.Write(Log.Type.ERROR, "Received update from unrecognized or deactivated employee ID: {0}",
                        responsibleEmployeeId);
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.EmployeeNotRecognizedOrActive) { Message = "unrecognized or deactivated employee ID" });
                }

                // A null result is handled by ZoneGenerateUpdateEventLogs, which treats an active
                // request without a stored zone as an addition.
                var zoneOld = dal.GetZoneById(update.Id);

                // Unique zone name check
                if (!dal.IsZoneNameUnique(update.Name, update.Id))
                {
                    Log.Write(Log.Type.WARNING, "Name field {0} is not unique for zone id {1}", update.Name, update.Id);
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.StatusTypeNotUniqueException) { Message = "Name is not unqiue" });
                }

                // Create event logs for the zone update
                eventLogs = ZoneGenerateUpdateEventLogs(zoneOld, update, responsibleEmployeeId);

                // Update zone
                update = dal.UpdateZone(update); // update incoming obj with db's ID
                // The event logs were built before this commit from zoneOld, which was read inside
                // the same scope.
                transaction.Complete();
            }

            // A null result from UpdateZone suppresses both the event logs and the admin
            // notifications, even though the transaction has already completed.
            if (update != null)
            {
                // Send event logs
                EventLogAdminsUpdate(eventLogs);

                // only send to admin programs
                foreach (AtcSystemService con in GetAdminConnections())
                {
                    try
                    {
                        con.ZoneUpdated(update);
                    }
                    catch (Exception e)
                    {
                        Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}",e);
                    }
                }
            }
            else
            {
                Log.Write(Log.Type.ERROR, "Null zone update result was not passed to admins");
            }


            return update;
        }
        
        /// <summary>
        /// Derives zone log entries from the stored Zone and the incoming WcfZone, and passes each
        /// one through HandleEventLogEvent as it is created. An inactive update with a stored zone
        /// gives one ZoneDeleted entry carrying the stored name, and an inactive update without one
        /// gives nothing. An active update without a stored zone gives ZoneAdded with the new name.
        /// Otherwise name and description changes are logged separately, so a rename plus a new
        /// description yields two entries.
        /// </summary>
        private List<WcfEventLog> ZoneGenerateUpdateEventLogs(Zone original, WcfZone update, int respEmpId)
        {
            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            DateTime dt = DateTime.UtcNow;

            // Zone active
            if (!update.Active)
            {
                if (original != null)
                {
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                    {
                        ActionId = (int)LogActions.ZoneDeleted,
                        EventTime = dt,
                        EmployeeId = respEmpId,
                        Data = original.Name
                    }));
                }
            }
            else if (original == null)
            {
                eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                {
                    ActionId = (int)LogActions.ZoneAdded,
                    EventTime = dt,
                    EmployeeId = respEmpId,
                    Data = update.Name
                }));
            }
            else
            {
                // Data for a rename is the old name, CHANGE_SYMBOL, then the new name.
                if (original.Name != update.Name)
                {
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                    {
                        ActionId = (int)LogActions.ZoneNameChanged,
                        EventTime = dt,
                        EmployeeId = respEmpId,
                        Data = $"{original.Name}{CHANGE_SYMBOL}{update.Name}"
                    }));
                }

                // Zone Description

                // Original is private SQL type: Zone
                // Update is public: WcfZone
                if (original.Description != update.Description)
                {
                    // The entry is prefixed with the new name, so a zone renamed in the same
                    // request appears under its new name here.
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog()
                    {
                        ActionId = (int)LogActions.ZoneDescriptionChanged,
                        EventTime = dt,
                        EmployeeId = respEmpId,
                        Data = $"{update.Name}: {original.Description}{CHANGE_SYMBOL}{update.Description}"
                    }));
                }
            }

            return eventLogs;
        }

        #endregion


        #region Public_Methods

        /// <summary>
        /// Every admin list method locks the list itself. Adding an instance that is already
        /// present stores a second entry, while List.Remove takes out only the first match.
        /// </summary>
        public void AddAdminConnectionInfo(AtcSystemService instance)
        {
            lock (mAdminConnections)
            {
                mAdminConnections.Add(instance);
            }
        }

        public void RemoveAdminConnectionInfo(AtcSystemService instance)
        {
            lock (mAdminConnections)
            {
                if (mAdminConnections.Contains(instance))
                {
                    mAdminConnections.Remove(instance);
                }
            }
        }

        public bool IsAdminOnConnectionList(AtcSystemService instance)
        {
            lock(mAdminConnections)
            {
                return mAdminConnections.Contains(instance);
            }
        }

        /// <summary>
        /// Returns a snapshot copy, so callers can loop over it and call out to admins without
        /// holding the lock and without seeing concurrent adds or removes.
        /// </summary>
        public AtcSystemService[] GetAdminConnections()
        {
            lock (mAdminConnections)
            {
                return mAdminConnections.ToArray();
            }
        }

        #endregion


        #region Heartbeat_Methods

        /// <summary>
        /// Subscribes the handler and runs one check at once; that check ends by starting the
        /// timer, so no separate Start call is needed here.
        /// </summary>
        private void InitializeHeartbeat()
        {
            mHeartbeatTimer.Elapsed += OnHeartbeatTimerElapsed;

            HeartbeatTimerElapsed();
        }

        /// <summary>
        /// The null check together with resetting the field to null makes every call after the
        /// first do nothing.
        /// </summary>
        private void DisposeHeartbeat()
        {
            if (mHeartbeatTimer != null)
            {
                mHeartbeatTimer.Stop();
                mHeartbeatTimer.Elapsed -= OnHeartbeatTimerElapsed;

                mHeartbeatTimer.Dispose();
                mHeartbeatTimer = null;
            }
        }

        private void OnHeartbeatTimerElapsed(object sender, ElapsedEventArgs e)
        {
            HeartbeatTimerElapsed();
        }

        /// <summary>
        /// The timer is stopped while the check runs and restarted at the end, so a slow check
        /// never overlaps the next tick.
        /// </summary>
        private void HeartbeatTimerElapsed()
        {
            mHeartbeatTimer.Stop();

            List<String> serialNumbers = GetDeviceConnectionsWithExpiredHeartbeats();

            // Builds a comma-terminated list for the log line; for example, two expired boxes give
            // "SN1,SN2,".
            StringBuilder sb = new StringBuilder();

            foreach (string sn in serialNumbers)
            {
                sb.Append($"{sn},");
            }

            if (serialNumbers != null && serialNumbers.Count() > 0)
            {
                Log.Write("Detected flatlined devices at {0}: {1}", DateTime.UtcNow, sb);
                // All expired serial numbers are reported in one call; this method removes nothing
                // from mDeviceConnections.
                AtcSystemService.BoxOffline(serialNumbers);
            }

            mHeartbeatTimer.Start();
        }
        #endregion


        #region Device_Methods

        /// <summary>
        /// Registers a device callback under its serial number and replaces any existing entry.
        /// Returns true only for a device that was not already registered. For example, a box that
        /// reconnects while its old entry remains has the old callback disposed without an offline
        /// notification, gets no online notification, and the method returns false.
        /// </summary>
        public bool AddDeviceConnectionInfo(string serialNumber, AtcSystemService instance)
        {
            lock (mDeviceConnections)
            {
                // Calling RemoveDeviceConnectionInfo while this lock is held works because Monitor
                // locks are reentrant on the same thread. Removing first also keeps Dictionary.Add
                // from throwing on a duplicate key.
                bool replaced = RemoveDeviceConnectionInfo(serialNumber, false);

                if (replaced)
                {
                    Log.Write("Serial Number {0} removed from connection list to make way for new entry.", serialNumber);
                }

                mDeviceConnections.Add(serialNumber, instance);
                Log.Write("Serial Number {0} added to connection list.", serialNumber);

                if(!replaced)
                {
                    mNotifications.NewDeviceOnline(serialNumber);
                }

                return !replaced;
            }
        }

     

        /// <returns>True if device was found in connection list for removal.  False if device is not found.</returns>
        public bool RemoveDeviceConnectionInfo(string serialNumber, bool notify)
        {
            // Disposes the old callback before dropping the entry. notify decides whether the
            // offline notification fires, and AddDeviceConnectionInfo passes false when it
            // replaces an entry.
            lock (mDeviceConnections)
            {
                AtcSystemService instance = GetDeviceInstance(serialNumber);
                if (instance != null)
                {
                    instance.DeviceCallbackDispose();
                    mDeviceConnections.Remove(serialNumber);
                    Log.Write("Serial Number {0} removed from connection list.", serialNumber);

                    if (notify)
                    {
                        mNotifications.NewDeviceOffline(serialNumber);
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Stores the updates through the caller's DAL, then starts processing once for each
        /// distinct box serial, all under the device lock. For example, updates for boxes A, A and
        /// B start processing for A and for B once each.
        /// </summary>
        public void AddPendingUpdates(List<PendingUpdate> updates, IReadWriteDal dal)
        {
            lock (mDeviceConnections)
            {
                dal.AddPendingUpdates(updates);

                foreach (string s in updates.Select(u => u.BoxSerialNumber).Distinct())
                {
                    ProcessPendingUpdates(s);
                }
            }
        }

        public bool IsDeviceConnected(string serialNumber)
        {
            lock (mDeviceConnections)
            {
                return mDeviceConnections.ContainsKey(serialNumber);
            }
        }

        /// <summary>
        /// Private batch form of the public overload below; it holds the lock once for the whole
        /// list.
        /// </summary>
        private void StartProcessingPendingUpdates(List<string> serialNumbers)
        {
            lock (mDeviceConnections)
            {
                foreach (string s in serialNumbers)
                {
                    ProcessPendingUpdates(s);
                }
            }
        }

        /// <summary>
        /// Puts the device callback into a busy state if no other callback is handling pending updates.
        /// </summary>
        public void StartProcessingPendingUpdates(string serialNumber)
        {
            lock (mDeviceConnections)
            {
                ProcessPendingUpdates(serialNumber);
            }
        }

        /// <summary>
        /// Expects the caller to hold the lock on mDeviceConnections, as every caller here does, so
        /// the busy flag is read and set inside that lock. Only a connected box whose callback is
        /// not busy gets a worker. The flag is set before SendUpdatesToBox is queued, so another
        /// request for the same box while the worker runs does nothing.
        /// </summary>
        private void ProcessPendingUpdates(string serialNumber)
        {
            AtcSystemService instance;

            if (mDeviceConnections.TryGetValue(serialNumber, out instance) && instance.CallbackBusy == false)
            {
                instance.CallbackBusy = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(instance.SendUpdatesToBox), null);
            }
        }

        /// <summary>
        /// Releases the CallbackBusy lock on the machine callback and returns a pending update if it exists.
        /// </summary>
        public PendingUpdate ClearDeviceCallbackBusyIfNoPendingUpdates(string serialNumber, IReadWriteDal dal)
        {
            // Runs under the same lock as ProcessPendingUpdates, so the check for remaining work
            // and the clearing of the busy flag happen together. An update added concurrently is
            // either returned here or finds the flag already cleared and starts a new worker.
            lock (mDeviceConnections)
            {
                PendingUpdate result = null;
                List<PendingUpdate> pendingUpdates = dal.GetPendingUpdatesForBox(serialNumber);

                // With nothing pending for the box, its busy flag is cleared if it is still
                // connected, and null is returned.
                if (pendingUpdates.Count == 0)
                {
                    AtcSystemService instance;

                    if (mDeviceConnections.TryGetValue(serialNumber, out instance))
                    {
                        instance.CallbackBusy = false;
                    }
                }
                else
                {
                    // process any setting of conn button first
                    result = pendingUpdates.FirstOrDefault(u => !u.ToolId.HasValue);

                    // Example: with pending updates for tool 5 and one with no ToolId, the one
                    // without ToolId is returned. With only tool updates, the first in the order
                    // GetPendingUpdatesForBox gave is returned.
                    if (result == null)
                    {
                        result = pendingUpdates.First();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// A device counts as expired when its LastHeartBeat is more than 2.5 minutes (150 seconds)
        /// before the current UTC time. A beat 3 minutes ago is included; one 2 minutes or exactly
        /// 150 seconds ago is not.
        /// </summary>
        private List<String> GetDeviceConnectionsWithExpiredHeartbeats()
        {
            lock (mDeviceConnections)
            {
                return mDeviceConnections
                    .Where(c => DateTime.UtcNow - c.Value.LastHeartBeat > TimeSpan.FromMinutes(2.5))
                    .Select(c => c.Key).ToList();
            }
        }

        public string[] GetConnectedDeviceSerialNumbers()
        {
            lock (mDeviceConnections)
            {
                // Returns a copied array of keys taken under the lock, so later connection changes
                // do not alter it.
                return mDeviceConnections.Select(c => c.Key).ToArray();
            }
        }

        public AtcSystemService GetDeviceInstance(string serialNumber)
        {
            lock (mDeviceConnections)
            {
                AtcSystemService instance;
                // Returns null for a serial number that is not registered, and
                // RemoveDeviceConnectionInfo relies on that to report false.
                if (mDeviceConnections.TryGetValue(serialNumber, out instance))
                {
                    return instance;
                }

                return null;
            }
        }

        #endregion

        #region Data_Adapter

        /// <summary>
        /// Builds a new DAL on every call from the current Preferences connection settings, and the
        /// caller owns and disposes it. Because Preferences is read at call time, a password
        /// rewritten by UpdateToFipsEncryption applies to every DAL created after the rewrite.
        /// </summary>
        private IReadWriteDal GetServiceDataAdapterLibrary()
        {
            return SimpleAdminDalFactory.GetDataAdapterLibrary(Preferences.DatabaseServer,
                                                          Preferences.DatabaseName,
                                                          Preferences.DatabaseUser,
                                                          Preferences.DatabasePassword);
        }

        #endregion

        #region Startup

        /// <summary>
        /// Converts stored secrets to DES form. Any value that DesDecrypt returns null for is
        /// decoded from Base64, decrypted with the Rijndael routine, and re-encrypted with DES.
        /// This covers the admin and database passwords in Preferences and then each employee
        /// password. The compliance flag is then set and Preferences is saved to
        /// AtcPreferences.xml, relative to the working directory.
        /// </summary>
        private void UpdateToFipsEncryption()
        {
            Log.Write("Updating the system's encrypted data to FIPS compliant encryption.");

            // One time only process...verify FIPS/DES encryption on particular data items.
            // Values that are not DES encrypted are decrypted with Rijndael and encrypted with DES.
            var dbPWd = Encryption.DesDecrypt(Preferences.DatabasePassword);

            // Admin password
            if (Encryption.DesDecrypt(Preferences.AdminDatabasePassword) == null)
            {
                // Non-FIPS, decrypt with Rijndael and re-encrypt with DES
                var password = Encryption.DecryptString(Convert.FromBase64String(Preferences.AdminDatabasePassword), EEConsts.RijndaelKey, EEConsts.RijndaelIv);
                // The new value is held only in Preferences until the file is written at the end
                // of this method.
                Preferences.AdminDatabasePassword = Encryption.DesEncrypt(password);
            }
            // Database Password
            if (dbPWd == null)
            {
                // Non-FIPS, decrypt with Rijndael and re-encrypt with DES
                var password = Encryption.DecryptString(Convert.FromBase64String(Preferences.DatabasePassword), EEConsts.RijndaelKey, EEConsts.RijndaelIv);
                // This conversion finishes before the DAL below is created, so
                // GetServiceDataAdapterLibrary receives the rewritten database password.
                Preferences.DatabasePassword = Encryption.DesEncrypt(password);
            }
            // If no DAL is returned, field verification and employee conversion are skipped, but
            // the flag is still set and saved.
            var admin = GetServiceDataAdapterLibrary();
            if (admin == null)
                Log.Write(Log.Type.ERROR, "COULD NOT GET DB CONNECTION!");
            Log.Write("About to verify database fields.");
            admin?.VerifyDatabaseFields();
            Log.Write("About to update employee passwords.");
            // Employees 
            if (admin != null)
            {
                var employees = admin.GetEmployeesInSystem();
                Log.Write("Found {0} employees in database to update.", employees.Count());
                // Employees with a null password are skipped. Each converted employee is saved
                // through its own UpdateEmployee call, so if a later employee fails, those already
                // saved keep their new value.
                foreach (var employee in employees.ToList())
                {
                    if (employee.Password != null)
                    {
                        try
                        {
                            if (Encryption.DesDecrypt(employee.Password) == null)
                            {
                                // Non-FIPS, decrypt with Rijndael and re-encrypt with DES
                                try
                                {
                                    Log.Write("Des decrypt attempt returned null, attempting to update password");
                                    var password = Encryption.DecryptString(
                                        Convert.FromBase64String(employee.Password), EEConsts.RijndaelKey,
                                        EEConsts.RijndaelIv);
                                    employee.Password = Encryption.DesEncrypt(password);
                                }
                                catch (ArgumentNullException)
                                {
                                    // An ArgumentNullException from the Rijndael decryption clears
                                    // the password to null, and the employee is still saved by the
                                    // update that follows.
                                    Log.Write("Failed to decrypt employee {0}:{1} password with old method, setting to null", employee.EmployeeId, employee.ToString());
                                    employee.Password = null;
                                }

                                admin.UpdateEmployee(employee.CopyToWcfEmployee());
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any other exception is logged with the employee id and rethrown,
                            // which ends the loop and leaves the flag unset and the file
                            // unwritten.
                            Log.Write(Log.Type.ERROR, "Horrible exception trying to update employee {1}:{2} password to fips: {0}", ex, employee.EmployeeId, employee.ToString());
                            throw;
                        }
                    }
                }
            }
            // Update the preference flag that all the encrypted bits are current
            Preferences.IsSystemFipsCompliant = true;
            // The whole Preferences object is serialized, so the converted passwords and the flag
            // are written together.
            var serializer = new XmlSerializer(typeof(Preferences));
            TextWriter tw = new StreamWriter("AtcPreferences.xml");
            serializer.Serialize(tw, Preferences);
            tw.Close();
                Log.Write("Encryption update complete!");
        }

        /// <summary>
        /// Tries to reach the database up to 8 times, with the counter running from 7 down to 0. It
        /// sleeps 5 seconds after every failure except the last, so it waits at most 35 seconds. A
        /// missing Boxes table counts as a failure, and after the final failure it logs an error
        /// and returns normally without throwing.
        /// </summary>
        private void VerifyDatabaseConnection()
        {
            for (int i = 7; i >= 0; i--) // retry every 5 seconds, up to 8 attempts
            {
                try
                {
                    Log.Write("Attempting to access database");
                    using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
                    {
                        bool boxesTableExists = dal.DoesBoxesTableExist();

                        if (!boxesTableExists)
                        {
                            // Turning a false result into an exception sends it through the same
                            // retry path as a connection error.
                            throw new Exception("Boxes table does not exist or database connection not available.");
                        }
                        Log.Write("Verified database connection: boxesTableExists = {0}", boxesTableExists);
                    }
                    break;
                }
                catch (Exception ex)
                {
                    if (i != 0)
                    {
                        Log.Write(Log.Type.WARNING, "Cannot access database ... trying again: {0}", ex);
                        Thread.Sleep(5000);
                        continue;
                    }

                    Log.Write(Log.Type.ERROR, "Cannot access database ... giving up: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Turns any verification result other than Ok into an exception whose message is the
        /// numeric error code. An exception from the DAL itself becomes the code for
        /// FailedToVerifyDatabaseFields, so callers read the code from Message.
        /// </summary>
        private void VerifyDatabaseFields()
        {
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                int dbCheckError;
                try
                {
                    dbCheckError = dal.VerifyDatabaseFields();
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR,"Ctor had unknown failure to verify database fields. {0}", ex);
                    throw new Exception(((int)AtcErrorCodes.FailedToVerifyDatabaseFields).ToString());
                }

                if (dbCheckError == (int) AtcErrorCodes.Ok)
                {
                    Log.Write("Verifying database fields complete!");
                }
                else
                {
                    Log.Write(Log.Type.ERROR,"Ctor failed to verify database fields. {0}", ((AtcErrorCodes) dbCheckError).ToString());
                    throw new Exception(dbCheckError.ToString());
                }
            }
        }
        #endregion


        #region Permissions_Methods
        
        /// <summary>
        /// List of all profile ids with admin permissions
        /// </summary>
        public List<int> AdminProfileIdsWithViewAllPermissionGet()
        {
            // Returns null instead of throwing when the query fails, so a null result means
            // failure and an empty list means no matching profiles.
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    return dal.AdminProfileIdsWithViewAllPermissionGet();
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.ERROR, e);
                    return null;
                }
            }
        }

        /// <summary>
        /// List of all profile ids with machine permissions
        /// </summary>
        public List<int> DeviceProfileIdsWithViewPermissionGet()
        {
            // Follows the same rule as the admin query: failures are logged and returned as null,
            // never thrown.
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    return dal.DeviceProfileIdsWithViewPermissionGet();
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.ERROR, e);
                    return null;
                }
            }
        }
        #endregion
    }
}
