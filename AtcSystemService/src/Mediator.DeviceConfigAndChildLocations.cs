/*
 * Turns box configuration edits and child-location edits into audit events, database changes and
 * box update requests, and pushes the results out to connected admin clients. ChildLocationUpdate
 * is the main path: it rejects duplicate names, then in one transaction diffs the incoming
 * location against the stored row, writes the change, and queues updates for every box on the old
 * and new parent locations. Only after commit does it send the events and the updated location to
 * the admins. ReportBoxConfigChanges is a separate diff helper that maps each changed setting to a
 * box-level or group-level event. The queueing helpers and DeviceReportUpdated share the same
 * admin-connection and pending-update machinery used elsewhere in Mediator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using AtcDataContracts;
using AtcAdminDatabase;
using AlriTra.Common;
using DranoRio;

using Log = AlriTra.Common.Log;
using System.Security.Principal;
using ElnoNia;
using System.Transactions;
using Ionic.Zip;


namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Queues a box-level pending update for each given serial number and hands the batch to
        /// AddPendingUpdates in one call. An empty list produces an empty batch; duplicate serials
        /// are not removed here.
        /// </summary>
        private void QueueBoxUpdatesForBox(List<string> serialNumbers, IReadWriteDal dal)
        {
            // One timestamp is taken before the loop so every update in the batch carries the same
            // DateUpdated, e.g. three serials all get the identical UTC time.
            DateTime dateUpdated = DateTime.UtcNow;
            List<PendingUpdate> pending = serialNumbers.Select(s => new PendingUpdate
            {
                BoxSerialNumber = s,
                BoxUpdate = true,
                DateUpdated = dateUpdated
            }).ToList();
            AddPendingUpdates(pending, dal);
        }

        /// <summary>
        /// Marks every active device as needing a box update, then immediately tries to deliver
        /// those updates instead of waiting for each box to ask.
        /// </summary>
        private void QueueBoxUpdatesForAllActiveBoxes(IReadWriteDal dal)
        {
            // Holding mDeviceConnections covers both the insert and the delivery loop, so the set
            // of connections ProcessPendingUpdates works against cannot change partway through.
            lock (mDeviceConnections)
            {
                // The pending rows must be written before the loop below, because
                // ProcessPendingUpdates acts on what is pending for each serial at the time it
                // runs.
                dal.AddPendingBoxUpdateToAllActiveDevices();

                foreach (string serialNumber in dal.GetSerialNumbersForActiveDevices())
                    ProcessPendingUpdates(serialNumber);
            }
        }

        /// <summary>
        /// Convenience overload that sends only the device data, with no notification list.
        /// </summary>
        public void DeviceReportUpdated(WcfDeviceUpdateData device)
        {
            DeviceReportUpdated(device, null);
        }

        /// <summary>
        /// Broadcasts a device change, plus optional notifications, to every admin connection. Each
        /// connection gets its own try block, so one failed client is logged and skipped while the
        /// rest still receive the update.
        /// </summary>
        public void DeviceReportUpdated(WcfDeviceUpdateData device, List<WcfNotification> notifications)
        {
            foreach (AtcSystemService connection in GetAdminConnections())
            {
                try
                {
                    // A null list means nothing to send, so only DeviceUpdated is called. When
                    // NotificationUpdated throws, DeviceUpdated is skipped for that connection
                    // because both calls share the try block.
                    if (notifications != null)
                        connection.NotificationUpdated((notifications).ToArray());

                    connection.DeviceUpdated(device);
                }
                catch(Exception ex)
                {
                    Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", ex);
                }
            }
        }
   
        /// <summary>
        /// Compares two box configurations field by field and returns one event per difference,
        /// each passed through HandleEventLogEvent. The results follow the order of the checks
        /// below, and the list is empty when nothing differs. Most fields pick a Group or Box
        /// action from trueIfGroup. The inactivity and drawer-open checks use the same actions for
        /// both.
        /// </summary>
        private List<WcfEventLog> ReportBoxConfigChanges(BoxConfigurationData oldData, BoxConfigurationData newData, 
            int? currentEmployeeId, bool trueIfGroup, string serialNumber, int? groupId)
        {
            List<WcfEventLog> events = new List<WcfEventLog>();
            int actionId;
            DateTime curTime = DateTime.UtcNow;
            // Only one scope identifier survives: a group change drops the serial number, and a
            // box change drops the group id, whatever the caller passed in.
            if (trueIfGroup)
                serialNumber = null;
            else
                groupId = null;

            // File servers are compared by ServerPath only. A missing server counts as a null
            // path, so going from no server to one gives old null and new with the path.
            string oldValue = oldData.LocalFileServer == null ? null : oldData.LocalFileServer.ServerPath;
            string newValue = newData.LocalFileServer == null ? null : newData.LocalFileServer.ServerPath;
            if (newValue != oldValue)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupFileServerChange;
                else
                    actionId = (int)LogActions.DeviceLocalFileServerChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldValue, newValue),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.Language != oldData.Language)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupLanguageChange;
                else
                    actionId = (int)LogActions.BoxLanguageChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.Language, newData.Language),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.AuditImages != oldData.AuditImages)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupAuditImageChange;
                else
                    actionId = (int)LogActions.AuditImageChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.AuditImages, newData.AuditImages),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.DualAudit != oldData.DualAudit)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupDualAuditChange;
                else
                    actionId = (int)LogActions.DualAuditChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.DualAudit, newData.DualAudit),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.BoxAuditDrawerConfirm != oldData.BoxAuditDrawerConfirm)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupBoxAuditDrawerConfirmChange;
                else
                    actionId = (int)LogActions.BoxAuditDrawerConfirmChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.BoxAuditDrawerConfirm, newData.BoxAuditDrawerConfirm),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.BoxAuditIssuedToolConfirm != oldData.BoxAuditIssuedToolConfirm)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupBoxAuditIssuedToolConfirmChange;
                else
                    actionId = (int)LogActions.BoxAuditIssuedToolConfirmChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.BoxAuditIssuedToolConfirm, newData.BoxAuditIssuedToolConfirm),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.NotYourToolPrompt != oldData.NotYourToolPrompt)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupPromptOnCheckInChange;
                else
                    actionId = (int)LogActions.PromptOnCheckInChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.NotYourToolPrompt, newData.NotYourToolPrompt),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            // A timeout of 0 is treated as the feature being off. 0 to 30 logs Enabled with old
            // "X" and new "30". 30 to 0 logs Disabled with new "X". 30 to 60 logs Changed with
            // "30" and "60".
            if (newData.InactivityTimeoutSeconds != oldData.InactivityTimeoutSeconds)
            {
                string newStringValue = newData.InactivityTimeoutSeconds.ToString();
                string oldStringValue = oldData.InactivityTimeoutSeconds.ToString();
                // The zero test on the old value comes first, so this branch wins whenever the old
                // value is 0. The outer check already guarantees the two values differ.
                if (oldData.InactivityTimeoutSeconds == 0)
                {
                    actionId = (int)LogActions.InactivityTimeoutEnabled;
                    oldStringValue = "X";
                }
                else if (newData.InactivityTimeoutSeconds == 0)
                {
                    actionId = (int)LogActions.InactivityTimeoutDisabled;
                    newStringValue = "X";
                }
                else
                    actionId = (int)LogActions.InactivityTimeoutChanged;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldStringValue, newStringValue),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            // Two stored fields, the legacy flag and the seconds, collapse into one behaviour, and
            // the events below describe changes in that behaviour rather than in the raw fields.
            if (newData.DrawerOpenLegacy != oldData.DrawerOpenLegacy || newData.DrawerOpenTimeoutSeconds != oldData.DrawerOpenTimeoutSeconds)
            {
                // Zero seconds means Off whatever the legacy flag says. Otherwise the flag picks
                // LegacyWarning and its absence picks SkipQuestions. For example, 0 seconds with
                // legacy true is Off, while 20 seconds with legacy false is SkipQuestions.
                var oldType = oldData.DrawerOpenTimeoutSeconds == 0 ? DrawerOpenTimeoutBehavior.Off :
                    oldData.DrawerOpenLegacy ? DrawerOpenTimeoutBehavior.LegacyWarning : DrawerOpenTimeoutBehavior.SkipQuestions;
                var newType = newData.DrawerOpenTimeoutSeconds == 0 ? DrawerOpenTimeoutBehavior.Off :
                    newData.DrawerOpenLegacy ? DrawerOpenTimeoutBehavior.LegacyWarning : DrawerOpenTimeoutBehavior.SkipQuestions;

                // When the behaviour changes, the old one is logged as disabled and the new one as
                // enabled, with the new seconds as Data. Off has no case in either switch, so Off
                // to SkipQuestions with 45 seconds yields only LockBoxEnabled carrying "45".
                if (oldType != newType)
                {
                    switch (oldType)
                    {
                        case DrawerOpenTimeoutBehavior.SkipQuestions:
                            events.Add(HandleEventLogEvent(new WcfEventLog
                            {
                                ActionId = (int)LogActions.DrawerOpenTimeoutLockBoxDisabled,
                                EventTime = curTime,
                                EmployeeId = currentEmployeeId,
                                SerialNumber = serialNumber,
                                GroupId = groupId
                            }));
                            break;
                        case DrawerOpenTimeoutBehavior.LegacyWarning:
                            events.Add(HandleEventLogEvent(new WcfEventLog
                            {
                                ActionId = (int)LogActions.DrawerOpenTimeoutAudioWarningDisabled,
                                EventTime = curTime,
                                EmployeeId = currentEmployeeId,
                                SerialNumber = serialNumber,
                                GroupId = groupId
                            }));
                            break;
                    }
                    switch (newType)
                    {
                        case DrawerOpenTimeoutBehavior.SkipQuestions:
                            events.Add(HandleEventLogEvent(new WcfEventLog
                            {
                                ActionId = (int)LogActions.DrawerOpenTimeoutLockBoxEnabled,
                                EventTime = curTime,
                                EmployeeId = currentEmployeeId,
                                SerialNumber = serialNumber,
                                GroupId = groupId,
                                Data = newData.DrawerOpenTimeoutSeconds.ToString()
                            }));
                            break;
                        case DrawerOpenTimeoutBehavior.LegacyWarning:
                            events.Add(HandleEventLogEvent(new WcfEventLog
                            {
                                ActionId = (int)LogActions.DrawerOpenTimeoutAudioWarningEnabled,
                                EventTime = curTime,
                                EmployeeId = currentEmployeeId,
                                SerialNumber = serialNumber,
                                GroupId = groupId,
                                Data = newData.DrawerOpenTimeoutSeconds.ToString()
                            }));
                            break;
                    }
                }
                else
                {
                    // The behaviour is unchanged, so the seconds must have changed and are logged
                    // as old and new. When both sides are Off, for instance only the legacy flag
                    // flipped at 0 seconds, no case matches and no event is added.
                    switch (newType)
                    {
                        case DrawerOpenTimeoutBehavior.SkipQuestions:
                            events.Add(HandleEventLogEvent(new WcfEventLog
                            {
                                ActionId = (int)LogActions.DrawerOpenTimeoutLockBoxChanged,
                                EventTime = curTime,
                                EmployeeId = currentEmployeeId,
                                SerialNumber = serialNumber,
                                GroupId = groupId,
                                Data = EventLogDataChangeFieldCreate(oldData.DrawerOpenTimeoutSeconds, newData.DrawerOpenTimeoutSeconds)
                            }));
                            break;
                        case DrawerOpenTimeoutBehavior.LegacyWarning:
                            events.Add(HandleEventLogEvent(new WcfEventLog
                            {
                                ActionId = (int)LogActions.DrawerOpenTimeoutAudioWarningChanged,
                                EventTime = curTime,
                                EmployeeId = currentEmployeeId,
                                SerialNumber = serialNumber,
                                GroupId = groupId,
                                Data = EventLogDataChangeFieldCreate(oldData.DrawerOpenTimeoutSeconds, newData.DrawerOpenTimeoutSeconds)
                            }));
                            break;
                    } 
                }
            }

            if (newData.CompleteOpens != oldData.CompleteOpens)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupCompleteOpenChange;
                else
                    actionId = (int)LogActions.CompleteOpenChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.CompleteOpens, newData.CompleteOpens),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.WorkOrderEntryEnabled != oldData.WorkOrderEntryEnabled)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupWorkOrderChange;
                else
                    actionId = (int)LogActions.WorkOrderChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.WorkOrderEntryEnabled, newData.WorkOrderEntryEnabled),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.AudioAlertLevel != oldData.AudioAlertLevel)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupAudioAlertLevelChange;
                else
                    actionId = (int)LogActions.BoxAudioAlertLevelChange;

                // Levels are logged by their AudioAlertLevel enum name. A stored number with no
                // matching member would appear as the number itself.
                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(((AudioAlertLevel)oldData.AudioAlertLevel).ToString(), ((AudioAlertLevel)newData.AudioAlertLevel).ToString()),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.ImageQuality != oldData.ImageQuality)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupImageQualityChange;
                else
                    actionId = (int)LogActions.BoxImageQualityChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.ImageQuality, newData.ImageQuality),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            if (newData.SecondLookKitVerify != oldData.SecondLookKitVerify)
            {
                if (trueIfGroup)
                    actionId = (int)LogActions.GroupSecondLookKitVerifyChange;
                else
                    actionId = (int)LogActions.BoxSecondLookKitVerifyChange;

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    Data = EventLogDataChangeFieldCreate(oldData.SecondLookKitVerify, newData.SecondLookKitVerify),
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            // No Data is attached to this event, so the log records only which action applied, not
            // the old or new option values.
            if (newData.LogOutWarningOptions != oldData.LogOutWarningOptions)
            {
                if(trueIfGroup)
                {
                    // The action depends only on whether the new value is 0: 0 selects the Enabled
                    // action and anything else selects the Changed action, the same way for group
                    // and box.
                    actionId = newData.LogOutWarningOptions == 0 ? 
                        (int)LogActions.GroupLogOutWarningEnabled : (int)LogActions.UserGroupLogOutWarningChanged;
                }
                else
                {
                    actionId = newData.LogOutWarningOptions == 0 ? 
                        (int)LogActions.LogOutWarningEnabled : (int)LogActions.BoxLogOutWarningChanged;
                }

                WcfEventLog eventLog = new WcfEventLog
                {
                    ActionId = actionId,
                    EventTime = curTime,
                    EmployeeId = currentEmployeeId,
                    SerialNumber = serialNumber,
                    GroupId = groupId
                };
                events.Add(HandleEventLogEvent(eventLog));
            }

            // Events are returned in check order, and the drawer-open section can add two events
            // for a single change.
            return events;
        }

        /// <summary>
        /// Creates or updates a child location by Id. Bad names and database failures are logged
        /// and rethrown to the caller. Admin clients are notified only after the transaction
        /// commits, so they never see a change that was rolled back.
        /// </summary>
        public void ChildLocationUpdate(WcfLocation location)
        {
            Log.Write("Got request to update child location: {0}", location.LogInfo());
            List<WcfEventLog> eventLogs = new List<WcfEventLog>();

            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // This read sits outside the transaction and is used only for the
                    // duplicate-name check. A null result means the Id is not stored yet, so the
                    // request is treated as a new location.
                    var oldChildLocation = dal.GetChildLocationFromId(location.Id);

                    // The name check runs only for a new location or a rename. It ignores the
                    // location's own row, so re-saving an unchanged name passes, while renaming to
                    // another child's name fails.
                    if ((oldChildLocation == null || oldChildLocation.Location != location.Name) && dal.GetChildWorkLocationsInSystem().Any(l => l.ChildId != location.Id && l.Location == location.Name))
                    {
                        Log.Write("UpdateChildLocationOnBoxes got a request to update a child location to a value that already exists. {0}", location.Name);
                        // Thrown inside the outer try, so it is logged again as "Failed" and
                        // rethrown. The transaction is never opened and no boxes are queued.
                        throw new ArgumentException("Location already exists");
                    }

                    using (TransactionScope scope = new TransactionScope())
                    {
                        // Re-read inside the scope, so the add-or-update decision and the diff use
                        // data read within the transaction.
                        ChildLocation oldLocation = dal.GetChildLocationFromId(location.Id);

                        // Parent ids from both the requested and the stored parents are gathered,
                        // so boxes on removed parents are updated as well as boxes on added ones.
                        // Union drops repeats: new {2,3} and old {1,2} give {2,3,1}.
                        List<int> oldParentIds = new List<int>();
                        if (location.Locations != null)
                            oldParentIds = oldParentIds.Union(location.Locations.Select(l => l.Id)).ToList();

                        if (oldLocation != null && oldLocation.ParentLocations != null)
                            oldParentIds = oldParentIds.Union(oldLocation.ParentLocations.Select(pl => pl.ParentId)).ToList();

                        if (oldLocation != null)
                        {
                            // The diff has to run before UpdateChildLocation, because
                            // ReportChildLocationChanges reads the stored row as the old state.
                            // Run afterwards, it would compare the new values with themselves.
                            eventLogs = eventLogs.Union(ReportChildLocationChanges(dal, location)).ToList();

                            // A null parent list is passed as an empty list, which the update
                            // treats as a location with no parents.
                            dal.UpdateChildLocation(location.Id, location.Name, location.Deactivated, location.WorkOrderEntryEnabled, location.Locations == null ? new List<WcfLocation>() : location.Locations.ToList(), location.ZoneId);
                            Log.Write("Successfully updated child location {0} in the database.", location.Name);
                        }
                        else
                        {
                            // The insert assigns the new Id to the incoming object. The event
                            // report and the admin broadcast below both depend on that Id.
                            location.Id = dal.AddChildLocation(location.Name, location.WorkOrderEntryEnabled, location.Locations == null ? new List<WcfLocation>() : location.Locations.ToList(), location.ZoneId);
                            // justAdded is true here, so the report records creation and each
                            // initial parent instead of diffing against a prior state.
                            eventLogs = eventLogs.Union(ReportChildLocationChanges(dal, location, true)).ToList();
                            Log.Write("Successfully added new child location {0} in the database.", location.Name);
                        }

                        // Queue updates for all boxes on the parent locations used before or after this change
                        List<string> boxesToUpdate = new List<string>();

                        // Serials already collected are filtered out, so a box that sits on two
                        // affected parents is queued once.
                        foreach (int parentId in oldParentIds)
                            // For each box in parent location
                            foreach (Box box in  dal.GetParentLocationFromId(parentId).Boxes.Where(box => !boxesToUpdate.Contains(box.SerialNumber)).ToList())
                                boxesToUpdate.Add(box.SerialNumber);

                        // Queueing happens inside the transaction, so the pending box updates
                        // commit or roll back together with the location change.
                        QueueBoxUpdatesForBox(boxesToUpdate, dal);
                        Log.Write("Finished queueing child location {0} changes for {1} boxes.", location.Id, boxesToUpdate.Count());
                        // Nothing is committed until this call. Any exception before it leaves the
                        // scope uncompleted, and disposal rolls everything back.
                        scope.Complete();
                    }

                    // Events are published only after a successful commit, for both added and
                    // updated locations.
                    EventLogAdminsUpdate(eventLogs);

                    // Each admin is told separately. A failure is logged and skipped so the
                    // remaining connections still receive the location.
                    foreach (AtcSystemService connection in GetAdminConnections())
                    {
                        try
                        {
                            connection.ChildLocationUpdated(location);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", ex);
                        }
                    }

                    Log.Write("Completed request to update child location {0}", location.LogInfo());
                }
                catch (Exception ex)
                {
                    // Failures from the check, the transaction or the broadcast are logged here
                    // and rethrown to the caller unchanged.
                    Log.Write(Log.Type.Error, "Failed: {0}", ex);
                    throw;
                }
            }
            Log.Write("Successfully completed update of child location {0}.", location.Name);
        }
    
        /// <summary>
        /// Reserves a new child location Id by inserting a placeholder named "blank", with work
        /// orders off, no parents and no zone, and returns the Id. It skips the duplicate-name
        /// check, event logging and box queueing that ChildLocationUpdate performs.
        /// </summary>
        public int ChildIdCheckOut()
        {
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                return dal.AddChildLocation("blank", false, new List<WcfLocation>(), null);
            }
        }

        /// <summary>
        /// Builds audit events by diffing the requested location against its stored row. It must be
        /// called before the stored row is overwritten, or after an insert when justAdded is true.
        /// Any failure is logged and rethrown, so the caller's transaction can roll back.
        /// </summary>
        private WcfEventLog[] ReportChildLocationChanges(IReadWriteDal dal, WcfLocation newLocation, bool justAdded = false)
        {
            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            // Every event is attributed to the location's responsible employee. Unlike the box
            // config diff, each event stamps its own DateTime.UtcNow.
            int creator = newLocation.ResponsibleEmployeeId;

            try
            {
                // For an update this is the pre-change row. For a just-added location it is the
                // new row, used only for its ChildId.
                ChildLocation oldLocation = dal.GetChildLocationFromId(newLocation.Id);

                // A new location has no prior state, so the method logs one creation event with
                // the name and one ParentChildChange per initial parent, then returns early.
                if(justAdded)
                {
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                    {
                        ActionId = (int)LogActions.ChildAddedChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = creator,
                        Data = newLocation.Name,
                        ChildId = oldLocation.ChildId
                    }));
                    // A null parent list is treated as empty, so a location added with no parents
                    // logs only the creation event.
                    foreach (WcfLocation parent in newLocation.Locations ?? Enumerable.Empty<WcfLocation>())
                    {
                        string log = string.Format("Added parent location {0}", parent.Name);
                        eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                        {
                            ActionId = (int)LogActions.ParentChildChange,
                            EventTime = DateTime.UtcNow,
                            EmployeeId = creator,
                            Data = log,
                            ParentId = parent.Id,
                            ChildId = oldLocation.ChildId
                        }));
                    }
                    return eventLogs.ToArray();
                }

                // Name, active state, work-order flag and zone are each compared separately, so a
                // single save can log several events.
                if (newLocation.Name != oldLocation.Location)
                {
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                    {
                        ActionId = (int)LogActions.ChildNameChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = creator,
                        Data = EventLogDataChangeFieldCreate(oldLocation.Location, newLocation.Name),
                        ChildId = oldLocation.ChildId
                    }));
                }

                // The direction of the change picks the action: true gives Deactivated and false
                // gives Reactivated. No Data is attached.
                if (newLocation.Deactivated != oldLocation.Deactivated)
                {
                    int actionCode;
                    if (newLocation.Deactivated)
                        actionCode = (int)LogActions.ChildDeactivated;
                    else
                        actionCode = (int)LogActions.ChildReactivated;

                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                    {
                        ActionId = actionCode,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = creator,
                        ChildId = oldLocation.ChildId
                    }));
                }

                if (newLocation.WorkOrderEntryEnabled != oldLocation.WorkOrderEntryEnabled)
                {
                    int actionCode;
                    if (newLocation.WorkOrderEntryEnabled)
                        actionCode = (int)LogActions.ChildWorkOrderEnabled;
                    else
                        actionCode = (int)LogActions.ChildWorkOrderDisabled;

                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                    {
                        ActionId = actionCode,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = creator,
                        ChildId = oldLocation.ChildId
                    }));
                }

                if (newLocation.ZoneId != oldLocation.ZoneId)
                {
                    // Zones are logged by name. A zone the lookup does not return is logged as an
                    // empty string, so moving from a missing zone to zone "A" records "" and "A".
                    Zone oldZone = dal.GetZoneById(oldLocation.ZoneId);
                    Zone newZone = dal.GetZoneById(newLocation.ZoneId);

                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                    {
                        ActionId = (int)LogActions.ChildLocationZoneChanged,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = creator,
                        ChildId = oldLocation.ChildId,
                        Data = EventLogDataChangeFieldCreate(oldZone == null ? "" : oldZone.Name, newZone == null ? "" : newZone.Name)
                    }));
                }

                // Log locations lost
                foreach (ParentLocation location in oldLocation.ParentLocations.Where(pl => newLocation.Locations == null || !newLocation.Locations.Any(nl => nl.Id == pl.ParentId)).ToList())
                {
                    // A null requested parent list makes every stored parent count as removed.
                    string log = string.Format("Removed parent location {0}", location.Location);
                    eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                    {
                        ActionId = (int)LogActions.ParentChildChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = creator,
                        Data = log,
                        ParentId = location.ParentId,
                        ChildId = oldLocation.ChildId
                    }));
                }

                // Log locations gained.
                if (newLocation.Locations != null)
                {
                    // Parents are matched by id in both directions. Stored {1,2} and requested
                    // {2,3} log "Removed parent location" for 1 and "Added parent location" for 3,
                    // and leave 2 alone.
                    foreach (WcfLocation parent in newLocation.Locations.Where(nl => !oldLocation.ParentLocations.Any(pl => pl.ParentId == nl.Id)).ToList())
                    {
                        if (!oldLocation.ParentLocations.Any(pl => pl.ParentId == parent.Id))
                        {
                            string log = string.Format("Added parent location {0}", parent.Name);
                            eventLogs.Add(HandleEventLogEvent(new WcfEventLog
                            {
                                ActionId = (int)LogActions.ParentChildChange,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = creator,
                                Data = log,
                                ParentId = parent.Id,
                                ChildId = oldLocation.ChildId
                            }));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message refers to saving, but this method only builds events. Any failure in
                // lookups or HandleEventLogEvent lands here and is rethrown.
                Log.Write(Log.Type.Error, "ReportChildLocationChanges failed to save the updated child location information. {0}", ex);
                throw;
            }
            return eventLogs.ToArray();
        }
    }
}
