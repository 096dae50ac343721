/*
 * Builds and runs the report queries for scheduled event-history and device-access reports, finds
 * the email addresses a scheduled report goes to, and reads and maintains zones. The event-history
 * query adds two kinds of condition to a fixed time-window query. Report filters are ANDed
 * together, while the scheduler's visibility rules are ORed into one group, so a row passes if any
 * single rule grants access. The device-access query unions four access sources and lets rows from
 * the full-access source through regardless of box filters. The zone methods use the shared
 * mAtcAdminContext for reads, inserts and updates, and a direct store command for deletes.
 */
namespace AtcAdminDatabase
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Transactions;
    using DranoRio;
    using DranoRio.Reports;
    using AtcDataContracts;
    using Common;
    using Common.Resources;
    using AlriTra.Common;

    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        /// <summary>
        /// The setup command for the ReportsGetEventHistoryData command, computing the start time, querying the database,
        /// extracting the results into a list of EventHistoryData, and returning that to the calling code.
        /// </summary>
        /// <param name="report">The scheduled report that is generating this data</param>
        /// <param name="scheduledTime">The time that the report actually ran/is scheduled to run at</param>
        public List<EventHistoryData> ReportsGetEventHistoryData(WcfScheduledReport report, DateTime scheduledTime)
        {
            // Returned as-is, possibly empty, when a serial-number filter names a box the
            // scheduler may not see.
            var results = new List<EventHistoryData>();

            // Created outside the try so the catch block can still log whatever SQL text had been
            // built when a failure happened.
            var command = new SqlCommand();

            try
            {
                // The window runs from this computed start up to scheduledTime, inclusive at both
                // ends.
                var startTime = report.CalculateDurationDate(scheduledTime, false);
                using (var connection = new SqlConnection(this.sqlConnectionString))
                {
                    connection.Open();



                    // Every join is a LEFT JOIN so events with no tool, box, employee, location or
                    // group still appear, with those columns as DBNull. PN and Descr prefer the
                    // ApplyToAllParts entry reached through ToolOriginalPartNumbers and fall back
                    // to the tool's own values.
                    command.CommandText =
                        @"SELECT
                    el.ActionId AS action,
                    el.EventTime AS eTime,
                    el.Drawer AS eDrawer,
                    el.Data AS eData,
                    el.WorkOrder AS workOrder,
                    b.BoxId AS boxId,
                    b.BoxName AS BoxName,
                    pl.Location AS plName,
                    cl.Location AS clName,
                    e.EmployeeNumber AS empNumber,
                    ae.LastName AS aelastName,
                    ae.MiddleInitial AS aemiddleName,
                    ae.FirstName AS aefirstName,
                    ae.Title AS aetitle,

                    COALESCE(A.PartNumber, T.PartNumber) AS PN,
	                COALESCE(A.ToolName, T.ToolName) AS Descr

                FROM EventLog AS el
                    LEFT JOIN Tools AS t ON (t.ToolId = el.ToolId AND t.SerialNumber = el.SerialNumber)
                    LEFT JOIN Boxes AS b ON el.SerialNumber = b.SerialNumber
                    LEFT JOIN Employees AS e ON el.EmployeeId = e.EmployeeId
                    LEFT JOIN Employees AS ae ON el.AffectedEmployeeId = ae.EmployeeId
                    LEFT JOIN ParentLocations AS pl ON el.ParentId = pl.ParentId
                    LEFT JOIN ChildLocations AS cl ON el.ChildId = cl.ChildId
                    LEFT JOIN Groups AS g ON el.GroupId = g.GroupId

                    LEFT JOIN ToolOriginalPartNumbers AS TOPN ON t.DefaultPartNumber = TOPN.OriginalPartNumber
                    LEFT JOIN ApplyToAllParts AS a ON TOPN.PartNumber = a.PartNumber
                    
                WHERE el.EventTime <= @endTime
                        AND el.EventTime >= @startTime";

                    command.Parameters.Add(new SqlParameter("@endTime", scheduledTime));
                    command.Parameters.Add(new SqlParameter("@startTime", startTime));

                    // canViewAllBoxes means no visibility clause at all. orClauses holds the
                    // visibility rules, which are ORed into one group. andClauses holds the report
                    // filters, which must all hold.
                    var canViewAllBoxes = false;
                    var hasOrClauses = false;
                    var orClauses = new List<string>();
                    var andClauses = new List<string>();

                    // All later visibility branches read this privilege object, including the
                    // ZoneAdmin flag that may be cleared just below.
                    var privileges = this.ReportsGetUserAdminPrivileges(connection, report.SchedulerId);
                    // Only a scheduler holding all four view-all rights skips visibility
                    // filtering. Having just some of them adds the matching "IS NOT NULL" clauses
                    // further down.
                    if (privileges.ViewAllBoxes && privileges.ViewAllEmployees && privileges.ViewAllLocations && privileges.ViewAdminEvents)
                    {
                        canViewAllBoxes = true;
                    }
                    else if (privileges.ZoneAdmin)
                    {
                        // @schedulerZoneId is only added when a zone is known. Clearing ZoneAdmin
                        // otherwise keeps every zone clause below, each of which refers to that
                        // parameter, out of the query.
                        if (privileges.ZoneId.HasValue)
                        {
                            command.Parameters.Add(new SqlParameter("@schedulerZoneId", privileges.ZoneId.Value));
                        }
                        else
                        {
                            //couldn't find user, assume no access
                            privileges.ZoneAdmin = false;
                        }
                    }

                    //always need to use the scheduler ID in case we're using group or zone access control
                    command.Parameters.Add(new SqlParameter("@schedulerId", report.SchedulerId));

                    // A serial-number filter replaces the box-visibility clause with a hard AND
                    // condition, but only after checking that the scheduler may see that box.
                    if (report.SerialNumberFilter != null)
                    {
                        if (privileges.ViewAllBoxes || this.ReportsCanUserViewBox(connection, report.SchedulerId, report.SerialNumberFilter))
                        {
                            andClauses.Add(
                                @"el.SerialNumber = @serialNumber");
                            command.Parameters.Add(new SqlParameter("@serialNumber", report.SerialNumberFilter));
                        }
                        else
                        {
                            // No access to the requested box means an empty report rather than an
                            // error.
                            connection.Close();
                            return results;
                        }
                    }
                    else if (!canViewAllBoxes)
                    {
                        // Without a serial filter, box visibility becomes one OR clause.
                        // ViewAllBoxes alone (without the other three rights) admits every event
                        // tied to any box.
                        if (privileges.ViewAllBoxes)
                        {
                            hasOrClauses = true;
                            orClauses.Add("el.SerialNumber IS NOT NULL");
                        }
                        else
                        {
                            // Boxes in the scheduler's zone, counted only if the scheduler's admin
                            // profile is marked ZoneAdmin and a zone is set.
                            string zoneAccess = @"SELECT zone_access.SerialNumber FROM 
                                (SELECT b.SerialNumber 
                                FROM  Boxes b
                                INNER JOIN Employees e ON b.ZoneId = e.ZoneId
                                INNER JOIN AdminProfiles ap ON e.ProfileId = ap.ProfileId
                                WHERE 
                                    e.EmployeeId=@schedulerId
                                    AND e.ZoneId IS NOT NULL
                                    AND ap.ZoneAdmin = '1'
                                ) zone_access";

                            // Boxes assigned to the scheduler directly, through a box profile that
                            // has ViewInfo set.
                            string directAccess = @"SELECT direct_access.SerialNumber FROM
                                (
                                SELECT b.SerialNumber
                                FROM Boxes b
                                INNER JOIN Employees_Boxes eb ON eb.SerialNumber = b.SerialNumber
                                INNER JOIN BoxProfiles bp ON bp.ProfileId = eb.ProfileId
                                WHERE eb.EmployeeId = @schedulerId
                                AND bp.ViewInfo = '1'
                                ) direct_access";

                            // Boxes reached through groups the scheduler belongs to, again only
                            // through a ViewInfo profile.
                            string groupAccess = @"SELECT group_access.SerialNumber FROM
                                (
                                SELECT b.SerialNumber
                                FROM Boxes b
                                INNER JOIN Boxes_Groups bg ON b.SerialNumber = bg.SerialNumber
                                INNER JOIN Employees_Groups eg ON bg.GroupId = eg.GroupId
                                INNER JOIN BoxProfiles bp ON eg.ProfileId = bp.ProfileId
                                WHERE 
                                    eg.EmployeeId = @schedulerId
                                    AND bp.ViewInfo = '1'
                                ) group_access";

                            // Zone access is included in the union only for zone admins. Everyone
                            // else sees events from directly assigned and group boxes.
                            if (privileges.ZoneAdmin)
                            {
                                hasOrClauses = true;
                                orClauses.Add(string.Format(@"el.SerialNumber IN ({0} UNION {1} UNION {2})", zoneAccess, directAccess, groupAccess));
                            }
                            else
                            {
                                hasOrClauses = true;
                                orClauses.Add(string.Format(@"el.SerialNumber IN ({0} UNION {1})", directAccess, groupAccess));
                            }


                        }
                    }

                    // The remaining report filters each add an AND clause and its parameter. Null
                    // filters add nothing.
                    if (report.DrawerFilter != null)
                    {
                        andClauses.Add(
                            @"el.Drawer = @drawer");
                        command.Parameters.Add(new SqlParameter("@drawer", report.DrawerFilter.Value));
                    }

                    // This matches the same COALESCE used for the PN column, so it filters on the
                    // displayed part number.
                    if (report.PartNumberFilter != null)
                    {
                        andClauses.Add(
                            @"COALESCE(A.PartNumber, T.PartNumber) = @partNumber");
                        command.Parameters.Add(new SqlParameter("@partNumber", report.PartNumberFilter));
                    }

                    if (report.WorkOrderFilter != null)
                    {
                        andClauses.Add(
                            @"el.WorkOrder = @workOrder");
                        command.Parameters.Add(new SqlParameter("@workOrder", report.WorkOrderFilter));  
                    }

                    if (report.EmployeeIdFilter != null)
                    {
                        andClauses.Add(
                            @"el.EmployeeId = @employeeFilter");
                        command.Parameters.Add(new SqlParameter("@employeeFilter", report.EmployeeIdFilter.Value));  
                    }

                    if (report.AffectedEmployeeIdFilter != null)
                    {
                        andClauses.Add(
                            @"el.AffectedEmployeeId = @affectedEmployeeFilter");
                        command.Parameters.Add(new SqlParameter("@affectedEmployeeFilter", report.AffectedEmployeeIdFilter.Value));  
                    }

                    // Employee visibility: view-all admits any event with an actor or affected
                    // employee. A zone admin sees events whose actor or affected employee is in
                    // the zone. Anyone else sees only events they did or were the subject of.
                    // These entries need no parentheses because the whole list is joined with OR.
                    if (!canViewAllBoxes)
                    {
                        if (privileges.ViewAllEmployees)
                        {
                            hasOrClauses = true;
                            orClauses.Add(@"el.EmployeeId IS NOT NULL OR el.AffectedEmployeeId IS NOT NULL");
                        }
                        else if (privileges.ZoneAdmin)
                        {
                            hasOrClauses = true;
                            orClauses.Add(@"e.ZoneId = @schedulerZoneId OR ae.ZoneId = @schedulerZoneId");
                        }
                        else
                        {
                            hasOrClauses = true;
                            orClauses.Add(@"el.EmployeeId = @schedulerId OR el.AffectedEmployeeId = @schedulerId");
                        }
                    }

                    if (report.ParentIdFilter != null)
                    {
                        andClauses.Add(
                            @"el.ParentId = @parentId");
                        command.Parameters.Add(new SqlParameter("@parentId", report.ParentIdFilter.Value));  
                    }

                    // Location visibility. A scheduler with neither right gets no location clause,
                    // so location events reach them only through another rule.
                    if (!canViewAllBoxes)
                    {
                        if (privileges.ViewAllLocations)
                        {
                            hasOrClauses = true;
                            orClauses.Add(@"el.ParentId IS NOT NULL");
                            orClauses.Add(@"el.ChildId IS NOT NULL");
                        }
                        else if (privileges.ZoneAdmin)
                        {
                            hasOrClauses = true;
                            orClauses.Add(@"pl.ZoneId = @schedulerZoneId");
                            orClauses.Add(@"cl.ZoneId = @schedulerZoneId");
                        }
                    }

                    // Group visibility: every grouped event, or groups the scheduler belongs to
                    // through a ViewInfo profile. Zone admins also see events for groups in their
                    // zone.
                    if (!canViewAllBoxes)
                    {
                        if (privileges.ViewAllBoxes)
                        {
                            hasOrClauses = true;
                            orClauses.Add(@"el.GroupId IS NOT NULL");
                        }
                        else
                        {
                            string groupAccess = @"el.groupId IN ( SELECT eg.GroupId
                                FROM Employees_Groups eg
                                INNER JOIN BoxProfiles bp ON eg.ProfileId = bp.ProfileId
                                WHERE 
                                    eg.EmployeeId = @schedulerId
                                    AND bp.ViewInfo = '1')";

                            if (privileges.ZoneAdmin)
                            {
                                hasOrClauses = true;
                                orClauses.Add(string.Format(@"g.ZoneId = @schedulerZoneId OR {0}", groupAccess));
                            }
                            else
                            {
                                hasOrClauses = true;
                                orClauses.Add(groupAccess);
                            }
                        }
                    }

                    // Admin events are those tied to no box, employee, location or group. They are
                    // visible only when no AND filter was added so far. The action filter is added
                    // after this check, so a report filtered only by action still includes them.
                    if (!canViewAllBoxes && privileges.ViewAdminEvents && andClauses.Count == 0)
                    {
                        hasOrClauses = true;
                        orClauses.Add(@"(el.SerialNumber IS NULL AND COALESCE(el.EmployeeId, el.AffectedEmployeeId, el.ParentId, el.ChildId, el.GroupId) IS NULL)");
                    }

                    if (report.LogActionFilter != null)
                    {
                        andClauses.Add(@"el.ActionId = @actionFilter");
                        command.Parameters.Add(new SqlParameter("@actionFilter", report.LogActionFilter.Value));
                    }

                    if (andClauses.Count > 0)
                    {
                        // For example, drawer and work-order filters produce " AND (el.Drawer =
                        // @drawer AND el.WorkOrder = @workOrder)".
                        command.CommandText += string.Format(@" AND ({0})", string.Join(" AND ", andClauses));
                    }

                    if (hasOrClauses)
                    {
                        // The visibility rules are ORed inside a single parenthesised group, so
                        // they narrow the result together with the time window and filters. They
                        // do not widen it.
                        command.CommandText += string.Format(@" AND ({0})", string.Join(" OR ", orClauses));
                    }
                    
                    // Newest events come first.
                    command.CommandText += @" ORDER BY EventTime DESC";
                    command.Connection = connection;

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // action and eTime are read without a DBNull check. Every other column
                            // can be DBNull when its LEFT JOIN finds no match, so each is copied
                            // only when present.
                            var oneRow = new EventHistoryData
                            {
                                Action = (LogActions)Convert.ToInt32(reader["action"]),
                                EventTime = Convert.ToDateTime(reader["eTime"])
                            };

                            //since some of the data in this report can be null
                            //(based on what exactly the event did), we need to check for nulls here

                            oneRow.AffectedEmployee = ReportsExtractAffectedEmployeeName(reader);

                            if (!Convert.IsDBNull(reader["boxId"]))
                            {
                                oneRow.BoxId = Convert.ToString(reader["boxId"]);
                            }

                            if (!Convert.IsDBNull(reader["BoxName"]))
                            {
                                oneRow.BoxName = Convert.ToString(reader["BoxName"]);
                            }

                            if (!Convert.IsDBNull(reader["clName"]))
                            {
                                oneRow.ChildLocation = Convert.ToString(reader["clName"]);
                            }

                            if (!Convert.IsDBNull(reader["eData"]))
                            {
                                oneRow.Data = Convert.ToString(reader["eData"]);
                            }

                            if (!Convert.IsDBNull(reader["eDrawer"]))
                            {
                                oneRow.Drawer = Convert.ToInt32(reader["eDrawer"]);
                            }

                            if (!Convert.IsDBNull(reader["empNumber"]))
                            {
                                oneRow.EmployeeNumber = Convert.ToString(reader["empNumber"]);
                            }

                            if (!Convert.IsDBNull(reader["plName"]))
                            {
                                oneRow.ParentLocation = Convert.ToString(reader["plName"]);
                            }

                            if (!Convert.IsDBNull(reader["PN"]))
                            {
                                oneRow.PartNumber = Convert.ToString(reader["PN"]);
                            }

                            // The alias in the query is Descr. SqlDataReader name lookup falls
                            // back to a case-insensitive match, so "descr" finds it.
                            if (!Convert.IsDBNull(reader["descr"]))
                            {
                                oneRow.ToolName = Convert.ToString(reader["descr"]);
                            }

                            if (!Convert.IsDBNull(reader["workOrder"]))
                            {
                                oneRow.WorkOrder = Convert.ToString(reader["workOrder"]);
                            }

                            results.Add(oneRow);
                        }
                    }

                    connection.Close();

                }
            }
            catch (Exception)
            {
                // Logs the SQL built so far and rethrows, so callers see the failure instead of a
                // partial list.
                Log.Write(Log.Type.ERROR, "Failed Query : {0}", command.CommandText);
                throw;
            }

            return results;
        }

        /// <summary>
        /// Permissions of the report's scheduler as used to build visibility clauses. Every flag
        /// defaults to false and ZoneId to null, meaning no access.
        /// </summary>
        class ReportsViewerAdminPrivileges
        {
            public bool ViewAllBoxes = false;
            public bool ViewAllEmployees = false;
            public bool ViewAllLocations = false;
            public bool ViewAdminEvents = false;
            public bool ZoneAdmin = false;
            public int? ZoneId = null;
        }

        /// <summary>
        /// The setup command for the ReportsGetDeviceAccessData command, computing the start time, querying the database,
        /// extracting the results into a list of DeviceAccessData, and returning that to the calling code.
        /// </summary>
        /// <param name="report">The scheduled report that is generating this data</param>
        public List<DeviceAccessData> ReportsGetDeviceAccessData(WcfScheduledReport report)
        {
            // Filled row by row. When the box check fails or an exception is caught, it is
            // returned empty or with whatever rows were read.
            var results = new List<DeviceAccessData>();
            var command = new SqlCommand();

            try
            {
                using (var connection = new SqlConnection(this.sqlConnectionString))
                {
                    connection.Open();
                    // Direct box assignments whose box profile has GenerateValidScan set. The
                    // source shown is the profile name.
                    string directAccess = @"(SELECT
                        eb.EmployeeId AS empId,
                        eb.SerialNumber AS serialNumber,
                        bp.Name As profileName

                    FROM Employees_Boxes AS eb
                        INNER JOIN BoxProfiles bp ON eb.ProfileId = bp.ProfileId
                    WHERE bp.GenerateValidScan = '1' ) directAccess
                    ";
                    // Zone admins paired with every box in their zone.
                    string zoneAccess = @"(SELECT
                        e.EmployeeId AS empId,
                        b.SerialNumber AS serialNumber,
                        ap.Name As profileName

                    FROM Employees AS e
                        INNER JOIN AdminProfiles ap ON e.ProfileId = ap.ProfileId
                        INNER JOIN Boxes b ON b.ZoneId = e.ZoneId
                    WHERE ap.ZoneAdmin = '1' AND e.ZoneId IS NOT NULL) zoneAccess
                    ";
                    // Group assignments expand to every box in the group. The source reads
                    // "profile - group".
                    string groupAccess = @"(SELECT
                        eg.EmployeeId AS empId,
                        bg.SerialNumber AS serialNumber,
                        bp.Name + ' - ' + g.Name  As profileName

                    FROM Employees_Groups AS eg
                        INNER JOIN Boxes_Groups bg ON eg.GroupId = bg.GroupId
                        INNER JOIN BoxProfiles bp ON eg.ProfileId = bp.ProfileId
                        INNER JOIN Groups g ON eg.GroupId = g.GroupId
                    WHERE bp.GenerateValidScan = '1') groupAccess
                    ";
                    // Full-box-access admins get one row with a NULL serial number, shown as the
                    // all-access label because no box joins to it.
                    string adminAccess = @"(SELECT
                        e.EmployeeId AS empId,
                        NULL AS serialNumber,
                        ap.Name As profileName

                    FROM Employees AS e
                        INNER JOIN AdminProfiles ap ON e.ProfileId = ap.ProfileId
                    WHERE ap.FullBoxAccess = '1') adminAccess
                    ";
                    // UNION ALL keeps duplicates, so an employee with access to one box through
                    // several sources is listed once per source. Only employees that are not
                    // deactivated and have a badge number remain.
                    command.CommandText =
                        string.Format(@"
                    SELECT
                        e.LastName,
                        e.FirstName,
                        e.MiddleInitial AS middleName,
                        e.Title,
                        COALESCE(b.Boxname, @allAccessString) AS device,
                        results.profileName AS source
                    FROM (
                        SELECT * FROM {0}
                        UNION ALL
                        SELECT * FROM {1}
                        UNION ALL
                        SELECT * FROM {2}
                        UNION ALL
                        SELECT * FROM {3}
                        ) results

                        LEFT JOIN Employees e ON empId = e.employeeId
                        LEFT JOIN Boxes b ON results.serialNumber = b.serialNumber
                        {4}
                    WHERE e.Deactivated = '0' AND e.BadgeNumber IS NOT NULL
                    ",
                            directAccess,
                            zoneAccess,
                            groupAccess,
                            adminAccess,
                            report.GroupIdFilter != null
                                    ? "INNER JOIN Boxes_Groups bg ON b.SerialNumber = bg.SerialNumber"
                                    : string.Empty);

                    // This text becomes the device name for rows with no matching box, such as the
                    // full-box-access rows.
                    command.Parameters.Add(new SqlParameter("@allAccessString", " " + GUIStrings.AdminProfileTasks_FullBoxAccess));  

                    var andClauses = new List<string>();

                    // Unlike the event-history report, box visibility here is a single yes/no
                    // check rather than a set of privilege flags.
                    var canViewAllBoxes= this.ReportsCanUserViewAllBoxes(connection, report.SchedulerId);
                    if (report.SerialNumberFilter != null)
                    {
                        if (canViewAllBoxes || this.ReportsCanUserViewBox(connection, report.SchedulerId, report.SerialNumberFilter))
                        {
                            andClauses.Add(
                                @"b.SerialNumber = @serialNumber");
                            command.Parameters.Add(new SqlParameter("@serialNumber", report.SerialNumberFilter));
                        }
                        else
                        {
                            connection.Close();
                            return results;
                        }
                    }
                    else if (!canViewAllBoxes)
                    {
                        // @schedulerId is added only in this branch, as nothing else in this query
                        // uses it.
                        andClauses.Add(BOX_VISIBILITY_QUERY);
                        command.Parameters.Add(new SqlParameter("@schedulerId", report.SchedulerId));
                    }


                    // The Boxes_Groups join for this clause was added to the FROM part above only
                    // when this filter is set. Being an INNER JOIN, it keeps only rows whose box
                    // belongs to some group.
                    if (report.GroupIdFilter != null)
                    {
                        andClauses.Add(
                            @"bg.GroupId = @groupIdFilter");
                        command.Parameters.Add(new SqlParameter("@groupIdFilter", report.GroupIdFilter.Value));  
                    }

                    if (report.EmployeeIdFilter != null)
                    {
                        // Appended directly instead of into andClauses, so the employee filter
                        // applies to every row, including full-access rows that bypass the box
                        // filters.
                        command.CommandText += string.Format(
                                @" AND e.EmployeeId = @employeeIdFilter");
                        command.Parameters.Add(new SqlParameter("@employeeIdFilter", report.EmployeeIdFilter.Value));  
                    }

                    if (andClauses.Count > 0)
                    {
                        // Rows with a NULL serial number pass whatever the box filters say. For
                        // example, with a serial filter, a full-access admin still appears next to
                        // the employees assigned to that box.
                        command.CommandText += string.Format(@" AND (({0}) OR results.serialNumber IS NULL)", string.Join(" AND ", andClauses));
                    }

                    // Sorted by device name, then by access source.
                    command.CommandText += @" ORDER BY device, source";
                    command.Connection = connection;

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var oneRow = new DeviceAccessData
                            {
                                Device = Convert.ToString(reader["device"]),
                                Employee = this.ReportsExtractEmployeeName(reader),
                                Source = Convert.ToString(reader["source"])
                            };

                            results.Add(oneRow);
                        }
                    }

                    connection.Close();

                }

            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed here. The caller gets the rows read before the
                // failure, possibly none, and cannot tell the difference from a short report.
                Log.Write(Log.Type.ERROR, exception);
                Log.Write(Log.Type.ERROR, "Failed query: {0}", command.CommandText);
            }

            return results;
        }


        /// <summary>
        /// Setup function to get the list of email addresses to send this scheduled report to (either a group
        /// or an individual).
        /// </summary>
        /// <param name="report">Report that we are sending to addresses for</param>
        /// <returns>The addresses that we are sending this report to.</returns>
        public string[] ReportsGetScheduledReportAddresses(WcfScheduledReport report)
        {
            try
            {
                // ToId is read as a group id when SendToGroup is set, and as an employee id
                // otherwise.
                if (report.SendToGroup)
                {
                    // Collects the email field of every group member with a non-empty one.
                    var employeeEmails =
                        (from e in this.mAtcAdminContext.Employees.Include("Employees_Groups")
                         where !string.IsNullOrEmpty(e.Email) && e.Employees_Groups.Any(x => x.GroupId == report.ToId)
                         select e.Email).ToList();

                    var addresses = new List<string>();
                    // A field holding "one;two" yields two entries. Addresses shared by several
                    // members are not de-duplicated.
                    var results = employeeEmails.Select(emp => emp.Split(';')); //addresses are semi-colon delimited

                    foreach (var address in results)
                    {
                        addresses.AddRange(address);
                    }

                    return addresses.ToArray();
                }
                else
                {
                    // First throws when no employee has this id, and Split throws on a null email.
                    // Both land in the catch below.
                    return (from e in this.mAtcAdminContext.Employees
                            where e.EmployeeId == report.ToId
                            select e.Email).First().Split(';');
                }
            }
            catch (Exception exception)
            {
                // Any failure gives null rather than an empty array, so callers must check for
                // null.
                Log.Write("ReportsGetScheduledReportAddresses got an exception: {0}", exception);
                return null;
            }
        }

        /// <summary>
        /// The zones are loaded first, and ToWcf then runs in memory on each loaded entity.
        /// </summary>
        public List<WcfZone> GetZones()
        {
            return (from a in (from z in mAtcAdminContext.Zones select z).ToList()
                    select a.ToWcf())
                    .ToList();
        }

        /// <summary>
        /// Loads the names of all other zones and compares them ignoring case. For example, with
        /// "North" stored as id 3, "north" is unique for id 3 (its own row is excluded) but not for
        /// any other id.
        /// </summary>
        public bool IsZoneNameUnique(string name, int id)
        {
            return !(from z in (from z in mAtcAdminContext.Zones where z.Id != id select z.Name).ToList() where string.Equals(name, z, System.StringComparison.OrdinalIgnoreCase) select z).Any();

        }

        /// <summary>
        /// Null for a null id and for an id with no matching zone.
        /// </summary>
        public Zone GetZoneById(int? id)
        {
            if (id == null)
            {
                return null;
            }
            return mAtcAdminContext.Zones.Where(z => z.Id == id).FirstOrDefault();

        }

        /// <summary>
        /// The input zone's Active flag and Id choose among three paths: inactive means delete,
        /// active but not found means insert, and otherwise update. The same WcfZone is returned
        /// except on a failed delete.
        /// </summary>
        public WcfZone UpdateZone(WcfZone zone)
        {
            var foundZone = (from z in mAtcAdminContext.Zones
                             where z.Id == zone.Id
                             select z).FirstOrDefault();

            // Deletion requires an existing zone. Null tells the caller nothing was removed.
            if (!zone.Active)
            {
                if (foundZone == null)
                {
                    Log.Write(Log.Type.ERROR, "Request to delete nonexisting zone");
                    return null;
                }
                //hard delete, this data is not historical, so no need to just mark for deletion
                Log.Write("Deleting zone {0} from database", zone.Id);
                // Clears ZoneId on boxes, employees, groups and both location tables before the
                // DELETE, so no row keeps the removed zone's id. All of this runs as one store
                // command, outside the context's change tracking.
                this.mAtcAdminContext.ExecuteStoreCommand(
                    @"UPDATE Boxes SET ZoneId = NULL
                          WHERE ZoneId = @targetZone

                        UPDATE Employees SET ZoneId = NULL
                          WHERE ZoneId = @targetZone

                        UPDATE Groups SET ZoneId = NULL
                          WHERE ZoneId = @targetZone

                        UPDATE ParentLocations SET ZoneId = NULL
                          WHERE ZoneId = @targetZone

                        UPDATE ChildLocations SET ZoneId = NULL
                          WHERE ZoneId = @targetZone

                        DELETE FROM Zones Where Id = @targetZone",
                    new System.Data.SqlClient.SqlParameter("@targetZone", zone.Id));
            }
            else if (foundZone == null)
            {
                Log.Write("Zone doesn't already exist so we must be adding it");
                // Only Name and Description are copied. The database assigns the id.
                foundZone = new Zone
                {
                    Name = zone.Name,
                    Description = zone.Description,
                };
                this.mAtcAdminContext.Zones.AddObject(foundZone);
                this.mAtcAdminContext.SaveChanges();
                // The new id is only available after SaveChanges, and is copied back so the caller
                // can refer to the stored zone.
                zone.Id = foundZone.Id;
            }
            else
            {
                // Copies the incoming values onto the tracked entity, and SaveChanges writes them.
                foundZone.FromWcf(zone);
                this.mAtcAdminContext.SaveChanges();
            }
            return zone;
        }
    }
}
