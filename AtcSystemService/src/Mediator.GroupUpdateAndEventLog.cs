/*
 * Validates a group update request, writes the group to the database, and reports what changed.
 * All writes happen inside one TransactionScope: the notification shutdown on deactivation, the
 * add or update, option inheritance for member devices, device removal and re-adding, and the
 * queued box updates. Only after the transaction completes are connected admin services sent the
 * changed notifications and group, along with the collected event logs. ReportGroupChanges builds
 * those logs by comparing the stored group with the request, so it has to run before the stored
 * row is overwritten. The EventLogDataChangeFieldCreate overloads turn value pairs into the "old,
 * symbol, new" text these logs carry.
 */
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Transactions;

namespace AtcSystemService
{
    public partial class Mediator
    {
        #region Group Fields
        /// <summary>
        /// Any exception is logged with the group id and name and then rethrown. Nothing is
        /// broadcast to admins unless the transaction completed, because the broadcast comes after
        /// Complete.
        /// </summary>
        public void GroupUpdate(WcfGroupUpdateData data)
        {
            // Set only for an existing group whose stored row has options enabled while the
            // incoming group has them off. Together with deactivation, it triggers
            // GroupRemoveDevices further down.
            bool removeGroupFromAllDevices = false;

            // Both null checks come before the first Log.Write, which reads data.Group.Id and
            // data.Group.Name.
            if (data == null)
            {
                Log.Write("WcfGroupUpdateData was null");
                throw new ArgumentNullException();
            }
            if (data.Group == null)
            {
                Log.Write("WcfGroupUpdateData.Group was null");
                throw new ArgumentNullException("Group field was null");
            }

            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            List<WcfNotification> notifications = new List<WcfNotification>();

            Log.Write("Got request by EmployeeId {0} to update group {1}/{2}", data.CurrentEmployeeId, data.Group.Id, data.Group.Name);
            LogBoxConfigOptions(data.Group.BoxConfiguration, data.Group.ConfigEnabled);

            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // Only groups with a different GroupId count as a clash, so saving a group
                    // under its own unchanged name passes. The == comparison is case-sensitive, so
                    // "Ops" and "ops" do not clash.
                    if (dal.GetGroupsInSystem().Any(g => g.GroupId != data.Group.Id && g.Name == data.Group.Name))
                    {
                        Log.Write(Log.Type.WARN, "Group Name not unique: {0}", data.LogInfo());
                        throw new ArgumentException("Group Name not unique");
                    }

                    //List of Devices that are in this Group that we are about to modify.
                    //Esp. considered with changing options Enabled DisabledOptionsEnabled
                    List<string> affectedDevices = new List<string>();

                    // The Deactivated and OptionsEnabled values on this entity drive the branches
                    // below, not the values on data.Group.
                    Group wcfGroupToService = new Group();
                    wcfGroupToService.ShallowLoadFromWcfGroup(data);

                    // Every dal call until Complete joins this ambient transaction. If an
                    // exception leaves the block first, disposing the scope rolls everything back,
                    // including the notification changes.
                    using (TransactionScope transactionScope = new TransactionScope())
                    {
                        // Notifications tied to this group, as either the device group or the
                        // employee group, get empty email and text event arrays and are saved
                        // through NotificationsUpdate. For an active group the list stays empty,
                        // so admins later receive an empty array.
                        if (wcfGroupToService.Deactivated)
                        {
                            notifications = dal.GetNotifications().Where(n => n.AssociatedDeviceGroupId == wcfGroupToService.GroupId || n.AssociatedEmployeeGroupId == wcfGroupToService.GroupId).ToList();

                            //Found notification events -> make sure these are turned off.
                            foreach (WcfNotification notification in notifications)
                            {
                                notification.EmailEvents = new NotificationEvents[0];
                                notification.TextEvents = new NotificationEvents[0];
                            }

                            // Union, unlike AddRange, also drops entries that compare equal to
                            // ones already collected.
                            eventLogs = eventLogs.Union(NotificationsUpdate(notifications.ToArray(), data.CurrentEmployeeId)).ToList();
                        }

                        if (dal.IsGroupInSystem(data.Group.Id))
                        {
                            // Must come before UpdateGroup, because ReportGroupChanges reads the
                            // stored group as the "old" side of every comparison.
                            eventLogs = eventLogs.Union(ReportGroupChanges(dal, data)).ToList();
                            //removeGroupFromAllDevices Determination code below must occur here to stop it from being overridden down below.
                            var sqlGroup = dal.GetGroupFromGroupId(data.Group.Id);

                            //Determine if group options are switched, then remove group from all the devices in the group
                            if (sqlGroup.OptionsEnabled && !wcfGroupToService.OptionsEnabled)
                            {
                                removeGroupFromAllDevices = true;
                            }
                                // Serial numbers of the current members are captured before
                                // UpdateGroup. This way devices dropped by this update still reach
                                // GroupAddInheritingDevices and get queued box updates.
                                affectedDevices.AddRange(sqlGroup.Boxes.Select(box => box.SerialNumber));
                                dal.UpdateGroup(wcfGroupToService, data.GroupEmployeeProfiles, data.DeviceSerialNumbers, data.LocationIds);
                            
                            Log.Write("UpdateGroupInSystem successfully updated group in database");
                        }
                        else
                        {
                            // AddGroup returns the new id, which is written back to both the
                            // request and the entity. Later event logs, GroupAddInheritingDevices
                            // and the admin GroupUpdated call then carry the real id.
                            data.Group.Id = wcfGroupToService.GroupId = dal.AddGroup(wcfGroupToService, data.GroupEmployeeProfiles, data.DeviceSerialNumbers, data.LocationIds);

                            WcfEventLog log = new WcfEventLog()
                            {
                                ActionId = (int)DranoRio.LogActions.GroupAddedChange,
                                EventTime = DateTime.UtcNow,
                                EmployeeId = data.CurrentEmployeeId,
                                GroupId = data.Group.Id


                            };
                            eventLogs.Add(HandleEventLogEvent(log));
                            Log.Write("UpdateGroupInSystem successfully added new group to database");
                        }

                        // The dal returns the serial numbers it changed. One summary log is
                        // written for the group, plus one BoxGroupChange log per device, and all
                        // of them share the same eventTime.
                        if (data.ApplyOptionsToMemberDevices)
                        {
                            DateTime eventTime = DateTime.UtcNow;
                            List<string> effectedBoxes = dal.UpdateDevicesToInheritOptions(data.Group, data.CurrentEmployeeId, CHANGE_SYMBOL, eventTime);
                            Log.Write("Applied options to {0} member devices", effectedBoxes.Count);
                            eventLogs.Add(new WcfEventLog()
                            {
                                ActionId = (int)DranoRio.LogActions.GroupUpdateDevicesToInheritOptions,
                                EventTime = eventTime,
                                EmployeeId = data.CurrentEmployeeId,
                                GroupId = data.Group.Id
                            });
                            if (effectedBoxes.Count > 0)
                            {
                                // Devices and groups are re-read inside the same transaction, so
                                // they reflect the update just made. Serial numbers match
                                // case-insensitively, and First throws if a returned serial is not
                                // found, which rolls back the whole transaction.
                                List<WcfDevice> refreshedAllBoxes = dal.GetDevices();
                                List<WcfGroup> groups = dal.GetGroups();
                                foreach (string sn in effectedBoxes)
                                {
                                    // The log's Data pairs the name of the group in the device's
                                    // InheritedGroupId (or None when that id is null) with this
                                    // group's name.
                                    string prevGroup = Common.Resources.GUIStrings.None;
                                    WcfDevice theBox = refreshedAllBoxes.First(b => b.SerialNumber.Equals(sn, StringComparison.OrdinalIgnoreCase));
                                    if (theBox.InheritedGroupId != null)
                                    {
                                        prevGroup = groups.First(g => g.Id == theBox.InheritedGroupId).Name;
                                    }

                                    eventLogs.Add(new WcfEventLog()
                                    {
                                        ActionId = (int)DranoRio.LogActions.BoxGroupChange,
                                        EventTime = eventTime,
                                        EmployeeId = data.CurrentEmployeeId,
                                        SerialNumber = sn,
                                        GroupId = data.Group.Id,
                                        Data = EventLogDataChangeFieldCreate(prevGroup, data.Group.Name)
                                    });

                                }
                            }
                        }

                        // Runs after the add or update, so it acts on the group as just saved.
                        if (wcfGroupToService.Deactivated || removeGroupFromAllDevices)
                        {
                            dal.GroupRemoveDevices(data.Group);
                        }

                        // The request's serial numbers are merged with the former members, and
                        // Union removes exact duplicates. The returned devices are the ones that
                        // get box updates queued.
                        IEnumerable<string> affectedDevicesAfterUpdate = dal.GroupAddInheritingDevices(data.Group.Id, data.DeviceSerialNumbers.Union(affectedDevices));

                        QueueBoxUpdatesForBox(affectedDevicesAfterUpdate.ToList(), dal);

                        transactionScope.Complete();
                    }

                    // Each admin connection is handled on its own, so one failing connection is
                    // logged and the rest are still sent the notifications and the group.
                    foreach (AtcSystemService service in GetAdminConnections())
                    {
                        try
                        {
                            service.NotificationUpdated(notifications.ToArray());
                            service.GroupUpdated(data);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.WARN, "Failed to send update to admin ... moving on: {0}", ex);
                            continue;
                        }
                    }

