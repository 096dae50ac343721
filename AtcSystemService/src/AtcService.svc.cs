/*
 * Records device and admin event logs in the database, keeps related tool records and admin
 * clients in step, and manages local file server records. HandleEventLogEvent is the hub: it
 * cleans up an incoming log and saves it inside a transaction, together with per-action side
 * effects such as issuing, returning or swapping tools. It retries deadlocks and foreign-key
 * failures, using ConvertLogDataToError to strip missing references, then hands the log to the
 * notification processor. The local file server methods route an add, modify or delete through one
 * transaction and write event logs through HandleEventLogEvent. Only after that transaction
 * commits do they queue box updates and broadcast to admins, logging each admin's failure so the
 * other admins still get the update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;
using LogActions = DranoRio.LogActions;
using System.Transactions;

namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Checks each foreign-key reference in logData against the database. For each one that
        /// doesn't exist, it writes the value into Data as text, nulls the reference and resets
        /// ActionId to 0, so the record can be saved without that reference. Returns true when at
        /// least one field changed; HandleEventLogEvent treats false as an FK failure it can't
        /// repair and rethrows. Each failing check overwrites Data, so only the last offending
        /// field's text remains. The serial and tool checks exclude each other: the tool is checked
        /// only when the serial number is null or known.
        /// </summary>
        private bool ConvertLogDataToError(WcfEventLog logData)
        {
            bool retVal = false;

            // Taken before any check resets ActionId, so every Data text below still names the
            // original action.
            string actionString =
                TypeDescriptor.GetConverter(typeof(LogActions)).ConvertToString((LogActions) logData.ActionId);

            using (var dal = GetServiceDataAdapterLibrary())
            {
                // For example, an unknown serial ABC leaves Data as "Action=<action name>,
                // serialNumber=[ABC]" and a null SerialNumber.
                if (logData.SerialNumber != null && !dal.IsBoxInSystem(logData.SerialNumber))
                {
                    logData.Data = string.Format("Action={0}, serialNumber=[{1}]", actionString,
                        logData.SerialNumber);
                    // Because this branch ran, the else-if tool check below is skipped for this
                    // call.
                    logData.SerialNumber = null;
                    logData.ActionId = 0;
                    retVal = true;
                }
                else if (logData.ToolId.HasValue && !dal.IsToolInSystem(logData.SerialNumber, (int) logData.ToolId))
                {
                    logData.Data = string.Format("Action={0}, ToolId=[{1}]", actionString, logData.ToolId);
                    logData.ToolId = null;
                    logData.ActionId = 0;
                    logData.RoiData = null;
                    retVal = true;
                }

                // The -1 test keeps that value from reaching the lookup. HandleEventLogEvent has
                // already turned negative ids into null before it calls here.
                if (logData.EmployeeId != null && logData.EmployeeId != -1 &&
                    !dal.IsEmployeeInSystem((int) logData.EmployeeId))
                {
                    logData.Data = string.Format("Action={0}, EmployeeId=[{1}]", actionString, logData.EmployeeId);
                    logData.EmployeeId = null;
                    logData.ActionId = 0;
                    retVal = true;
                }
                // Parent and child location ids are checked independently of each other and of the
                // serial/tool branch.
                if (logData.ParentId != null && !dal.IsParentLocationInSystem((int) logData.ParentId))
                {
                    logData.Data = string.Format("Action={0}, ParentId=[{1}]", actionString, logData.ParentId);
                    logData.ParentId = null;
                    logData.ActionId = 0;
                    retVal = true;
                }
                if (logData.ChildId != null && !dal.IsChildLocationInSystem((int) logData.ChildId))
                {
                    logData.Data = string.Format("Action={0}, ChildId=[{1}]", actionString, logData.ChildId);
                    logData.ChildId = null;
                    logData.ActionId = 0;
                    retVal = true;
                }
                // Checked with the same employee lookup as EmployeeId.
                if (logData.AffectedEmployeeId != null &&
                    !dal.IsEmployeeInSystem((int) logData.AffectedEmployeeId))
                {
                    logData.Data = string.Format("Action={0}, AffectedEmployeeId=[{1}]", actionString,
                        logData.AffectedEmployeeId);
                    logData.AffectedEmployeeId = null;
                    logData.ActionId = 0;
                    retVal = true;
                }
                
            }

            // True if any of the branches above altered logData.
            return retVal;
        }


        /// <summary>
        ///     Handles an incoming event log.
        /// </summary>
        /// <param name="logData">The event log.</param>
        private WcfEventLog HandleEventLogEvent(WcfEventLog logData)
        {
            // Returns logData carrying its new Eventid, or null for the ignored connectivity
            // actions. Notifications are processed in both cases. Throws after the retries run out
            // or on any failure that isn't retried.
            if (logData == null)
            {
                throw new ArgumentNullException("logData");
            }

            // do not process these - these messages are for debugging network connectivity issues
            // and pollute the WcfEventLog table with useless records.  There is no reason for them to be in this table
            bool ignoreEvent = false;

            // These four connectivity actions are neither saved nor processed, only passed to
            // notifications below.
            if (logData.ActionId == (int) DranoRio.LogActions.BadAuthenticationPacketClosingSocket ||
                logData.ActionId == (int) DranoRio.LogActions.BadCompletionSessionUnauthenticated ||
                logData.ActionId == (int) DranoRio.LogActions.DropConnectionAfterBadCompletionSessionResultCode ||
                logData.ActionId == (int) DranoRio.LogActions.DropConnectionAfterBadPacketAuthenticationResultCode)
            {
                ignoreEvent = true;
            }

            // don't allow -1 or below for EmployeeId
            if (logData.EmployeeId < 0)
            {
                // Nullable comparison: a null id compares false and stays null, while -1 or any
                // other negative becomes null.
                logData.EmployeeId = null;
            }
            if (logData.AffectedEmployeeId < 0)
            {
                logData.AffectedEmployeeId = null;
            }

            if (logData.Data != null)
            {
                // don't allow data to be greater than 550 characters
                if (logData.Data.Length > 550)
                {
                    // Keeps only the first 550 characters; for example, a 600-character Data loses
                    // its last 50.
                    logData.Data = logData.Data.Substring(0, 550);
                }
            }

            // Only events that aren't ignored are written to the database.
            if (!ignoreEvent)
            {
                // log any other event
                int retryCount = 5;

                // Set to true after a successful commit, which ends the loop.
                bool saved = false;


                // when event logs arrive concurrently, there is a chance that an event log could be
                // duplicated in the DB due to a DB deadlock.  This while loop is here to re-try
                // dupcliate entry if encountered and try it again and hope the deadlock doesn't happen
                // the 2nd time.  If we still encounter the deadlock after 5 attempts then we give up and
                // inform caller that we couldn't save the data
                while (!saved)
                {
                    // Each attempt opens a fresh dal and TransactionScope. A failed attempt never
                    // reaches Complete, so its writes roll back before the next try.
                    try
                    {
                        // With the default option this scope joins an ambient transaction. When
                        // called from the local file server methods, the commit therefore depends
                        // on the caller's scope.
                        using (var dal = GetServiceDataAdapterLibrary())
                        using (var scope = new TransactionScope())
                        {
                            // add the event log
                            logData.Eventid = dal.SaveLogEvent(logData);

                            // Employees whose count of tools issued from camera devices moves to
                            // or from zero during this event; their devices are updated after the
                            // switch.
                            List<int> employeesWithDeviceUpdatesNeeded = new List<int>();
                    
                             // An action id with no case here only gets the log row saved.
                             switch ((LogActions) logData.ActionId)
                            {
                                case DranoRio.LogActions.ToolIssued:


                                    // An IssuedTool row needs both ids, so the side effect is
                                    // skipped, but the log itself is still saved.
                                    if (logData.ToolId == null || logData.EmployeeId == null)
                                    {
                                        break;
                                    }

                                    // Read without related data, only to decide between the RFID
                                    // and camera handling below.
                                    var rfldTool = dal.GetToolNoIncludes((int)logData.ToolId, logData.SerialNumber);

                                    // this is a RFID tool and the tag number is unknown, we ignore it
                                    if (rfldTool.DetectionType == (int)DetectionTypeFlags.Rfid &&
                                        string.IsNullOrWhiteSpace(rfldTool.Tag))
                                    {
                                        Log.Write(Log.Type.Alert,
                                            "Ignoring issued tool infomation for rfid tool with no tag.  Logging info only: {0}",
                                            logData.LogInfo());
                                        break;
                                    }

                                    // The issue time is the device's event time, not the server's
                                    // clock.
                                    IssuedTool newIssuedTool = new IssuedTool
                                    {
                                        SerialNumber = logData.SerialNumber,
                                        ToolID = (int) logData.ToolId,
                                        DateIssued = logData.EventTime,
                                        EmployeeId = (int) logData.EmployeeId,
                                        ParentId = logData.ParentId,
                                        ChildId = logData.ChildId,
                                        WorkOrder = logData.WorkOrder
                                    };


                                    // Counted before AddIssuedTool. A zero count means this issue
                                    // is the employee's first camera tool, so their devices must
                                    // be told about the change.
                                    if (MultipleBoxIssuedToolCheckEnabled && rfldTool.DetectionType == (int)DetectionTypeFlags.Camera &&
                                        dal.IssuedToolCountFromCameraSystemForEmployee(newIssuedTool.EmployeeId) == 0)
                                    {
                                        employeesWithDeviceUpdatesNeeded.Add(newIssuedTool.EmployeeId);
                                    }

                                    // A returned value is treated as another employee tied to this
                                    // tool. If that employee is left with no camera tools, they
                                    // also need a device update.
                                    var oldEmployeeWithIssuedTool = dal.AddIssuedTool(newIssuedTool);
                                    if (MultipleBoxIssuedToolCheckEnabled && oldEmployeeWithIssuedTool.HasValue
                                        && rfldTool.DetectionType == (int)DetectionTypeFlags.Camera
                                        && dal.IssuedToolCountFromCameraSystemForEmployee(oldEmployeeWithIssuedTool.Value) == 0)
                                    {
                                        employeesWithDeviceUpdatesNeeded.Add((int)oldEmployeeWithIssuedTool);
                                    }

                                    
                                    // Reloaded after the change so admins receive the tool's
                                    // current state.
                                    WcfTool modifiedTool = dal.GetTool((int) logData.ToolId, logData.SerialNumber).CopyToWcfTool();

                                    // Each admin is updated separately; an exception from one is
                                    // logged and the loop continues.
                                    foreach (var admin in GetAdminConnections())
                                    {
                                        try
                                        {
                                            admin.ToolUpdated(modifiedTool);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                                        }
                                    }

                                    Log.Write(Log.Type.Info, "ReportEventLogEvent issued tool {0}/{1}",
                                        newIssuedTool.ToolID, newIssuedTool.SerialNumber);
                                    break;

                                case DranoRio.LogActions.ToolReturned:


                                    // Only the tool id is required here; SerialNumber is passed
                                    // through as it is.
                                    if (logData.ToolId == null)
                                    {
                                        break;
                                    }

                                    // A returned employee id, when present, is checked below the
                                    // same way as the second employee in the ToolIssued case.
                                    var autoClosedEmployeeWithIssuedTool = dal.RemoveIssuedTool(logData.SerialNumber, (int) logData.ToolId);

                                    // Read after the removal, so admins and the camera check below
                                    // see the returned state.
                                    var returnedTool = dal.GetTool((int) logData.ToolId, logData.SerialNumber).CopyToWcfTool();

                                    // Unlike ToolIssued, the count is taken after the change, so
                                    // zero means this return cleared the employee's last camera
                                    // tool.
                                    if (MultipleBoxIssuedToolCheckEnabled && autoClosedEmployeeWithIssuedTool.HasValue
                                        && returnedTool.DetectionType == DetectionTypeFlags.Camera 
                                        && dal.IssuedToolCountFromCameraSystemForEmployee(autoClosedEmployeeWithIssuedTool.Value) == 0)
                                    {
                                        employeesWithDeviceUpdatesNeeded.Add((int)autoClosedEmployeeWithIssuedTool);
                                    }

                                    foreach (var admin in GetAdminConnections())
                                    {
                                        try
                                        {
                                            admin.ToolUpdated(returnedTool);
                                        }
                                        catch (Exception e)
                                        {
                                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                                        }
                                    }

                                    Log.Write(Log.Type.Info, "ReportEventLogEvent returned tool {0}/{1}",
                                        logData.ToolId, logData.SerialNumber);

                                    break;

                                case DranoRio.LogActions.ToolPocketSwap:

                                    // With no tool id, a pocket swap saves only the log row.
                                    if (logData.ToolId != null)
                                    {
                                        var toolId1 = (int)logData.ToolId;
                                        // Data carries the second tool id as text. A non-numeric
                                        // value throws FormatException, which the final catch logs
                                        // and rethrows without a retry.
                                        var toolId2 = int.Parse(logData.Data);
                                        var actualSerialNumber = logData.SerialNumber;
                                        // Swaps on the same serial number are serialized through
                                        // the lock object mNamedLocker returns for it.
                                        lock (mNamedLocker.GetLock(actualSerialNumber))
                                        {
                                            dal.ToolPocketSwap(toolId1, toolId2, actualSerialNumber);
                                        }
                                        Log.Write(Log.Type.Info, "ReportEventLogEvent swapped tool pockets for tool Ids {0} and {1} in device {2}", toolId1, toolId2, actualSerialNumber);
                                    }

                                    break;

                                case DranoRio.LogActions.BadAuthenticationPacketClosingSocket:
                                case DranoRio.LogActions.BadCompletionSessionUnauthenticated:
                                    Log.Write(Log.Type.Error, "Device sent unused action id: {0}", logData.LogInfo());
                                    break;

                                    // Log these LogActions in the DB but we don't need to do any processing
                                case DranoRio.LogActions.UserReportedCsi:
                                case DranoRio.LogActions.UserLoggedOutWithIds:
                                case DranoRio.LogActions.AssetScan:
                                case DranoRio.LogActions.Battery:
                                case DranoRio.LogActions.SocketClosedManually:
                                case DranoRio.LogActions.DropConnectionAfterBadCompletionSessionResultCode:
                                case DranoRio.LogActions.DropConnectionAfterBadPacketAuthenticationResultCode:
                                    break;

                            }

                            // Still inside the transaction and using the same dal, so a failure
                            // while updating devices also undoes the saved log.
                            foreach (var employeeId in employeesWithDeviceUpdatesNeeded)
                            {
                                var employee = dal.GetEmployeeByEmployeeId(employeeId).CopyToWcfEmployee();
                                Log.Write("Employee {0}/{1} HasIssuedTool status changed. Send updates to the devices.",
                                    employee.EmployeeId, employee.FormatName());
                                EmployeeUpdateOnDevices(employee, dal, null);
                            }

                            // saved is set only after the scope is disposed, so an error raised
                            // while committing still reaches the catches below.
                            scope.Complete();
                        }
                        saved = true;
                    }
                    catch (UpdateException e)
                    {
                        // Logged on every failure, whether or not it is retried.
                        Log.Write("Failed for logData {0}", logData != null ? logData.LogInfo() : "null");
                        if (e.InnerException != null)
                        {
                            var sqlEx = e.InnerException as SqlException;
                            if (sqlEx != null)
                            {
                                // SQL Server error 547 is a constraint conflict. With no braces,
                                // the first else pairs with the ConvertLogDataToError test and the
                                // following else-if pairs with this 547 test.
                                if (sqlEx.Number == 547)
                                    if (ConvertLogDataToError(logData))
                                    {
                                        // Post-decrement: the test passes as the count falls from
                                        // 5 to 1 and throws at 0. That allows five retries, six
                                        // attempts in all, and the counter is shared with deadlock
                                        // retries.
                                        if (retryCount-- == 0)
                                        {
                                            throw;
                                        }
                                        Log.Write(Log.Type.Alert,
                                            "Retrying after FK exception in logData, {0} attempts left", retryCount);
                                    }
                                    else
                                    {
                                        // Nothing could be stripped from logData, so a retry would
                                        // fail the same way.
                                        throw;
                                    }
                                else if (sqlEx.Number == 1205)
                                {
                                    // deadlocked with another query - deadlock victim
                                    if (retryCount-- == 0)
                                    {
                                        // SQL Server error 1205 marks this session as the deadlock
                                        // victim; the whole attempt is retried.
                                        throw;
                                    }
                                    Log.Write(Log.Type.Alert, "Retrying after deadlock, {0} attempts left", retryCount);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (EntityCommandExecutionException e)
                    {
                        // For this exception type, only a deadlock is retried; FK repair is not
                        // attempted.
                        Log.Write("Failed for logData {0}", logData != null ? logData.LogInfo() : "null");
                        var sqlEx = e.InnerException as SqlException;
                        if (sqlEx != null)
                        {
                            if (sqlEx.Number == 1205)
                            {
                                // deadlocked with another query - deadlock victim
                                if (retryCount-- == 0)
                                {
                                    throw;
                                }
                                Log.Write(Log.Type.Alert, "Retrying after deadlock, {0} attempts left", retryCount);
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (SqlException e)
                    {
                        // A SqlException thrown directly gets the same deadlock retry as a wrapped
                        // one.
                        Log.Write("Failed for logData {0}", logData != null ? logData.LogInfo() : "null");
                        if (e.Number == 1205)
                        {
                            // deadlocked with another query - deadlock victim
                            if (retryCount-- == 0)
                            {
                                throw;
                            }
                            Log.Write(Log.Type.Alert, "Retrying after deadlock, {0} attempts left", retryCount);
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (Exception)
                    {
                        // Any other failure, including a bad pocket-swap id, is logged and
                        // rethrown at once.
                        Log.Write("Failed for logData {0}", logData != null ? logData.LogInfo() : "null");
                        throw;
                    }
                }
            }
            else
            {
                // even if we don't log the event, we potentially need to clear out the 
                // the FK that caused us to ignore it since the app may still be 
                // sending the logData with the ParentId/ChildId populated 
                ConvertLogDataToError(logData);
            }

            // For saved events, logData now carries its Eventid and any fields that
            // ConvertLogDataToError stripped.
            mNotifications.ProcessEventLog(logData);

            // Callers filter on null to skip ignored events.
            return (ignoreEvent ? null : logData);
        }

        /// <summary>
        /// Single-log convenience that goes through the list overload's null filtering.
        /// </summary>
        private void EventLogAdminsUpdate(WcfEventLog eventLog)
        {
            EventLogAdminsUpdate(new List<WcfEventLog> { eventLog });
        }


        private void EventLogAdminsUpdate(List<WcfEventLog> eventLogs)
        {

            // Nulls are dropped because HandleEventLogEvent returns null for ignored events and
            // callers pass its results straight in.
            var logs = eventLogs.Where(el => el != null).ToArray();
            // With nothing left, no admin is contacted.
            if (logs.Count() == 0)
            {
                return;
            }

            foreach (var admin in GetAdminConnections())
            {
                try
                {
                    // Every admin receives the same array; a failure is logged and the next admin
                    // is still sent it.
                    admin.EventLogUpdate(logs);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                }
            }

        }

        /// <summary>
        /// Applies one add, modify or delete chosen from lfs. A blank ServerPath deletes, a
        /// negative or unknown id adds, and anything else modifies. A blank path for an unknown id
        /// does nothing. Returns lfs.Id, or the new id after an add. Database work runs in one
        /// transaction; box updates and admin broadcasts start only after it commits. Any exception
        /// is logged and rethrown, and an uncompleted scope rolls back.
        /// </summary>
        public int LocalFileServerChange(WcfLocalFileServer lfs, int responsibleEmpId)
        {
            var retVal = lfs.Id;
            using (var dal = GetServiceDataAdapterLibrary())
            {
                List<WcfEventLog> eventLogs = new List<WcfEventLog>();

                // Stays empty for adds, so no boxes are queued for a new server.
                var pendingBoxUpdates = new List<string>();

                try
                {
                    using (var scope = new TransactionScope())
                    {
                        // Negative ids mean a new server and skip the lookup.
                        WcfLocalFileServer oldLfs = lfs.Id < 0 ? null : dal.GetLocalFileServer(lfs.Id);
                        if (oldLfs != null)
                        {
                            // queue the updates needed for all boxes that have an association with this local file server prior to the DB update so 
                            // we can query for the affected boxes before they are disconnected from the local file server 
                            pendingBoxUpdates = dal.AddPendingBoxUpdateForDevicesAssociatedWithLFS(lfs);
                        }

                        // A blank path is the delete request, whatever the id.
                        if (string.IsNullOrWhiteSpace(lfs.ServerPath))
                        {
                            // this is a local file server delete
                            if (oldLfs != null)
                            {
                                // The returned log may be an empty WcfEventLog when no responsible
                                // employee was given.
                                eventLogs.Add(LocalFileServerDelete(oldLfs, responsibleEmpId, dal));
                            }
                        }
                        else if (oldLfs == null)
                        {
                            // this is an local file server add
                            var returnedEventLog = LocalFileServerAdd(lfs, responsibleEmpId, dal);
                            eventLogs.Add(returnedEventLog);
                            // AlternateInt carries the new id from LocalFileServerAdd whether or
                            // not an event log was written.
                            retVal = (int)returnedEventLog.AlternateInt;
                            // Updated so the admin broadcast below carries the saved id rather
                            // than the negative one.
                            lfs.Id = retVal;
                        }
                        else
                        {
                            // this is an local file server modify
                            LocalFileServerUpdate(lfs, oldLfs, responsibleEmpId, dal)
                                .ForEach(el => eventLogs.Add(el));
                        }


                        // The event logs written through HandleEventLogEvent joined this scope, so
                        // they commit here together with the server change.
                        scope.Complete();
                    }

                    // queue box updates for any boxes affected by this local file server change
                    StartProcessingPendingUpdates(pendingBoxUpdates);


                    // Admins get the event logs before the server update itself.
                    EventLogAdminsUpdate(eventLogs);

                    // notify admins of the change

                    foreach (var admin in GetAdminConnections())
                    {
                        try
                        {
                            // The broadcast sends the request object lfs, not a reloaded row.
                            admin.LocalFileServerUpdate(lfs);
                        }
                        catch (Exception e)
                        {
                            Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logged here and rethrown to the service caller.
                    Log.Write(Log.Type.Error, "Failed: {0}", e);
                    throw;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Unbinds every box pointing at this server through DeviceUpdate before removing the
        /// server row. It then logs LocalFileServerDeleted when responsibleEmployeeId is 0 or more.
        /// Without an employee, it returns an empty WcfEventLog.
        /// </summary>
        private WcfEventLog LocalFileServerDelete(WcfLocalFileServer lfs, int responsibleEmployeeId, IReadWriteDal dal)
        {
            Log.Write("Employee {0} requested deletion of local file server: {1}", responsibleEmployeeId,
                lfs.LogInfo());

            var ret = new WcfEventLog();

            // remove the binding for any boxes bound to this local file server
            foreach (var box in dal.GetBoxesInSystem().Where(b => b.LocalFileServerId == lfs.Id).ToList())
            {
                // A copy of the box's data with the server binding cleared, applied as a normal
                // device update credited to the same employee.
                var wcfDeviceUpdateData = box.CopyToWcfDeviceUpdateData();
                wcfDeviceUpdateData.Device.BoxConfiguration.LocalFileServer = null;
                DeviceUpdate(wcfDeviceUpdateData, responsibleEmployeeId);
            }

            // Removed only after no box references it any more.
            dal.RemoveLocalFileServer(lfs.Id);

            if (responsibleEmployeeId >= 0)
            {
                // Data joins id and path, for example id 7 gives "7-" followed by the old server
                // path.
                var el = new WcfEventLog
                {
                    ActionId = (int)DranoRio.LogActions.LocalFileServerDeleted,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    AlternateInt = lfs.Id,
                    Data = string.Format("{0}-{1}", lfs.Id, lfs.ServerPath)
                };
                ret = HandleEventLogEvent(el);
            }

            return ret;
        }

        /// <summary>
        /// Rejects a path that exactly matches an existing server (the == comparison is
        /// case-sensitive) by throwing ArgumentException, which makes the caller roll back.
        /// Otherwise it inserts the server and returns a WcfEventLog whose AlternateInt is the new
        /// id, as a saved LocalFileServerAdded log when responsibleEmployeeId is 0 or more.
        /// </summary>
        private WcfEventLog LocalFileServerAdd(WcfLocalFileServer lfs, int responsibleEmployeeId, IReadWriteDal dal)
        {
            Log.Write("Employee {0} requested addition of local file server: {1}", responsibleEmployeeId,
                lfs.LogInfo());

            var ret = new WcfEventLog();
            var existing = dal.GetLocalFileServers().FirstOrDefault(l => l.ServerPath == lfs.ServerPath);
            if (existing != null)
            {
                Log.Write(Log.Type.Error, "Attempt to add an local file server that already exists: {0}", existing.ServerPath);
                throw new ArgumentException("local file server already exists");
            }


            // The new id is returned by the insert; lfs.Id itself is set by the caller.
            var newId = dal.AddLocalFileServer(lfs);

            // For an employee id below 0, no event log is written and the returned WcfEventLog
            // carries only the new id in AlternateInt.
            ret.AlternateInt = newId;
            if (responsibleEmployeeId >= 0)
            {
                var el = new WcfEventLog
                {
                    ActionId = (int)DranoRio.LogActions.LocalFileServerAdded,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    AlternateInt = newId,
                    Data = lfs.ServerPath
                };
                // HandleEventLogEvent returns this same log object with its Eventid, so
                // AlternateInt still holds newId.
                ret = HandleEventLogEvent(el);
            }
            return ret;
        }

        /// <summary>
        /// Compares only ServerPath and Notes with the stored record, logging one event per changed
        /// field when responsibleEmployeeId is 0 or more. It writes the record only if something
        /// changed and returns the logs that were saved. Both comparisons ignore case, so changing
        /// "\\Srv" to "\\srv" counts as no change and is not saved.
        /// </summary>
        private List<WcfEventLog> LocalFileServerUpdate(WcfLocalFileServer lfs, WcfLocalFileServer oldLfs, int responsibleEmployeeId, IReadWriteDal dal)
        {
            var retVal = new List<WcfEventLog>();
            bool didUpdate = false;

            // lfs.ServerPath is non-blank here because the caller routes blank paths to delete.
            if (!lfs.ServerPath.Equals(oldLfs.ServerPath, StringComparison.OrdinalIgnoreCase))
            {
                // logdata
                if (responsibleEmployeeId >= 0)
                {
                    var el = new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.LocalFileServerPathChanged,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = responsibleEmployeeId,
                        AlternateInt = lfs.Id,
                        Data = EventLogDataChangeFieldCreate(oldLfs.ServerPath, lfs.ServerPath)
                    };
                    // A null result would mean an ignored action, so it is left out of the list.
                    var inserted = HandleEventLogEvent(el);
                    if (inserted != null)
                    {
                        retVal.Add(inserted);
                    }
                }

                didUpdate = true;
            }

            // The static string.Equals accepts null on either side, so a change from null Notes to
            // any text counts as a change.
            if (!string.Equals(lfs.Notes, oldLfs.Notes, StringComparison.OrdinalIgnoreCase))
            {
                // logdata
                if (responsibleEmployeeId >= 0)
                {
                    var el = new WcfEventLog
                    {
                        ActionId = (int)DranoRio.LogActions.LocalFileServerNotesChanged,
                        EventTime = DateTime.UtcNow,
                        EmployeeId = responsibleEmployeeId,
                        AlternateInt = lfs.Id,
                        Data = EventLogDataChangeFieldCreate(oldLfs.Notes, lfs.Notes)
                    };
                    var inserted = HandleEventLogEvent(el);
                    if (inserted != null)
                    {
                        retVal.Add(inserted);
                    }
                }

                didUpdate = true;
            }

            if (didUpdate)
            {
                // A single write covers both fields, done after the event logs in the same
                // transaction.
                dal.UpdateLocalFileServer(lfs);
            }

            return retVal;

        }

        
        /// <summary>
        /// Applies the notification changes, sends the event logs returned by NotificationsUpdate
        /// to admins, and then sends the notifications themselves to admins.
        /// </summary>
        public void NotificationsUpdateWithAdminUpdate(WcfNotification[] notifications, int responsibleEmployeeId)
        {
            // notifications must not be null, since Count() is called on it directly.
            Log.Write("Employee {0} requested {1} notification updates", responsibleEmployeeId, notifications.Count());

            // log updates
            EventLogAdminsUpdate(NotificationsUpdate(notifications, responsibleEmployeeId));

            // notifications admins
            NotificationsAdminUpdate(notifications);

            Log.Write("Completed {0} notification updates requested by employee {1}", notifications.Count(), responsibleEmployeeId);

        }

        /// <summary>
        /// Fetches the admin list once, so the logged count matches the admins actually contacted.
        /// Each admin then gets the whole array in one call.
        /// </summary>
        private void NotificationsAdminUpdate(WcfNotification[] notifications)
        {
            var admins = GetAdminConnections();

            foreach (var n in notifications)
            {
                // One log line per notification, each showing the same admin count.
                Log.Write("Notifying {0} admins of the notification update for {1}", admins.Length, n.LogInfo());
            }

            foreach (var admin in admins)
            {
                try
                {
                    // A failing admin is logged and skipped; the remaining admins are still
                    // notified.
                    admin.NotificationUpdated(notifications);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                }
            }
        }

    }
}
