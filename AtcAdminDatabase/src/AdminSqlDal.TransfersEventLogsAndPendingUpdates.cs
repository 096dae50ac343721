/*
 * Moves employees, box memberships and issued tools from one profile or owner to another. It also
 * reads and writes the event log and queues work in PendingUpdates for boxes to pick up. The
 * profile and tool migrations write EventLog rows and PendingUpdates MERGEs while the affected
 * rows still carry the old id, and only then reassign or delete them. Every PendingUpdates write
 * is a MERGE on box serial plus a tool id, the BoxUpdate flag or an employee id, so repeating it
 * refreshes DateUpdated instead of adding a row. Event log reads go by id range, by date range or
 * by whole days.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AtcDataContracts;
using AlriTra.Common;

namespace AtcAdminDatabase
{
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        /// <summary>
        /// Moves every employee on an admin profile to another profile, logs one event per moved
        /// employee, deletes the old profile and returns the moved employee ids.
        /// </summary>
        public List<int> MigrateAdminProfile(int oldProfileId, int newProfileId, int responsibleEmployeeId, string logStatement, DateTime currentTime)
        {
            // Read before the batch runs: once the UPDATE below has run, no employee still has the
            // old profile id, so this list is the only record of who moved.
            var profilesUpdated = mAtcAdminContext.ExecuteStoreQuery<int>(@"
                SELECT EmployeeId
                FROM Employees
                WHERE 
                    Employees.ProfileId = @oldProfileId
                ", new SqlParameter("@oldProfileId", oldProfileId)).ToList();

            // Box updates are queued only when the two profiles differ in FullBoxAccess. For
            // example, old 1 and new 0 queues every active box, while both 1 queues none. The
            // EventLog insert and the UPDATE both select on the old profile id, so the insert must
            // come first. The profile row is deleted last, after no employee refers to it.
            mAtcAdminContext.ExecuteStoreCommand(@"
                DECLARE @oldBoxesAffected bit, @newBoxesAffected bit;

                SELECT @oldBoxesAffected = FullBoxAccess
                    FROM AdminProfiles
                    WHERE ProfileId = @oldProfileId
                SELECT @newBoxesAffected = FullBoxAccess
                    FROM AdminProfiles
                    WHERE ProfileId = @newProfileId

                IF @oldBoxesAffected != @newBoxesAffected
                BEGIN
                    MERGE PendingUpdates AS pu
                      USING
                        (SELECT SerialNumber FROM Boxes
                            WHERE Boxes.Deactivated = 0) AS Source
                      ON (pu.BoxUpdate = 1 AND pu.BoxSerialNumber = Source.SerialNumber)
                      WHEN MATCHED THEN
                        UPDATE SET DateUpdated = @currentTime
                      WHEN NOT MATCHED BY TARGET THEN
                        INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                        VALUES (Source.SerialNumber, NULL, 1, NULL, @currentTime);
                END

                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, AffectedEmployeeId, Data, ActionId)
                SELECT @currentTime, NULL, NULL, @actionEmployeeId, NULL, Employees.EmployeeId, @logMessage, @actionCode
                FROM Employees
                WHERE 
                    Employees.ProfileId = @oldProfileId

                UPDATE Employees
                SET
                    ProfileId = @newProfileId
                WHERE
                    ProfileId = @oldProfileId

                DELETE FROM AdminProfiles
                WHERE ProfileId = @oldProfileId
            ",
                             new SqlParameter("@currentTime", currentTime),
                             new SqlParameter("@actionEmployeeId", responsibleEmployeeId),
                             new SqlParameter("@actionCode", 10256),
                             new SqlParameter("@oldProfileId", oldProfileId),
                             new SqlParameter("@newProfileId", newProfileId),
                             new SqlParameter("@logMessage", logStatement));
            // Empty when no employee had the old profile; the batch has still deleted that
            // profile.
            return profilesUpdated;
        }

        /// <summary>
        /// Moves every box and group membership from one device profile to another and returns
        /// event log entries that mirror the rows the SQL writes to EventLog.
        /// </summary>
        public List<WcfEventLog> MigrateDeviceProfile(int oldProfileId, int newProfileId, int responsibleEmployeeId, string logStatement, DateTime currentTime)
        {
            // Both queries below run and materialize through ToList before the batch, because the
            // batch repoints or deletes the rows they select on the old profile id.
            var eventLogs = new List<WcfEventLog>();

            // add employees_boxes updates
            eventLogs.AddRange(mAtcAdminContext.Employees_Boxes.Where(eb => eb.ProfileId == oldProfileId).Select(
                eb => new WcfEventLog
                {
                    ActionId = (int)DranoRio.LogActions.EmployeeBoxChange,
                    AffectedEmployeeId = eb.EmployeeId,
                    EmployeeId = responsibleEmployeeId,
                    EventTime = currentTime,
                    SerialNumber = eb.SerialNumber,
                    Data = logStatement
                }).ToList());

            // add employees_groups updates
            eventLogs.AddRange(mAtcAdminContext.Employees_Groups.Include("Groups").Where(eb => eb.ProfileId == oldProfileId).Select(
                eb => new WcfEventLog
                {
                    ActionId = (int)DranoRio.LogActions.GroupEmployeeChange,
                    AffectedEmployeeId = eb.EmployeeId,
                    EmployeeId = responsibleEmployeeId,
                    EventTime = currentTime,
                    Data = logStatement,
                    GroupId = eb.GroupId
                }).ToList());

            // get the no access profile
            var noAccessProfileId = mAtcAdminContext.BoxProfiles.Where(p => p.Name == ProfileConsts.NoAccess).Select(p => p.ProfileId).First();

            // Looks up the profile named NoAccess first; First throws if none exists, and then no
            // SQL runs. The batch queues a box update for every active box unconditionally, then
            // logs box and group memberships in one insert. UNION also drops identical rows.
            // Moving to the NoAccess profile deletes the memberships instead of repointing them.
            // Either way the old profile is deleted last.
            mAtcAdminContext.ExecuteStoreCommand(@"
                MERGE PendingUpdates AS pu
                    USING
                    (SELECT SerialNumber FROM Boxes
                        WHERE Boxes.Deactivated = 0) AS Source
                    ON (pu.BoxUpdate = 1 AND pu.BoxSerialNumber = Source.SerialNumber)
                    WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @currentTime
                    WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SerialNumber, NULL, 1, NULL, @currentTime);

                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, AffectedEmployeeId, Data, ActionId)
                    SELECT @currentTime, NULL, Employees_Boxes.Serialnumber, @actionEmployeeId, NULL, Employees_Boxes.EmployeeId, @logMessage, @boxActionCode
                        FROM Employees_Boxes
                        Where ProfileId = @oldProfileId
                    UNION
                    SELECT @currentTime, NULL, NULL, @actionEmployeeId, NULL, Employees_Groups.EmployeeId, Groups.Name + ': ' + @logMessage, @groupActionCode
                        FROM Employees_Groups
                        INNER JOIN Groups
                            ON Employees_Groups.GroupId = Groups.GroupId
                        Where ProfileId = @oldProfileId

                IF @newProfileId = @noAccessId
                    BEGIN

                        DELETE FROM Employees_Boxes
                        WHERE ProfileId = @oldProfileId

                        DELETE FROM Employees_Groups
                        WHERE ProfileId = @oldProfileId

                    END
                ELSE
                    BEGIN

                        UPDATE Employees_Boxes
                        SET
                            ProfileId = @newProfileId
                        WHERE
                            ProfileId = @oldProfileId

                        UPDATE Employees_Groups
                        SET
                            ProfileId = @newProfileId
                        WHERE
                            ProfileId = @oldProfileId

                    END

                DELETE FROM BoxProfiles
                WHERE ProfileId = @oldProfileId
            ",
                             new SqlParameter("@currentTime", currentTime),
                             new SqlParameter("@actionEmployeeId", responsibleEmployeeId),
                             new SqlParameter("@boxActionCode", 10248),
                             new SqlParameter("@groupActionCode", 10249),
                             new SqlParameter("@oldProfileId", oldProfileId),
                             new SqlParameter("@newProfileId", newProfileId),
                             new SqlParameter("@logMessage", logStatement),
                             new SqlParameter("@noAccessId", noAccessProfileId));

            // Box entries carry SerialNumber and group entries carry GroupId, matching the two
            // halves of the SQL insert.
            return eventLogs;
        }

        /// <summary>
        /// Reassigns every tool issued to one employee to another. For each tool it logs the move
        /// and queues a tool update for its box, then returns the tools that moved.
        /// </summary>
        public List<ToolIdentifier> ToolTransferAllEmployeeTools(int oldEmployeeId, int newEmployeeId, int responsibleEmployeeId, string logStatement, DateTime currentTime)
        {
            // Captured before the batch, because the final UPDATE leaves no IssuedTools row with
            // the old owner id.
            var toolsTransfered = mAtcAdminContext.IssuedTools.Where(it => it.EmployeeId == oldEmployeeId).Select(it => new ToolIdentifier()
            {
                ToolId = it.ToolID,
                SerialNumber = it.SerialNumber
            }).ToList();

            // The log insert and the MERGE both select issued tools by the old owner, so they must
            // run before the UPDATE. The join to Tools supplies the drawer. An issued tool without
            // a matching Tools row gets no log entry but is still queued and reassigned.
            // AffectedEmployeeId records the new owner.
            mAtcAdminContext.ExecuteStoreCommand(@"
                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, AffectedEmployeeId, Data, ActionId)
                SELECT @currentTime, IssuedTools.ToolId, IssuedTools.SerialNumber, @actionEmployeeId, Tools.Drawer, @newOwnerId, @logMessage, @actionCode
                FROM IssuedTools
                INNER JOIN Tools ON IssuedTools.ToolId = Tools.ToolId AND IssuedTools.SerialNumber = Tools.SerialNumber
                WHERE IssuedTools.EmployeeId = @oldOwnerId

                MERGE PendingUpdates AS pu
                  USING
                    (SELECT ToolId, SerialNumber
                        FROM IssuedTools
                        WHERE EmployeeId = @oldOwnerId) AS Source
                  ON (pu.ToolId = Source.ToolId AND pu.BoxSerialNumber = Source.SerialNumber)
                  WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @currentTime
                  WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SerialNumber, Source.ToolId, NULL, NULL, @currentTime);

                UPDATE IssuedTools
                SET
                    EmployeeId = @newOwnerId
                WHERE
                    EmployeeId = @oldOwnerId
            ",
                             new SqlParameter("@currentTime", currentTime),
                             new SqlParameter("@actionEmployeeId", responsibleEmployeeId),
                             new SqlParameter("@newOwnerId", newEmployeeId),
                             new SqlParameter("@actionCode", 8200),
                             new SqlParameter("@oldOwnerId", oldEmployeeId),
                             new SqlParameter("@logMessage", logStatement));

            // Holds the tools issued to the old owner when the method started; empty if there were
            // none.
            return toolsTransfered;
        }

        /// <summary>
        /// Single-tool form of the transfer above, for one tool identified by tool id and box
        /// serial.
        /// </summary>
        public void ToolTransferSingleTool(int toolId, int oldEmployeeId, int newEmployeeId, int responsibleEmployeeId, string serialNumber, string logStatement, DateTime currentTime)
        {
            // The log row comes from Tools, so no event is written if the tool id and serial pair
            // has no Tools row. The VALUES source makes the MERGE act on exactly one key. The
            // UPDATE changes ownership only while the tool is still issued to oldEmployeeId.
            // Otherwise the log and pending update are still written, but nothing is reassigned.
            mAtcAdminContext.ExecuteStoreCommand(@"
                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, AffectedEmployeeId, Data, ActionId)
                SELECT @currentTime, @toolId, @serialNumber, @actionEmployeeId, Tools.Drawer, @newOwnerId, @logMessage, @actionCode
                FROM Tools
                WHERE Tools.ToolId = @toolId
                 AND  Tools.SerialNumber = @serialNumber

                MERGE PendingUpdates AS pu
                  USING (values (@toolId, @serialNumber))
                  AS Source (ID, SN)
                  ON (pu.ToolId = Source.ID AND pu.BoxSerialNumber = Source.SN)
                  WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @currentTime
                  WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SN, SOURCE.ID, NULL, NULL, @currentTime);

                UPDATE IssuedTools
                SET
                    EmployeeId = @newOwnerId
                WHERE
                    EmployeeId = @oldOwnerId
                   AND
                    ToolId = @toolId
                   AND
                    SerialNumber = @serialNumber
    
            ",
                             new SqlParameter("@currentTime", currentTime),
                             new SqlParameter("@actionEmployeeId", responsibleEmployeeId),
                             new SqlParameter("@newOwnerId", newEmployeeId),
                             new SqlParameter("@actionCode", 8200),
                             new SqlParameter("@oldOwnerId", oldEmployeeId),
                             new SqlParameter("@logMessage", logStatement),
                             new SqlParameter("@serialNumber", serialNumber),
                             new SqlParameter("@toolId", toolId));
        }

        /// <summary>
        /// Counts the employee's issued tools that are not deactivated and whose detection type is
        /// the vision flag.
        /// </summary>
        public int IssuedToolCountFromCameraSystemForEmployee(int empId)
        {
            // COUNT always yields one row, so First always has a value. The detection type is
            // compared for equality, not tested as a bit, so a tool whose type combines Vision
            // with another flag is not counted.
            return mAtcAdminContext.ExecuteStoreQuery<int>(@"
                    SELECT COUNT(*)
                    FROM IssuedTools it
                    JOIN Tools t ON it.SerialNumber = t.SerialNumber AND it.ToolId = t.ToolId
                    WHERE it.EmployeeId = @empId AND t.Deactivated != 1 AND t.DetectionType = @cameraSystemDetectionType
                ",
                                                                new SqlParameter("@empId", empId),
                                                                new SqlParameter("@cameraSystemDetectionType", DetectionTypeFlags.Vision)).First();
        }

        /// <summary>
        /// Returns every event between the start of startDate and the end of endDate; see
        /// GetSystemHistory for defaults.
        /// </summary>
        public List<WcfEventLog> GetEventLogs(DateTime? startDate, DateTime? endDate)
        {
            return GetSystemHistory(startDate, endDate);
        }

        /// <summary>
        /// Whole-day window query over EventLog, returning raw rows mapped to WcfEventLog by column
        /// name.
        /// </summary>
        private List<WcfEventLog> GetSystemHistory(DateTime? startDate, DateTime? endDate)
        {
            // A missing end date means the current UTC day.
            if (endDate == null)
            {
                endDate = DateTime.UtcNow.Date;
            }
            // A missing start date also means the current UTC day, so calling with two nulls
            // returns today's events.
            if (startDate == null)
            {
                startDate = DateTime.UtcNow.Date;
            }

            // Widens the end by one day so the end day is covered. If both dates are the same
            // midnight D, the window runs from D 00:00 up to D+1 00:00, and an event at exactly
            // D+1 00:00 is included by the <= bound.
            endDate = endDate.Value.AddDays(1);

            // Both bounds are inclusive. The selected column names must match WcfEventLog property
            // names for ExecuteStoreQuery to fill them.
            return
            mAtcAdminContext.ExecuteStoreQuery<WcfEventLog>(
            @"
                            SELECT 
                                EventLog.EventId,
                                EventLog.EventTime, 
                                EventLog.ToolId,
                                EventLog.SerialNumber,
                                EventLog.EmployeeId,
                                EventLog.ParentId,
                                EventLog.ChildId,
                                EventLog.Image,
                                EventLog.Drawer,
                                EventLog.Data,
                                EventLog.WorkOrder,
                                EventLog.AffectedEmployeeId,
                                EventLog.ActionId,
                                EventLog.GroupId
                            FROM 
                                EventLog 

                            WHERE 
                                EventLog.EventTime >= @StartTime AND EventLog.EventTime <= @EndTime",
                new SqlParameter("@StartTime", startDate),
                new SqlParameter("@EndTime", endDate))
                .ToList();
        }

        /// <summary>
        /// Returns events whose ids lie in fromIndex through toIndex inclusive, optionally limited
        /// to the given action ids.
        /// </summary>
        public List<EventLog> GetEventLogRange(int fromIndex, int toIndex, int[] filter)
        {
            // Clamps the upper bound to the highest stored id, for example a request for 1 to 500
            // with max id 320 becomes 1 to 320.
            var maxEventLogId = mAtcAdminContext.EventLogs.Max(d => d.EventId);
            if (toIndex > maxEventLogId)
            {
                toIndex = maxEventLogId;
            }
            // Loads every row in the range first; the action filter below runs in memory, not in
            // the database.
            var unfiltered = mAtcAdminContext.EventLogs.Where(d => fromIndex <= d.EventId && d.EventId <= toIndex).ToList();
            // A null filter means no filtering. An empty array is not null and returns an empty
            // list.
            if (filter == null)
            {
                return unfiltered;
            }
            else
            {
                return unfiltered.Where(x => filter.Contains(x.ActionId)).ToList();
            }
        }

        /// <summary>
        /// Highest EventId in the log; callers can pair it with GetEventLogRange to read new events
        /// by id.
        /// </summary>
        public int GetMaxEventLogId()
        {
            return mAtcAdminContext.EventLogs.Max(d => d.EventId);
        }

        /// <summary>
        /// Both time bounds are inclusive and used as given. Unlike GetSystemHistory, there is no
        /// widening to whole days. A null filter returns every row in the window.
        /// </summary>
        public List<EventLog> GetEventLogRangeByDates(DateTime fromTime, DateTime toTime, int[] filter)
        {
            var unfiltered = mAtcAdminContext.EventLogs.Where(d => fromTime <= d.EventTime && d.EventTime <= toTime).ToList();
            if (filter == null)
            {
                return unfiltered;
            }
            else
            {
                return unfiltered.Where(x => filter.Contains(x.ActionId)).ToList();
            }
        }
        /// <summary>
        /// Stores one event log row and returns its generated id. When the log carries region data,
        /// it also links the row to a ROI record, reusing the tool's current one when the
        /// coordinates match.
        /// </summary>
        public int SaveLogEvent(WcfEventLog wcfLog)
        {
            var eventLog = new EventLog();
            eventLog.LoadFromWcfEventLog(wcfLog);

            // Logs without region data skip all ROI handling and are saved as plain rows.
            var roi = wcfLog.RoiData;
            // check if roi already stored
            if (roi != null)
            {
                // Region data requires the log to carry a tool id; Value throws when it is null.
                int targetToolId = eventLog.ToolId.Value; // from log, toolid where tool was picked
                // For a ToolPocketSwap log the region belongs to the tool named in Data. Data that is not
                // an integer is logged and rejected, and nothing is saved.
                if (wcfLog.ActionId == (int)DranoRio.LogActions.ToolPocketSwap)
                    {
                        // if tool id is string, it will need to be parsed. in pocket swap tool rows the toolid is the old toold id
                        // and the data field is the new tool id
                        if (!Int32.TryParse(wcfLog.Data, out targetToolId))
                        {
                            Log.Write(Log.Type.ERROR, "Could not parse tool id for pocket swap target from {0}", wcfLog.LogInfo());
                            throw new ArgumentException("Data field cannot parse integer for tool pocket swap event");
                        }
                    }
                // Finds the tool by target tool id and the log's box serial, so for a pocket swap
                // it is the tool named in Data.
                var tool = mAtcAdminContext.Tools.Where(d => d.ToolId == targetToolId && d.SerialNumber.Equals(eventLog.SerialNumber)).FirstOrDefault();
                // if same roi, store same roi id to log (dont duplicate in rois table)
                if (tool.ROICoordinate != null && tool.ROICoordinate.x == roi.X && tool.ROICoordinate.y == roi.Y && tool.ROICoordinate.height == roi.Height && tool.ROICoordinate.width == roi.Width)
                {
                    // All four of x, y, width and height must equal the tool's current region to
                    // reuse its id; any one difference creates a new ROI row.
                    eventLog.RoiId = tool.RoiId;
                }
                else // if not same roi, then add new entry to rois table and use new entry id in event log
                {
                    var newRoi = new ROICoordinate()
                    {
                        x = roi.X,
                        y = roi.Y,
                        width = roi.Width,
                        height = roi.Height
                    };
                    // Saved immediately so the store assigns RoiId, which is then copied into the
                    // tool and the log.
                    mAtcAdminContext.ROICoordinates.AddObject(newRoi);
                    mAtcAdminContext.SaveChanges();
                    // Points the tool at the new region, so a later log with the same coordinates
                    // reuses this id instead of adding another row.
                    tool.RoiId = newRoi.RoiId;
                    eventLog.RoiId = newRoi.RoiId;
                }
            }
            mAtcAdminContext.EventLogs.AddObject(eventLog);
            // This save also persists the tool's RoiId change made above.
            mAtcAdminContext.SaveChanges();

            // EventId is filled in by SaveChanges.
            return eventLog.EventId;
        }

        /// <summary>
        /// Returns maintenance records whose due date is before today, eagerly loading each tool
        /// with its statuses, issue record, issue locations and other maintenance records.
        /// </summary>
        public List<CombinedMaintenance> GetAllOverdueMaintenanceDates()
        {
            // Uses the local date, not UTC; the strict < comparison means a record due today is
            // not yet overdue.
            var today = DateTime.Now.Date;
            return mAtcAdminContext.CombinedMaintenances.
                Include("Tool").Include("Tool.ToolStatuses").
                    Include("Tool.IssuedTool").Include("Tool.CombinedMaintenances").
                    Include("Tool.IssuedTool.ParentLocation").Include("Tool.IssuedTool.ChildLocation")
                   .Where(
                      main => (main.DueDate < today))
                  .ToList();
        }

        /// <summary>
        /// Matches the box serial without regard to case and skips rows that have no box serial.
        /// </summary>
        public List<PendingUpdate> GetPendingUpdatesForBox(string serialNumber)
        {
            return mAtcAdminContext.PendingUpdates.Where(d => d.BoxSerialNumber != null && d.BoxSerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        /// <summary>
        /// Queues a tool update for each active tool in one drawer of one box; tools that already
        /// have a pending row only get a fresh DateUpdated.
        /// </summary>
        public void AddPendingUpdateAllToolsInDrawer(string serialNumber, int drawer)
        {
            try
            {
                mAtcAdminContext.ExecuteStoreCommand(@"MERGE PendingUpdates AS pu
                USING (SELECT ToolId, SerialNumber FROM Tools
                        WHERE Tools.SerialNumber = @serialNumber AND Tools.Drawer = @drawer AND Tools.Deactivated = 'false') AS Source
                ON (pu.ToolId = Source.ToolId AND pu.BoxSerialNumber = Source.SerialNumber)
                WHEN MATCHED THEN
                UPDATE SET DateUpdated = @dateNow
                WHEN NOT MATCHED BY TARGET THEN
                INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                VALUES (Source.SerialNumber, Source.ToolId, NULL, NULL, @dateNow);",
                    new SqlParameter("@serialNumber", serialNumber),
                    new SqlParameter("@drawer", drawer), new SqlParameter("@dateNow", DateTime.UtcNow));
            }
            catch (Exception e)
            {
                // Logs the error and rethrows with the original stack, so callers still see the
                // failure.
                Log.Write("failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Same as the drawer variant but covers every active tool on the box.
        /// </summary>
        public void AddPendingUpdateAllToolsInDevice(string serialNumber)
        {
            try
            {
                mAtcAdminContext.ExecuteStoreCommand(@"MERGE PendingUpdates AS pu
                USING (SELECT ToolId, SerialNumber FROM Tools
                        WHERE Tools.SerialNumber = @serialNumber AND Tools.Deactivated = 'false') AS Source
                ON (pu.ToolId = Source.ToolId AND pu.BoxSerialNumber = Source.SerialNumber)
                WHEN MATCHED THEN
                UPDATE SET DateUpdated = @dateNow
                WHEN NOT MATCHED BY TARGET THEN
                INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                VALUES (Source.SerialNumber, Source.ToolId, NULL, NULL, @dateNow);",
                    new SqlParameter("@serialNumber", serialNumber), new SqlParameter("@dateNow", DateTime.UtcNow));
            }
            catch (Exception e)
            {
                Log.Write("failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Queues tool updates for all active tools with the given default part number, across
        /// every box.
        /// </summary>
        public void AddPendingUpdateAllToolsWithDefaultPartNumber(string defaultPartNumber)
        {
            try
            {
                mAtcAdminContext.ExecuteStoreCommand(@"MERGE PendingUpdates AS pu
                  USING (SELECT ToolId, SerialNumber FROM Tools
                         WHERE Tools.DefaultPartNumber = @partNumber AND Tools.Deactivated = 'false') AS Source
                  ON (pu.ToolId = Source.ToolId AND pu.BoxSerialNumber = Source.SerialNumber)
                  WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @dateNow
                  WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SerialNumber, Source.ToolId, NULL, NULL, @dateNow);",
                    new SqlParameter("@partNumber", defaultPartNumber), new SqlParameter("@dateNow", DateTime.UtcNow));
            }
            catch (Exception e)
            {
                Log.Write("failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Queues a box update, keyed by serial with BoxUpdate set, for every box that is not
        /// deactivated.
        /// </summary>
        public void AddPendingBoxUpdateToAllActiveDevices()
        {
            try
            {
                mAtcAdminContext.ExecuteStoreCommand(@"MERGE PendingUpdates AS pu
                  USING (SELECT SerialNumber FROM Boxes
                         WHERE Boxes.Deactivated = 'false') AS Source
                  ON (pu.BoxUpdate = 'true' AND pu.BoxSerialNumber = Source.SerialNumber)
                  WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @dateNow
                  WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SerialNumber, NULL, 'true', NULL, @dateNow);",
                    new SqlParameter("@dateNow", DateTime.UtcNow));
            }
            catch (Exception e)
            {
                Log.Write("failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Queues box updates for active boxes served by the given local file server and returns
        /// their serial numbers.
        /// </summary>
        public List<string> AddPendingBoxUpdateForDevicesAssociatedWithLFS(WcfLocalFileServer lfs)
        {
            try
            {
                // A box is served by the server through its group when InheritedOptions names a
                // group with that server. A box with no matching group is served through its own
                // LocalFileServerId. For example, a box whose group points at server 7 counts for
                // 7 even if its own column says 3.
                mAtcAdminContext.ExecuteStoreCommand(@"MERGE PendingUpdates AS pu
                  USING (SELECT SerialNumber FROM Boxes
                         LEFT JOIN Groups
                         ON Boxes.InheritedOptions=Groups.GroupId
                         WHERE Boxes.Deactivated = 'false'
                            AND ((Groups.GroupId IS NULL AND Boxes.LocalFileServerId = @lfsId)
                                    OR (Groups.LocalFileServerId = @lfsId))) AS Source
                  ON (pu.BoxUpdate = 'true' AND pu.BoxSerialNumber = Source.SerialNumber)
                  WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @dateNow
                  WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SerialNumber, NULL, 'true', NULL, @dateNow);",
                    new SqlParameter("@dateNow", DateTime.UtcNow),
                    new SqlParameter("@lfsId", lfs.Id));

                // Re-runs the same selection as the MERGE source to return the serials that were
                // queued.
                var sns = mAtcAdminContext.ExecuteStoreQuery<string>(@"
                SELECT SerialNumber FROM Boxes
                         LEFT JOIN Groups
                         ON Boxes.InheritedOptions=Groups.GroupId
                         WHERE Boxes.Deactivated = 'false'
                            AND ((Groups.GroupId IS NULL AND Boxes.LocalFileServerId = @lfsId)
                                    OR (Groups.LocalFileServerId = @lfsId))",
                                                                 new SqlParameter("@lfsId", lfs.Id)).ToList();
                return sns;
            }
            catch (Exception e)
            {
                Log.Write("failed: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Queues an update for one employee on every active box, keyed by employee id and box
        /// serial. Unlike the other queue methods, failures here propagate without being logged.
        /// </summary>
        public void AddPendingEmployeeUpdateToAllActiveDevices(int employeeId)
        {
            mAtcAdminContext.ExecuteStoreCommand(@"MERGE PendingUpdates AS pu
                USING (SELECT SerialNumber FROM Boxes
                        WHERE Boxes.Deactivated = 'false') AS Source
                ON (pu.EmployeeId = @employeeId AND pu.BoxSerialNumber = Source.SerialNumber)
                WHEN MATCHED THEN
                UPDATE SET DateUpdated = @dateNow
                WHEN NOT MATCHED BY TARGET THEN
                INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                VALUES (Source.SerialNumber, NULL, NULL, @employeeId, @dateNow);",
                new SqlParameter("@employeeId", employeeId), new SqlParameter("@dateNow", DateTime.UtcNow));
        }
    }
}
