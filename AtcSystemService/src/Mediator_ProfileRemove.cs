/*
 * Removes an admin or device profile and moves everything that used it onto another profile of the
 * same type. The checks, the migration, the event collection and the admin notifications all run
 * inside one transaction. Inside it, the code checks the responsible employee, the profile types
 * and the protected flag on the stored profile. It then runs the type-specific migration in the
 * data layer and submits the collected events. After the transaction commits, pending updates are
 * processed for every active device while the device connection lock is held. Any exception is
 * logged and rethrown.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;

#endregion

namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Both profile arguments must be non-null, because their names are read at once and before
        /// any database work.
        /// </summary>
        public void ProfileRemove(WcfProfileData profileToRemove, WcfProfileData profileToMigrateTo, int responsibleEmployeeId)
        {
            Log.Write("Got request from {0} to remove profile {1} and migrate to {2}", responsibleEmployeeId, profileToRemove.Name, profileToMigrateTo.Name);
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // Disposing the scope without reaching Complete rolls back all the work done
                    // inside it, including the migration, if any later step throws.
                    using (var scope = new TransactionScope())
                    {
                        if (!dal.IsEmployeeIdActive(responsibleEmployeeId))
                        {
                            Log.Write(Log.Type.Error, "Received update from unrecognized or deactivated employee ID: {0}", responsibleEmployeeId);
                            throw new ArgumentException("unrecognized or deactivated employee ID");
                        }

                        // Only types 0 and 1 are accepted, so the cast to ProfileTypes below
                        // always yields a known type.
                        if (profileToRemove.Type != 0 && profileToRemove.Type != 1)
                        {
                            Log.Write(Log.Type.Error, "Invalid profile type received: {0}", profileToRemove.Type);
                            throw new ArgumentOutOfRangeException("Invalid profile type");
                        }
                        if (profileToRemove.Type != profileToMigrateTo.Type)
                        {
                            Log.Write(Log.Type.Error, "Migrate to profile type does not match type of profile to remove.");
                            throw new ArgumentException("Profile types do not match");
                        }

                        // The record is looked up by the requested id and type, and its protected
                        // flag and stored name are the ones used.
                        var dbProfile = dal.GetProfileByProfileId(profileToRemove.Id, (ProfileTypes)profileToRemove.Type);
                        if (dbProfile.IsProtected())
                        {
                            Log.Write(Log.Type.Error, "Cannot remove protected profile: {0}", dbProfile.Name);
                            throw new ArgumentException("Cannot remove protected profile");
                        }

                        var eventLogList = new List<WcfEventLog>();
                        // One timestamp is shared by every event and passed into the migration, so
                        // all records of this removal carry the same time.
                        var timeOfEvents = DateTime.UtcNow;
                        eventLogList.Add(HandleEventLogEvent(new WcfEventLog
                        {
                            EventTime = timeOfEvents,
                            ActionId = profileToRemove.Type == (int)ProfileTypes.Admin ? (int)DranoRio.LogActions.ProfileAdminRemoved : (int)DranoRio.LogActions.ProfileDeviceRemoved,
                            EmployeeId = responsibleEmployeeId,
                            Data = dbProfile.Name
                        }));

                        var logStatement = string.Format("{0} -> {1}", profileToRemove.Name, profileToMigrateTo.Name);
                        if (profileToRemove.Type == (int)ProfileTypes.Admin)
                        {
                            // The admin migration returns the ids of the employees it moved, and
                            // each id gets its own profile-change event with the same "Old -> New"
                            // text.
                            var employeeIds = dal.MigrateAdminProfile(profileToRemove.Id, profileToMigrateTo.Id, responsibleEmployeeId, logStatement, timeOfEvents);
                            eventLogList.AddRange(employeeIds.Select(id => new WcfEventLog()
                                {
                                    ActionId = (int) DranoRio.LogActions.EmployeeAdminProfileChange,
                                    AffectedEmployeeId = id,
                                    EmployeeId = responsibleEmployeeId,
                                    EventTime = timeOfEvents,
                                    Data = logStatement
                                }).ToList());
                        }
                        else
                        {
                            // The device migration builds its own event list, which is appended as
                            // is.
                            eventLogList.AddRange(dal.MigrateDeviceProfile(profileToRemove.Id, profileToMigrateTo.Id, responsibleEmployeeId, logStatement, timeOfEvents));
                        }

                        if (profileToRemove.Type == (int)ProfileTypes.Device)
                        {
                            //  in case there were MultipleBoxIssuedToolCheckEnabled[Set|Disable] events associated with the deleted profile ... 
                            MultipleBoxIssuedToolCheckEnabledRefresh(dal);
                        }

                        //  submit logs now
                        EventLogAdminsUpdate(eventLogList);

                        // Admins are notified before commit, so a later failure in Complete would
                        // leave them told about a removal that did not persist.
                        foreach (var admin in GetAdminConnections())
                        {
                            // wrap this in a try block so as to insure that all admins get an update message even if an individual send fails.
                            try
                            {
                                admin.ProfileRemoved(profileToRemove, profileToMigrateTo);
                            }
                            catch (Exception e)
                            {
                                Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                            }
                        }
                        // Commits the transaction.
                        scope.Complete();
                    }
                    //  Force a discover from every device (because it could have changed the videolog or some other item)
                    lock (mDeviceConnections)
                    {
                        // Runs after the scope is disposed. The lock is held across the whole
                        // loop, so no device connection changes while each active serial number is
                        // processed.
                        foreach (var serialNumber in dal.GetSerialNumbersForActiveDevices())
                        {
                            ProcessPendingUpdates(serialNumber);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Rethrowing with a bare throw keeps the original stack trace.
                    Log.Write(e);
                    throw;
                }
            }
        }
    }
}
