/*
 * Data-access code for one automated tool cabinet system: it swaps tool pockets, restores drawer
 * defaults, groups notification subscriptions, stores region-of-interest coordinates and tracks
 * issued-tool custody. Most methods read and change entities through the object context
 * mAtcAdminContext, and those changes reach the database only when SaveChanges runs. The bulk
 * operations send raw SQL through ExecuteStoreQuery and ExecuteStoreCommand, which run at once and
 * bypass change tracking. Each SQL batch follows the same order: write EventLog rows, upsert
 * PendingUpdates, then change the rows. The later UPDATE changes the very columns the earlier
 * WHERE clauses filter on, so that order must be kept.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace AtcAdminDatabase
{
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        #region Tool transfer

        /// <summary>
        /// Exchanges the ROI links of two tools in the same box. First throws if either tool id is
        /// not found for that serial number, and the change is saved before returning.
        /// </summary>
        public void ToolPocketSwap(int toolIdA, int toolIdB, string serialNumber)
        {
            Tool toolA = mAtcAdminContext.Tools.Where(t => t.ToolId == toolIdA && t.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).First();
            Tool toolB = mAtcAdminContext.Tools.Where(t => t.ToolId == toolIdB && t.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).First();
            // The old value is held first because assigning toolA's RoiId would otherwise lose it.
            // Example: A has 5 and B has 9, which gives A 9 and B 5. A null RoiId is swapped like
            // any other value.
            int? roiIdA = toolA.RoiId;
            toolA.RoiId = toolB.RoiId;
            toolB.RoiId = roiIdA;
            mAtcAdminContext.SaveChanges();
        }

        #endregion Tool transfer

        #region Drawer tilt

        /// <summary>
        /// ISNULL(MAX(...),0) yields 0 when the box has no active tools, so callers get 0 rather
        /// than a missing row. FirstOrDefault would also give 0 if no row came back.
        /// </summary>
        public int GetHighestActiveDrawerNum(string serialNumber)
        {
            return mAtcAdminContext.ExecuteStoreQuery<int>("SELECT ISNULL(MAX(Drawer),0) FROM Tools Where SerialNumber = @serialNumber AND Deactivated = 0", new SqlParameter("@serialNumber", serialNumber)).FirstOrDefault();
        }

        /// <summary>
        /// Returns each drawer number once when at least one active tool in it has a NULL
        /// DefaultPartNumber. The list is empty when there are none.
        /// </summary>
        public List<int> GetDrawersWithActiveNullDefaultPartNumbers(string serialNumber)
        {
            return mAtcAdminContext.ExecuteStoreQuery<int>("SELECT DISTINCT Drawer FROM Tools Where SerialNumber = @serialNumber AND DefaultPartNumber IS NULL AND Deactivated = 0", new SqlParameter("@serialNumber", serialNumber)).ToList();
        }

        public void InventoryRestoreDefaults(string serialNumber, DateTime currentTime, string changeSymbol, int responsibleEmployeeId)
        {
            // Runs as one batch. Rows with a NULL DefaultPartNumber fail the <> ' ' test and are
            // skipped. SQL Server ignores trailing spaces when comparing, so an empty default is
            // skipped as well. Deactivated tools are not filtered out.
            const string sql = @"
                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, Data, ActionId)
                SELECT @currentTime, Tools.ToolId, Tools.SerialNumber, @actionEmployeeId, Tools.Drawer, Tools.PartNumber + @changeSymbol + Tools.DefaultPartNumber, @actionCode1
                FROM Tools
                WHERE Tools.SerialNumber = @serialNumber
                    AND Tools.DefaultPartNumber <> ' '
                    AND Tools.DefaultPartNumber != Tools.PartNumber

                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, Data, ActionId)
                SELECT @currentTime, Tools.ToolId, Tools.SerialNumber, @actionEmployeeId, Tools.Drawer, Tools.ToolName + @changeSymbol + Tools.DefaultToolName, @actionCode2
                FROM Tools
                WHERE Tools.SerialNumber = @serialNumber
                    AND Tools.DefaultPartNumber <> ' '
                    AND Tools.DefaultToolName != Tools.ToolName

                MERGE PendingUpdates AS pu
                  USING
                    (SELECT ToolId, SerialNumber
                        FROM Tools
                        WHERE SerialNumber = @serialNumber
                            AND Tools.DefaultPartNumber <> ' '
                            AND (Tools.DefaultPartNumber != Tools.PartNumber
                                    OR Tools.DefaultToolName != Tools.ToolName)) AS Source
                  ON (pu.ToolId = Source.ToolId AND pu.BoxSerialNumber = Source.SerialNumber)
                  WHEN MATCHED THEN
                    UPDATE SET DateUpdated = @currentTime
                  WHEN NOT MATCHED BY TARGET THEN
                    INSERT (BoxSerialNumber, ToolId, BoxUpdate, EmployeeId, DateUpdated)
                    VALUES (Source.SerialNumber, Source.ToolId, NULL, NULL, @currentTime);

                UPDATE Tools
                SET
                    PartNumber = DefaultPartNumber,                    
                    ToolName = DefaultToolName                    
                WHERE
                    SerialNumber = @serialNumber
                        AND Tools.DefaultPartNumber <> ' '
                        AND (Tools.DefaultPartNumber != Tools.PartNumber
                                OR Tools.DefaultToolName != Tools.ToolName)
            ";

            // Data is logged as old value, then changeSymbol, then default. Example: part "P-1",
            // symbol "->" and default "P-2" are logged as "P-1->P-2". The two action codes are
            // passed as the int values of the LogActions enum.
            mAtcAdminContext.ExecuteStoreCommand(sql, new SqlParameter("@currentTime", currentTime),
                                                      new SqlParameter("@actionEmployeeId", responsibleEmployeeId),
                                                      new SqlParameter("@actionCode1", (int)DranoRio.LogActions.PartNumberChange),
                                                      new SqlParameter("@actionCode2", (int)DranoRio.LogActions.ToolNameChange),
                                                      new SqlParameter("@changeSymbol", changeSymbol),
                                                      new SqlParameter("@serialNumber", serialNumber));
        }

        #endregion Drawer tilt
        
        #region Notifications

        /// <summary>
        /// Folds the flat Notifications table into one WcfNotification per distinct (employee,
        /// employee group, serial number, device group) combination. Each row's event goes into
        /// that object's email and/or text arrays. Example: rows (emp 3, X, email) and (emp 3, Y,
        /// email+text) become one object with EmailEvents [X, Y] and TextEvents [Y]. Rows whose
        /// EventId is not a defined NotificationEvents value are left out.
        /// </summary>
        public List<AtcDataContracts.WcfNotification> GetNotifications()
        {
            // The whole table is loaded and grouped in memory, and each row does a linear search
            // of the groups built so far.
            List<Notification> notifications = mAtcAdminContext.Notifications.Select(d => d).ToList();
            List<AtcDataContracts.WcfNotification> notify = new List<AtcDataContracts.WcfNotification>();
            foreach (Notification ns in notifications)
            {
                if (Enum.IsDefined(typeof(AlriTra.Common.NotificationEvents), ns.EventId))
                {
                    // if there is a notify that has the same information as this current notification, we can just add the notification ids
                    // if the employee id, employee group id, serial number, or device group id are different, then we add a new notification
                    AtcDataContracts.WcfNotification currentNotification = notify.FirstOrDefault(n => n.AssociatedEmployeeId == ns.EmployeeId
                                                                                                    && n.AssociatedEmployeeGroupId == ns.EmployeeGroupId
                                                                                                    && n.AssociatedDeviceSerialNumber == ns.SerialNumber
                                                                                                    && n.AssociatedDeviceGroupId == ns.GroupId);
                    // The serial number match here uses ==, so serial numbers that differ only in
                    // case start separate groups.
                    if (currentNotification == null)
                    {
                        // Starting with empty arrays lets the appends below call ToList without
                        // any null checks.
                        currentNotification = new AtcDataContracts.WcfNotification(new AlriTra.Common.NotificationEvents[0], new AlriTra.Common.NotificationEvents[0], ns.EmployeeId, ns.EmployeeGroupId, ns.SerialNumber, ns.GroupId);
                        notify.Add(currentNotification);
                    }

                    // add the email
                    if (ns.Email)
                    {
                        // Arrays can't grow, so each append copies to a list, adds the event and
                        // copies back.
                        List<AlriTra.Common.NotificationEvents> emailEvents = currentNotification.EmailEvents.ToList();
                        emailEvents.Add((AlriTra.Common.NotificationEvents)ns.EventId);
                        currentNotification.EmailEvents = emailEvents.ToArray();
                    }

                    // and text
                    if (ns.Text)
                    {
                        List<AlriTra.Common.NotificationEvents> textEvents = currentNotification.TextEvents.ToList();
                        textEvents.Add((AlriTra.Common.NotificationEvents)ns.EventId);
                        currentNotification.TextEvents = textEvents.ToArray();
                    }
                }
            }

            return notify;
        }

        /// <summary>
        /// Returns every row unfiltered, including rows whose EventId is not a defined event.
        /// </summary>
        public List<Notification> GetNotificationsInSystem()
        {
            return mAtcAdminContext.Notifications.Select(d => d).ToList();
        }

        public Notification GetNotificationFromId(int notificationId)
        {
            // Returns null when no row has that id.
            return mAtcAdminContext.Notifications.Where(d => d.NotificationId == notificationId).FirstOrDefault();
        }

        /// <summary>
        /// Reads the rows for exactly one combination of the four keys. The rows are materialized
        /// before filtering, so the case-insensitive serial match and Enum.IsDefined run in memory,
        /// not in SQL. Two null serial numbers match through ==.
        /// </summary>
        public AtcDataContracts.WcfNotification NotificationGet(AtcDataContracts.WcfNotification notification)
        {
            // we are fetching notifications for one particular employee id, employee group id, serial number, or device group id combinations
            List<Notification> notifications = mAtcAdminContext.Notifications.Select(n => n).ToList().Where(n =>    n.EmployeeId == notification.AssociatedEmployeeId &&
                                                                                                                    n.EmployeeGroupId == notification.AssociatedEmployeeGroupId &&
                                                                                                                    n.GroupId == notification.AssociatedDeviceGroupId &&
                                                                                                                    (n.SerialNumber == notification.AssociatedDeviceSerialNumber || 
                                                                                                                        n.SerialNumber != null && n.SerialNumber.Equals(notification.AssociatedDeviceSerialNumber, StringComparison.OrdinalIgnoreCase)) &&
                                                                                                                     Enum.IsDefined(typeof(AlriTra.Common.NotificationEvents), n.EventId)).ToList();

            // create a notification, if there is a notification
            AtcDataContracts.WcfNotification outNotification = new AtcDataContracts.WcfNotification(new AlriTra.Common.NotificationEvents[0], new AlriTra.Common.NotificationEvents[0], notification.AssociatedEmployeeId, notification.AssociatedEmployeeGroupId, notification.AssociatedDeviceSerialNumber, notification.AssociatedDeviceGroupId);
            // Always returns an object, never null. When no rows match, it keeps the empty arrays
            // set by the constructor and echoes back the caller's keys.
            if (notifications.Count > 0)
            {
                // only add the notification from the notifications that are true
                outNotification.EmailEvents = notifications.Where(n => n.Email).Select(n => (AlriTra.Common.NotificationEvents)n.EventId).ToArray();
                outNotification.TextEvents = notifications.Where(n => n.Text).Select(n => (AlriTra.Common.NotificationEvents)n.EventId).ToArray();
            }

            return outNotification;
        }

        /// <summary>
        /// Applies add and remove lists of event ids to one key combination, and all four lists
        /// must be non-null. Added ids become new rows. Removed ids clear flags on existing rows,
        /// and a row is deleted once this call leaves it with neither flag. One SaveChanges commits
        /// everything, so a failure saves none of it. The exception is logged and rethrown with its
        /// stack trace intact.
        /// </summary>
        public void NotificationsUpdate(AtcDataContracts.WcfNotification notification, List<int> emailAdding, List<int> emailRemoving, List<int> textAdding, List<int> textRemoving)
        {
            try
            {
                //fetch all the notifications for a specific notification      
                List<Notification> notifications = mAtcAdminContext.Notifications.Select(n => n).ToList().Where(n =>    n.EmployeeId == notification.AssociatedEmployeeId &&
                                                                                                                        n.EmployeeGroupId == notification.AssociatedEmployeeGroupId &&
                                                                                                                        n.GroupId == notification.AssociatedDeviceGroupId &&
                                                                                                                       (n.SerialNumber == notification.AssociatedDeviceSerialNumber || 
                                                                                                                           n.SerialNumber != null && n.SerialNumber.Equals(notification.AssociatedDeviceSerialNumber, StringComparison.OrdinalIgnoreCase)) && 
                                                                                                                        Enum.IsDefined(typeof(AlriTra.Common.NotificationEvents), n.EventId)).ToList();
   
                // add notifications that are newly added to this notification
                List<int> newNotifications = emailAdding.Union(textAdding).ToList();
                // Union removes duplicates, so an id in both adding lists gives one row with Email
                // and Text both true.
                foreach (int id in newNotifications)
                {
                    mAtcAdminContext.Notifications.AddObject(new Notification
                    {
                        EventId = id,
                        Email = emailAdding.Contains(id),
                        Text = textAdding.Contains(id),
                        EmployeeId = notification.AssociatedEmployeeId,
                        EmployeeGroupId = notification.AssociatedEmployeeGroupId,
                        SerialNumber = notification.AssociatedDeviceSerialNumber,
                        GroupId = notification.AssociatedDeviceGroupId
                    });
                }

                // go through the existing notifications and remove the email and/or text notifications that have been removed
                foreach (Notification notify in notifications)
                {
                    // The existing rows were loaded before the new objects were added, so this
                    // loop only sees rows already in the database.
                    bool didRemove = false;

                    // if this notification is true for email and in the list of notifications to remove, then remove the email
                    if (notify.Email &&
                        emailRemoving.Contains(notify.EventId))
                    {
                        // Example: a row with Email=true and Text=true whose event is only in
                        // emailRemoving keeps Text and is not deleted.
                        notify.Email = false;
                        didRemove = true;
                    }

                    // if this notification is true for text and in the list of notifications to remove, then remove the text
                    if (notify.Text &&
                        textRemoving.Contains(notify.EventId))
                    {
                        notify.Text = false;
                        didRemove = true;
                    }

                    //if the notification has either email or text true we keep the notification, but if not we remove it from the database
                    if (didRemove && !notify.Text && !notify.Email)
                    {
                        AlriTra.Common.Log.Write("Removing notification {0}", notify.NotificationId);
                        mAtcAdminContext.Notifications.DeleteObject(notify);
                    }
                }

                mAtcAdminContext.SaveChanges();
            }
            catch(Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "Failed: {0}", ex);
                throw;
            }
        }

        #endregion Notifications

        #region ROI

        /// <summary>
        /// Finds the ROI that applied to a tool at a given moment. It takes the latest EventLog row
        /// for that tool and box at or before eventTime that has an ROI attached. Include loads the
        /// coordinates in the same query so the navigation property is filled. It returns null when
        /// no such log exists.
        /// </summary>
        public AtcDataContracts.WcfRoiCoordinates GetRoiForForensics(AtcDataContracts.RoiRequestParams roi)
        {
            EventLog eventLog = mAtcAdminContext.EventLogs.Include("ROICoordinate").Where(el => el.RoiId != null && el.ToolId == roi.ToolId && el.SerialNumber == roi.SerialNumber && el.EventTime <= roi.eventTime).OrderByDescending(el => el.EventTime).FirstOrDefault();

            if (eventLog != null)
            {
                //there is a matching event log
                return eventLog.ROICoordinate.CopyToWcfRoiCoordinates();
            }
            else
            {
                //there isn't an event log with a roi.
                return null;
            }
        }

        public AtcDataContracts.WcfRoiCoordinates GetRoiFromEventId(int eventId)
        {
            // FirstOrDefault on a nullable projection gives null both when the event doesn't exist
            // and when it has no ROI, and both cases return null.
            int? roiId = mAtcAdminContext.EventLogs.Where(d => d.EventId == eventId).Select(d => d.RoiId).FirstOrDefault();

            if (roiId != null)
            {
                ROICoordinate roi = mAtcAdminContext.ROICoordinates.Where(d => d.RoiId == roiId).FirstOrDefault();
                return (roi != null) ? roi.CopyToWcfRoiCoordinates() : null;
            }
            else
                return null;
        }

        public AtcDataContracts.WcfRoiCoordinates GetRoiFromToolIdentifier(AtcDataContracts.ToolIdentifier tool)
        {
            // Projecting the navigation property fetches only the coordinate row. It is null when
            // the tool is unknown or has no ROI.
            ROICoordinate roi = mAtcAdminContext.Tools.Where(d => d.ToolId == tool.ToolId && d.SerialNumber.Equals(tool.SerialNumber, StringComparison.OrdinalIgnoreCase)).Select(d => d.ROICoordinate).FirstOrDefault();

            return (roi != null) ? roi.CopyToWcfRoiCoordinates() : null;
        }

        /// <summary>
        /// Saves new ROI rectangles for the tools of one drawer. All of the drawer's tools are
        /// loaded once and then matched by ToolId. A tool from another box or drawer aborts the
        /// whole call with an exception. Any ROI rows created before that point are already saved,
        /// because each one is saved as it is made.
        /// </summary>
        public void UpdateRoiCoordinates(List<AtcDataContracts.WcfTool> wcfTools, string serialNumber, int drawer)
        {
            //First get the list of tools in the specified device drawer
            List<Tool> tools = mAtcAdminContext.Tools.Where(d => d.Drawer == drawer && d.SerialNumber.Equals(serialNumber)).ToList();

            //Now process the incoming tools
            foreach (AtcDataContracts.WcfTool wcfTool in wcfTools)
            {
                //Get the new ROI coordinates from the incoming tool data
                AtcDataContracts.WcfRoiCoordinates roi = wcfTool.Roi;

                //If new ROI coordinates are not available, skip this tool.
                if (roi == null)
                {
                    // Tools sent without coordinates keep their current ROI.
                    continue;
                }

                //A simple sanity test - verify the incoming tool is in the same device and drawer as we're updating.
                if (wcfTool.Drawer != drawer || !wcfTool.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase))
                {
                    // Checked before the lookup, because a tool from another drawer could
                    // otherwise match a different tool that has the same ToolId.
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "Received a tool that is not in the specified device drawer: {0}/{1} != {2}", serialNumber, drawer, wcfTool.LogInfo());
                    throw new Exception("Item is not in the specified device drawer");
                }

                //Now fetch the corresponding tool that we want to update from the drawer ...
                Tool tool = tools.FirstOrDefault(t => t.ToolId == wcfTool.ToolId);

                //If we couldn't find the tool requested (which shouldn't ever happen) then we'll just skip this tool
                if (tool == null)
                {
                    continue;
                }

                //Before updating the tool, make sure the tool's ROI coordinates have actually changed, so we don't just save tons and tons of exact same data
                if (tool.ROICoordinate == null || tool.ROICoordinate.x != roi.X || tool.ROICoordinate.y != roi.Y || tool.ROICoordinate.height != roi.Height || tool.ROICoordinate.width != roi.Width)
                {
                    // A new row is inserted instead of editing the old one, so event logs that
                    // point at the old RoiId keep their coordinates. GetRoiForForensics relies on
                    // that.
                    ROICoordinate newRoiCoordinates = new ROICoordinate
                    {
                        x = roi.X,
                        y = roi.Y,
                        width = roi.Width,
                        height = roi.Height,
                    };
                    mAtcAdminContext.ROICoordinates.AddObject(newRoiCoordinates);
                    // Saving here fills newRoiCoordinates.RoiId from the database before it is
                    // copied to the tool. The tool's new link is saved by the next SaveChanges
                    // call.
                    mAtcAdminContext.SaveChanges();
                    //And point the tool data to the new row of roi coordinate data
                    tool.RoiId = newRoiCoordinates.RoiId;
                }
            }
            // Commits the RoiId set in the last loop pass, which no save inside the loop has
            // covered yet.
            mAtcAdminContext.SaveChanges();
        }

        #endregion ROI

        #region Issued Tools

        public List<IssuedTool> GetIssuedToolsInSystem()
        {
            // Issued records whose tool is deactivated are left out. Include fills each record's
            // Tool.
            return mAtcAdminContext.IssuedTools.Include("Tool").Where(d => !d.Tool.Deactivated).ToList();
        }

        public List<IssuedTool> IssuedToolsPastDueUnsentGet(DateTime overdueDate)
        {
            // Selects records whose past-due notice hasn't been sent and that were issued strictly
            // before overdueDate. Tools carrying a status whose type hides the issued state are
            // excluded. Example: with overdueDate 10:00, a tool issued at 09:59 is included and
            // one issued at 10:00 is not. IssuedToolsSetPastDueSent marks them afterwards.
            return mAtcAdminContext.IssuedTools.Include("Tool").Where(d => !d.PastDueSent && d.DateIssued < overdueDate && !d.Tool.ToolStatuses.Any(s => s.StatusType.HideIssuedToolState)).ToList();
        }

        public List<IssuedTool> IssuedInventoryInDrawerGet(string serialNumber, int drawer)
        {
            // Unlike GetIssuedToolsInSystem, deactivated tools are included here.
            return mAtcAdminContext.IssuedTools.Include("Tool").Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && d.Tool.Drawer == drawer).ToList();
        }

        public List<IssuedTool> GetIssuedToolsForEmployeeId(int employeeId)
        {
            // Loads the tool, its box, maintenance, statuses with their employees, the employee
            // and both locations in one query, so callers can read them without further lookups.
            return mAtcAdminContext.IssuedTools.Include("Tool")
                                                                .Include("Employee")
                                                                .Include("Tool.Box")
                                                                .Include("Tool.CombinedMaintenances")
                                                                .Include("ParentLocation")
                                                                .Include("ChildLocation")
                                                                .Include("Tool.ToolStatuses")
                                                                .Include("Tool.ToolStatuses.Employee")
                                                                .Where(it => it.EmployeeId == employeeId).ToList();
        }

        public List<IssuedTool> GetIssuedToolsInSystem(string serialNumber)
        {
            // Returns null, not an empty list, when the serial number is null or empty or
            // IsBoxInSystem returns false. A known box with nothing issued gives an empty list.
            if (!string.IsNullOrEmpty(serialNumber) && IsBoxInSystem(serialNumber))
            {
                return mAtcAdminContext.IssuedTools.Include("Tool").Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && !d.Tool.Deactivated).ToList();
            }

            return null;
        }

        public IssuedTool GetIssuedTool(int toolId, string serialNumber)
        {
            // Returns null when the tool is not issued. The serial number match ignores case.
            return mAtcAdminContext.IssuedTools.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && d.ToolID == toolId).FirstOrDefault();
        }

        /// <summary>
        /// Replaces any existing issue record for the tool and returns the previous record's
        /// EmployeeId, or null if the tool wasn't issued. The delete is saved before the add. If
        /// the add then fails, the tool is left with no issue record at all.
        /// </summary>
        public int? AddIssuedTool(IssuedTool tool)
        {
            int? currentOwner = null;

            IssuedTool issuedTool = GetIssuedTool(tool.ToolID, tool.SerialNumber);
            if (issuedTool != null)
            {
                currentOwner = issuedTool.EmployeeId;
                mAtcAdminContext.IssuedTools.DeleteObject(issuedTool);
                mAtcAdminContext.SaveChanges();
            }

            mAtcAdminContext.IssuedTools.AddObject(tool);
            mAtcAdminContext.SaveChanges();

            return currentOwner;
        }

        // add all tools without regard to current owner
        public bool AddIssuedTools(List<IssuedTool> tools)
        {
            if (tools.Count > 0)
            {
                try
                {
                    string serialNumber = tools[0].SerialNumber;
                    List<IssuedTool> inventory = mAtcAdminContext.IssuedTools.Where(d => d.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).ToList();
                    foreach (IssuedTool tool in tools)
                    {
                        // Matching on ToolID inside the preloaded inventory avoids one query per
                        // tool.
                        IssuedTool issuedToolExists = inventory.FirstOrDefault(it => it.ToolID == tool.ToolID);
                        if (issuedToolExists != null)
                        {
                            mAtcAdminContext.IssuedTools.DeleteObject(issuedToolExists);
                        }
                        mAtcAdminContext.IssuedTools.AddObject(tool);
                    }
                    mAtcAdminContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "AtcAdminDatabase: Failed to add issued tools to the IssuedTools table. {0}", ex);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the child, parent, work order, issue date and employee onto the stored record.
        /// ToolID and SerialNumber only locate that record and are not changed. If no record
        /// exists, nothing happens. Exceptions are logged and swallowed, so the caller can't tell
        /// that it failed.
        /// </summary>
        public void UpdateIssuedTool(IssuedTool tool)
        {
            try
            {
                IssuedTool issuedTool = GetIssuedTool(tool.ToolID, tool.SerialNumber);
                if (issuedTool != null)
                {
                    issuedTool.ChildId = tool.ChildId;
                    issuedTool.ParentId = tool.ParentId;
                    issuedTool.WorkOrder = tool.WorkOrder;
                    issuedTool.DateIssued = tool.DateIssued;
                    issuedTool.EmployeeId = tool.EmployeeId;
                    mAtcAdminContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                AlriTra.Common.Log.Write(AlriTra.Common.Log.Type.ERROR, "DAL: UpdateIssuedTool failed to update the issued tool for {0}. {1}", tool, ex);
            }
        }

        /// <summary>
        /// Returns the removed record's EmployeeId, or null when the tool was not issued, in which
        /// case nothing changes.
        /// </summary>
        public int? RemoveIssuedTool(string serialNumber, int toolId)
        {
            int? currentOwner = null;
            IssuedTool issuedTool = GetIssuedTool(toolId, serialNumber);
            if (issuedTool != null)
            {
                currentOwner = issuedTool.EmployeeId;
                mAtcAdminContext.IssuedTools.DeleteObject(issuedTool);
                mAtcAdminContext.SaveChanges();
            }

            return currentOwner;
        }

        /// <summary>
        /// The flag is saved only for entities tracked by mAtcAdminContext, such as those returned
        /// by IssuedToolsPastDueUnsentGet.
        /// </summary>
        public void IssuedToolsSetPastDueSent(List<IssuedTool> issuedTools)
        {
            issuedTools.ForEach(t => t.PastDueSent = true);
            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// Moves every tool that oldEmployeeId holds in one box to newEmployeeId and returns the
        /// ids of the tools it moves. Example: old 7, new 12, and three tools issued to 7 in the
        /// box. That gives three custody log rows and three pending updates, the records
        /// reassigned, and three ids returned.
        /// </summary>
        public List<int> ToolTransferWholeBox(int oldEmployeeId, int newEmployeeId, int responsibleEmployeeId, string serialNumber, string logStatement, DateTime currentTime)
        {
            // The ids are read before the batch runs, since the UPDATE removes the old owner these
            // filters depend on.
            List<int> affectedTools = mAtcAdminContext.ExecuteStoreQuery<int>(@"
                SELECT ToolId
                FROM IssuedTools
                WHERE 
                    IssuedTools.EmployeeId = @oldOwnerId
                   AND
                    IssuedTools.SerialNumber = @serialNumber
                ", new SqlParameter("@oldOwnerId", oldEmployeeId),
                   new SqlParameter("@serialNumber", serialNumber)).ToList();

            // The log insert joins Tools only to get each tool's drawer. An issued record with no
            // matching Tools row is transferred but gets no log entry.
            mAtcAdminContext.ExecuteStoreCommand(@"
                INSERT INTO EventLog (EventTime, ToolId, SerialNumber, EmployeeId, Drawer, AffectedEmployeeId, Data, ActionId)
                SELECT @currentTime, IssuedTools.ToolId, IssuedTools.SerialNumber, @actionEmployeeId, Tools.Drawer, @newOwnerId, @logMessage, @actionCode
                FROM IssuedTools
                INNER JOIN Tools ON IssuedTools.ToolId = Tools.ToolId AND IssuedTools.SerialNumber = Tools.SerialNumber
                WHERE IssuedTools.EmployeeId = @oldOwnerId
                 AND  IssuedTools.SerialNumber = @serialNumber

                MERGE PendingUpdates AS pu
                  USING
                    (SELECT ToolId, SerialNumber
                        FROM IssuedTools
                        WHERE EmployeeId = @oldOwnerId
                         AND  SerialNumber = @serialNumber) AS Source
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
                   AND
                    SerialNumber = @serialNumber
            ",  new SqlParameter("@currentTime", currentTime),
                    new SqlParameter("@actionEmployeeId", responsibleEmployeeId),
                    new SqlParameter("@newOwnerId", newEmployeeId),
                    new SqlParameter("@actionCode", (int)DranoRio.LogActions.ToolCustodyChange),
                    new SqlParameter("@oldOwnerId", oldEmployeeId),
                    new SqlParameter("@logMessage", logStatement),
                    new SqlParameter("@serialNumber", serialNumber));

            return affectedTools;
        }

        #endregion Issued Tools
    }
}
