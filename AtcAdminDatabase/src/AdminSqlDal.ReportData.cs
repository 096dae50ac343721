/*
 * Builds the row lists behind scheduled reports: tool inventory, tool usage, issued tools, box
 * access counts, open tool statuses, box inspections, and calibration or inspection due dates.
 * Each method opens its own connection from sqlConnectionString and starts from a base SELECT
 * whose WHERE clause is already in place. It then checks the report scheduler's box visibility,
 * appends filter clauses through the shared Reports* helpers, adds ORDER BY (and GROUP BY where
 * needed) last, and maps each reader row into a data contract object. If the scheduler may not see
 * the single box a report is filtered to, the method returns an empty list without running the
 * query.
 */
using AtcDataContracts;
using DranoRio.Reports;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace AtcAdminDatabase
{
    /// <summary>
    /// Implementation of the IReadWriteDal for the Server application.
    /// Only supports Microsoft's SQL Server.
    /// </summary>
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        /// <summary>
        /// Returns one row per active tool, limited to the boxes the scheduler may see and to the
        /// report's box, drawer and part-number filters, ordered by box, drawer and part number.
        /// </summary>
        public List<ToolInventoryData> ReportsGetInventoryData(WcfScheduledReport report)
        {
            List<ToolInventoryData> tools = new List<ToolInventoryData>();

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand();

                // The two LEFT JOINs let an ApplyToAllParts entry override a tool's own part
                // number and name. The tool's DefaultPartNumber is looked up in
                // ToolOriginalPartNumbers, and that row's PartNumber is looked up in
                // ApplyToAllParts. If either lookup finds nothing, COALESCE falls back to the
                // tool's own values. The base query ends inside a WHERE clause so the filter
                // helpers below can append further conditions.
                dbCommand.CommandText = @"SELECT
                    T.ToolId AS Id,
                    COALESCE(A.PartNumber, T.PartNumber) AS PN,
	                COALESCE(A.ToolName, T.ToolName) AS Descr,
                    T.Drawer AS Drawer,
                    B.BoxId AS BoxId,
                    B.BoxName AS BoxName
                FROM Tools AS T
                    INNER JOIN Boxes AS B ON T.SerialNumber = B.SerialNumber
                    LEFT JOIN ToolOriginalPartNumbers AS TOPN ON T.DefaultPartNumber = TOPN.OriginalPartNumber
                    LEFT JOIN ApplyToAllParts AS A ON TOPN.PartNumber = A.PartNumber
                WHERE T.Deactivated = '0'";

                // This visibility check runs on the already open connection before the command
                // text is finished, because its result decides which filter, if any, is appended.
                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);

                if (report.SerialNumberFilter != null)
                {
                    // A box filter is honoured only if the scheduler can see every box or is
                    // granted that particular box. In that case the serial-number filter alone is
                    // enough and no general visibility clause is added.
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        // Returning here skips the query entirely, so a report for a box the
                        // scheduler cannot see comes back as an empty list rather than an error.
                        dbConnection.Close();
                        return tools;
                    }
                    
                }
                else if (!hasAccessToAllBoxes)
                {
                    // With no box filter, a scheduler without all-box access is limited to the
                    // boxes the visibility query allows. A scheduler with all-box access gets no
                    // box restriction at all.
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }

                // These helpers receive the report's filter values as they are. They run after the
                // visibility step and before ORDER BY, so whatever they append lands inside the
                // WHERE clause.
                ReportsAddDrawerFilter(dbCommand, report.DrawerFilter);
                ReportsAddPartNumberFilter(dbCommand, report.PartNumberFilter);

                // ORDER BY must be the last text appended, because every filter helper adds to the
                // end of CommandText.
                dbCommand.CommandText += " ORDER BY BoxId, Drawer, PN";
                dbCommand.Connection = dbConnection;
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        // Id and Drawer go through Convert.ToInt32, which would throw on a NULL
                        // column. The string fields become an empty string when NULL, because
                        // Convert.ToString returns String.Empty for DBNull.
                        ToolInventoryData row = new ToolInventoryData()
                        {
                            ToolId = Convert.ToInt32(dbReader["Id"]),
                            Drawer = Convert.ToInt32(dbReader["Drawer"]),
                            BoxId = Convert.ToString(dbReader["BoxId"]),
                            BoxName = Convert.ToString(dbReader["BoxName"]),
                            PartNumber = Convert.ToString(dbReader["PN"]),
                            ToolName = Convert.ToString(dbReader["Descr"]),
                        };

                        tools.Add(row);
                    }
                }

                dbConnection.Close();
            }

            return tools;
        }

        /// <summary>
        /// Produces per-box, per-part-number counts of active tools present and of issue events in
        /// the window from startTime up to scheduledTime, with the least-issued part numbers first.
        /// </summary>
        public List<ToolUsageData> ReportsGetToolUsageData(WcfScheduledReport report, DateTime scheduledTime)
        {
            List<ToolUsageData> tools = new List<ToolUsageData>();

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand();
                // With the flag false, the duration is used to find the start of a history window
                // that ends at scheduledTime. The due-date reports further down pass true instead.
                DateTime startTime = report.CalculateDurationDate(scheduledTime, false);

                // The inner query counts, per tool, EventLog rows with ActionId 6144 that fall
                // inside the window, both ends inclusive. Its WHERE on el.EventTime drops tools
                // with no such event, so those tools get no Cnt row, their SUM is NULL, and
                // COALESCE turns it into 0. Example: a part number with three tools in a box, one
                // issued twice, gives PresentCount 3 and IssuedCount 2.
                dbCommand.CommandText = @"SELECT
  B.BoxId AS BoxId,
  COALESCE(A.PartNumber, T.PartNumber) AS PN,
  MIN(COALESCE(A.ToolName, T.ToolName)) AS Descr,
  COUNT(T.ToolId) AS PresentCount,
  COALESCE(SUM(Cnt.IssuedCount),0) AS IssuedCount
FROM Tools AS T
  INNER JOIN Boxes AS B ON T.SerialNumber = B.SerialNumber
  LEFT JOIN ToolOriginalPartNumbers AS TOPN ON T.DefaultPartNumber = TOPN.OriginalPartNumber
  LEFT JOIN ApplyToAllParts AS A ON TOPN.PartNumber = A.PartNumber
  LEFT JOIN 
  (
  SELECT
    T.ToolId,
	T.SerialNumber,
    COUNT(CASE WHEN el.ActionId IS NOT NULL THEN 1 END) AS IssuedCount
  FROM Tools AS T
    LEFT JOIN EventLog AS el ON el.ActionId = 6144 AND el.ToolId = t.ToolId AND el.SerialNumber = t.SerialNumber
  WHERE T.Deactivated = '0' AND el.EventTime <= @endTime AND el.EventTime >= @startTime
  GROUP BY T.ToolId, T.SerialNumber
  ) AS Cnt ON Cnt.ToolId = T.ToolID AND Cnt.SerialNumber = T.SerialNumber
WHERE T.Deactivated = '0'
";

                // scheduledTime is the upper bound and the computed startTime the lower bound.
                // Both are bound as parameters rather than placed in the SQL text.
                dbCommand.Parameters.Add(new SqlParameter("@endTime", scheduledTime));
                dbCommand.Parameters.Add(new SqlParameter("@startTime", startTime));

                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);

                if (report.SerialNumberFilter != null)
                {
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        dbConnection.Close();
                        return tools;
                    }
                }
                else if (!hasAccessToAllBoxes)
                {
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }

                ReportsAddDrawerFilter(dbCommand, report.DrawerFilter);
                ReportsAddPartNumberFilter(dbCommand, report.PartNumberFilter);

                // GROUP BY must follow all appended WHERE conditions. Because grouping uses the
                // coalesced part number, not the name, the name column is aggregated with MIN in
                // the SELECT. ORDER BY IssuedCount is ascending, so the least-issued part numbers
                // come first.
                dbCommand.CommandText += " GROUP BY B.BoxId, COALESCE(A.PartNumber, T.PartNumber) ORDER BY IssuedCount";
                dbCommand.Connection = dbConnection;
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        // Quantity is the number of active tools sharing the part number in the
                        // box. TimesIssued is the summed issue-event count for those tools.
                        ToolUsageData row = new ToolUsageData()
                        {
                            BoxId = Convert.ToString(dbReader["BoxId"]),
                            PartNumber = Convert.ToString(dbReader["PN"]),
                            ToolName = Convert.ToString(dbReader["Descr"]),
                            Quantity = Convert.ToInt32(dbReader["PresentCount"]),
                            TimesIssued = Convert.ToInt32(dbReader["IssuedCount"]),
                        };

                        tools.Add(row);
                    }
                }

                dbConnection.Close();
            }

            return tools;
        }

        /// <summary>
        /// Lists the tools currently recorded in IssuedTools, with box, drawer, location, work
        /// order, employee and issue date. It applies the common box, drawer and part-number
        /// filters plus work order, employee, parent location and group filters.
        /// </summary>
        public List<ToolsIssuedData> ReportsGetToolsIssuedData(WcfScheduledReport report)
        {
            List<ToolsIssuedData> tools = new List<ToolsIssuedData>();

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand();

                // The placeholder receives the Boxes_Groups join only when a group filter is set.
                // An unconditional INNER JOIN would drop boxes in no group and repeat rows for
                // boxes in several groups. The NOT EXISTS clause hides issued tools that carry a
                // status whose type has HideIssuedToolState = '1' and whose State is not 2.
                dbCommand.CommandText = string.Format(@"SELECT
                    b.BoxName AS BoxName,
                    cl.Location AS clName,
                    it.DateIssued AS issued,
                    it.WorkOrder AS workOrder,
                    t.Drawer AS drawer,
                    e.LastName AS lastName,
                    e.MiddleInitial AS middleName,
                    e.FirstName AS firstName,
                    e.Title AS title,
                    pl.Location AS plName,
                    t.ToolId AS Id,
                    COALESCE(a.PartNumber, t.PartNumber) AS PN,
	                COALESCE(a.ToolName, t.ToolName) AS Descr

                FROM IssuedTools AS it
                    INNER JOIN Tools AS t ON (t.ToolId = it.ToolId AND t.SerialNumber = it.SerialNumber)
                    INNER JOIN Boxes AS b ON it.SerialNumber = b.SerialNumber
                    LEFT JOIN Employees AS e ON it.EmployeeId = e.EmployeeId
                    LEFT JOIN ParentLocations AS pl ON it.ParentId = pl.ParentId
                    LEFT JOIN ChildLocations AS cl ON it.ChildId = cl.ChildId
                    {0}
                    LEFT JOIN ToolOriginalPartNumbers AS TOPN ON t.DefaultPartNumber = TOPN.OriginalPartNumber
                    LEFT JOIN ApplyToAllParts AS a ON TOPN.PartNumber = a.PartNumber
                    
                WHERE T.Deactivated = '0' 
                    AND NOT EXISTS (
	                    SELECT *
	                    FROM ToolStatuses ts 
	                    INNER JOIN StatusTypes statusTypes ON (ts.StatusId = statusTypes.Id)
	                    WHERE  statusTypes.HideIssuedToolState = '1' AND ts.State <> 2
	                    AND (ts.ToolId = it.ToolId AND ts.SerialNumber = it.SerialNumber)
                    )
                ", report.GroupIdFilter.HasValue ? "INNER JOIN Boxes_Groups bg ON b.SerialNumber = bg.SerialNumber" : string.Empty);

                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);

                if (report.SerialNumberFilter != null)
                {
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        dbConnection.Close();
                        return tools;
                    }
                }
                else if (!hasAccessToAllBoxes)
                {
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }

                ReportsAddDrawerFilter(dbCommand, report.DrawerFilter);
                ReportsAddPartNumberFilter(dbCommand, report.PartNumberFilter);
                // The issued-tools-specific filters are appended after the common ones. The group
                // filter goes last and relies on the optional join chosen in the string.Format
                // above.
                ReportsAddIssuedToolsWorkOrderFilter(dbCommand, report.WorkOrderFilter);
                ReportsAddIssuedEmployeeFilter(dbCommand, report.EmployeeIdFilter);
                ReportsAddIssuedToolsParentLocationFilter(dbCommand, report.ParentIdFilter);
                ReportsAddGroupFilter(dbCommand, report.GroupIdFilter);

                dbCommand.CommandText += " ORDER BY BoxName, Drawer, PN";
                dbCommand.Connection = dbConnection;
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        ToolsIssuedData row = new ToolsIssuedData()
                        {
                            ToolId = Convert.ToInt32(dbReader["Id"]),
                            Drawer = Convert.ToInt32(dbReader["Drawer"]),
                            BoxName = Convert.ToString(dbReader["BoxName"]),
                            PartNumber = Convert.ToString(dbReader["PN"]),
                            ToolName = Convert.ToString(dbReader["Descr"]),
                        };

                        // Locations and work order come from LEFT JOINs or optional columns and
                        // may be NULL. In that case the row's properties are left at their
                        // defaults instead of being set to empty strings.
                        if (!Convert.IsDBNull(dbReader["plName"]))
                        {
                            row.ParentLocation = Convert.ToString(dbReader["plName"]);
                        }
                        if (!Convert.IsDBNull(dbReader["clName"]))
                        {
                            row.ChildLocation = Convert.ToString(dbReader["clName"]);
                        }
                        if (!Convert.IsDBNull(dbReader["workOrder"]))
                        {
                            row.WorkOrder = Convert.ToString(dbReader["workOrder"]);
                        }
                        // The employee name is built from the lastName, middleName, firstName and
                        // title aliases in this query. The Employees join is a LEFT JOIN, so these
                        // columns can all be NULL.
                        row.EmployeeName = ReportsExtractEmployeeName(dbReader);
                        // DateIssued is read without a DBNull check, unlike the optional columns
                        // above.
                        row.DateIssued = Convert.ToDateTime(dbReader["issued"]);

                        tools.Add(row);
                    }
                }

                dbConnection.Close();
            }

            return tools;
        }

        /// <summary>
        /// Counts, per box and employee, the EventLog rows with ActionId 2048 between startTime and
        /// scheduledTime. The counts are limited by box visibility and optionally by a single
        /// employee.
        /// </summary>
        public List<AccessSummaryData> ReportsGetAccessSummaryData(WcfScheduledReport report, DateTime scheduledTime)
        {
            List<AccessSummaryData> tools = new List<AccessSummaryData>();

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand();

                DateTime startTime = report.CalculateDurationDate(scheduledTime, false);

                // Counting happens in the derived table before the joins, so each box/employee
                // pair yields exactly one row. The INNER JOINs drop pairs whose box or employee
                // record no longer exists. Example: three matching events for one employee on one
                // box give a single row with times = 3.
                dbCommand.CommandText = @"SELECT
	                    b.BoxName AS BoxName,
	                    e.LastName AS lastName,
                        e.MiddleInitial AS middleName,
                        e.FirstName AS firstName,
                        e.Title AS title,
	                    access.cnt AS times
	
                        FROM
                        (
                        SELECT
                            el.SerialNumber,
                            el.EmployeeId,
                            COUNT(*) AS cnt
                        FROM EventLog AS el
                        WHERE el.ActionId = 2048 AND el.EventTime <= @endTime AND el.EventTime >= @startTime
                        GROUP BY el.SerialNumber, el.EmployeeId) access

                    INNER JOIN Boxes b ON b.SerialNumber = access.SerialNumber
                    INNER JOIN Employees e ON e.EmployeeId = access.EmployeeId
                    ";

                dbCommand.Parameters.Add(new SqlParameter("@endTime", scheduledTime));
                dbCommand.Parameters.Add(new SqlParameter("@startTime", startTime));

                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);

                if (report.SerialNumberFilter != null)
                {
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        dbConnection.Close();
                        return tools;
                    }
                }
                else if (!hasAccessToAllBoxes)
                {
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }
                // The employee filter is written inline against the derived table's alias rather
                // than through a helper, and it is only added when EmployeeIdFilter has a value.
                if (report.EmployeeIdFilter != null)
                {
                    dbCommand.CommandText += " AND access.EmployeeId = @EmployeeId";
                    dbCommand.Parameters.Add(new SqlParameter("@EmployeeId", report.EmployeeIdFilter.Value));
                }
                // Sorting by the name aliases keeps each box's employees alphabetical by last
                // name, then first name, then middle initial.
                dbCommand.CommandText += " ORDER BY BoxName, LastName, FirstName, MiddleName";
                dbCommand.Connection = dbConnection;
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        AccessSummaryData row = new AccessSummaryData()
                        {
                            BoxName = Convert.ToString(dbReader["BoxName"]),
                            EmployeeName = ReportsExtractEmployeeName(dbReader),
                            Accesses = Convert.ToInt32(dbReader["times"]),
                        };

                        tools.Add(row);
                    }
                }

                dbConnection.Close();
            }

            return tools;
        }

        /// <summary>
        /// Lists active tools that have a status entry not in state 2. The status text is shown in
        /// the report's language, and the rows are filtered by box visibility and status type.
        /// </summary>
        public List<ToolStatusData> ReportsGetToolStatusData(WcfScheduledReport report)
        {
            List<ToolStatusData> tools = new List<ToolStatusData>();

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand();

                // Every language's status name is selected under its own short alias. The reader
                // later picks one of these columns by name, so the aliases must match the strings
                // the report language converts to.
                dbCommand.CommandText = @"SELECT
                    b.BoxName AS BoxName,
                    stype.CommonNameEn AS en,
                    stype.CommonNameEs AS es,
                    stype.CommonNameFr AS fr,
                    stype.CommonNameIt AS it,
                    stype.CommonNamePt AS pt,
                    stype.CommonNameDe AS de,
                    stype.CommonNameKo AS ko,
                    stype.CommonNameJa AS ja,
                    stype.CommonNameZh AS zh,
                    t.Drawer AS drawer,
                    t.ToolId AS Id,
                    COALESCE(A.PartNumber, T.PartNumber) AS PN,
	                COALESCE(A.ToolName, T.ToolName) AS Descr

                FROM ToolStatuses AS ts
                    INNER JOIN Tools AS t ON (t.ToolId = ts.ToolId AND t.SerialNumber = ts.SerialNumber)
                    INNER JOIN Boxes AS b ON ts.SerialNumber = b.SerialNumber
                    LEFT JOIN Employees AS e ON ts.EmployeeId = e.EmployeeId
                    INNER JOIN StatusTypes AS stype ON ts.StatusId = stype.Id

                    LEFT JOIN ToolOriginalPartNumbers AS TOPN ON t.DefaultPartNumber = TOPN.OriginalPartNumber
                    LEFT JOIN ApplyToAllParts AS a ON TOPN.PartNumber = a.PartNumber
                    
                WHERE T.Deactivated = '0'
                    AND ts.State != 2"; // 2 is a 'cleared' state. No need to see it.

                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);

                if (report.SerialNumberFilter != null)
                {
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        dbConnection.Close();
                        return tools;
                    }
                }
                else if (!hasAccessToAllBoxes)
                {
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }

                // Only the status-type filter applies here; drawer and part-number filters are not
                // used by this report.
                ReportsAddStatusTypeFilter(dbCommand, report.ToolStatusFilter);

                dbCommand.CommandText += " ORDER BY BoxName, Drawer";
                dbCommand.Connection = dbConnection;

                // The culture string is computed once, outside the read loop, and used as a column
                // name. If it equals none of the selected aliases, the reader's name indexer
                // throws IndexOutOfRangeException.
                string languageString = report.Language.ToCultureString();
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        ToolStatusData row = new ToolStatusData()
                        {
                            ToolId = Convert.ToInt32(dbReader["Id"]),
                            Drawer = Convert.ToInt32(dbReader["Drawer"]),
                            BoxName = Convert.ToString(dbReader["BoxName"]),
                            PartNumber = Convert.ToString(dbReader["PN"]),
                            ToolName = Convert.ToString(dbReader["Descr"]),
                            Status = Convert.ToString(dbReader[languageString]),
                        };

                        tools.Add(row);
                    }
                }

                dbConnection.Close();
            }

            return tools;
        }

        /// <summary>
        /// Lists active boxes whose inspection date is on or before the computed due date, earliest
        /// first, limited by box visibility and an optional box filter.
        /// </summary>
        public List<BoxInspectionData> ReportsGetBoxInspectionData(WcfScheduledReport report, DateTime scheduledTime)
        {
            List<BoxInspectionData> boxes = new List<BoxInspectionData>();
            // With the flag true, the computed date is used as an upper limit: any box inspection
            // date up to it is reported.
            DateTime dueDate = report.CalculateDurationDate(scheduledTime, true);

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();

                SqlCommand dbCommand = new SqlCommand();
                // Boxes with a NULL InspectionDate fail the <= comparison in SQL and so are not
                // returned.
                dbCommand.CommandText = @"SELECT
                        b.BoxName AS BoxName,
                        b.BoxId AS BoxId,
                        b.InspectionDate AS InspectionDate
                    FROM Boxes AS b
                    WHERE b.Deactivated = '0'
                        AND b.InspectionDate <= @dueDate";
                dbCommand.Parameters.Add(new SqlParameter("@dueDate", dueDate));

                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);
                if (report.SerialNumberFilter != null)
                {
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        dbConnection.Close();
                        return boxes;
                    }
                }
                else if (!hasAccessToAllBoxes)
                {
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }

                dbCommand.CommandText += " ORDER BY InspectionDate";
                dbCommand.Connection = dbConnection;

                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        BoxInspectionData box = new BoxInspectionData()
                        {
                            BoxId = Convert.ToString(dbReader["BoxId"]),
                            BoxName = Convert.ToString(dbReader["BoxName"]),
                        };

                        // The date is formatted with the "d" standard pattern, which is the short
                        // date of the thread's current culture, so the text depends on where the
                        // service runs.
                        if (!Convert.IsDBNull(dbReader["InspectionDate"]))
                        {
                            box.InspectionDate = Convert.ToDateTime(dbReader["InspectionDate"]).ToString("d");
                        }

                        boxes.Add(box);
                    }
                }

                dbConnection.Close();
            }

            return boxes;
        }

        /// <summary>
        /// Returns active tools whose CombinedMaintenance entry of Type 0 is due on or before the
        /// computed date. Rows are ordered by due date, box and drawer, with box visibility and
        /// drawer filtering applied.
        /// </summary>
        public List<CalibrationStatusData> ReportsGetCalibrationStatusData(WcfScheduledReport report, DateTime scheduledTime)
        {
            List<CalibrationStatusData> tools = new List<CalibrationStatusData>();
            DateTime dueDate = report.CalculateDurationDate(scheduledTime, true);

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand();

                // The INNER JOIN to CombinedMaintenance keeps only tools with a Type 0 entry. A
                // tool with several such entries appears once per entry.
                dbCommand.CommandText = @"SELECT
                    T.ToolId AS Id,
                    COALESCE(A.PartNumber, T.PartNumber) AS PN,
	                COALESCE(A.ToolName, T.ToolName) AS Descr,
                    T.Drawer AS Drawer,
                    B.BoxId AS BoxId,
                    cm.DueDate AS DueDate

                FROM Tools AS T
                    INNER JOIN Boxes AS B ON T.SerialNumber = B.SerialNumber
                    LEFT JOIN ToolOriginalPartNumbers AS TOPN ON T.DefaultPartNumber = TOPN.OriginalPartNumber
                    LEFT JOIN ApplyToAllParts AS A ON TOPN.PartNumber = A.PartNumber
                    INNER JOIN CombinedMaintenance AS cm ON (cm.ToolId = t.ToolId AND cm.SerialNumber = t.SerialNumber AND cm.Type = 0)
                WHERE T.Deactivated = '0'
                    AND cm.DueDate <= @reportTime";
                // @reportTime carries the computed due date that the query compares against.
                // @scheduledTime is also bound, but the SQL text shown does not reference it.
                dbCommand.Parameters.Add(new SqlParameter("@reportTime", dueDate));
                dbCommand.Parameters.Add(new SqlParameter("@scheduledTime", scheduledTime));

                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);

                if (report.SerialNumberFilter != null)
                {
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        dbConnection.Close();
                        return tools;
                    }
                }
                else if (!hasAccessToAllBoxes)
                {
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }

                // Only the drawer filter is applied here; part-number filtering is not offered for
                // this report.
                ReportsAddDrawerFilter(dbCommand, report.DrawerFilter);
                dbCommand.CommandText += " ORDER BY DueDate, BoxId, Drawer";
                dbCommand.Connection = dbConnection;
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        CalibrationStatusData row = new CalibrationStatusData()
                        {
                            ToolId = Convert.ToInt32(dbReader["Id"]),
                            Drawer = Convert.ToInt32(dbReader["Drawer"]),
                            BoxId = Convert.ToString(dbReader["BoxId"]),
                            PartNumber = Convert.ToString(dbReader["PN"]),
                            ToolName = Convert.ToString(dbReader["Descr"]),
                        };

                        // A non-NULL due date is turned into short-date text in the current
                        // culture; otherwise CalibrationDate keeps its default.
                        if (!Convert.IsDBNull(dbReader["DueDate"]))
                        {
                            row.CalibrationDate = Convert.ToDateTime(dbReader["DueDate"]).ToString("d");
                        }

                        tools.Add(row);
                    }
                }

                dbConnection.Close();
            }

            return tools;
        }

        /// <summary>
        /// Same flow as the calibration report, but it reads CombinedMaintenance entries of Type 1
        /// and puts the due date into InspectionDate.
        /// </summary>
        public List<InspectionStatusData> ReportsGetInspectionStatusData(WcfScheduledReport report, DateTime scheduledTime)
        {
            List<InspectionStatusData> inspections = new List<InspectionStatusData>();
            DateTime dueDate = report.CalculateDurationDate(scheduledTime, true);

            using (SqlConnection dbConnection = new SqlConnection(this.sqlConnectionString))
            {
                dbConnection.Open();
                SqlCommand dbCommand = new SqlCommand();

                // This query differs from the calibration query only in cm.Type = 1. The due-date
                // bound, visibility handling and ordering are the same.
                dbCommand.CommandText = @"SELECT
                    T.ToolId AS Id,
                    COALESCE(A.PartNumber, T.PartNumber) AS PN,
	                COALESCE(A.ToolName, T.ToolName) AS Descr,
                    T.Drawer AS Drawer,
                    B.BoxId AS BoxId,
                    cm.DueDate AS DueDate

                FROM Tools AS T
                    INNER JOIN Boxes AS B ON T.SerialNumber = B.SerialNumber
                    LEFT JOIN ToolOriginalPartNumbers AS TOPN ON T.DefaultPartNumber = TOPN.OriginalPartNumber
                    LEFT JOIN ApplyToAllParts AS A ON TOPN.PartNumber = A.PartNumber
                    INNER JOIN CombinedMaintenance AS cm ON (cm.ToolId = t.ToolId AND cm.SerialNumber = t.SerialNumber AND cm.Type = 1)
                WHERE T.Deactivated = '0'
                    AND cm.DueDate <= @reportTime";
                dbCommand.Parameters.Add(new SqlParameter("@reportTime", dueDate));
                dbCommand.Parameters.Add(new SqlParameter("@scheduledTime", scheduledTime));

                bool hasAccessToAllBoxes = ReportsCanUserViewAllBoxes(dbConnection, report.SchedulerId);

                if (report.SerialNumberFilter != null)
                {
                    if (hasAccessToAllBoxes || ReportsCanUserViewBox(dbConnection, report.SchedulerId, report.SerialNumberFilter))
                    {
                        ReportsAddSerialNumberFilter(dbCommand, report.SerialNumberFilter);
                    }
                    else //User does not have Visible permission for the box they are trying to get a report on
                    {
                        dbConnection.Close();
                        return inspections;
                    }
                }
                else if (!hasAccessToAllBoxes)
                {
                    ReportsAddBoxVisibilityQuery(dbCommand, report.SchedulerId);
                }

                // As in the calibration report, the drawer filter is the only report filter
                // appended after the visibility step.
                ReportsAddDrawerFilter(dbCommand, report.DrawerFilter);

                dbCommand.CommandText += " ORDER BY DueDate, BoxId, Drawer";
                dbCommand.Connection = dbConnection;
                using (SqlDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.Read())
                    {
                        InspectionStatusData row = new InspectionStatusData()
                        {
                            ToolId = Convert.ToInt32(dbReader["Id"]),
                            Drawer = Convert.ToInt32(dbReader["Drawer"]),
                            BoxId = Convert.ToString(dbReader["BoxId"]),
                            PartNumber = Convert.ToString(dbReader["PN"]),
                            ToolName = Convert.ToString(dbReader["Descr"]),
                        };

                        if (!Convert.IsDBNull(dbReader["DueDate"]))
                        {
                            // The due date is stored as text formatted with the current culture's
                            // short date pattern, matching the calibration report's formatting.
                            row.InspectionDate = Convert.ToDateTime(dbReader["DueDate"]).ToString("d");
                        }

                        inspections.Add(row);
                    }
                }

                dbConnection.Close();
            }

            return inspections;
        }
    }
}
