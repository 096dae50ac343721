/*
 * Reads and maintains device ("box") records, the employee-to-box profile links and employee
 * lists, mostly through the shared entity context mAtcAdminContext. Box lookups find rows by
 * serial number or BoxId with an ignore-case comparison. AddBox and ActivateBox register a box and
 * later switch it on. UpdateBox copies incoming device data onto the tracked entity and rebuilds
 * its group and location links, then calls UpdateBoxEmployeeProfiles. That method writes straight
 * to the database through raw SQL on its own SqlConnection, so its changes do not wait for the
 * context's SaveChanges. The employee read methods run their query with ToList and only then map
 * each entity to its WCF contract, so the mapping happens in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Data.Objects;
using AlriTra.Common;
using AtcDataContracts;
using DranoRio;

namespace AtcAdminDatabase
{
    public partial class AdminSqlDal : IReadWriteDal
    {
        /// <summary>
        /// Returns the port of the first box whose serial number matches, or 0 when no box matches,
        /// because FirstOrDefault on an int gives its default.
        /// </summary>
        public int GetBoxPortFromSerialNumber(string serialNumber)
        {
            return mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).Select(d => d.Port).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when no box has this serial number.
        /// </summary>
        public string GetBoxNameFromSerialNumber(string serialNumber)
        {
            return mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).Select(d => d.BoxName).FirstOrDefault();
        }

        /// <summary>
        /// A missing box and a deactivated box both give false, because FirstOrDefault on a bool
        /// yields false when nothing matches. This check uses a culture-aware ignore-case
        /// comparison, whereas the serial lookups above use an ordinal one.
        /// </summary>
        public bool IsSerialNumberActiveDevice(string serialNumber)
        {
            return mAtcAdminContext.Boxes.Where(b => b.SerialNumber.Equals(serialNumber, StringComparison.CurrentCultureIgnoreCase)).Select(b => !b.Deactivated).FirstOrDefault();
        }

        /// <summary>
        /// Same rule as the serial-number check, keyed by BoxId: unknown ids read as inactive.
        /// </summary>
        public bool IsBoxIdActiveDevice(string boxId)
        {
            return mAtcAdminContext.Boxes.Where(b => b.BoxId.Equals(boxId, StringComparison.CurrentCultureIgnoreCase)).Select(b => !b.Deactivated).FirstOrDefault();
        }

        /// <summary>
        /// True for any box with this serial number, whether or not it is deactivated.
        /// </summary>
        public bool IsBoxInSystem(string serialNumber)
        {
            return mAtcAdminContext.Boxes.Any(u => u.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsBoxIdInSystem(string boxId)
        {
            return mAtcAdminContext.Boxes.Any(u => u.BoxId.Equals(boxId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Creates a box, or resets an existing one with the same serial number. Either way the box
        /// is left deactivated. Returns false, after logging, if any step throws, including
        /// SaveChanges.
        /// </summary>
        public bool AddBox(string serialNumber, string softwareVersion, int? zoneId)
        {
            try
            {
                var box = mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                // No row yet, so a new entity is built and added to the context.
                if (box == null)
                {
                    box = new Box
                    {
                        SerialNumber = serialNumber,
                        SoftwareVersion = softwareVersion
                    };
                    // Starts the new box from the default configuration before the remaining
                    // fields are set.
                    box.LoadBoxConfiguration(AdminConsts.DefaultBoxConfigurationData);
                    // Toolbox is the fallback if the serial number cannot be parsed into a
                    // hardware type.
                    var hardwareType = DeviceHardwareTypes.Toolbox;
                    try
                    {
                        hardwareType = new SerialNumberValidator().SerialNumberToHardwareConfig(serialNumber).HardwareType;
                    }
                    catch (Exception e)
                    {
                        Log.Write(Log.Type.ERROR, "Could not parse hardware type from serial number, assuming toolbox: {0}", e);
                    }
                    box.HardwareConfig = (int)hardwareType;
                    // A new box's id, name and computer name all start as the serial number until
                    // an update renames them.
                    box.BoxId = serialNumber;
                    box.BoxName = serialNumber;
                    box.ComputerName = serialNumber;
                    // New boxes stay inactive until ActivateBox is called.
                    box.Deactivated = true;
                    box.ZoneId = zoneId;
                    mAtcAdminContext.Boxes.AddObject(box);
                }
                else
                {
                    // Re-adding a known box restores the default configuration and drops its
                    // assigned employee, inspection date, notes, employee permissions and group
                    // links. BoxName, ComputerName and HardwareConfig keep their current values.
                    box.LoadBoxConfiguration(AdminConsts.DefaultBoxConfigurationData);
                    box.BoxId = serialNumber;
                    box.SoftwareVersion = softwareVersion;
                    box.EmployeeId = null;
                    box.InspectionDate = null;
                    box.Notes = null;
                    box.Deactivated = true;
                    box.Employees_Boxes.Clear();
                    box.Groups.Clear();
                    box.ZoneId = zoneId;
                }
                // A single SaveChanges persists either the insert or the reset.
                mAtcAdminContext.SaveChanges();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "AtcAdminDatabase: Failed to add {0} box to the Boxes table. {1}", serialNumber, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks a known box active and records the hardware type the caller gives, not one parsed
        /// from the serial number. Returns false for an unknown serial or on any exception.
        /// </summary>
        public bool ActivateBox(string serialNumber, DeviceHardwareTypes hardwareType)
        {
            try
            {
                var box = mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (box != null)
                {
                    box.Deactivated = false;
                    box.HardwareConfig = (int)hardwareType;
                    mAtcAdminContext.SaveChanges();
                    return true;
                }
                else
                    Log.Write("SerialNumber {0} was not in system and could not be activated", serialNumber);
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, e);
            }
            return false;
        }

        /// <summary>
        /// Makes the Employees_Boxes rows for one serial number exactly match profiles: pairs are
        /// updated, inserted or deleted as needed, and rows for other serial numbers are left
        /// alone. Temp tables named with # live only for one SQL session, so every command here
        /// must run on this one open connection. Its writes take effect independently of pending
        /// mAtcAdminContext changes.
        /// </summary>
        public List<WcfEventLog> UpdateBoxEmployeeProfiles(string serialNumber, WcfEmployeeProfiles[] profiles, int responsibleEmployeeId, bool suppressLogs)
        {
            try
            {
                List<WcfEventLog> eventLogRecords;

                // SqlBulkCopy without column mappings copies by ordinal, so these columns must
                // keep the same order as #TempEmployeesBoxes.
                var table = new DataTable();
                table.Columns.Add("EmployeeId", typeof(int));
                table.Columns.Add("ProfileId", typeof(int));
                // An empty profiles array gives an empty source table, and the MERGE then deletes
                // every employee link for this serial number.
                for (var i = 0; i < profiles.Length; i++)
                {
                    table.Rows.Add(new object[] { profiles[i].EmployeeId, profiles[i].ProfileId });
                }

                using (var connection = new SqlConnection(sqlConnectionString))
                {
                    connection.Open();

                    // Using a temporary table to store the wcf employee boxes relationship.
                    new SqlCommand(@"
                        CREATE TABLE #TempEmployeesBoxes
                        (
                            EmployeeId      int,
                            ProfileId       int
                        )", connection).ExecuteNonQuery();

                    // Using a temporary table to store the output log entries.
                    new SqlCommand(@"
                        CREATE TABLE #TempLog
                        (
                            Change       nvarchar(10),
                            EmployeeId   int,
                            OldProfileId int NULL,
                            NewProfileId int NULL
                        )
                    ", connection).ExecuteNonQuery();

                    // Write the incoming wcf employee boxes relationship into the temp table.
                    new SqlBulkCopy(connection) { DestinationTableName = "#TempEmployeesBoxes" }.WriteToServer(table);
                    
                    // Merge the wcf employee boxes table into the main employee boxes table. 
                    // Inserts, updates and deletes all occur within the single statement.
                    var rows = new SqlCommand(@"
                        MERGE Employees_Boxes AS eb
                        USING
                        (SELECT EmployeeId, ProfileId FROM #TempEmployeesBoxes) AS Source
                          ON (eb.EmployeeId = Source.EmployeeId AND eb.SerialNumber = @serialNumber)
                          WHEN MATCHED AND eb.ProfileId <> Source.ProfileId THEN
                            UPDATE SET ProfileId = Source.ProfileId
                          WHEN NOT MATCHED BY TARGET THEN
                            INSERT (EmployeeId, SerialNumber, ProfileId)
                            VALUES (Source.EmployeeId, @serialNumber, Source.ProfileId)
                          WHEN NOT MATCHED BY SOURCE AND eb.SerialNumber = @serialNumber THEN DELETE
                          
                          OUTPUT
                            $action Change,
                            COALESCE (INSERTED.EmployeeId, DELETED.EmployeeId) EmployeeId,
                            DELETED.ProfileId OldProfileId,
                            INSERTED.ProfileId NewProfileId
                          INTO #TempLog;
                    ", connection) { Parameters = { new SqlParameter("@serialNumber", serialNumber) } }.ExecuteNonQuery();

                    // Delete the wcf employee boxes table. Not required but cleaning up any excess temporary tables/views is always a good idea. 
                    new SqlCommand("DROP TABLE #TempEmployeesBoxes", connection).ExecuteNonQuery();

                    // MERGE returns the count of inserted, updated and deleted rows, which sets
                    // the list's starting capacity. Example: incoming (5,2),(7,3) against existing
                    // (5,1),(9,1) updates 5, inserts 7 and deletes 9, so rows is 3 and #TempLog
                    // holds three entries. A pair whose profile is unchanged is not matched for
                    // update, so it is neither changed nor logged.
                    if (!suppressLogs)
                    {
                        // This table will have one record for every employee box change.
                        eventLogRecords = new List<WcfEventLog>(rows);
                        // A single timestamp is shared by the database rows and the returned
                        // records so the two agree.
                        var now = DateTime.UtcNow;
                        // Insert rows into the log table and grab the schema going into the log table.
                        var logInsertReader = new SqlCommand(@"
                            INSERT INTO EventLog (EventTime, SerialNumber, EmployeeId, AffectedEmployeeId, ActionId, Data)
                            OUTPUT
                                INSERTED.AffectedEmployeeId AffectedEmployeeId,
                                INSERTED.Data Data
                            SELECT @time, @serialNumber, @employeeId, temp.EmployeeId, @actionId, ISNULL(OldProfile.Name, 'No Access') + @changeSymbol + ISNULL(NewProfile.Name, 'No Access')
                            FROM #TempLog temp
                            LEFT JOIN BoxProfiles OldProfile ON OldProfile.ProfileId = temp.OldProfileId
                            LEFT JOIN BoxProfiles NewProfile ON NewProfile.ProfileId = temp.NewProfileId
                        ", connection);
                        logInsertReader.Parameters.Add(new SqlParameter("@serialNumber", serialNumber));
                        logInsertReader.Parameters.Add(new SqlParameter("@time", now));
                        logInsertReader.Parameters.Add(new SqlParameter("@employeeId", responsibleEmployeeId));
                        logInsertReader.Parameters.Add(new SqlParameter("@actionId", LogActions.EmployeeBoxChange));
                        // Builds the Data text as "old -> new". A missing side reads 'No Access',
                        // so an insert logs "No Access -> Name" and a delete logs "Name -> No
                        // Access".
                        logInsertReader.Parameters.Add(new SqlParameter("@changeSymbol", " -> "));
                        using (var reader = logInsertReader.ExecuteReader())
                        {
                            // Log each inserted record with info required by WcfEventLog
                            while (reader.Read())
                            {
                                // Each record combines what the INSERT's OUTPUT returned with the
                                // values shared by the whole call.
                                eventLogRecords.Add(new WcfEventLog
                                {
                                    ActionId = (int)LogActions.EmployeeBoxChange,
                                    SerialNumber = serialNumber,
                                    EventTime = now,
                                    EmployeeId = responsibleEmployeeId,
                                    AffectedEmployeeId = Convert.ToInt32(reader["AffectedEmployeeId"]),
                                    Data = Convert.IsDBNull(reader["Data"]) ? null : Convert.ToString(reader["Data"])
                                });
                            }
                        }
                    }
                    else
                    {
                        // When logs are suppressed, nothing is written to EventLog and an empty
                        // list is returned. The MERGE has already been applied.
                        eventLogRecords = new List<WcfEventLog>(0);
                    }

                    // Delete log table now that we are done with it.
                    new SqlCommand("DROP TABLE #TempLog", connection).ExecuteNonQuery();

                    // Dropping #TempLog above and closing here end the session that the temp
                    // tables depend on.
                    connection.Close();
                    return eventLogRecords;
                }
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the caller sees the original failure.
                Log.Write(Log.Type.ERROR, "Failed, rolling back transaction: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Copies a device update onto the tracked box, replaces its employee profiles, groups and
        /// locations, and returns the log records from the profile change. A box with the serial
        /// number must already exist, because the lookup result is used without a null check.
        /// </summary>
        public List<WcfEventLog> UpdateBox(WcfDeviceUpdateData data, int responsibleEmployeeId)
        {
            var box = mAtcAdminContext.Boxes.Where(e => e.SerialNumber.Equals(data.Device.SerialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

            //Update box values.
            box.LoadBoxConfiguration(data.Device.BoxConfiguration);

            // If any checked string fails VerifyLength, the call throws ArgumentException before
            // the field assignments below run and before anything is saved.
            if (!VerifyLength(data.Device.BoxId) || !VerifyLength(data.Device.BoxName) || !VerifyLength(data.Device.SoftwareVersion) || !VerifyLength(data.Device.BoxConfiguration.AuditImages.ToString()))
            {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", data.Device.LogInfo());
                throw new ArgumentException("String length violation");
            }

            box.BoxId = data.Device.BoxId;
            box.BoxName = data.Device.BoxName;
            // A null software version keeps the stored one.
            if (data.Device.SoftwareVersion != null)
            {
                box.SoftwareVersion = data.Device.SoftwareVersion;
            }
            box.AuditImages = data.Device.BoxConfiguration.AuditImages.ToString();
            box.EmployeeId = data.Device.EmployeeId;
            box.InspectionDate = data.Device.InspectionDate;
            box.Notes = data.Device.Notes;
            box.InheritedOptions = data.Device.InheritedGroupId;
            box.ZoneId = data.Device.ZoneId;
            box.Deactivated = data.Device.Deactivated;
            List<WcfEventLog> eventLogRecords;

            // Groups and locations are cleared first and then rebuilt only from the ids in data,
            // so any link not listed is dropped.
            try
            {
                //Clear out list of groups to remove any group-box relationships that are not in data.GroupIds.
                box.Groups.Clear();

                // Clear out list of locations to remove any location-box relationships that are not in data.LocationIds.
                box.ParentLocations.Clear();

                // A deactivated box loses every employee profile, with logging suppressed so an
                // empty list comes back. Its groups and locations stay cleared, because the
                // rebuild loops run only in the active branch.
                if (data.Device.Deactivated)
                {
                    // The profile change commits at once on its own connection. The entity changes
                    // are saved only at the SaveChanges below.
                    eventLogRecords = UpdateBoxEmployeeProfiles(data.Device.SerialNumber, new WcfEmployeeProfiles[] {}, responsibleEmployeeId, true);
                    DeactivateToolsForDevice(data.Device.SerialNumber);
                }
                else
                {
                    // Active boxes get exactly the supplied employee profiles, and each change is
                    // logged under responsibleEmployeeId.
                    eventLogRecords = UpdateBoxEmployeeProfiles(data.Device.SerialNumber, data.BoxEmployeeProfiles, responsibleEmployeeId, false);

                    // Update the groups.
                    foreach (var groupId in data.GroupIds)
                    {
                        // Runs one lookup per group id and links whatever FirstOrDefault returns.
                        var boxGroup = mAtcAdminContext.Groups.Where(d => d.GroupId == groupId);
                        box.Groups.Add(boxGroup.FirstOrDefault());
                    }

                    // Update the locations.
                    foreach (var locationId in data.LocationIds)
                    {
                        // Same per-id pattern for locations, matched on ParentId.
                        var boxLocation = mAtcAdminContext.ParentLocations.Where(d => d.ParentId == locationId);
                        box.ParentLocations.Add(boxLocation.FirstOrDefault());
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "DAL: UpdateBox failed to update the employees or groups junction table. {0}", ex);
                throw;
            }

            // Save all the changes we made.
            mAtcAdminContext.SaveChanges();
            // Holds only the profile-change records; group, location and field changes produce no
            // log entries here.
            return eventLogRecords;
        }

        /// <summary>
        /// First throws InvalidOperationException when no box matches the serial number.
        /// </summary>
        public void UpdateBoxVersion(string serialNumber, string version)
        {
            var boxToUpdate = mAtcAdminContext.Boxes.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).First();
            boxToUpdate.SoftwareVersion = version;
            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// Returns a query that has not run yet, with the four relationships eager-loaded. It runs
        /// when the caller enumerates it.
        /// </summary>
        public IQueryable<Employee> GetEmployeesInSystem()
        {
            return mAtcAdminContext.Employees
                .Include("Employees_Boxes")
                .Include("Employees_Groups")
                .Include("Notifications")
                .Include("AdminProfile")
                .Select(d => d);
        }

        /// <summary>
        /// Loads employees with AdminProfile, then maps them to WCF contracts in memory without
        /// relationship data.
        /// </summary>
        public List<WcfEmployee> GetEmployees()
        {
            return mAtcAdminContext.Employees
                .Include("AdminProfile")
                .Select(d => d).ToList()
                .Select(x => x.ToWcfEmployeeNoRelationships()).ToList();
        }

        /// <summary>
        /// An employee qualifies if either Email or CellPhone is non-null; empty strings still
        /// count.
        /// </summary>
        public List<WcfEmployee> EmployeesWithEmailOrTextGet()
        {
            return mAtcAdminContext.Employees
                .Include("AdminProfile")
                .Where(d => d.Email != null || d.CellPhone != null).Select(d => d).ToList()
                .Select(x => x.ToWcfEmployeeNoRelationships()).ToList();
        }

        /// <summary>
        /// Maps each EmployeeId to whatever Employee.ToString returns. The ids are the dictionary
        /// keys, so each one appears once.
        /// </summary>
        public Dictionary<int, string> EmployeeNameDictionaryGet()
        {
            return mAtcAdminContext.Employees
                .Select(d => d).ToList()
                .ToDictionary(e => e.EmployeeId, e => e.ToString());
        }

        public List<WcfEmployee> GetEmployeesNoRelationships()
        {
            return mAtcAdminContext.Employees
                .Select(d => d).ToList()
                .Select(x => x.ToWcfEmployeeNoRelationships()).ToList();
        }

        /// <summary>
        /// Distinct employees who hold at least one issued tool that is not deactivated.
        /// </summary>
        public List<WcfEmployee> GetEmployeesWithIssuedTools()
        {
            return mAtcAdminContext.IssuedTools
                .Include("Employees")
                .Include("Tools")
                .Where(d => !d.Tool.Deactivated)
                .Select(d => d.Employee)
                .Distinct().ToList()
                .Select(x => x.ToWcfEmployeeNoRelationships()).ToList();
        }

        public List<WcfEmployeeBoxes> GetEmployeesBoxesInSystem()
        {
            // Copies every employee-box link, with no filtering.
            return mAtcAdminContext.Employees_Boxes.Select(d => d).ToList().Select(eb => eb.CopyToWcfEmployeeBoxes()).ToList();
        }

        public List<WcfEmployeeBoxes> EmployeesDevicesWithViewingPermissionGet()
        {
            // Only links whose box profile grants ViewInfo.
            return mAtcAdminContext.Employees_Boxes.Where(d => d.BoxProfile.ViewInfo).Select(d => d).ToList().Select(eb => eb.CopyToWcfEmployeeBoxes()).ToList();
        }

        /// <summary>
        /// Returns employee-box pairs that may lead to a notification. These are the direct links
        /// plus extra pairs for zone admins covering the boxes in their zone.
        /// </summary>
        public List<WcfEmployeeBoxes> EmployeesDevicesForNotificationsGet()
        {
            // A notification with neither GroupId nor SerialNumber is not tied to any box, so when
            // one exists the box-side filters below are skipped.
            var anyNoBoxNotifications = mAtcAdminContext.Notifications.Where(n => n.GroupId == null && n.SerialNumber == null).Any();

            // Zone admins must have a zone and either their own notifications or a group that is a
            // notification destination.
            var zoneAdmins = mAtcAdminContext.Employees.Where(e => e.AdminProfile.ZoneAdmin && e.Zone != null && 
                                                                  (e.Notifications.Any() || 
                                                                   e.Employees_Groups.Any(eg => eg.Group.NotificationsDest.Any()))).
                                                        ToList();

            List<Employees_Boxes> directNotifications;
            List<Box> devicesInZoneWithZonal;
            // With an unscoped notification present, every viewable link of a notified employee
            // counts, and every zoned box is a candidate.
            if (anyNoBoxNotifications)
            {
                directNotifications = mAtcAdminContext.Employees_Boxes.Where(d => d.BoxProfile.ViewInfo && (d.Employee.Notifications.Any() || d.Employee.Employees_Groups.Any(eg => eg.Group.NotificationsDest.Any()))).ToList();
                devicesInZoneWithZonal = mAtcAdminContext.Boxes.Where(b => b.Zone != null).ToList();
            }
            else
            {
                // The query statement below will find the box-employee relationships that will for sure resulting in mail to the reciever.
                directNotifications = mAtcAdminContext.Employees_Boxes.Where(d => d.BoxProfile.ViewInfo && 
                                                                                                    // Check if the employee should recieve an email. Note Checking "if (user has permission to view box)" is a check.
                                                                                                    (d.Employee.Notifications.Any()  || d.Employee.Employees_Groups.Any(eg => eg.Group.NotificationsDest.Any()))
                                                                                                    // Check if the box should send email inherited through groups or locations or notifications. Note Checking "if (user has permission to view box)" is a check.
                                                                                                    && (d.Box.Notifications.Any()  || d.Box.Groups.Any(g => g.NotificationsSource.Any()))).ToList();
                // Otherwise a zoned box counts only if it has notifications itself or through a
                // group that is a notification source.
                devicesInZoneWithZonal = mAtcAdminContext.Boxes.Where(b => b.Zone != null && (b.Notifications.Any() || b.Groups.Any(g => g.NotificationsSource.Any()))).ToList();
            }
            var directNotificationsWcfEmployees = directNotifications.Select(eb => eb.CopyToWcfEmployeeBoxes()).ToList();
            // Any device in a zone with a zone admin in the same zone needs to show up in the return list.
            foreach (var zoneAdmin in zoneAdmins)
            {
                // Example: admin 4 in zone Z already has a direct link to box A, and zone Z holds
                // boxes A and B, so only the pair (4, B) is added.
                var myDirectDevices = directNotificationsWcfEmployees.Where(web => web.EmployeeId == zoneAdmin.EmployeeId).ToList();
                // looking if zone admin has direct device the in same zone
                var myZoneDevices = devicesInZoneWithZonal.Where(zd => zd.Zone == zoneAdmin.Zone && !myDirectDevices.Any(dd => dd.SerialNumber == zd.SerialNumber)).ToList();
                // Added pairs set only EmployeeId and SerialNumber; their other fields keep
                // default values.
                directNotificationsWcfEmployees.AddRange(myZoneDevices.Select(zd => new WcfEmployeeBoxes { EmployeeId = zoneAdmin.EmployeeId, SerialNumber = zd.SerialNumber}));
            }
            return directNotificationsWcfEmployees;
        }

        public List<WcfEmployeeGroups> GetEmployeesGroupsInSystem()
        {
            // Copies every employee-group link, with no filtering.
            return mAtcAdminContext.Employees_Groups.Select(d => d).ToList().Select(eg => eg.CopyToWcfEmployeeGroups()).ToList();
        }

        /// <summary>
        /// True when another employee, one with a different EmployeeId, shares the badge number or
        /// employee number, or shares the user name if one is given. A blank user name skips the
        /// user-name test, so several employees may leave it empty.
        /// </summary>
        public bool IsEmployeeInfoNotUnique(WcfEmployee employee)
        {
            var isUserNameNullOrWhiteSpace = string.IsNullOrWhiteSpace(employee.UserName);
            return mAtcAdminContext.Employees.Any(emp => emp.EmployeeId != employee.EmployeeId && (
                                                            emp.BadgeNumber.Equals(employee.BadgeNumber, StringComparison.OrdinalIgnoreCase) || 
                                                            emp.EmployeeNumber.Equals(employee.EmployeeNumber, StringComparison.OrdinalIgnoreCase) || 
                                                            !isUserNameNullOrWhiteSpace && emp.UserName.Equals(employee.UserName, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