                    // The event logs are broadcast last, once the database work is committed and
                    // the admins have the new group data.
                    EventLogAdminsUpdate(eventLogs);
                    Log.Write("Update group {0} completed successfully!", data.Group.Name);
               }
               catch (Exception ex)
               {
                    Log.Write(Log.Type.WARN, "Failed to update group {0}/{1}: {2}", data.Group.Id, data.Group.Name, ex);
                    throw;
               }
            }
        }

        /// <summary>
        /// Each log passes through HandleEventLogEvent before it is collected. Any failure is
        /// logged and rethrown, which aborts the caller's transaction.
        /// </summary>
        private WcfEventLog[] ReportGroupChanges(IReadWriteDal dal, WcfGroupUpdateData newGroup)
        {
            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            int currentEmployeeId = newGroup.CurrentEmployeeId;

            try
            {

                List<WcfProfileData> boxProfilesInSystem = dal.GetDeviceProfiles();
                Group oldGroup = dal.GetGroupFromGroupId(newGroup.Group.Id);
                

                // Only a change in either direction is logged: deactivating writes
                // GroupDeactivated and reactivating writes GroupReactivated.
                if (newGroup.Group.Deactivated != oldGroup.Deactivated)
                {
                    int actionId;
                    if (newGroup.Group.Deactivated)
                    {
                        actionId = (int)DranoRio.LogActions.GroupDeactivated;
                    }
                    else
                    {
                        actionId = (int)DranoRio.LogActions.GroupReactivated;
                    }
                    WcfEventLog log = new WcfEventLog()
                    {
                        ActionId = actionId,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = currentEmployeeId,
                        GroupId = newGroup.Group.Id
                    };
                    eventLogs.Add(HandleEventLogEvent(log));
                }

                if (newGroup.Group.Name != oldGroup.Name)
                {
                    WcfEventLog log = new WcfEventLog()
                    {
                        ActionId = (int)DranoRio.LogActions.GroupNameChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = currentEmployeeId,
                        GroupId = newGroup.Group.Id,
                        Data = EventLogDataChangeFieldCreate(oldGroup.Name, newGroup.Group.Name)
                    };
                    eventLogs.Add(HandleEventLogEvent(log));
                }
                // Compares the request's ConfigEnabled against the stored OptionsEnabled column.
                if (newGroup.Group.ConfigEnabled != oldGroup.OptionsEnabled)
                {
                    WcfEventLog log = new WcfEventLog()
                    {
                        ActionId = (int)(newGroup.Group.ConfigEnabled ? DranoRio.LogActions.GroupOptionsEnabled : DranoRio.LogActions.GroupOptionsDisabled),
                        EventTime = DateTime.UtcNow,
                        EmployeeId = currentEmployeeId,
                        GroupId = newGroup.Group.Id
                    };
                    eventLogs.Add(HandleEventLogEvent(log));
                }
                // A zone id that resolves to no zone becomes "", which
                // EventLogDataChangeFieldCreate prints as None.
                if (newGroup.Group.ZoneId != oldGroup.ZoneId)
                {
                    Zone oldZone = dal.GetZoneById(oldGroup.ZoneId);
                    Zone newZone = dal.GetZoneById(newGroup.Group.ZoneId);
                    WcfEventLog log = new WcfEventLog()
                    {
                        ActionId = (int)DranoRio.LogActions.GroupZoneChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = currentEmployeeId,
                        GroupId = newGroup.Group.Id,
                        Data = EventLogDataChangeFieldCreate(oldZone == null ? "" : oldZone.Name, newZone == null ? "" : newZone.Name)
                        };
                    eventLogs.Add(HandleEventLogEvent(log));
                }
                // Differences in the box configuration are reported by ReportBoxConfigChanges
                // under this group's id.
                eventLogs = eventLogs.Union(ReportBoxConfigChanges(oldGroup.GetBoxConfiguration(), newGroup.Group.BoxConfiguration, currentEmployeeId, true, null, newGroup.Group.Id)).ToList();

                #region EmployeeProfiles

                // A profile named ProfileConsts.NoAccess must exist, since .Id is read straight
                // from the FirstOrDefault result.
                int noAccessProfileId = boxProfilesInSystem.FirstOrDefault(bp => bp.Name == ProfileConsts.NoAccess).Id;

                // Employees linked to the stored group but missing from the request. Example: a
                // stored employee 7 with profile "Driver" who is absent from the request yields
                // "Removed Driver".
                IEnumerable<WcfEventLog> aeEvents = oldGroup.Employees_Groups
                    .Where(eg => !newGroup.GroupEmployeeProfiles.Any(x => x.EmployeeId == eg.EmployeeId))
                    .Select(re => new WcfEventLog()
                    {
                        Data = string.Format("Removed {0}", boxProfilesInSystem.FirstOrDefault(bp => bp.Id == re.ProfileId).Name),
                        AffectedEmployeeId = re.EmployeeId,
                        GroupId = oldGroup.GroupId,
                    });

                // Request entries whose employee was already linked to the stored group, used to
                // detect profile changes.
                IEnumerable<WcfEmployeeProfiles> remainingEmployees = newGroup.GroupEmployeeProfiles.Where(ge => oldGroup.Employees_Groups.Any(eg => eg.EmployeeId == ge.EmployeeId));

                // Kept employees whose profile id changed. Example: stored profile "Driver" and
                // requested profile "Admin" give "Driver -> Admin".
                IEnumerable<WcfEventLog> ceEvents =
                    oldGroup.Employees_Groups
                    .Where(eg =>
                        remainingEmployees.Any(ce => ce.EmployeeId == eg.EmployeeId && ce.ProfileId != eg.ProfileId))
                    .Select(ce => new WcfEventLog()
                    {
                        Data = string.Format("{0} -> {1}",
                        boxProfilesInSystem.FirstOrDefault(bp => bp.Id == ce.ProfileId).Name,
                        boxProfilesInSystem.FirstOrDefault(bp => bp.Id == newGroup.GroupEmployeeProfiles.First(ge => ge.EmployeeId == ce.EmployeeId).ProfileId).Name),
                        GroupId = oldGroup.GroupId,
                        AffectedEmployeeId = ce.EmployeeId
                    });
                // Newly linked employees, except those given the NoAccess profile, so granting no
                // access is not logged as an addition.
                IEnumerable<WcfEventLog> beEvents = newGroup.GroupEmployeeProfiles
                    .Where(gep => gep.ProfileId != noAccessProfileId && !oldGroup.Employees_Groups.Any(x => x.EmployeeId == gep.EmployeeId))
                    .Select(ae => new WcfEventLog()
                    {
                        Data = string.Format("Added {0}", boxProfilesInSystem.First(bp => bp.Id == ae.ProfileId).Name),
                        GroupId = oldGroup.GroupId,
                        AffectedEmployeeId = ae.EmployeeId
                    });

                // The three queries are lazy and run here. Each resulting log gets the shared
                // action, time and acting employee before it is handled.
                aeEvents.Union(ceEvents).Union(beEvents)
                    .ToList().ForEach(ld =>
                    {
                        ld.ActionId = (int)DranoRio.LogActions.GroupEmployeeChange;
                        ld.EventTime = DateTime.UtcNow;
                        ld.EmployeeId = currentEmployeeId;
                        eventLogs.Add(HandleEventLogEvent(ld));
                    });

                #endregion

                #region Devices

                // Stored devices whose serial number is not in the request, compared by exact
                // string match.
                IEnumerable<WcfEventLog> adeEvents = oldGroup.Boxes
                    .Where(b => !newGroup.DeviceSerialNumbers.Contains(b.SerialNumber))
                    .Select(b => new WcfEventLog()
                    {
                        SerialNumber = b.SerialNumber,
                        GroupId = oldGroup.GroupId,
                        Data = string.Format("Removed")
                    });

                // Except also removes repeated serial numbers in the request, so each added device
                // is logged once.
                IEnumerable<WcfEventLog> bdeEvents = newGroup.DeviceSerialNumbers
                    .Except(oldGroup.Boxes.Select(b => b.SerialNumber))
                    .Select(b => new WcfEventLog()
                    {
                        SerialNumber = b,
                        GroupId = oldGroup.GroupId,
                        Data = string.Format("Added")
                    });

                adeEvents.Union(bdeEvents)
                    .ToList().ForEach(ld =>
                    {
                        ld.ActionId = (int)DranoRio.LogActions.GroupBoxChange;
                        ld.EventTime = DateTime.UtcNow;
                        ld.EmployeeId = currentEmployeeId;
                        eventLogs.Add(HandleEventLogEvent(ld));
                    });

                #endregion

                #region Locations

                // Locations are compared by ParentId: stored ones absent from the request are
                // removed, and requested ones not stored are added.
                IEnumerable<WcfEventLog> alEvents = oldGroup.ParentLocations
                    .Where(pl => !newGroup.LocationIds.Contains(pl.ParentId))
                    .Select(pl => new WcfEventLog()
                    {
                        ParentId = pl.ParentId,
                        GroupId = oldGroup.GroupId,
                        Data = string.Format("Removed")
                    });
                var parentLocations = dal.GetParentWorkLocationsInSystem();
                IEnumerable<WcfEventLog> blEvents = newGroup.LocationIds
                    .Where(glp => !oldGroup.ParentLocations.Any(x => x.ParentId == glp))
                    .Select(glp => new WcfEventLog()
                    {
                        ParentId = glp,
                        GroupId = oldGroup.GroupId,
                        Data = string.Format("Added")
                    });

                // Same finishing step as for employees and devices, but with the
                // GroupLocationChange action.
                alEvents.Union(blEvents)
                    .ToList().ForEach(ld =>
                    {
                        ld.ActionId = (int)DranoRio.LogActions.GroupLocationChange;
                        ld.EventTime = DateTime.UtcNow;
                        ld.EmployeeId = currentEmployeeId;
                        eventLogs.Add(HandleEventLogEvent(ld));
                    });

                #endregion
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.WARN, "ReportGroupChanges failed to save the updated group information. {0}", ex);
                throw;
            }

            return eventLogs.ToArray();
        }

        #endregion

        #region Event Log
        /// <summary>
        /// Joins the old value, CHANGE_SYMBOL and the new value with single spaces. Null or
        /// whitespace values become GUIStrings.None, so ("", "Blue") gives None, the symbol, then
        /// Blue.
        /// </summary>
        private string EventLogDataChangeFieldCreate(string oldValue, string newValue)
        {
            return string.Format("{0} {1} {2}",
                            string.IsNullOrWhiteSpace(oldValue) ? Common.Resources.GUIStrings.None : oldValue,
                            CHANGE_SYMBOL,
                            string.IsNullOrWhiteSpace(newValue) ? Common.Resources.GUIStrings.None : newValue);
        }


        /// <summary>
        /// Example: 5 and 7 give "5", the symbol, then "7".
        /// </summary>
        private string EventLogDataChangeFieldCreate(int oldValue, int newValue)
        {
            return EventLogDataChangeFieldCreate(oldValue.ToString(), newValue.ToString());
        }
        /// <summary>
        /// The values print as "True" or "False".
        /// </summary>
        private string EventLogDataChangeFieldCreate(bool oldValue, bool newValue)
        {
            return EventLogDataChangeFieldCreate(oldValue.ToString(), newValue.ToString());
        }
        /// <summary>
        /// The time part is dropped, and each date is printed with ToShortDateString in the current
        /// culture. A null date becomes None.
        /// </summary>
        private string EventLogDataChangeFieldCreate(DateTime? oldDate, DateTime? newDate)
        {
            string newDateString = newDate == null ? Common.Resources.GUIStrings.None : newDate.Value.Date.ToShortDateString();
            string oldDateString = oldDate == null ? Common.Resources.GUIStrings.None : oldDate.Value.Date.ToShortDateString();

            return EventLogDataChangeFieldCreate(oldDateString, newDateString);
        }
        /// <summary>
        /// A null employee becomes the literal text "null" rather than None, because "null" is not
        /// whitespace.
        /// </summary>
        private string EventLogDataChangeFieldCreate(Employee oldValue, Employee newValue)
        {
            return EventLogDataChangeFieldCreate(oldValue == null ? "null" : oldValue.ToString(),
                                                  newValue == null ? "null" : newValue.ToString());
        }
        /// <summary>
        /// A single log is processed by HandleEventLogEvent, and the result is broadcast to the
        /// admins.
        /// </summary>
        public void EventLogCreate(WcfEventLog eventLog)
        {
            EventLogAdminsUpdate(HandleEventLogEvent(eventLog));
        }

        #endregion
    }
}
