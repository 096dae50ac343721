/*
 * Keeps tool overdue-maintenance statuses in step with due dates, and manages employee records and
 * their reach to boxes, as part of the Mediator partial class. RefreshMaintenanceAlerts reads
 * overdue maintenance records, pushes tools changed by orphan cleanup to admin connections, and
 * sends each new overdue status through InventoryUpdate. OverdueDateCheck edits a tool's status
 * lists in place for one overdue kind. EmployeeUpdate validates and saves an employee inside a
 * TransactionScope and calls EmployeeUpdateOnDevices, which queues pending updates and processes
 * them per serial number under the mDeviceConnections lock. After the scope closes, admins are
 * notified. The two access checks decide whether an employee reaches a box through full access, a
 * direct box assignment or group membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;
using System.Transactions;

namespace AtcSystemService
{
    /// <summary>
    /// This class's main function is to notify the appropriate devices of events that occur.
    /// </summary>
    public partial class Mediator
    {

        #region Maintenance

        #region Overdue maintenance check

        /// <summary>
        /// Works as a full sweep: each overdue record is compared against the stored statuses, and
        /// a status is added only when the tool lacks one of the matching kind, so repeated calls
        /// do not stack duplicates. A failure on one admin connection is only logged; any other
        /// exception is logged and rethrown.
        /// </summary>
        public void RefreshMaintenanceAlerts()
        {
            Log.Write(Log.Type.Debug, "Refreshing maintenance overdue alerts.");

            // Taken once before the loop, so every status added in this pass carries the same
            // time.
            DateTime now = DateTime.UtcNow;

            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    List<CombinedMaintenance> overdueTools = dal.GetAllOverdueMaintenanceDates();
                    // Read once up front; the loop checks each overdue record against this list
                    // instead of querying per tool.
                    List<ToolStatus> toolStatuses = dal.GetToolStatuses();

                    // Yields the tools whose statuses changed when orphaned overdue statuses were
                    // removed; only these go to admins, and an empty list skips that step.
                    List<WcfTool> updateTools = dal.RemoveOrphanedOverdueToolStatuses();

                    if (updateTools.Count > 0)
                    {
                        AtcSystemService[] admins = GetAdminConnections();
                        Log.Write(Log.Type.Inform, "Notifying {0} admins of the {1} tool updates because of orphaned overdue statuses", admins.Length, updateTools.Count);

                        foreach (AtcSystemService a in admins)
                        {
                            try
                            {
                                // Each admin is tried separately, so one broken connection does
                                // not stop the rest from being told.
                                a.ToolsUpdated(updateTools);
                            }
                            catch (Exception ex)
                            {
                                Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", ex);
                            }
                        }
                    }

                    foreach (CombinedMaintenance cm in overdueTools)
                    {
                        Tool overdueTool = cm.Tool;

                        // A status belongs to the tool only when both serial number and tool id
                        // match; the query is deferred and is evaluated by the Any below.
                        var prevStatus = toolStatuses.Where(ts => ts.SerialNumber == overdueTool.SerialNumber &&
                                                                 ts.ToolId == overdueTool.ToolId);

                        // Every maintenance type other than Calibration maps to inspection: a
                        // Calibration record gives CALIBRATION_OVERDUE, any other type gives
                        // INSPECTION_OVERDUE.
                        ToolState toolStatusType = cm.Type == (int)DranoRio.MaintenanceTypes.Calibration ? ToolState.CALIBRATION_OVERDUE : ToolState.INSPECTION_OVERDUE;

                        // Only the status id is compared, not the status state, so any stored
                        // status of this kind counts as already present.
                        if (!prevStatus.Any(ts => ts.StatusId == (int)toolStatusType))
                        {
                            Log.Write(Log.Type.Debug, "Adding maintenance overdue status for {0}/{1}", overdueTool.SerialNumber, overdueTool.ToolId);

                            WcfToolStatusChange wcfToolStatusChange = new WcfToolStatusChange(new WcfToolStatus((int)toolStatusType, null, now), overdueTool.ToolId,
                                                                                                    overdueTool.SerialNumber, true, false);
                            Log.Write(Log.Type.Debug, "Storing maintenance overdue status for {0}/{1}", overdueTool.SerialNumber, overdueTool.ToolId);

                            var wcfOverdueTool = overdueTool.CopyToWcfTool();
                            // The copy carries exactly one status change, the new overdue one, so
                            // only that change is applied.
                            wcfOverdueTool.StatusUpdates = new WcfToolStatusChange[] { wcfToolStatusChange };


                            // The change goes through the normal inventory update path with
                            // employee id -1 rather than being written to the database here.
                            InventoryUpdate(new ToolUpdateData() { Tool = wcfOverdueTool, CurrentEmployeeId = -1 }, false, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.Error, "Failed: {0}", ex);
                    // Rethrowing keeps the original stack trace for the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// Edits newTool in place for one overdue kind: when the due date is missing or not yet
        /// past, existing overdue statuses of that kind are cleared; when it is past and none
        /// exists, one is added. Kinds other than calibration and inspection return with no change,
        /// and a null oldTool is treated as having no previous statuses.
        /// </summary>
        private void OverdueDateCheck(Tool oldTool, WcfTool newTool, ToolState overdueType)
        {
            DateTime? dueDate;
            switch (overdueType)
            {
                case ToolState.CALIBRATION_OVERDUE:
                    dueDate = newTool.CalibrationDate;
                    break;
                case ToolState.INSPECTION_OVERDUE:
                    dueDate = newTool.InspectionDate;
                    break;
                default:
                    return;
            }

            IEnumerable<ToolStatus> prevStatus;
            if (oldTool == null) prevStatus = new List<ToolStatus>();
            else prevStatus = oldTool.ToolStatuses.Where(ts => ts.StatusId == (int)overdueType && ts.State != (int)ToolStatusState.Deleted);

            // Compared by calendar date on the local clock. Due today or later, or no date at all,
            // means not overdue; due yesterday means overdue.
            if (!dueDate.HasValue || dueDate.Value.Date >= DateTime.Now.Date)
            {
                // Clear previous overdue tool statuses
                var toolStatuses = (newTool.StatusUpdates != null) ? newTool.StatusUpdates.ToList() : new List<WcfToolStatusChange>();
                // Existing overdue statuses become status changes built with both flags false,
                // unlike the true flag used when one is added below; Union also drops entries
                // equal under the type's equality.
                toolStatuses = toolStatuses.Union(prevStatus.Select(s => s.ToWcfToolStatusChange(false, false))).ToList();
                newTool.StatusUpdates = toolStatuses.ToArray();

                // Remove any seen overdue statuses that we want to remove
                if (newTool.Statuses != null)
                {
                    // Removes this overdue kind from the visible status list so the tool stops
                    // showing it.
                    newTool.Statuses = newTool.Statuses.Where(s => s.Status != (int)overdueType).ToArray();
                }
            }
            else if (dueDate.Value.Date <= DateTime.Now.Date && prevStatus.Count() == 0)
            {
                // A change to 'Overdue' this status was sent from the service, and should not be sent to the admin
                WcfToolStatus newStatus = new WcfToolStatus((int)overdueType, null, DateTime.UtcNow);
                // The same status object goes into both the change list and the visible status
                // list, keeping the two consistent.
                var toolStatuses = (newTool.StatusUpdates != null) ? newTool.StatusUpdates.ToList() : new List<WcfToolStatusChange>();
                toolStatuses.Add(new WcfToolStatusChange(newStatus, newTool.ToolId, newTool.SerialNumber, true, false));
                newTool.StatusUpdates = toolStatuses.ToArray();

                var updatedStatuses = (newTool.Statuses != null) ? newTool.Statuses.ToList() : new List<WcfToolStatus>();
                updatedStatuses.Add(newStatus);
                newTool.Statuses = updatedStatuses.ToArray();
            }

        }

        #endregion Overdue maintenance check

        #endregion Maintenance

        #region Employees

        /// <summary>
        /// Checks run in order: a null, deactivated or badge-less employee is refused, full box
        /// access is granted, then access is granted through a direct box assignment or a group
        /// assignment whose profile allows Open. A whitespace-only badge counts as no badge.
        /// </summary>
        private bool EmployeeDeviceAccessCheck(Employee emp, string serialNumber, IReadWriteDal dal)
        {
            if (emp == null)
            {
                Log.Write(Log.Type.Inform, "Employee doesn't exist");
                return false;
            }

            if (emp.Deactivated || string.IsNullOrWhiteSpace(emp.BadgeNumber))
            {
                return false;
            }

            if (emp.AdminProfile.FullBoxAccess)
                return true;

            var adminProfiles = dal.GetDeviceProfiles();
            // Profile ids with at least one Open permission; both checks below require the
            // assignment's profile to be in this list, so an assignment under a profile without
            // Open grants nothing.
            var profileIds = (from p in adminProfiles
                where (from perm in p.Permissions
                       where perm.Task == (int)BoxProfileTasks.Open
                       select perm).Any()
                select p.Id).ToList();

            var box = dal.GetBoxBySerialNumber(serialNumber);
            if ((from e in box.Employees_Boxes
                where e.EmployeeId == emp.EmployeeId
                      && profileIds.Contains(e.ProfileId)
                select e).Any())
            {
                return true;
            }

            // Group route: the employee must belong to one of the box's groups, and the profile on
            // that group membership must allow Open.
            var groupIds = (from g in box.Groups
                             select g.GroupId).ToList();
                            
            // All employee-group rows are loaded and then filtered in memory.
            var groupEmployees = dal.GetEmployeesGroupsInSystem();

            if ((from ge in groupEmployees
                 where ge.EmployeeId == emp.EmployeeId
                 && groupIds.Contains(ge.GroupId)
                 && profileIds.Contains(ge.ProfileId)
                 select ge).Any())
            {
                return true;
            }

            return false;
        }

        #region Admin Functions

        /// <summary>
        /// Saves a new or existing employee and returns its stored id. Timestamps are trimmed
        /// first, then the input is validated and compared with the stored record, then written
        /// inside a transaction. Photo cleanup and admin notification follow. Validation failures
        /// throw ArgumentException; every exception is logged and rethrown.
        /// </summary>
        public int EmployeeUpdate(WcfEmployee employee, int responsibleEmployeeId, bool photoChanged)
        {
            if (employee.ImageUpdated != null)
            {
                var updated = employee.ImageUpdated.Value;
                // Drops the sub-second part: a time of 12:00:05.7 loses 7,000,000 ticks and
                // becomes 12:00:05.0.
                employee.ImageUpdated = updated.AddTicks(-(updated.Ticks % TimeSpan.TicksPerSecond));
            }
            if (employee.BiometricsUpdated != null)
            {
                var updated = employee.BiometricsUpdated.Value;
                employee.BiometricsUpdated = updated.AddTicks(-(updated.Ticks % TimeSpan.TicksPerSecond));
            }
            if (employee.BiometricsFaceUpdated != null)
            {
                var updated = employee.BiometricsFaceUpdated.Value;
                employee.BiometricsFaceUpdated = updated.AddTicks(-(updated.Ticks % TimeSpan.TicksPerSecond));
            }


            Log.Write("Got a request by employeeId {0} to update employee: {1}", responsibleEmployeeId, employee.LogInfo());
            int newEmployeeId = -1;

            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
            List<WcfNotification> notificationChanges = new List<WcfNotification>();
            string oldBadgeNumber = null;

            try
            {
                // An employee number is required, while for the name only one of last name, first
                // name, middle initial or title needs to be non-blank.
                if (string.IsNullOrWhiteSpace(employee.EmployeeNumber))
                {
                    Log.Write("Employee must have a number");
                    throw new ArgumentException("Employee must have a number");
                }

                if (string.IsNullOrWhiteSpace(employee.LastName) && string.IsNullOrWhiteSpace(employee.FirstName)
                    && string.IsNullOrWhiteSpace(employee.MiddleInitial) && string.IsNullOrWhiteSpace(employee.Title))
                {
                    Log.Write("Employee must have a name");
                    throw new ArgumentException("Employee must have a name");
                }

                using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
                {
                    if (dal.IsEmployeeInfoNotUnique(employee))
                    {
                        Log.Write("Employee was not unique.");
                        throw new ArgumentException("Non-unique employee");
                    }

                    // Reset here so the password rules below decide the flag afresh.
                    employee.ForcePasswordChange = false;
                    
                    var empInfo = dal.GetEmployeeByEmployeeId(employee.EmployeeId);
                    if (empInfo != null)
                    {
                        // Kept so that devices are still updated below when the badge is being
                        // cleared.
                        oldBadgeNumber = empInfo.BadgeNumber;

                        int superProfileId = dal.GetAdminProfileByName(ProfileConsts.SuperUser).ProfileId;

                        // Refuses to move a superuser off the superuser profile when the superuser
                        // count is one or less.
                        if (empInfo.AdminProfile != null
                            && empInfo.AdminProfile.Name == ProfileConsts.SuperUser
                            && employee.AdminProfileId != superProfileId
                            && dal.GetCountOfSuperusers() <= 1)
                        {
                            Log.Write(Log.Type.Error, "UpdateEmployee failed to save the changes.  At least one active superuser must remain in the system.");
                            throw new ArgumentException("Cannot remove last superuser");
                        }

                        // Previous Password had to be set first! Users shouldn't be updating 
                        // other people's passwords.  Just their own (Or if they are an administrator they can clear and force a change)
                        if (employee.Password == null)
                        {
                            employee.Password = empInfo.Password;
                            employee.ForcePasswordChange = empInfo.ForcePasswordChange;                            
                        }
                        else if (employee.EmployeeId != responsibleEmployeeId)
                        {
                            employee.ForcePasswordChange = true;                            
                        }
                    }

                    int toolBoxOnlyProfileId = dal.GetAdminProfileByName(ProfileConsts.ToolBoxOnlyAccess).ProfileId;
                    if (employee.AdminProfileId == toolBoxOnlyProfileId)
                    {
                        // The toolbox-only profile never keeps a password, overriding whatever the
                        // previous step chose.
                        employee.Password = null;                        
                    }

                    // The notification changes, the insert or update, and the device updates share
                    // this scope; if an exception leaves before Complete, the scope is disposed
                    // uncompleted and enlisted work is rolled back.
                    using (TransactionScope ts = new TransactionScope())
                    {
                        List<string> serialNumbersWsRemoved = null;
                        if (!dal.GetAdminProfileByProfileId(employee.AdminProfileId).FullBoxAccess)
                        {
                            // Computed before the database update below and passed on to the
                            // device step; it stays null for profiles with full box access.
                            serialNumbersWsRemoved = CreateListOfRemovedBoxes(employee);
                        }
                        if (employee.Deactivated)
                        {
                            // Deactivation empties the email and text events of every notification
                            // tied to this employee and saves them; the same list is sent to
                            // admins later.
                            notificationChanges = dal.GetNotifications().Where(n => n.AssociatedEmployeeId == employee.EmployeeId).ToList();
                            foreach (var notificationChange in notificationChanges)
                            {
                                notificationChange.EmailEvents = new NotificationEvents[] { };
                                notificationChange.TextEvents = new NotificationEvents[] { };
                            }
                            eventLogs = eventLogs.Union(NotificationsUpdate(notificationChanges.ToArray(), responsibleEmployeeId)).ToList();
                        }

                        // Add the employee to the database if we don't know about it
                        if (!dal.IsEmployeeInSystem(employee.EmployeeId))
                        {
                            // Inserted with only a few fields; the full record is written by
                            // UpdateEmployee below once the new id is set.
                            int newId = dal.AddEmployee(new Employee()
                            {
                                EmployeeNumber = employee.EmployeeNumber,
                                LastName = employee.LastName,
                                ProfileId = employee.AdminProfileId,
                                ZoneId = employee.ZoneId
                            });

                            // AddEmployee signals failure with -1, which aborts the transaction
                            // through the exception.
                            if (newId == -1)
                                throw new Exception("Failed to add employee to database");
                            
                            employee.EmployeeId = newId; // This is so the update will go through and set the rest of the values
                            
                            Log.Write("Added new employee {0} to the database.", newId);
                            // A new employee given a password must change it at first use.
                            if( employee.Password != null )
                                employee.ForcePasswordChange = true;

                            var wcfEventLog = new WcfEventLog()
                            {
                                ActionId = 10240,
                                EventTime = System.DateTime.UtcNow,
                                AffectedEmployeeId = employee.EmployeeId,
                                EmployeeId = responsibleEmployeeId
                            };

                            eventLogs.Add(HandleEventLogEvent(wcfEventLog));
                        } else
                        {
                            // Called before UpdateEmployee, so it sees the stored record as it
                            // stood before this change.
                            eventLogs = eventLogs.Union(ReportEmployeeChanges(dal, employee, responsibleEmployeeId)).ToList();
                        }
                        
                        dal.UpdateEmployee(employee);
                        Log.Write("Updated the employee in the database.");
                        newEmployeeId = employee.EmployeeId;

                        
                        
                        // Devices are touched when the employee has a badge now, had one before,
                        // or is deactivated; an active employee who never had a badge skips device
                        // work.
                        if (!string.IsNullOrEmpty(employee.BadgeNumber) || !string.IsNullOrEmpty(oldBadgeNumber) || employee.Deactivated)
                        {
                            EmployeeUpdateOnDevices(employee, dal, serialNumbersWsRemoved);
                        }

                        ts.Complete();
                    }
                }

                // The photo file is deleted only when the photo changed and no image timestamp
                // remains; a failed delete is logged and does not fail the update.
                if (photoChanged)
                {
                    if (!employee.ImageUpdated.HasValue)
                    {
                        // Remove the photo file if no image
                        try
                        {
                            string imagePath = GetEmployeeImageFilePath(employee.EmployeeId);
                            if( File.Exists(imagePath) )
                            {
                                Log.Write("Deleting Employee Image {0}", imagePath);
                                File.Delete(imagePath);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.Error, "Failed to delete unused employee image {0}: {1}", employee.EmployeeId, ex);
                        }
                    }
                }

                // Runs after the transaction has completed; every admin receives the notification
                // changes, which are empty unless the employee was deactivated, and the saved
                // employee.
                EventLogAdminsUpdate(eventLogs);
                foreach (AtcSystemService admin in GetAdminConnections())
                {
                    try
                    {
                        admin.NotificationUpdated(notificationChanges.ToArray());
                        admin.EmployeeUpdated(employee);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", ex);
                    }
                }

                Log.Write("Update employee {0} on boxes completed successfully!", employee.EmployeeId);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.Error, "Failed: {0}", ex);
                throw;
            }

            // Holds the saved employee's id here, since each failure path before this point
            // rethrows.
            return newEmployeeId;
        }

        /// <summary>
        /// Queues a pending update for every device the employee should now reach, plus the devices
        /// access was removed from, then processes pending updates for each of those serial
        /// numbers. The device connections stay locked throughout.
        /// </summary>
        public void EmployeeUpdateOnDevices(WcfEmployee employee, IReadWriteDal dal, List<string> serialNumbersAccessRemoved)
        {
            AdminProfile adminProfile = dal.GetAdminProfileByProfileId(employee.AdminProfileId);
            Log.Write("Notifying the boxes for employee {0}", employee.EmployeeId);
            lock (mDeviceConnections)
            {
                List<string> serialNumbers;
                if (adminProfile.FullBoxAccess)
                {
                    // Full box access means every active device gets the pending update.
                    dal.AddPendingEmployeeUpdateToAllActiveDevices(employee.EmployeeId);                    
                    serialNumbers = dal.GetSerialNumbersForActiveDevices();
                } else
                {
                    dal.AddPendingEmployeeUpdateToAccessibleDevices(employee.EmployeeId);
                    //need all device serial numbers that now have access (open iteminfo via envelope device) due to employee's new access to verify no pending updates
                        serialNumbers = dal.GetSerialNumbersForAccessibleDevices(employee.EmployeeId);
                        if (serialNumbersAccessRemoved != null)
                        {
                            //need the no longer assigned serial numbers for the update and show up in the pending queue 
                            DateTime dateUpdated = DateTime.UtcNow;
                            // One pending update per removed device, all stamped with the same
                            // time.
                            var pendingUpdates = serialNumbersAccessRemoved.Select(s => new PendingUpdate()
                                                                                               {
                                                                                                   BoxSerialNumber = s,
                                                                                                   EmployeeId = employee.EmployeeId,
                                                                                                   DateUpdated = dateUpdated
                                                                                               }).ToList();
                            dal.AddPendingUpdates(pendingUpdates);
                            // Union merges the two lists and drops repeats, so a device found in
                            // both is processed once.
                            serialNumbers = serialNumbers.Union(serialNumbersAccessRemoved).ToList();
                        }
                    
                }


                foreach (string sn in serialNumbers)
                {
                    ProcessPendingUpdates(sn);
                }
            }
        }                
        #endregion Admin Functions
        #region Admin and Device Functions
        /// <summary>
        /// Looser than EmployeeDeviceAccessCheck: it checks neither deactivation nor Open
        /// permission, only a badge plus full access, a direct box assignment or membership in one
        /// of the box's groups. It reads the employee's loaded profile, box and group collections.
        /// </summary>
        public bool EmployeeHasBoxPresence(Employee employee, string serialNumber, IReadOnlyDal dal)
        {
            if (String.IsNullOrEmpty(employee.BadgeNumber))
                return false;

            if (employee.AdminProfile.FullBoxAccess)
                return true;

            if (employee.Employees_Boxes.Any(eb => eb.SerialNumber == serialNumber))
                return true;

            var deviceGroups = dal.GetBoxBySerialNumber(serialNumber).Groups.Select(g => g.GroupId);

            if (employee.Employees_Groups.Any(eg => deviceGroups.Contains(eg.GroupId)))
                return true;

            return false;
        }

        /// <summary>
        /// Adds a deactivated placeholder employee with the toolbox-only profile and no password,
        /// and returns whatever id AddEmployee gives back.
        /// </summary>
        public int CheckOutEmployeeId()
        {
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                AdminProfile profile = dal.GetAdminProfileByName(ProfileConsts.ToolBoxOnlyAccess);

                Employee cardUserEmployee = new Employee()
                {
                    AdminProfile = profile,
                    EmployeeNumber = "blank",
                    UserName = "blank",
                    ForcePasswordChange = true,
                    LastName = "TempUser",
                    Deactivated = true,
                    Password = null,                    
                    ZoneId = null
                };
                return dal.AddEmployee(cardUserEmployee);
            }
        }

        #endregion  Admin and Device Functions
        #endregion Employees
    }
}
