/*
 * Records parent-location changes and saves admin and device profile updates as audit event logs.
 * The location diff reads the stored parent location and compares it with the incoming one. It
 * turns each difference in name, active state, work order entry, zone, children, boxes and groups
 * into an event passed through HandleEventLogEvent. ProfilesUpdate validates a batch of profiles
 * inside one TransactionScope, saves each one, and diffs it against the stored copy to build
 * events. It then refreshes the shared MultipleBoxIssuedToolCheckEnabled flag, queues box updates
 * where needed, and pushes the batch to connected admin clients before committing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using AtcAdminDatabase;
using ElnoNia;
using AtcDataContracts;
using AlriTra.Common;

namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Builds the audit trail for one parent location by diffing the incoming WcfLocation
        /// against the record read back from the store. The comparison depends on the store still
        /// holding the previous state, so it has to run before the new state is written. Every
        /// event carries the same responsible employee. The returned array holds the values that
        /// HandleEventLogEvent gave back, not the objects built here.
        /// </summary>
        private WcfEventLog[] ReportParentLocationChanges(IReadWriteDal dal, WcfLocation newLocation, bool justAdded)
        {
            List<WcfEventLog> wcfevs = new List<WcfEventLog>();

            // Read once so that every event in this diff is attributed to the same employee.
            var respId = newLocation.ResponsibleEmployeeId;

            try
            {
                // The stored record is fetched even for a newly added location; the justAdded
                // branch below never touches it.
                var oldLocation = dal.GetParentLocationFromId(newLocation.Id);

                // A new location has no earlier state to compare with, so it yields exactly one
                // added event holding the new name, and the method returns without running any of
                // the field or membership diffs.
                if (justAdded)
                {
                    var ev = new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.ParentAddedChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = respId,
                        Data = newLocation.Name,
                        ParentId = newLocation.Id
                    };

                    wcfevs.Add(HandleEventLogEvent(ev));

                    return wcfevs.ToArray();
                }

                // Name changes compare the incoming Name with the stored Location text using
                // ordinal string equality, so a change in case alone, such as "Dock" to "dock",
                // still logs a name change.
                if (newLocation.Name != oldLocation.Location)
                {
                    var ev = new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.ParentNameChange,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = respId,
                        Data = EventLogDataChangeFieldCreate(oldLocation.Location, newLocation.Name),
                        ParentId = oldLocation.ParentId
                    };

                    wcfevs.Add(HandleEventLogEvent(ev));
                }

                //deactivation
                if (newLocation.Deactivated != oldLocation.Deactivated)
                {
                    int act;
                    // Only a flip of the flag is logged, and its direction picks the action: false
                    // to true logs a deactivation, true to false a reactivation.
                    if (newLocation.Deactivated)
                        act = (int)DranoRio.LogActions.ParentDeactivated;
                    else
                        act = (int)DranoRio.LogActions.ParentReactivated;

                    var ev = new WcfEventLog
                    {
                        ActionId = act,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = respId,
                        ParentId = oldLocation.ParentId,
                    };

                    wcfevs.Add(HandleEventLogEvent(ev));
                }

                //work order entry
                if (newLocation.WorkOrderEntryEnabled != oldLocation.WorkOrderEntryEnabled)
                {
                    int act;
                    // Same pattern as deactivation: enabling and disabling work order entry are
                    // separate actions, chosen by the new value.
                    if (newLocation.WorkOrderEntryEnabled)
                        act = (int)DranoRio.LogActions.ParentWorkOrderEnabled;
                    else
                        act = (int)DranoRio.LogActions.ParentWorkOrderDisabled;

                    var ev = new WcfEventLog
                    {
                        ActionId = act,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = respId,
                        ParentId = oldLocation.ParentId,
                    };

                    wcfevs.Add(HandleEventLogEvent(ev));
                }

                if (newLocation.ZoneId != oldLocation.ZoneId)
                {
                    // Both zones are looked up only to put readable names into the event data. A
                    // zone the lookup does not return contributes an empty name instead of
                    // throwing.
                    var oldZone = dal.GetZoneById(oldLocation.ZoneId);
                    var newZone = dal.GetZoneById(newLocation.ZoneId);
                    var ev = new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.ParentLocationZoneChanged,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = respId,
                        ParentId = oldLocation.ParentId,
                        Data = EventLogDataChangeFieldCreate(oldZone == null ? "" : oldZone.Name, newZone == null ? "" : newZone.Name)
                    };

                    wcfevs.Add(HandleEventLogEvent(ev));
                }


                // The stored children are copied with ToList before the loop. A child whose
                // ChildId is absent from the incoming Locations is logged as removed, with the
                // child's stored name in the message.
                foreach (var oldChild in oldLocation.ChildLocations.ToList())
                {
                    if (!newLocation.Locations.Any(x => x.Id == oldChild.ChildId))
                    {
                        var text = string.Format("Removed child location {0}", oldChild.Location);
                        var ev = new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.ParentChildChange,
                            EventTime = DateTime.UtcNow,
                            EmployeeId = respId,
                            Data = text,
                            ParentId = oldLocation.ParentId,
                            ChildId = oldChild.ChildId
                        };

                        wcfevs.Add(HandleEventLogEvent(ev));
                    }
                }

                // This is the reverse pass. An incoming child whose Id is not among the stored
                // ChildIds is logged as added. Children present on both sides produce no event, so
                // an unchanged child list yields nothing here.
                foreach (var newChild in newLocation.Locations)
                {
                    if (!oldLocation.ChildLocations.Any(x => x.ChildId == newChild.Id))
                    {
                        var ev = new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.ParentChildChange,
                            EventTime = DateTime.UtcNow,
                            EmployeeId = respId,
                            Data = newChild.Name,
                            ParentId = oldLocation.ParentId,
                            ChildId = newChild.Id
                        };

                        wcfevs.Add(HandleEventLogEvent(ev));
                    }
                }

                foreach (var oldbox in oldLocation.Boxes.ToList())
                {
                    // Boxes are matched by serial number. A stored box whose serial is missing
                    // from the incoming Devices list is logged as removed, with its own serial on
                    // the event.
                    if (!newLocation.Devices.Contains(oldbox.SerialNumber))
                    {
                        var text = string.Format("Removed {0} parent location from {1} box", oldLocation.Location, oldbox.BoxName);
                        var ev = new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.ParentBoxChange,
                            EventTime = DateTime.UtcNow,
                            EmployeeId = respId,
                            Data = text,
                            SerialNumber = oldbox.SerialNumber,
                            ParentId = oldLocation.ParentId
                        };

                        wcfevs.Add(HandleEventLogEvent(ev));
                    }
                }

                foreach (var newSerial in newLocation.Devices)
                {
                    string theBox = newSerial;
                    // The box name is fetched for every incoming serial but is only used in the
                    // message for boxes that are new to this location.
                    var theBoxName = dal.GetBoxNameFromSerialNumber(theBox);
                                         
                    // An incoming serial with no stored box of the same serial counts as added.
                    // For example, stored boxes {S1, S2} and incoming Devices {S2, S3} give one
                    // removal for S1 above and one addition for S3 here.
                    if (!oldLocation.Boxes.Any(x =>  x.SerialNumber == theBox))
                    {
                        var text = string.Format("Added {0} parent location to {1} box", newLocation.Name, theBoxName);
                        var ev = new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.ParentBoxChange,
                            EventTime = DateTime.UtcNow,
                            EmployeeId = respId,
                            Data = text,
                            SerialNumber = theBox,
                            ParentId = newLocation.Id
                        };

                        wcfevs.Add(HandleEventLogEvent(ev));
                    }
                }

                foreach (var oldGroup in oldLocation.Groups.ToList())
                {
                    // Groups are compared by id. A stored group id missing from the incoming
                    // Groups list logs a "Removed" group-location event for that group.
                    if (!newLocation.Groups.Contains(oldGroup.GroupId))
                    {
                        var ev = new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.GroupLocationChange,
                            EventTime = DateTime.UtcNow,
                            EmployeeId = respId,
                            GroupId = oldGroup.GroupId,
                            Data = "Removed",
                            ParentId = oldLocation.ParentId
                        };

                        wcfevs.Add(HandleEventLogEvent(ev));
                    }
                }

                foreach (var newGroup in newLocation.Groups)
                {
                    int theGroup = newGroup;
                    // An incoming group id not found among the stored groups logs an "Added"
                    // event. Ids on both sides are left alone.
                    if (!oldLocation.Groups.Any(x => x.GroupId == theGroup))
                    {
                        var ev = new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.GroupLocationChange,
                            EventTime = DateTime.UtcNow,
                            EmployeeId = respId,
                            GroupId = theGroup,
                            Data = "Added",
                            ParentId = newLocation.Id
                        };

                        wcfevs.Add(HandleEventLogEvent(ev));
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the lookups or in HandleEventLogEvent is logged and rethrown, so
                // the caller gets no partial array. Events already passed to HandleEventLogEvent
                // before the failure are not returned.
                Log.Write(Log.Type.ERROR, "ReportParentLocationChanges failed to save the updated parent location information. {0}", e);
                throw;
            }

            return wcfevs.ToArray();
        }


        /// <summary>
        /// Works out which box serials drop off the location: first the boxes assigned directly,
        /// then every box of every stored group, deduplicated by serial. Any of these not in the
        /// incoming Devices list is returned. It opens and disposes its own data adapter.
        /// </summary>
        private IEnumerable<string> CreateListOfRemovedBoxes(WcfLocation locationData)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                var oldLocation = dal.GetParentLocationFromId(locationData.Id);

                var boxList = oldLocation.Boxes.ToList();

                foreach (var g in oldLocation.Groups.ToList())
                {
                    // Each stored group is reloaded by id to reach its boxes. A box is added only
                    // if no box with the same serial is already in the list, so a box that is both
                    // directly assigned and in a group counts once.
                    foreach(var box in dal.GetGroupFromGroupId(g.GroupId).Boxes.ToList())
                    {
                        if (!boxList.Any(x => x.SerialNumber == box.SerialNumber))
                        {
                            boxList.Add(box);
                        }
                    }
                }

                // For example, direct boxes {A, B}, group boxes {B, C} and incoming Devices {A}
                // return {B, C}. A box reached only through a group is returned whenever its
                // serial is missing from Devices, whether or not the group itself stays.
                return boxList.Where(box => !locationData.Devices.Contains(box.SerialNumber)).Select(box => box.SerialNumber).ToList();
            }
        }

        /// <summary>
        /// Convenience overload for callers without a data adapter. It opens one, refreshes the
        /// flag and disposes the adapter.
        /// </summary>
        private void MultipleBoxIssuedToolCheckEnabledRefresh()
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                MultipleBoxIssuedToolCheckEnabledRefresh(dal);
            }
        }

        /// <summary>
        /// Uses the caller's adapter so the query runs within whatever transaction that caller has
        /// open. ProfilesUpdate relies on this to see its own uncommitted changes.
        /// </summary>
        private void MultipleBoxIssuedToolCheckEnabledRefresh(IServiceReadOnlyDal dal)
        {
            // Sets the shared flag to whether any box profile forbids multiple-box issued tools.
            // It is recomputed from the store each time rather than patched, and every caller of
            // the refresh reads the same instance state.
            MultipleBoxIssuedToolCheckEnabled = dal.DoesAnyBoxProfileNotAllowMultipleBoxIssuedTools();

            Log.Write("MultipleBoxIssuedToolCheckEnabled = {0}", MultipleBoxIssuedToolCheckEnabled);
        }

        

        /// <summary>
        /// Validates and saves a batch of admin and device profiles in one transaction. Any
        /// exception before scope.Complete leaves the transaction uncompleted and rolls it back, so
        /// either the whole batch is saved or none of it. On success it returns the same array,
        /// with each Id replaced by the value UpdateProfile gave back.
        /// </summary>
        public WcfProfileData[] ProfilesUpdate(WcfProfileData[] profileData, int responsibleEmployeeId)
        {
            Log.Write("Got request from {0} to update {1} profiles", responsibleEmployeeId, profileData.Count());
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    using (var scope = new TransactionScope())
                    {
                        // The employee check runs first, inside the scope, so an unknown or
                        // deactivated employee fails the whole batch before any profile is
                        // touched.
                        if (!dal.IsEmployeeIdActive(responsibleEmployeeId))
                        {
                            Log.Write(Log.Type.ERROR, "Received update from unrecognized or deactivated employee ID: {0}", responsibleEmployeeId);
                            throw new ArgumentException("unrecognized or deactivated employee ID");
                        }
                        
                        // Stored profiles of a type are loaded only when the batch contains that
                        // type; otherwise the list stays null. The null is never read, because the
                        // switches below reach a type's case only for a profile of that type,
                        // which means the list was loaded.
                        var oldAdminProfs = profileData.Any(p => p.Type == (int)ProfileTypes.Admin) ? dal.GetAdminProfiles() : null;
                        var oldBoxProfs = profileData.Any(p => p.Type == (int)ProfileTypes.Device) ? dal.GetDeviceProfiles() : null;

                        var eventlogDataToSave = new List<WcfEventLog>();
                        // One timestamp is taken for the whole batch, so every event from a single
                        // request carries the same EventTime.
                        var timeToSave = DateTime.UtcNow;
                        // Set when any admin profile flips its MultipleBoxIssuedToolCheck
                        // permission. Together with device-profile changes it decides whether all
                        // active boxes get queued updates.
                        var activeBoxesNeedUpdate = false;

                        foreach (var prof in profileData)
                        {
                            Log.Write(string.Format("Got request from {0} to update {1}", responsibleEmployeeId, prof.LogInfo()));
                            
                            // A blank or whitespace-only name aborts the whole batch, including
                            // profiles that were already saved earlier in this loop, because the
                            // transaction is never completed.
                            if (string.IsNullOrWhiteSpace(prof.Name))
                            {
                                Log.Write(Log.Type.ERROR, "Profile name cannot be null, white space, or empty");
                                throw new ArgumentNullException("Invalid Profile Name");
                            }
                            
                            // Rejects duplicate names within the request itself: same type,
                            // different Id, names equal ignoring case. For example, admin profiles
                            // "Ops" with Id 3 and "ops" with Id 4 in one batch throw. An admin and
                            // a device profile may share a name because the type must match.
                            if (profileData.Any(p => p.Type == prof.Type && p.Id != prof.Id && prof.Name.Equals(p.Name, StringComparison.OrdinalIgnoreCase)))
                            {
                                Log.Write(Log.Type.ERROR, "Duplicate profile name in update: {0}", prof.Name);
                                throw new ArgumentException("Duplicate profile name in update");
                            }

                            WcfProfileData profData = null;
                            bool newCheckStatus;
                            switch ((ProfileTypes)prof.Type)
                            {
                                case ProfileTypes.Admin:
                                    profData = oldAdminProfs.FirstOrDefault(p => p.Id == prof.Id);
                                    // The old state counts as set only if a stored profile exists
                                    // and grants the task. A brand-new admin profile that grants
                                    // it therefore counts as a change and triggers box updates.
                                    var oldCheckStatus2 = profData != null && profData.Permissions.Any(p => p.Task == (int)AdminProfileTasks.MultipleBoxIssuedToolCheck && p.Permission);
                                    newCheckStatus = prof.Permissions.Any(p => p.Task == (int)AdminProfileTasks.MultipleBoxIssuedToolCheck && p.Permission);
                                    if (oldCheckStatus2 != newCheckStatus)
                                    {
                                        activeBoxesNeedUpdate = true;
                                    }

                                    break;
                                case ProfileTypes.Device:
                                    // Device profiles are looked up only so the protection check
                                    // below can see the stored copy.
                                    profData = oldBoxProfs.FirstOrDefault(p => p.Id == prof.Id);
                                    break;
                                default:
                                    Log.Write(Log.Type.ERROR, "Invalid profile type received: {0}", prof.Type);
                                    // Any type other than admin or device ends the batch with an
                                    // exception.
                                    throw new ArgumentOutOfRangeException("Invalid profile type");
                            }

                            // A profile is refused if either the incoming copy or the stored copy
                            // with the same Id reports itself protected. Sending an unprotected
                            // copy of a protected profile does not get past this.
                            if (prof.IsProtected() || (profData != null && profData.IsProtected()))
                            {
                                Log.Write(Log.Type.ERROR, "Attempt to modify protected profile: {0}", prof.Name);
                                throw new ArgumentException("Attempt to modify protected profile");
                            }

                            switch ((ProfileTypes)prof.Type)
                            {
                                case ProfileTypes.Admin:
                                    // Checks the name against stored profiles of the same type,
                                    // ignoring case. Keeping a profile's own name passes because
                                    // the matching stored entry has the same Id, but renaming to
                                    // another stored profile's name throws.
                                    if (oldAdminProfs.Any(p => p.Name.Equals(prof.Name, StringComparison.OrdinalIgnoreCase) && p.Id != prof.Id))
                                    {
                                        Log.Write(Log.Type.ERROR, "Admin Profile Name already in use: {0}", prof.Name);
                                        throw new ArgumentException("Admin profile name already exists");
                                    }
                                    break;
                                case ProfileTypes.Device:
                                    if (oldBoxProfs.Any(p => p.Name.Equals(prof.Name, StringComparison.OrdinalIgnoreCase) && p.Id != prof.Id))
                                    {
                                        Log.Write(Log.Type.ERROR, "Device Profile Name already in use: {0}", prof.Name);
                                        throw new ArgumentException("Device profile name already exists");
                                    }
                                    break;
                            }

                            // The profile is saved before its events are built, and the Id that
                            // comes back replaces the incoming one. The lookups below therefore
                            // use the saved Id, so a newly created profile finds no stored match.
                            prof.Id = dal.UpdateProfile(prof);
                            //log info time
                            switch ((ProfileTypes)prof.Type)
                            {
                                case ProfileTypes.Admin:
                                    // No stored profile with the saved Id means the profile is
                                    // new. That logs an added event, and an empty baseline is used
                                    // with the same name and no permissions. As a result no name
                                    // change is logged, and every permission the new profile
                                    // grants is logged as added.
                                    var oldProfile = oldAdminProfs.FirstOrDefault(p => p.Id == prof.Id);
                                    if (oldProfile == null)
                                    {
                                        eventlogDataToSave.Add(new WcfEventLog
                                        {
                                            EventTime = timeToSave,
                                            ActionId = (int)DranoRio.LogActions.ProfileAdminAdded,
                                            EmployeeId = responsibleEmployeeId,
                                            Data = prof.Name
                                        });
                                        oldProfile = new WcfProfileData
                                        {
                                            Id = prof.Id,
                                            Name = prof.Name,
                                            Permissions = new WcfPermission[] { }
                                        };
                                    }

                                    // Ordinal comparison, so a change in letter case alone also
                                    // counts as a rename.
                                    if (oldProfile.Name != prof.Name)
                                    {
                                        eventlogDataToSave.Add(new WcfEventLog
                                        {
                                            EventTime = timeToSave,
                                            ActionId = (int)DranoRio.LogActions.ProfileAdminNameChanged,
                                            EmployeeId = responsibleEmployeeId,
                                            Data = EventLogDataChangeFieldCreate(oldProfile.Name, prof.Name)
                                        });
                                    }

                                    // Only tasks listed in the incoming profile are examined. A
                                    // task that is missing or false before and true now logs an
                                    // addition; true before and false now logs a removal. A task
                                    // missing before and false now logs nothing, and tasks that
                                    // appear only in the stored profile produce no event.
                                    foreach (var perm in prof.Permissions)
                                    {
                                        var oldPerm = oldProfile.Permissions.FirstOrDefault(p => p.Task == perm.Task);

                                        if ((oldPerm == null || (oldPerm.Permission == false)) && perm.Permission == true)
                                        {
                                            eventlogDataToSave.Add
                                                (new WcfEventLog
                                                     {
                                                         EventTime = timeToSave,
                                                         ActionId = (int)DranoRio.LogActions.ProfileAdminPermissionAdded,
                                                         EmployeeId = responsibleEmployeeId,
                                                         Data = string.Format("{0} - {1}",
                                                                              prof.Name,
                                                                              ((AdminProfileTasks)perm.Task).ToString())
                                                     });
                                        }
                                        else if (oldPerm != null && oldPerm.Permission == true && perm.Permission == false)
                                        {
                                            eventlogDataToSave.Add
                                                (new WcfEventLog
                                                     {
                                                         EventTime = timeToSave,
                                                         ActionId = (int)DranoRio.LogActions.ProfileAdminPermissionRemoved,
                                                         EmployeeId = responsibleEmployeeId,
                                                         Data = string.Format("{0} - {1}",
                                                                              prof.Name,
                                                                              ((AdminProfileTasks)perm.Task).ToString())
                                                     });
                                        }
                                    }

                                    break;

                                case ProfileTypes.Device:
                                    // Device profiles follow the same diff as admin profiles,
                                    // using device action ids and BoxProfileTasks names in the
                                    // event text.
                                    var bOldProfile = oldBoxProfs.FirstOrDefault(p => p.Id == prof.Id);
                                    if (bOldProfile == null)
                                    {
                                        eventlogDataToSave.Add(new WcfEventLog
                                        {
                                            EventTime = timeToSave,
                                            ActionId = (int)DranoRio.LogActions.ProfileDeviceAdded,
                                            EmployeeId = responsibleEmployeeId,
                                            Data = prof.Name
                                        });
                                        bOldProfile = new WcfProfileData
                                        {
                                            Id = prof.Id,
                                            Name = prof.Name,
                                            Permissions = new WcfPermission[] { }
                                        };
                                    }

                                    if (bOldProfile.Name != prof.Name)
                                    {
                                        eventlogDataToSave.Add(new WcfEventLog
                                        {
                                            EventTime = timeToSave,
                                            ActionId = (int)DranoRio.LogActions.ProfileDeviceNameChanged,
                                            EmployeeId = responsibleEmployeeId,
                                            Data = EventLogDataChangeFieldCreate(bOldProfile.Name, prof.Name)
                                        });
                                    }

                                    foreach (var perm in prof.Permissions)
                                    {
                                        // For example, if the stored device profile grants task T
                                        // and the incoming one sets T false, one removal is logged
                                        // as "Name - T".
                                        var oldPerm = bOldProfile.Permissions.FirstOrDefault(p => p.Task == perm.Task);

                                        if ((oldPerm == null || (oldPerm.Permission == false)) && perm.Permission == true)
                                        {
                                            eventlogDataToSave.Add
                                                (new WcfEventLog
                                                     {
                                                         EventTime = timeToSave,
                                                         ActionId = (int)DranoRio.LogActions.ProfileDevicePermissionAdded,
                                                         EmployeeId = responsibleEmployeeId,
                                                         Data = string.Format("{0} - {1}",
                                                                              prof.Name,
                                                                              ((BoxProfileTasks)perm.Task).ToString())
                                                     });
                                        }
                                        else if (oldPerm != null && oldPerm.Permission == true && perm.Permission == false)
                                        {
                                            eventlogDataToSave.Add
                                                (new WcfEventLog
                                                     {
                                                         EventTime = timeToSave,
                                                         ActionId = (int)DranoRio.LogActions.ProfileDevicePermissionRemoved,
                                                         EmployeeId = responsibleEmployeeId,
                                                         Data = string.Format("{0} - {1}",
                                                                              prof.Name,
                                                                              ((BoxProfileTasks)perm.Task).ToString())
                                                     });
                                        }
                                    }
                                    
                                    break;

                                default:
                                    continue;
                            }
                        }

                        // Any device profile in the batch recomputes the shared flag through the
                        // same adapter. The query then reads the profiles just written inside this
                        // transaction.
                        if (profileData.Any(p => p.Type == (int)ProfileTypes.Device))
                        {
                            MultipleBoxIssuedToolCheckEnabledRefresh(dal);
                        }

                        // Active boxes are refreshed when device profiles changed or when an admin
                        // profile toggled the multiple-box issued tool check. Admin-only changes
                        // that leave that permission alone skip the box updates.
                        if (profileData.Any(p => p.Type == (int)ProfileTypes.Device) || activeBoxesNeedUpdate)
                        {
                            QueueBoxUpdatesForAllActiveBoxes(dal);
                        }

                        // Events are collected during the loop and processed only here, after
                        // every profile has been validated and saved. A failure partway through
                        // the batch therefore produces no events at all.
                        EventLogAdminsUpdate(eventlogDataToSave.Select(e => HandleEventLogEvent(e)).ToList());

                        foreach (var client in GetAdminConnections())
                        {
                            // Each admin client is notified separately. A failure is logged and
                            // swallowed so that one unreachable client neither blocks the others
                            // nor rolls back the saved profiles.
                            try
                            {
                                client.ProfilesUpdated(profileData);
                            }
                            catch (Exception ex)
                            {
                                Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", ex);
                            }
                        }
                        
                        // Completing the scope is the last step, after events are handled and
                        // clients notified, so the commit happens only once everything before it
                        // has succeeded.
                        scope.Complete();
                    }

                    return profileData;
                }
                catch (Exception ex)
                {
                    // The exception is logged once at this level and rethrown unchanged for the
                    // caller. The adapter is still disposed by the surrounding using block.
                    Log.Write(ex);
                    throw;
                }
            }
        }
    }
}
