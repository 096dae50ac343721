/*
 * Part of the admin data-access class. It reads and writes the shared context mAtcAdminContext for
 * local file servers, status types, reports and scheduled reports, and commits with SaveChanges.
 * It also builds rows that say which employee may use which box under which profile, using one
 * path for full-access admin profiles and one for group membership. Both helpers add to a list the
 * caller passes in and return that list. The report helpers append " AND ..." clauses with
 * matching parameters to a SqlCommand that already has a WHERE clause. Privilege checks run small
 * scalar or reader queries on a connection the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

using AtcDataContracts;
using AlriTra.Common;
using System.Transactions;

namespace AtcAdminDatabase
{
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        /// <summary>
        /// Adds one row per (employee, box) pair for every active employee whose admin profile has
        /// FullBoxAccess, each tagged with the Administrator box profile. Filter fields use -1 for
        /// "no filter". For example, 2 matching admins and 3 boxes in scope add 6 rows. The same
        /// list passed in is changed and returned.
        /// </summary>
        private List<WcfEmployeeBoxProfileData> AddAdminProfileData(WcfEmployeeBoxProfileData filter, List<WcfEmployeeBoxProfileData> result, Dictionary<string, Box> boxes)
        {
            // Admin rows are produced only when the box-profile filter is -1 or 3; any other value
            // returns the list unchanged.
            if(filter.BoxProfile != -1 && filter.BoxProfile != 3)
            {
                return result;
            }
            List<Box> boxesToReport = null;
            if (string.IsNullOrEmpty(filter.SerialNumber))
            {
                // With no serial filter, every box in the supplied dictionary is reported.
                boxesToReport = boxes.Select(b => b.Value).ToList();
            }
            else
            {
                // The dictionary indexer throws KeyNotFoundException if the serial number is not a
                // key in boxes.
                boxesToReport = new List<Box>() { boxes[filter.SerialNumber] };
            }

            List<Employee> emps;
            // The four branches combine the optional EmployeeId and AdminProfile filters; every
            // branch requires FullBoxAccess and a non-deactivated employee.
            if(filter.EmployeeId == -1)
            {
                if (filter.AdminProfile != -1)
                {
                    emps = (from d in mAtcAdminContext.Employees where d.ProfileId == filter.AdminProfile && d.AdminProfile.FullBoxAccess && !d.Deactivated select d).ToList();
                }
                else
                {
                    emps = (from d in mAtcAdminContext.Employees where d.AdminProfile.FullBoxAccess && !d.Deactivated select d).ToList();
                }
            }
            else
            {
                if (filter.AdminProfile != -1)
                {
                    emps = (from d in mAtcAdminContext.Employees where d.ProfileId == filter.AdminProfile && d.AdminProfile.FullBoxAccess && d.EmployeeId == filter.EmployeeId && !d.Deactivated select d).ToList();
                }
                else
                {
                    emps = (from d in mAtcAdminContext.Employees where d.AdminProfile.FullBoxAccess && !d.Deactivated  && d.EmployeeId == filter.EmployeeId select d).ToList();
                }
            }

            // First throws if no BoxProfiles row is named ProfileConsts.Administrator, so that row
            // must exist before any admin rows can be built.
            int administratorBoxProfileId = (from d in mAtcAdminContext.BoxProfiles where d.Name == ProfileConsts.Administrator select d.ProfileId).First();

            // Loads all admin profiles once, keyed by ProfileId, so each employee's profile name
            // is a dictionary lookup and not another query.
            var adminProfiles = mAtcAdminContext.AdminProfiles.Select(d => d).ToDictionary(e => e.ProfileId);

            foreach (var emp in emps)
            {
                // Admin-derived rows carry GroupId -1 and a real AdminProfile; group-derived rows
                // in AddGroupProfileData do the reverse, which lets consumers tell the two sources
                // apart.
                result.AddRange(boxesToReport.Select(box => new WcfEmployeeBoxProfileData()
                {
                    SerialNumber = box.SerialNumber,
                    BoxId = box.BoxId,
                    EmployeeId = emp.EmployeeId,
                    EmployeeNumber = emp.EmployeeNumber,
                    BoxProfile = administratorBoxProfileId,
                    BoxProfileName = ProfileConsts.Administrator,
                    GroupId = -1,
                    GroupName = null,
                    AdminProfile = emp.ProfileId, 
                    AdminProfileName = adminProfiles[emp.ProfileId].Name
                }));
            }

            return result;
        }

        /// <summary>
        /// For each active group (or only the filtered group), adds one row per active box in the
        /// group for each member who is not deactivated and passes the employee and box-profile
        /// filters. Example: a group with 2 active boxes and 3 members, one of them deactivated,
        /// adds 4 rows. emps and boxProfiles must contain every employee and profile id referenced
        /// by the memberships, or the indexers throw.
        /// </summary>
        private List<WcfEmployeeBoxProfileData> AddGroupProfileData(WcfEmployeeBoxProfileData filter, List<WcfEmployeeBoxProfileData> result, Dictionary<int, Employee> emps, Dictionary<int, BoxProfile> boxProfiles)
        {
            List<Group> groups;
            if (filter.GroupId != -1)
            {
                // Include eagerly loads memberships and boxes with the groups, so the loop below
                // reads them in memory rather than querying per group.
                groups =
                    (from d in mAtcAdminContext.Groups.Include("Employees_Groups").Include("Boxes")
                     where d.GroupId == filter.GroupId && !d.Deactivated
                     select d).ToList();
            }
            else
            {
                groups =
                    (from d in mAtcAdminContext.Groups.Include("Employees_Groups").Include("Boxes")
                     where !d.Deactivated
                     select d).ToList();
            }

            foreach (var group in groups)
            {
                List<Box> boxesToReport = null;
                if (string.IsNullOrEmpty(filter.SerialNumber))
                {
                    // Deactivated boxes are left out even when the group itself is active.
                    boxesToReport = group.Boxes.Where(x => !x.Deactivated).ToList();
                }
                else
                {
                    // The serial match here ignores case, while the admin path looks the serial up
                    // as a dictionary key.
                    boxesToReport = group.Boxes.Where(x => x.SerialNumber.Equals(filter.SerialNumber, StringComparison.OrdinalIgnoreCase) && !x.Deactivated).ToList();
                }

                List<Employees_Groups> employeesGroups;
                // -1 means every member of the group; otherwise only that employee's membership
                // rows.
                if (filter.EmployeeId == -1)
                {
                    employeesGroups = group.Employees_Groups.ToList();
                }
                else
                {
                    employeesGroups =
                        group.Employees_Groups.Where(x => x.EmployeeId == filter.EmployeeId).ToList();
                }

                foreach (var eg in employeesGroups)
                {
                    // The lambda below captures temp, a copy made on each iteration, so every row
                    // it builds refers to this membership.
                    var temp = eg;
                    // Members whose employee record is deactivated get no rows, even though the
                    // membership still exists.
                    if (!emps[temp.EmployeeId].Deactivated)
                    {
                        // A box-profile filter of -1 accepts every membership profile; otherwise
                        // only the exact ProfileId matches.
                        if (filter.BoxProfile == -1 || eg.ProfileId == filter.BoxProfile)
                        {
                            result.AddRange(boxesToReport.Select(box => new WcfEmployeeBoxProfileData()
                            {
                                SerialNumber = box.SerialNumber,
                                BoxId = box.BoxId,
                                EmployeeId = temp.EmployeeId,
                                EmployeeNumber = emps[temp.EmployeeId].EmployeeNumber,
                                BoxProfile = temp.ProfileId,
                                BoxProfileName = boxProfiles[temp.ProfileId].Name,
                                GroupId = group.GroupId,
                                GroupName = group.Name,
                                AdminProfile = -1,
                                AdminProfileName = null
                            }));
                        }
                    }
                }
            }

            return result;
        }

        #region Local File System

        /// <summary>
        /// Returns null when no row has the given id instead of throwing.
        /// </summary>
        public WcfLocalFileServer GetLocalFileServer(int id)
        {
            LocalFileServer localFileServer = mAtcAdminContext.LocalFileServers.Where(d => d.Id == id).FirstOrDefault();
            if (localFileServer != null)
                return localFileServer.CopyToWcfLocalFileServer();
            return null;
        }

        public List<WcfLocalFileServer> GetLocalFileServers()
        {
            // ToList runs the query first, so the conversion to the WCF type happens in memory
            // rather than being translated into SQL.
            return mAtcAdminContext.LocalFileServers.Select(d => d).ToList().Select(s => s.CopyToWcfLocalFileServer()).ToList();
        }

        /// <summary>
        /// Does nothing when no row matches. Any failure is logged with the id and rethrown to the
        /// caller.
        /// </summary>
        public void RemoveLocalFileServer(int lfsId)
        {
            try
            {
                var lfsList = mAtcAdminContext.LocalFileServers.Where(l => l.Id == lfsId);
                // Count and First each run their own query against the table.
                if (lfsList.Count() > 0)
                {
                    mAtcAdminContext.LocalFileServers.DeleteObject(lfsList.First());
                    mAtcAdminContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed lfsId {0} : {1}",
                        lfsId, ex);
                throw;
            }
        }

        /// <summary>
        /// Copies the WCF data into a new entity and inserts it. The Id is filled in by
        /// SaveChanges, and that database-assigned value is returned.
        /// </summary>
        public int AddLocalFileServer(WcfLocalFileServer lfs)
        {
            try
            {
                var local = new LocalFileServer();
                local.LoadFromWcfLocalFileServer(lfs);
                mAtcAdminContext.LocalFileServers.AddObject(local);
                mAtcAdminContext.SaveChanges();
                return local.Id;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, @"Failed to add lfs {0} to the LocalFileServer table. {1}",
                    lfs.LogInfo(), ex);
                throw;   
            }
        }

        /// <summary>
        /// Overwrites an existing row from the WCF object. A missing row is logged and raised as
        /// KeyNotFoundException, which the catch block logs again before rethrowing.
        /// </summary>
        public void UpdateLocalFileServer(WcfLocalFileServer lfs)
        {
            try
            {
                var localFileServer = mAtcAdminContext.LocalFileServers.Where(d => d.Id == lfs.Id).FirstOrDefault();
                if (localFileServer == null)
                {
                    Log.Write(Log.Type.ERROR, "Cannot update the LocalFileServer entry because it does not exist: {0}", lfs.LogInfo());
                    throw new KeyNotFoundException("LocalFileServer entry does not exist");
                }
                localFileServer.LoadFromWcfLocalFileServer(lfs);
                mAtcAdminContext.SaveChanges();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed for {0}: {1}", lfs.LogInfo(), e);
                throw;
            }
        }

        #endregion

        #region Lists tables

        public List<WcfStatusType> GetStatusTypes()
        {
            // ToList loads all rows before each one is converted with ToWcf in memory.
            return mAtcAdminContext.StatusTypes.Select(d => d).ToList().Select(t => t.ToWcf()).ToList();
        }

        public void StatusTypeUpdate(WcfStatusType update)
        {
            // First throws InvalidOperationException when no status type has this Id, so nothing
            // is saved in that case.
            var item = mAtcAdminContext.StatusTypes.Where(p => p.Id == update.Id).First();
            item.FromWcf(update);
            mAtcAdminContext.SaveChanges();
        }
        #endregion

        #region Reports

        public List<WcfReport> GetReports()
        {
            return mAtcAdminContext.Reports.Select(d => d).ToList().Select(t => t.CopyToWcf()).ToList();
        }

        public WcfReport GetReport(int id)
        {
            // First throws when the id does not exist, unlike GetLocalFileServer, which returns
            // null.
            return mAtcAdminContext.Reports.Where(d => d.Id == id).First().CopyToWcf();
        }

        /// <summary>
        /// Only Name, Description and LastUpdate are copied from the input; the returned Id is the
        /// one the database assigns on save.
        /// </summary>
        public int AddCustomReport(WcfReport report)
        {
            var newDb = new Report()
            {
                Name = report.Name,
                Description = report.Description,
                LastUpdate = report.LastUpdate
            };

            mAtcAdminContext.Reports.AddObject(newDb);
            mAtcAdminContext.SaveChanges();

            return newDb.Id;
        }

        /// <summary>
        /// Removes a custom report by Id if it exists, both in the Reports table and the ScheduledReports table
        /// </summary>
        /// <param name="reportId">Id of the Report table row to remove</param>
        /// <param name="respEmpId">Id of the Employee performing the remove</param>
        /// <returns>List of EventLog events for AtcArea to record</returns>
        public List<WcfEventLog> RemoveCustomReport(int reportId, int? respEmpId)
        {
            List<WcfEventLog> actions = new List<WcfEventLog>();

            // First throws if the report does not exist, before any event is built or any row is
            // deleted.
            var rowToDelete = mAtcAdminContext.Reports.First(x => x.Id == reportId);
            var scheduledRows = mAtcAdminContext.ScheduledReports.Where(sr => sr.CustomReportId == reportId).ToList();

            // The event records the report name while the entity is still loaded; the deletion
            // event is listed first, ahead of the events for its scheduled reports.
            actions.Add(new WcfEventLog()
            {
                ActionId = (int)DranoRio.LogActions.CustomReportDeleted,
                EventTime = DateTime.UtcNow,
                EmployeeId = respEmpId,
                Data = rowToDelete.Name
            });


            // Adds one ScheduledReportDeleted event per dependent schedule and marks that schedule
            // for deletion.
            foreach (ScheduledReport sr in scheduledRows)
            {
                Log.Write(Log.Type.INFO, "Deleting scheduled report as part of deleting custom report");
                actions.Add(new WcfEventLog()
                {
                    ActionId = (int)DranoRio.LogActions.ScheduledReportDeleted,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = respEmpId,
                    Data = sr.Description
                });
                mAtcAdminContext.ScheduledReports.DeleteObject(sr);
            }

            // The scheduled rows are saved away first and the report is deleted in a second
            // SaveChanges, so no scheduled row still points at the report when it is removed. If
            // the second save fails, the scheduled rows stay deleted.
            mAtcAdminContext.SaveChanges();

            mAtcAdminContext.Reports.DeleteObject(rowToDelete);
            mAtcAdminContext.SaveChanges();
            
            return actions;
        }

        public List<WcfScheduledReport> GetScheduledReports()
        {
            // All rows are loaded, and rows failing CheckIsValid are left out of the result
            // without being deleted.
            return mAtcAdminContext.ScheduledReports.Select(sr => sr).ToList().Where(sr => sr.CheckIsValid()).Select(t => t.ToWcf()).ToList();
        }

        public WcfScheduledReport GetScheduledReport(int id)
        {
            // Returns null when the id is not found.
            var rowToReturn = mAtcAdminContext.ScheduledReports.Where(sr => sr.Id == id).FirstOrDefault();
            if (rowToReturn != null)
            {
                return rowToReturn.ToWcf();
            }
            return null;
        }
  
        /// <summary>
        /// Acts as insert, update or delete depending on Deactivated. If there is no row and the
        /// report is active, it is inserted. If there is no row and it is deactivated, nothing is
        /// written. If a row exists and the report is deactivated, the row is deleted. If a row
        /// exists and it is active, the row is updated. The same input object is returned.
        /// </summary>
        public WcfScheduledReport UpdateScheduledReport(WcfScheduledReport report)
        {
            try
            {
                var existingReport = mAtcAdminContext.ScheduledReports.Where(sr => sr.Id == report.Id).FirstOrDefault();
                if (existingReport == null)
                {
                    if (!report.Deactivated)
                    {
                        // The new entity is built from the WCF object, and its Id comes from the
                        // database on save.
                        existingReport = new ScheduledReport(report);
                        mAtcAdminContext.ScheduledReports.AddObject(existingReport);
                    }
                }
                else
                {
                    if (report.Deactivated)
                    {
                        mAtcAdminContext.ScheduledReports.DeleteObject(existingReport);
                    }
                    else
                    {
                        existingReport.FromWcf(report);
                    }
                }

                mAtcAdminContext.SaveChanges();

                // existingReport is null only in the no-row, deactivated case; then the input Id
                // is returned unchanged. After an insert, the Id is the database-assigned one.
                if (existingReport != null)
                {
                    report.Id = existingReport.Id;
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, ex);
                throw;
            }

            return report;
        }

        public List<ScheduledReport> ReportsGetAllScheduled()
        {
            // Returns the entity objects themselves, with no CheckIsValid filtering and no WCF
            // conversion.
            return mAtcAdminContext.ScheduledReports.Select(d => d).ToList();
        }

        public List<int> DeleteScheduledReportsForEmployee(int employeeId)
        {
            // Runs raw SQL directly against the store, so it bypasses the context's change
            // tracking. OUTPUT DELETED.Id returns the ids of the removed rows, or an empty list
            // when none matched.
            return mAtcAdminContext.ExecuteStoreQuery<int>(
            "DELETE FROM ScheduledReports\r\n" +
            "                    OUTPUT DELETED.Id\r\n" +
            "                    WHERE EmployeeId = @employeeId",
                new SqlParameter("@employeeId", employeeId)).ToList();
        }

        public List<int> DeleteScheduledReportsForGroup(int groupId)
        {

            // Same as the employee variant, keyed by GroupId; returns the deleted ids.
            return mAtcAdminContext.ExecuteStoreQuery<int>(
            "DELETE FROM ScheduledReports\r\n" +
            "                    OUTPUT DELETED.Id\r\n" +
            "                    WHERE GroupId = @groupId",
                new SqlParameter("@groupId", groupId)).ToList();
        }

        /// <summary>
        /// Adds an extra condition on a SQL command string based on the User's selected parameters
        /// </summary>
        /// <param name="sqlCmd">The SQLCommand object to modify</param>
        /// <param name="schedulerId">ID of the User performing the task</param>
        private void ReportsAddBoxVisibilityQuery(SqlCommand sqlCmd, int schedulerId)
        {
            // Appends the shared BOX_VISIBILITY_QUERY condition with AND, so the command text must
            // already contain a WHERE clause. It registers @schedulerId for that condition.
            sqlCmd.CommandText += string.Format(" AND {0}", BOX_VISIBILITY_QUERY);
            sqlCmd.Parameters.Add(new SqlParameter("@schedulerId", schedulerId));
        }

        /// <summary>
        /// Adds an extra condition to a SQL command string based on the User's selected drawer filters
        /// </summary>
        /// <param name="sqlCmd">The SQLCommand object to modify</param>
        /// <param name="drawer">Drawer number if a drawer filter is specified, null otherwise</param>
        private void ReportsAddDrawerFilter(SqlCommand sqlCmd, int? drawer)
        {
            // A null drawer leaves the command unchanged. The clause relies on the caller's query
            // aliasing its table as T.
            if (drawer.HasValue)
            {
                sqlCmd.CommandText += " AND T.Drawer = @drawer";
                sqlCmd.Parameters.Add(new SqlParameter("@drawer", drawer.Value));
            }
        }

        /// <summary>
        /// Adds an extra condition to a SQL command string based on the User's selected box filters
        /// </summary>
        /// <param name="sqlCmd">The SQLCommand object to modify</param>
        /// <param name="serialNumber">Serial Number if a serial number filter is specified, null otherwise</param>
        private void ReportsAddSerialNumberFilter(SqlCommand sqlCmd, string serialNumber)
        {
            // Only null means no filter. An empty string adds a condition that matches
            // SerialNumber = ''. The caller's query must alias boxes as b.
            if (serialNumber != null)
            {
                sqlCmd.CommandText += " AND b.SerialNumber = @serialNumber";
                sqlCmd.Parameters.Add(new SqlParameter("@serialNumber", serialNumber));
            }
        }

        /// <summary>
        /// Adds an extra condition to a SQL command string based on the User's selected part filters
        /// </summary>
        /// <param name="sqlCmd">The SQLCommand object to modify</param>
        /// <param name="partNumber">Part Number if a part number filter is specified, null otherwise</param>
        private void ReportsAddPartNumberFilter(SqlCommand sqlCmd, string partNumber)
        {
            if (partNumber != null)
            {
                // COALESCE compares A.PartNumber when it is not null and falls back to
                // T.PartNumber otherwise. For example, with A.PartNumber null and T.PartNumber
                // 'X', the row matches @partNumber = 'X'.
                sqlCmd.CommandText += " AND COALESCE(A.PartNumber, T.PartNumber) = @partNumber";
                sqlCmd.Parameters.Add(new SqlParameter("@partNumber", partNumber));
            }
        }

        #region Issued tools reports

        /// <summary>
        /// Filters issued items by parent location; the caller's query must alias the issued table
        /// as it.
        /// </summary>
        private void ReportsAddIssuedToolsParentLocationFilter(SqlCommand sqlCmd, int? parentLocationFilter)
        {
            if (parentLocationFilter != null)
            {
                sqlCmd.CommandText += " AND it.ParentId = @parentId";
                sqlCmd.Parameters.Add(new SqlParameter("@parentId", parentLocationFilter.Value));
            }
        }

        /// <summary>
        /// A null work order adds no clause; any other string, including an empty one, must match
        /// exactly.
        /// </summary>
        private void ReportsAddIssuedToolsWorkOrderFilter(SqlCommand sqlCmd, string workOrderFilter)
        {
            if (workOrderFilter != null)
            {
                sqlCmd.CommandText += " AND it.WorkOrder = @workOrder";
                sqlCmd.Parameters.Add(new SqlParameter("@workOrder", workOrderFilter));
            }
        }

        /// <summary>
        /// Restricts to items issued to one employee. Each filter uses its own parameter name, so
        /// several filters can be combined on one command, but each filter can be added only once
        /// per command.
        /// </summary>
        private void ReportsAddIssuedEmployeeFilter(SqlCommand sqlCmd, int? issuedEmployeeFilter)
        {
            if (issuedEmployeeFilter != null)
            {
                sqlCmd.CommandText += " AND it.EmployeeId = @issuedEmployee";
                sqlCmd.Parameters.Add(new SqlParameter("@issuedEmployee", issuedEmployeeFilter.Value));
            }
        }

        #endregion

        /// <summary>
        /// Requires a bg alias in the caller's query for the box-group join.
        /// </summary>
        private void ReportsAddGroupFilter(SqlCommand sqlCmd, int? groupFilter)
        {
            if (groupFilter.HasValue)
            {
                sqlCmd.CommandText += " AND bg.GroupId = @groupIdFilter";
                sqlCmd.Parameters.Add(new SqlParameter("@groupIdFilter", groupFilter.Value));
            }
        }

        /// <summary>
        /// Requires a ts alias in the caller's query for the status table.
        /// </summary>
        private void ReportsAddStatusTypeFilter(SqlCommand sqlCmd, int? statusTypeFilter)
        {
            if (statusTypeFilter.HasValue)
            {
                sqlCmd.CommandText += " AND ts.StatusId = @statusFilter";
                sqlCmd.Parameters.Add(new SqlParameter("@statusFilter", statusTypeFilter.Value));
            }
        }

        /// <summary>
        /// Checks if the User has full box access (either through being an Admin or
        /// having a full visibility level into boxes).
        /// </summary>
        /// <param name="dbConnection">SQL DB connection object</param>
        /// <param name="schedulerId">User Id to check for privileges for</param>
        /// <returns>true if User has full box visibility, false otherwise</returns>
        private bool ReportsCanUserViewAllBoxes(SqlConnection dbConnection, int schedulerId)
        {
            // Counts rows where the employee's admin profile has either FullBoxAccess or
            // FullBoxViewer set; any nonzero count means full visibility.
            const string viewAllBoxesSql = @" SELECT COUNT(*) FROM Employees AS E
                            INNER JOIN AdminProfiles AS AP ON E.ProfileId = AP.ProfileId
                            WHERE (AP.FullBoxAccess = '1' OR AP.FullBoxViewer = '1')
                                AND E.EmployeeId = @employeeId";

            // The connection is owned and opened by the caller; ExecuteScalar needs it to be open.
            SqlCommand sqlCmd = new SqlCommand(viewAllBoxesSql, dbConnection)
            {
                Parameters = { new SqlParameter("@employeeId", schedulerId) }
            };

            return (int)sqlCmd.ExecuteScalar() != 0;
        }

        /// <summary>
        /// Prior to returning User-specific reports, we need to determine the User's visibility settings.
        /// Pulls the ViewAllBoxes, ViewAllEmployees, ViewAllLocation values for a given User ID.
        /// </summary>
        /// <param name="dbConnection">SQL DB connection object</param>
        /// <param name="schedulerId">User Id to check for privileges for</param>
        /// <returns>Application information required for performing the User-specific report</returns>
        private ReportsViewerAdminPrivileges ReportsGetUserAdminPrivileges(SqlConnection dbConnection, int schedulerId)
        {
            // The CASE makes FullBoxViewer grant ViewAllBoxes on its own; otherwise the value is
            // FullBoxAccess. Other flags are read as they are, and ZoneId may be null.
            const string userPrivilegesSql = @" SELECT
                    CASE WHEN ap.FullBoxViewer = '1' THEN '1' ELSE ap.FullBoxAccess END AS ViewAllBoxes,
                    ap.DisplayEmployeeList AS ViewAllEmployees,
                    ap.LocationsViewAll AS ViewAllLocations,
                    ap.AdminEventsViewer AS ViewAdminEvents,
                    ap.ZoneAdmin AS ZoneAdmin,
                    e.ZoneId AS ZoneId

                    FROM Employees e
                    INNER JOIN AdminProfiles ap on ap.ProfileId = e.ProfileId

                        Where e.EmployeeId = @employeeId";

            // Build a SQL connection to run the query
            SqlCommand schedulerDetailsSelectCommand = new SqlCommand(userPrivilegesSql, dbConnection);
            schedulerDetailsSelectCommand.Parameters.Add(new SqlParameter("@employeeId", schedulerId));

            using (SqlDataReader schedulerDetailsReader = schedulerDetailsSelectCommand.ExecuteReader())
            {
                // If the employee id is not found, the privileges object is returned with its
                // default values and no flags are read.
                ReportsViewerAdminPrivileges privileges = new ReportsViewerAdminPrivileges();
                if (schedulerDetailsReader.Read())
                {
                    // Convert.ToBoolean throws on DBNull, so these flag columns must be non-null;
                    // only ZoneId is null-checked and left unset when null.
                    privileges.ViewAllBoxes = Convert.ToBoolean(schedulerDetailsReader["ViewAllBoxes"]);
                    privileges.ViewAllEmployees = Convert.ToBoolean(schedulerDetailsReader["ViewAllEmployees"]);
                    privileges.ViewAllLocations = Convert.ToBoolean(schedulerDetailsReader["ViewAllLocations"]);
                    privileges.ViewAdminEvents = Convert.ToBoolean(schedulerDetailsReader["ViewAdminEvents"]);
                    privileges.ZoneAdmin = Convert.ToBoolean(schedulerDetailsReader["ZoneAdmin"]);
                    if (!Convert.IsDBNull(schedulerDetailsReader["ZoneId"]))
                    {
                        privileges.ZoneId = Convert.ToInt32(schedulerDetailsReader["ZoneId"]);
                    }
                }

                return privileges;
            }
        }

        /// <summary>
        /// Checks if the User has explicit box access (either through being an Admin)
        /// or having a specific visibility into that box/group supersets.
        /// </summary>
        /// <param name="dbConnection">SQL DB connection object</param>
        /// <param name="schedulerId">User ID to check visibility for</param>
        /// <param name="serialNumber">Box Serial Number to check visibility for</param>
        /// <returns>true if the User is able to see the specific box, false otherwise</returns>
        private bool ReportsCanUserViewBox(SqlConnection dbConnection, int schedulerId, string serialNumber)
        {
            // The base query already has a WHERE clause, so the visibility helper's AND clause
            // attaches correctly. The count is nonzero only when a box with this serial exists and
            // also passes the visibility condition.
            SqlCommand serialVisibilityQuery = new SqlCommand(
                " Select COUNT(*) FROM Boxes b WHERE b.SerialNumber = @serialNumber", dbConnection);
            serialVisibilityQuery.Parameters.Add(new SqlParameter("@serialNumber", serialNumber));

            ReportsAddBoxVisibilityQuery(serialVisibilityQuery, schedulerId);

            int count = (int)serialVisibilityQuery.ExecuteScalar();

            return count != 0;
        }

        /// <summary>
        /// Formats the reader's name columns as "Last, First M., Title". Example: lastName "Doe",
        /// firstName "Jane", middleName "Q", title empty gives "Doe, Jane Q.". Returns null when
        /// lastName is null. The first name, middle name and title are each skipped when null or
        /// empty. All four columns must exist in the reader, or the indexer throws.
        /// </summary>
        private string ReportsExtractEmployeeName(SqlDataReader dr)
        {
            if (!Convert.IsDBNull(dr["lastName"]))
            {
                StringBuilder employeeName = new StringBuilder();
                employeeName.Append(Convert.ToString(dr["lastName"]));

                if (!Convert.IsDBNull(dr["firstName"]))
                {
                    string firstName = Convert.ToString(dr["firstName"]);
                    if (!string.IsNullOrEmpty(firstName))
                    {
                        employeeName.Append(string.Format(", {0}", firstName));
                    }
                }

                if (!Convert.IsDBNull(dr["middleName"]))
                {
                    string middleName = Convert.ToString(dr["middleName"]);
                    if (!string.IsNullOrEmpty(middleName))
                    {
                        // The whole middle name is written with a period after it, not shortened
                        // to an initial.
                        employeeName.Append(string.Format(" {0}.", middleName));
                    }
                }

                if (!Convert.IsDBNull(dr["title"]))
                {
                    string title = Convert.ToString(dr["title"]);
                    if (!string.IsNullOrEmpty(title))
                    {
                        employeeName.Append(string.Format(", {0}", title));
                    }
                }
                return employeeName.ToString();
            }

            return null;
        }

        /// <summary>
        /// Same formatting as ReportsExtractEmployeeName, but it reads the ae-prefixed columns that
        /// the report query supplies for the affected employee.
        /// </summary>
        private string ReportsExtractAffectedEmployeeName(SqlDataReader dr)
        {
            if (!Convert.IsDBNull(dr["aelastName"]))
            {
                StringBuilder aeName = new StringBuilder();
                aeName.Append(Convert.ToString(dr["aelastName"]));

                if (!Convert.IsDBNull(dr["aefirstName"]))
                {
                    string firstName = Convert.ToString(dr["aefirstName"]);
                    if (!string.IsNullOrEmpty(firstName))
                    {
                        aeName.Append(string.Format(", {0}", firstName));
                    }
                }

                if (!Convert.IsDBNull(dr["aemiddleName"]))
                {
                    string middleName = Convert.ToString(dr["aemiddleName"]);
                    if (!string.IsNullOrEmpty(middleName))
                    {
                        aeName.Append(string.Format(" {0}.", middleName));
                    }
                }

                if (!Convert.IsDBNull(dr["aetitle"]))
                {
                    string title = Convert.ToString(dr["aetitle"]);
                    if (!string.IsNullOrEmpty(title))
                    {
                        aeName.Append(string.Format(", {0}", title));
                    }
                }

                return aeName.ToString();
            }

            return null;
        }
        #endregion
    }
}
