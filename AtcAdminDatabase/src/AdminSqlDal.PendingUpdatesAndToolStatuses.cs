/*
 * Keeps the PendingUpdates and ToolStatuses tables in step with devices, working through the
 * shared mAtcAdminContext object context. Employee changes are queued by one SQL MERGE for every
 * active device the employee can reach through a box or group profile with GenerateValidScan set.
 * A batch of pending updates is merged in memory against the rows already stored and then saved
 * once. Device status changes and full device syncs move ToolStatuses rows through State values 0,
 * 1 and 2: the sync method sets these states and the per-change method reads them to choose its
 * reply. The remaining methods run read-only queries for statuses and serial numbers.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects;
using System.Linq;
using System.Security.Principal;
using System.Transactions;
using System.Data;
using System.Data.SqlClient;
using AtcDataContracts;
using AlriTra.Common;
using System.Linq.Expressions;
using EntityFunctions = System.Data.Objects.EntityFunctions;

namespace AtcAdminDatabase
{
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        public void AddPendingEmployeeUpdateToAccessibleDevices(int employeeId)
        {
            // One UTC timestamp is taken before the statement, so every row the MERGE touches gets
            // the same DateUpdated.
            DateTime currentDate = DateTime.UtcNow;
            // The MERGE matches or inserts in one statement. Its source is the same device set
            // that GetSerialNumbersForAccessibleDevices returns. If a row is already pending for
            // this employee and box, only its DateUpdated moves forward. Otherwise a row is
            // inserted with ToolId and BoxUpdate NULL, which AddPendingUpdate would match through
            // its employee branch. An employee with no reachable active device gives an empty
            // source, and nothing changes.
            mAtcAdminContext.ExecuteStoreCommand(@"MERGE PendingUpdates AS pu
                USING (SELECT DISTINCT Boxes.SerialNumber FROM (
                SELECT eb.SerialNumber FROM
                Employees_Boxes AS eb
                INNER JOIN BoxProfiles bp ON eb.ProfileId = bp.ProfileId
                WHERE eb.EmployeeId = @employeeId AND bp.GenerateValidScan = 1

                UNION

                SELECT bg.SerialNumber FROM
                Employees_Groups AS eg
                INNER JOIN BoxProfiles bp ON eg.ProfileId = bp.ProfileId
                INNER JOIN Boxes_Groups bg ON bg.GroupId = eg.GroupId
                WHERE eg.EmployeeId = @employeeId AND bp.GenerateValidScan = 1
                ) AS u 
                INNER JOIN BOXES ON BOXES.SerialNumber = u.SerialNumber
                WHERE Boxes.Deactivated = 0) AS Source
                ON (pu.EmployeeId = @employeeId AND pu.BoxSerialNumber = Source.SerialNumber)
                WHEN MATCHED THEN
                UPDATE SET DateUpdated = @dateNow
                WHEN NOT MATCHED BY TARGET THEN
                INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                VALUES (Source.SerialNumber, NULL, NULL, @employeeId, @dateNow);",
                new SqlParameter("@employeeId", employeeId),
                new SqlParameter("@dateNow", currentDate));
        }

        /// <summary>
        /// Returns true only if every update was merged and the single SaveChanges succeeded. All
        /// existing rows are loaded once, so each new update is compared in memory rather than with
        /// a query per item.
        /// </summary>
        public bool AddPendingUpdates(List<PendingUpdate> updates)
        {
            try
            {
                // Get all the existing pending updates.
                List<PendingUpdate> existingUpdates =
                    mAtcAdminContext.PendingUpdates.Select(d => d).ToList();

                // Loop through each pending update. If it will modify an existing pending update, the existing
                // pending update gets modified in the method. If it is ready to be put into the database, it will
                // be.
                foreach (var update in updates)
                {
                    // Try to add push the pending update request to the database.
                    if (!this.AddPendingUpdate(update, existingUpdates))
                    {
                        // The loop stops at the first failed update. Updates earlier in the list
                        // are already added or modified in the context, but this call does not
                        // reach SaveChanges.
                        Log.Write(Log.Type.Error, "AtcAdminDatabase: Failed to add pending update to the PendingUpdate table.");
                        return false;
                    }
                }

                // Save any new pending updates to the database.
                mAtcAdminContext.SaveChanges();
            }
            catch (Exception ex)
            {
                // Exceptions from loading or saving are logged and returned as false, not
                // rethrown.
                Log.Write(Log.Type.Error, "AtcAdminDatabase: Failed to add pending update to the PendingUpdate table. {0}", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds at most one stored row that the new update duplicates, checking one kind in
        /// priority order: a tool update when ToolId is set, otherwise a box update when BoxUpdate
        /// is true, otherwise an employee update when EmployeeId is set. Serial numbers are
        /// compared case-insensitively, and stored rows with a null serial never match. If none of
        /// the three fields is set, existingUpdate stays null and the update is added.
        /// </summary>
        private bool AddPendingUpdate(PendingUpdate newUpdate, List<PendingUpdate> existingUpdates)
        {
            try
            {
                PendingUpdate existingUpdate = null;
                if (newUpdate.ToolId != null)
                {
                    // Example: a new update with ToolId 7 for serial "ab1" matches a stored row
                    // with ToolId 7 and serial "AB1".
                    var updatesWithSameToolId = existingUpdates.Where(u => u.ToolId == newUpdate.ToolId && u.BoxSerialNumber != null && u.BoxSerialNumber.Equals(newUpdate.BoxSerialNumber, StringComparison.OrdinalIgnoreCase));
                    existingUpdate = updatesWithSameToolId.FirstOrDefault();
                }
                else if (newUpdate.BoxUpdate != null && newUpdate.BoxUpdate == true)
                {
                    // BoxUpdate is a nullable bool, so only stored rows explicitly flagged true
                    // match. A stored row that also has a ToolId can match here.
                    var updatesForTheSameDevice = existingUpdates
                        .Where(u =>
                            u.BoxUpdate != null && u.BoxUpdate == true &&
                            u.BoxSerialNumber != null && u.BoxSerialNumber.Equals(newUpdate.BoxSerialNumber, StringComparison.OrdinalIgnoreCase)
                        );

                    existingUpdate = updatesForTheSameDevice.FirstOrDefault();
                }
                else if (newUpdate.EmployeeId != null)
                {
                    // Only EmployeeId and serial are compared. The stored row's ToolId and
                    // BoxUpdate are not checked.
                    var updatesWithSameEmployeeId = existingUpdates
                        .Where(u => u.EmployeeId == newUpdate.EmployeeId && u.BoxSerialNumber != null && u.BoxSerialNumber.Equals(newUpdate.BoxSerialNumber, StringComparison.OrdinalIgnoreCase));

                    existingUpdate = updatesWithSameEmployeeId.FirstOrDefault();
                }

                if (existingUpdate != null)
                {
                    // On a duplicate only the timestamp moves, so one row per key is kept. A copy
                    // of that row read before this change will then no longer pass the DateUpdated
                    // check in RemovePendingUpdateForBox.
                    existingUpdate.DateUpdated = newUpdate.DateUpdated;
                }
                else
                {
                    // The object is only queued here and is written by the SaveChanges in
                    // AddPendingUpdates. It is not appended to existingUpdates, so two matching
                    // updates in the same batch are both added.
                    mAtcAdminContext.PendingUpdates.AddObject(newUpdate);
                }
            }
            catch (Exception ex)
            {
                // Reported to AddPendingUpdates as false, which then stops the batch.
                Log.Write(Log.Type.Error, "AtcAdminDatabase: Failed to add pending update to the PendingUpdate table. {0}", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Remove a pending update from the database, provided it has not been updated since it was read.
        /// </summary>
        public void RemovePendingUpdateForBox(PendingUpdate update)
        {
            // Matching on both UpdateId and DateUpdated acts as an optimistic check. If
            // AddPendingUpdate or the MERGE moved DateUpdated after the caller read the row,
            // nothing is found and the newer pending work stays.
            var toRemove = mAtcAdminContext.PendingUpdates.Where(d => d.UpdateId == update.UpdateId && d.DateUpdated == update.DateUpdated).FirstOrDefault<PendingUpdate>();
            if (toRemove != null)
            {
                mAtcAdminContext.PendingUpdates.DeleteObject(toRemove);
                // SaveChanges commits every change pending in the shared context, not only this
                // delete.
                mAtcAdminContext.SaveChanges();
            }
            else
            {
                // A missing match is not treated as an error: nothing is deleted and no exception
                // is thrown.
                Log.Write("DateUpdated {0} did not match or updateId {1} not found (serial number {2}), not removing pending update", update.DateUpdated, update.UpdateId, update.BoxSerialNumber);

                // Refresh the context in case a value got changed after this query
                mAtcAdminContext.Refresh(RefreshMode.StoreWins, update);
            }
        }

        /// <summary>
        /// Gets all tool statuses registered by a box.
        /// </summary>
        public List<ToolStatus> GetToolStatusesForBox(String serialNumber)
        {
            // The Employee navigation property is loaded in the same query for each returned
            // status.
            return mAtcAdminContext.ToolStatuses.Include("Employee").Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).ToList<ToolStatus>();
        }

        /// <summary>
        /// Gets all the tool statuses in the database.
        /// </summary>
        public List<ToolStatus> GetToolStatuses()
        {
            // Returns every row, unfiltered and without related entities; an empty table gives an
            // empty list.
            return mAtcAdminContext.ToolStatuses.Select(d => d).ToList();
        }

        /// <summary>
        /// Gets the status name for the passed status id.
        /// </summary>
        public string GetToolStatusName(int statusId)
        {
            // Returns null when no status type has that id.
            return mAtcAdminContext.StatusTypes.Where(ts => ts.Id == statusId).Select(ts => ts.CommonNameEn).FirstOrDefault<string>();
        }

        /// <summary>
        /// Removes overdue statuses for tools which are no longer overdue.
        /// </summary>
        public List<WcfTool> RemoveOrphanedOverdueToolStatuses()
        {
            // Status ids are stored as ints, so the enum values are cast once and captured for use
            // in the query expressions below.
            int calToolStatus = (int)ToolState.CALIBRATION_OVERDUE;
            int inspToolStatus = (int)ToolState.INSPECTION_OVERDUE;
            // Loads only tools that carry at least one of the two overdue statuses, with their
            // related collections included, so the in-memory filters below run on data already
            // fetched.
            var tools = mAtcAdminContext.Tools
                .Include("CombinedMaintenances")
                .Include("IssuedTool")
                .Include("ToolStatuses")
                .Where(t =>
                        t.ToolStatuses.Any(s => s.StatusId == calToolStatus || s.StatusId == inspToolStatus)).ToList();

            // A tool is kept when it has the calibration-overdue status and no calibration
            // maintenance whose DueDate is already past in UTC. Example: if the only maintenance
            // is due tomorrow, the tool is kept; if one was due yesterday, it is dropped.
            var calibration = tools.Where(t => t.ToolStatuses.Any(s => s.StatusId == calToolStatus) &&
                ((t.CombinedMaintenances == null) || (!t.CombinedMaintenances.Any(m => m.Type == (int)DranoRio.MaintenanceTypes.Calibration && m.DueDate < DateTime.UtcNow))));

            // The same test for inspection, using the inspection-overdue status and the Inspection
            // maintenance type.
            var inspection = tools.Where(t => t.ToolStatuses.Any(s => s.StatusId == inspToolStatus) &&
                ((t.CombinedMaintenances == null) || (!t.CombinedMaintenances.Any(m => m.Type == (int)DranoRio.MaintenanceTypes.Inspection && m.DueDate < DateTime.UtcNow))));

            // Union removes a tool that both filters found, so each tool is copied once. The list
            // is built before the delete, while the statuses still exist.
            var personalizedTools = calibration.Union(inspection).Select(t => t.CopyToWcfTool()).ToList();

            // Two DELETEs run in one command. Each removes a status with the given overdue id when
            // the LEFT JOIN finds no maintenance row of the given type for that tool and serial
            // (DueDate NULL), or finds one due after the server's GETDATE(). If several
            // maintenance rows of that type exist, any one due later is enough to delete the
            // status. The rows are removed directly in the store, so ToolStatus entities already
            // loaded into the context are not updated by this.
            mAtcAdminContext.ExecuteStoreCommand(@"
                DELETE 
                    ToolStatuses 
                FROM 
                    ToolStatuses 
                LEFT JOIN 
                    CombinedMaintenance
                ON 
                    CombinedMaintenance.Type=@calibrationMaintenanceType
                        and ToolStatuses.ToolId=CombinedMaintenance.ToolId 
                        and ToolStatuses.SerialNumber=CombinedMaintenance.SerialNumber
                WHERE 
                    ((StatusId=@calibrationOverdueToolStatus) and (DueDate IS NULL or DueDate > GETDATE()))

                DELETE 
                    ToolStatuses 
                FROM 
                    ToolStatuses 
                LEFT JOIN 
                    CombinedMaintenance
                ON 
                    CombinedMaintenance.Type=@inspectionMaintenanceType 
                        and ToolStatuses.ToolId=CombinedMaintenance.ToolId 
                        and ToolStatuses.SerialNumber=CombinedMaintenance.SerialNumber
                WHERE 
                    ((StatusId=@inspectionOverdueToolStatus) and (DueDate IS NULL or DueDate > GETDATE()))

            ",
                new SqlParameter("@calibrationOverdueToolStatus", Convert.ToInt32(calToolStatus)),
                new SqlParameter("@calibrationMaintenanceType", Convert.ToInt32(0)),
                new SqlParameter("@inspectionOverdueToolStatus", Convert.ToInt32(inspToolStatus)),
                new SqlParameter("@inspectionMaintenanceType", Convert.ToInt32(1)));

            return personalizedTools;
        }

        /// <returns>null if we needed no response to the device</returns>
        public WcfToolStatusChange InventoryStatusUpdateFromDevice(AtcDataContracts.WcfToolStatusChange status)
        {
            // Stays null unless a branch needs to send the service's version of the status back to
            // the device.
            WcfToolStatusChange responseStatus = null;
            try
            {
                if (status.Effect) // I.E., if this is a status being added and not a status being cleared (effect = false means clear the status in this case).
                {
                    // First() throws if the status id or the device serial is unknown. The catch
                    // below logs the exception and rethrows it.
                    StatusType statusType = mAtcAdminContext.StatusTypes.Where(t => t.Id == status.Status.Status).First();
                    int hardwareConfig = mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(status.SerialNumber, StringComparison.OrdinalIgnoreCase)).Select(d => d.HardwareConfig).First();
                    Boolean allowed = true;
                    // The device's hardware config picks which enable flag of the status type
                    // applies. Any config other than the three listed throws, so adds are accepted
                    // only from those devices.
                    switch (hardwareConfig)
                    {
                        case 1:
                            allowed = statusType.ToolboxEnabled;
                            break;
                        case 3:
                            allowed = statusType.RfidToolboxEnabled;
                            break;
                        case 2:
                            allowed = statusType.LockerEnabled;
                            break;
                        default:
                            Log.Write(Log.Type.Error, "Unsupported device hardware type detected: {0}:{1}", hardwareConfig, status.LogInfo());
                            throw new Exception("Unsupported device hardware type detected");
                    }

                    if (!allowed)
                    {
                        Log.Write(Log.Type.Warning, "Device is asking to add a status prohibited to its device type. We will clear the status: {0}", status.LogInfo());
                        // A prohibited add returns at once with a clearing change for the device,
                        // so no row is created and nothing is saved.
                        return new WcfToolStatusChange(status.Status, status.ToolId, status.SerialNumber, false, false);
                    }
                }

                // The row is identified by tool id, status id and device serial, with the serial
                // compared case-insensitively.
                ToolStatus existing =
                        mAtcAdminContext.ToolStatuses.Where(
                            s =>
                            s.ToolId == status.ToolId && s.StatusId == status.Status.Status &&
                            s.SerialNumber.Equals(status.SerialNumber, StringComparison.OrdinalIgnoreCase))
                            .FirstOrDefault();
                // Truncates DateEffective to whole seconds in place on the caller's object, before
                // any comparison with DateApplied. Example: 12:00:05.730 becomes 12:00:05.000.
                status.Status.DateEffective = status.Status.DateEffective.AddTicks(-(status.Status.DateEffective.Ticks % TimeSpan.TicksPerSecond));
                // SaveChanges runs only if a branch below changed data, so branches that only
                // reply write nothing.
                bool changesMade = false;

                if (existing == null) // not in the db, need to handle
                {
                    if (status.Effect) // clear and reset status is a no-op if didn't exist already
                    {
                        ToolStatus ts = new ToolStatus();
                        ts.LoadFromWcfToolStatusChange(status);
                        // New rows start in State 0, the same state the acknowledging branches
                        // below set.
                        ts.State = 0;
                        mAtcAdminContext.ToolStatuses.AddObject(ts);
                        changesMade = true;
                    }
                }
                else
                {
                    // State 1 is set by InventoryStatusSyncWithService on rows that were in State
                    // 0. A clear, or an add dated before DateApplied, is answered with the
                    // service's row, and the row returns to State 0. A newer add is accepted.
                    if (existing.State == 1)
                    {
                        if (!status.Effect)
                        {
                            responseStatus = existing.ToWcfToolStatusChange(true, false);
                            existing.State = 0;
                            changesMade = true;
                        }
                        else if (status.Status.DateEffective < existing.DateApplied) // if device is being stale, synchronize with it...
                        {
                            responseStatus = existing.ToWcfToolStatusChange(true, false);
                            existing.State = 0;
                            changesMade = true;
                        }
                        else // otherwise, acknowledge the device's status
                        {
                            existing.State = 0;
                            existing.DateApplied = status.Status.DateEffective;
                            existing.EmployeeId = status.Status.EmployeeId;
                            changesMade = true;
                        }
                    }
                    else if (existing.State == 2)
                    {
                        // State 2 is given by the sync to rows copied from device statuses that
                        // the service lacked. A clear deletes the row. An add revives it to State
                        // 0 with the device's date and employee, without a date check and without
                        // a reply.
                        if (!status.Effect)
                        {
                            mAtcAdminContext.ToolStatuses.DeleteObject(existing);
                            changesMade = true;
                        }
                        else // do a resurrection
                        {
                            existing.State = 0;
                            existing.DateApplied = status.Status.DateEffective;
                            existing.EmployeeId = status.Status.EmployeeId;
                            changesMade = true;
                        }
                    }
                    else
                    {
                        // Any other state, such as 0. A clear dated the same second as DateApplied
                        // keeps the row and echoes it back; one with a different date deletes it.
                        // Example: DateApplied 10:00:00 and a clear at 10:00:00.400, which
                        // truncates to 10:00:00, is echoed.
                        if (!status.Effect)
                        {
                            // check timestamp
                            if (status.Status.DateEffective == existing.DateApplied) // same event, delinquent echo from the device -- no action necessary
                            {
                                responseStatus = existing.ToWcfToolStatusChange(true, false);
                            }
                            else
                            {
                                // Otherwise clear statuses
                                mAtcAdminContext.ToolStatuses.DeleteObject(existing);
                                changesMade = true;
                            }
                        }
                        else
                        {
                            // An add dated before DateApplied gets the stored row as the reply. An
                            // equal or later date overwrites the date and employee, and State is
                            // left unchanged.
                            if (status.Status.DateEffective < existing.DateApplied)
                            {
                                // Stale edit. Send latest status back to device.
                                responseStatus = existing.ToWcfToolStatusChange(true, false);
                            }
                            else
                            {
                                // apply edit
                                existing.DateApplied = status.Status.DateEffective;
                                existing.EmployeeId = status.Status.EmployeeId;
                                changesMade = true;
                            }
                        }
                    }
                }

                // save back in case there were changes
                if (changesMade)
                {
                    // One save covers whichever branch changed data.
                    mAtcAdminContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed {0}:{1}", status.LogInfo(), ex);
                // Unlike the sync method, this method rethrows, so the caller sees the exception.
                throw;
            }

            return responseStatus;
        }

        /// <summary>
        /// Reconciles one device's statuses for the given tools and saves them in one SaveChanges
        /// call. Service rows for those tools are deleted if they are wrong-tool or in State 2, and
        /// moved from State 0 to 1 otherwise. Device statuses the service lacks are added in State
        /// 2. Any exception, including the ArgumentException below, is logged and returned as
        /// false.
        /// </summary>
        public bool InventoryStatusSyncWithService(string serialNumber, List<WcfTool> toolsToSynchronize)
        {
            // We're going to make the device statuses win in regards to the "wrong tool" status.
            // Just makes sense that way.
            try
            {
                // The whole batch is rejected if any tool has another serial. A tool with a null
                // serial throws here and ends as false. An empty list passes and saves nothing
                // new.
                if (toolsToSynchronize.Any(t => !t.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)))
                {
                    Log.Write(Log.Type.Error, "All tools must be from the same device");
                    throw new ArgumentException("All tools must be from the same device");
                }

                // Both overdue default statuses are excluded, so the sync never deletes, re-states
                // or adds them.
                List<ToolStatus> statusesOnService = mAtcAdminContext.ToolStatuses.Where(s =>
                            s.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)
                            && s.StatusId != StatusTypeConsts.CalibrationOverdueDefault.Id
                            && s.StatusId != StatusTypeConsts.InspectionOverdueDefault.Id
                            ).ToList();

                List<int> toolIdsToSync = toolsToSynchronize.Select(t => t.ToolId).ToList();

                // Narrowed in memory to the tools in this batch, so the device's other tools' rows
                // are untouched.
                List<ToolStatus> statusesForToolsThatAreSyncing = statusesOnService.Where(s => toolIdsToSync.Contains(s.ToolId)).ToList();

                // All tools' StatusUpdates are flattened into one list, with the same overdue
                // exclusion applied.
                List<WcfToolStatusChange> statusesOnDevice = toolsToSynchronize.SelectMany(t => t.StatusUpdates).ToList().Where(
                    s => s.Status.Status != StatusTypeConsts.CalibrationOverdueDefault.Id
                    && s.Status.Status != StatusTypeConsts.InspectionOverdueDefault.Id).ToList();

                Log.Write("Preparing tool statuses for synchronization: Serial# = {0}, # tools = {1}, # Service Statuses = {2}, # Device Statuses = {3}",
                    serialNumber, toolsToSynchronize.Count(), statusesForToolsThatAreSyncing.Count(), statusesOnDevice.Count());

                // Update the ToolStatuses table for the service to make it synchronized.
                foreach (ToolStatus s in statusesForToolsThatAreSyncing)
                {
                    // Device wrong-tool statuses are also skipped below, so after the sync these
                    // tools keep no wrong-tool row on the service.
                    if (s.StatusId == StatusTypeConsts.WrongToolDefault.Id)
                    {
                        mAtcAdminContext.ToolStatuses.DeleteObject(s);
                    }
                    else if (s.State == 0)
                    {
                        // Rows already in State 1 are left as they are.
                        s.State = 1;  
                    }
                    else if (s.State == 2)
                    {
                        // Update table to remove deleted statuses...
                        mAtcAdminContext.ToolStatuses.DeleteObject(s);
                    }
                }

                // Built after the loop above, so rows just deleted for being in State 2 are left
                // out. A device status matching one of them is added back as a new State 2 row.
                List<ToolStatus> statusesNotToBeDeleted = statusesForToolsThatAreSyncing.Where(s => s.State != 2).ToList();

                // Make sure that all the statuses on the device are loaded into the Statuses on the Service table.
                foreach (WcfToolStatusChange s in statusesOnDevice)
                {
                    // Clears from the device (Effect false) and wrong-tool statuses are not
                    // stored.
                    if (s.Effect && s.Status.Status != StatusTypeConsts.WrongToolDefault.Id)
                    {
                        // Matched by tool id and status id only, since the serial check above
                        // makes the device the same. The list is not updated inside this loop, so
                        // a status repeated on the device is added once per copy.
                        if (!statusesNotToBeDeleted.Any(r => r.ToolId == s.ToolId && r.StatusId == s.Status.Status))
                        {
                            ToolStatus ts = new ToolStatus();
                            ts.LoadFromWcfToolStatusChange(s);
                            // InventoryStatusUpdateFromDevice later deletes a State 2 row on a
                            // clear, or revives it to State 0 on an add.
                            ts.State = 2;
                            mAtcAdminContext.ToolStatuses.AddObject(ts);
                        }

                    }
                }

                // Save all the changes to the database.
                mAtcAdminContext.SaveChanges();

                return true;
            }
            catch (Exception ex)
            {
                // Logged and returned as false, so failures never reach the caller as exceptions.
                Log.Write(ex);
                return false;
            }
        }
        
        /// <summary>
        /// Gets the serial numbers of the active devices the employee can access.
        /// </summary>
        public List<string> GetSerialNumbersForAccessibleDevices(int employeeId)
        {
            // Boxes are assigned to the employee directly or through a group, only via profiles
            // with GenerateValidScan = 1, and only boxes not deactivated are kept. UNION plus
            // DISTINCT returns each serial once; no reachable box gives an empty list.
            return mAtcAdminContext.ExecuteStoreQuery<string>(@"
            SELECT DISTINCT Boxes.SerialNumber FROM (
                SELECT eb.SerialNumber FROM
                Employees_Boxes AS eb
                INNER JOIN BoxProfiles bp ON eb.ProfileId = bp.ProfileId
                WHERE eb.EmployeeId = @employeeId AND bp.GenerateValidScan = 1

                UNION

                SELECT bg.SerialNumber FROM
                Employees_Groups AS eg
                INNER JOIN BoxProfiles bp ON eg.ProfileId = bp.ProfileId
                INNER JOIN Boxes_Groups bg ON bg.GroupId = eg.GroupId
                WHERE eg.EmployeeId = @employeeId AND bp.GenerateValidScan = 1
                ) AS u 
                INNER JOIN BOXES ON BOXES.SerialNumber = u.SerialNumber
                WHERE Boxes.Deactivated = 0
            ", new SqlParameter("@employeeId", employeeId)).ToList<string>();
        }

        /// <summary>
        /// Gets all serial numbers having the default part number
        /// </summary>
        public List<string> GetSerialNumbersForDefaultPartNumber(string defaultPartNumber)
        {
            // Deactivated tools are left out, and DISTINCT turns several matching tools with the
            // same serial into one entry.
            return mAtcAdminContext.ExecuteStoreQuery<string>(@"
                SELECT DISTINCT SerialNumber
                FROM Tools
                WHERE DefaultPartNumber = @defaultPartNumber
                    AND Deactivated = 'false'
              ", new SqlParameter("@defaultPartNumber", defaultPartNumber)).ToList<string>();
        }

        /// <summary>
        /// Gets the serial numbers of all active devices
        /// </summary>
        public List<string> GetSerialNumbersForActiveDevices()
        {
            // Filtered in the database with no employee or profile condition.
            return (from dev in mAtcAdminContext.Boxes where dev.Deactivated == false select dev.SerialNumber).ToList();
        }
    }
}
