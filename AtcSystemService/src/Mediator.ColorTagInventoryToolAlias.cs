/*
 * Handles color-tag changes, restoring tools to their default part numbers and names, status
 * changes reported by devices, and creating, changing and deleting tool aliases. Each public entry
 * point opens a data adapter from GetServiceDataAdapterLibrary, writes through it, and then sends
 * the changed tools, aliases or event logs to the admin connections. In the loops shown here, an
 * admin that throws is logged and skipped. Alias changes run their database work inside one
 * TransactionScope, and only after it commits do they notify admins and process pending updates
 * for the affected devices. Status updates from a device are serialized by a lock named after its
 * serial number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Transactions;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;
using Common.Resources;
using DranoRio;

namespace AtcSystemService
{
    public partial class Mediator
    {
        #region colortag
        /// <summary>
        /// Returns the requested tag at once, with no write, when the tool already has it.
        /// Otherwise it sends the tool with the new tag through InventoryUpdate and returns the
        /// ColorTag that InventoryUpdate reports, which may differ from the request.
        /// </summary>
        public int? UpdateColorTag(WcfColorTagUpdate data)
        {
            using (var dal = GetServiceDataAdapterLibrary())
            {
                // Works on the converted tool so that the full tool record, with only its tag
                // changed, can be passed on as the update.
                WcfTool tool = dal.GetTool(data.ToolId, data.SerialNumber).CopyToWcfTool();
                if (tool.ColorTag == data.ColorTag) return data.ColorTag;

                tool.ColorTag = data.ColorTag;
                Log.Write(Log.Type.INFORMATION, "UpdateColorTag pending added color tag [{0}] to tool {1}/{2}",
                    data.ColorTag, data.ToolId, data.SerialNumber);
                ToolUpdateData updateData = new ToolUpdateData()
                {
                    CurrentEmployeeId = data.EmployeeId,
                    Tool = tool
                };
                var res = InventoryUpdate(updateData, true, true);
                // Only values below -1 are read as a rejected duplicate. For example, -2 writes
                // this log line, while -1 or any higher value does not; in every case the value is
                // still returned to the caller.
                if (res.ColorTag < -1) Log.Write(Log.Type.INFORMATION, "Attempted to add duplicate color tag [{0}] to tool {1}/{2}",
                   data.ColorTag, data.ToolId, data.SerialNumber);
                return res.ColorTag;
            }
        }

        #endregion

        #region inventory

        /// <summary>
        /// Restores part number and tool name to their stored defaults for every qualifying tool in
        /// one device. The database is changed by a single adapter call, and the per-tool loop only
        /// builds the event logs and the tool list sent to admins. Any exception is logged and
        /// rethrown.
        /// </summary>
        public void InventoryRestoreDefaults(string serialNumber, int respEmpId)
        {
            Log.Write("Got a request to restore inventory defaults for device {0}", serialNumber);
            using (var dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // Keeps only tools that have a non-blank default part number and differ from
                    // their defaults in part number or name. A tool whose default part number is
                    // blank is skipped even if its name differs from its default name.
                    List<Tool> tools = dal.GetToolsInBox(serialNumber)
                        .Where(t => !string.IsNullOrWhiteSpace(t.DefaultPartNumber) &&
                                    (t.DefaultPartNumber != t.PartNumber || t.DefaultToolName != t.ToolName))
                        .ToList();
                    Log.Write("About to restore inventory defaults for {0} items in device {1}", tools.Count(), serialNumber);

                    List<WcfEventLog> evtLogs = new List<WcfEventLog>();
                    // One timestamp is shared by every event log and by the database call, so all
                    // records of this restore carry the same time.
                    DateTime updateTime = DateTime.UtcNow;
                    List<WcfTool> updatedTools = new List<WcfTool>();
                    foreach (Tool dbTool in tools)
                    {
                        WcfTool tool = dbTool.CopyToWcfTool();
                        // The log entry is built before the field is overwritten, because
                        // EventLogDataChangeFieldCreate needs the old value to record old and new.
                        if (tool.PartNumber != tool.DefaultPartNumber)
                        {
                            evtLogs.Add(new WcfEventLog
                            {
                                ActionId = (int) LogActions.PartNumberChange,
                                EventTime = updateTime,
                                SerialNumber = dbTool.SerialNumber,
                                ToolId = dbTool.ToolId,
                                EmployeeId = respEmpId,
                                Drawer = dbTool.Drawer,
                                Data = EventLogDataChangeFieldCreate(tool.PartNumber, tool.DefaultPartNumber)
                            });
                            tool.PartNumber = tool.DefaultPartNumber;
                        }
                        if (tool.ToolName != tool.DefaultToolName)
                        {
                            evtLogs.Add(new WcfEventLog
                            {
                                ActionId = (int) LogActions.ToolNameChange,
                                EventTime = updateTime,
                                SerialNumber = dbTool.SerialNumber,
                                ToolId = dbTool.ToolId,
                                EmployeeId = respEmpId,
                                Drawer = dbTool.Drawer,
                                Data = EventLogDataChangeFieldCreate(tool.ToolName, tool.DefaultToolName)
                            });
                            tool.ToolName = tool.DefaultToolName;
                        }
                        // Each filtered tool is added even when only one of the two fields
                        // changed, so admins get the whole set.
                        updatedTools.Add(tool);
                    }

                    Log.Write("About to make the db call for device {0}", serialNumber);
                    // The database call gets CHANGE_SYMBOL padded with a space on each side, the
                    // same timestamp and the responsible employee.
                    dal.InventoryRestoreDefaults(serialNumber, updateTime, string.Format(" {0} ", CHANGE_SYMBOL), respEmpId);

                    Log.Write("About to send tool update to the admins for device {0}", serialNumber);
                    // Each admin has its own try, so one failing connection does not stop the
                    // others or the steps that follow.
                    foreach (var admin in GetAdminConnections())
                    {
                        try
                        {
                            admin.ToolsUpdated(updatedTools);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", ex);
                        }
                    }

                    Log.Write("About to send event logs to the admins for device {0}", serialNumber);
                    EventLogAdminsUpdate(evtLogs);

                    Log.Write("About kick off the pendingupdates for device {0}", serialNumber);
                    // Pending updates for the device are started only after the database change,
                    // so they see the restored values.
                    StartProcessingPendingUpdates(serialNumber);
                    Log.Write("Completed: {0}", serialNumber);
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, ex);
                    throw;
                }
            }
            Log.Write("Completed for device {0}", serialNumber);
        }

        /// <summary>
        /// Applies one status change reported by a device. The incoming change is returned
        /// unchanged when the tool is unknown or deactivated, or when the adapter applies it and
        /// returns null. Any non-null result from the adapter is returned as is, with no
        /// notifications sent.
        /// </summary>
        public WcfToolStatusChange InventoryStatusUpdateFromDevice(WcfToolStatusChange change)
        {
            WcfToolStatusChange result;
            // The lock is keyed by serial number, so changes from the same device are applied one
            // at a time while other devices proceed in parallel.
            lock (mNamedLocker.GetLock(change.SerialNumber))
            {
                using (var dal = GetServiceDataAdapterLibrary())
                {
                    Tool dbTool = dal.GetTool(change.ToolId, change.SerialNumber);
                    if (dbTool == null)
                    {
                        Log.Write(Log.Type.ERROR, "Got update from invalid device.  Ignore it: {0}", change.LogInfo());
                        return change;
                    }

                    WcfTool tool = dbTool.CopyToWcfTool();
                    if (tool.Deactivated)
                    {
                        Log.Write(Log.Type.ERROR, "Got update for deactivated tool.  Ignore it: {0}/{1}", tool.LogInfo(), change.LogInfo());
                        return change;
                    }

                    result = dal.InventoryStatusUpdateFromDevice(change);
                    // A null result from the adapter is the only path that notifies anyone and
                    // refreshes the admins' copy of the tool.
                    if (result == null)
                    {
                        result = change;
                        // SuppressNotification skips only the notification processing; admins
                        // still receive the updated tool below.
                        if (!change.SuppressNotification)
                        {
                            mNotifications.ProcessInventoryStatusChangeFromDevice(change);
                        }

                        // Rebuilds the admin copy of the statuses: any entry with the same Status
                        // value is dropped, and the new one is added only when Effect is true. For
                        // example, [A, B] with a change to B gives [A] when Effect is false, and
                        // [A, new B] when it is true.
                        List<WcfToolStatus> statuses = tool.Statuses.Where(s => s.Status != change.Status.Status).ToList();
                        if (change.Effect)
                        {
                            statuses.Add(change.Status);
                        }
                        tool.Statuses = statuses.ToArray();

                        foreach (var admin in GetAdminConnections())
                        {
                            try
                            {
                                admin.ToolUpdated(tool);
                            }
                            catch (Exception ex)
                            {
                                Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", ex);
                            }
                        }
                        Log.Write(Log.Type.INFORMATION, "Status updated: {0}", change.LogInfo());
                    }
                }
            }
            return result;
        }

        #endregion

        #region tool alias

        /// <summary>
        /// Validates, then creates, changes or deletes an alias inside one transaction, queuing
        /// pending updates for every default part number involved. After commit it sends the event
        /// logs and the alias to admins and processes pending updates for each affected device.
        /// Faults for bad input are thrown before any write commits.
        /// </summary>
        public WcfToolAlias ToolAliasUpdate(WcfToolAlias newAlias, int responsibleEmployeeId)
        {
            Log.Write("Employee {0} requested tool alias update: {1}", responsibleEmployeeId, newAlias.LogInfo());
            try
            {
                List<WcfEventLog> evtLogs = new List<WcfEventLog>();
                // OriginalId is forced to the incoming Id. If the part number changes,
                // ToolAliasAdd later gives the alias a new Id, and OriginalId then still holds the
                // old Id used to find the existing image file.
                if (newAlias.OriginalId != newAlias.Id)
                {
                    Log.Write("Original Id must match the Id. Correcting... : {0}", newAlias.LogInfo());
                    newAlias.OriginalId = newAlias.Id;
                }

                // Any non-delete request needs at least one default part number; a null or empty
                // list is rejected with InvalidArgument.
                if (!newAlias.Delete && (newAlias.DefaultPartNumbers == null || newAlias.DefaultPartNumbers.Count() == 0))
                {
                    Log.Write("A tool alias must have default part number associations: {0}", newAlias.LogInfo());
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidArgument)
                    {
                        Message = "Attempt to update alias with no default part number associations"
                    });
                }

                List<string> affectedSerialNumbers;
                if (newAlias.ImageUpdated.HasValue)
                {
                    DateTime imageUpdated = newAlias.ImageUpdated.Value;
                    // Truncates the image time to whole seconds by removing the ticks past the
                    // last full second. For example, 12:00:05.750 becomes 12:00:05.000, so later
                    // comparisons ignore fractions of a second.
                    newAlias.ImageUpdated = imageUpdated.AddTicks(-(imageUpdated.Ticks % TimeSpan.TicksPerSecond));
                }

                using (var dal = GetServiceDataAdapterLibrary())
                {
                    List<string> affectedDefaults;
                    // All adapter writes below, including queuing pending updates, commit together
                    // only at scope.Complete; a throw before that rolls them back.
                    using (var scope = new TransactionScope())
                    {
                        List<WcfToolAlias> aliases = dal.GetToolAliases();
                        if (newAlias.Delete)
                        {
                            WcfToolAlias oldAlias = aliases.FirstOrDefault(a => a.Id == newAlias.Id);
                            if (oldAlias == null)
                            {
                                Log.Write("Attempt to delete an alias that doesn't exist: {0}", newAlias.LogInfo());
                                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidArgument)
                                {
                                    Message = "Attempt to delete an alias that doesn't exist"
                                });
                            }

                            // Emptying the new defaults makes the association report list every
                            // old default as removed.
                            newAlias.DefaultPartNumbers = new string[0];
                            List<WcfToolOriginalPartNumbers> originals = dal.GetWcfOriginalPartNumbers();
                            // The old defaults come from the stored original-part-number records
                            // matching the alias part number, ignoring case, and not from the
                            // request.
                            oldAlias.DefaultPartNumbers = originals
                                .Where(a => a.PartNumber.Equals(oldAlias.PartNumber, StringComparison.OrdinalIgnoreCase))
                                .Select(a => a.OriginalPartNumber)
                                .ToArray();
                            evtLogs.AddRange(ToolAliasAssociationsReportChanges(newAlias, oldAlias, responsibleEmployeeId));
                            dal.ToolAliasRemoveAssociations(oldAlias.DefaultPartNumbers.ToList());
                            evtLogs.Add(ToolAliasDelete(oldAlias, responsibleEmployeeId, dal));
                            affectedDefaults = oldAlias.DefaultPartNumbers.ToList();
                        }
                        else
                        {
                            WcfToolAlias oldAlias;
                            // Another alias with a different Id and the same part number, ignoring
                            // case, makes the request fail with NotUnique.
                            if (aliases.Any(a => a.PartNumber.Equals(newAlias.PartNumber, StringComparison.OrdinalIgnoreCase) && a.Id != newAlias.Id))
                            {
                                Log.Write("Attempt to add non-unique alias: {0}", newAlias.LogInfo());
                                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.NotUnique)
                                {
                                    Message = "Part number must be unique"
                                });
                            }

                            // A negative Id marks a new alias. ToolAliasAdd inserts it and writes
                            // the new Id back, and the copy becomes the baseline, so the name and
                            // part number show no change and the new defaults are reported as
                            // added.
                            if (newAlias.Id < 0)
                            {
                                evtLogs.Add(ToolAliasAdd(newAlias, responsibleEmployeeId, dal));
                                oldAlias = newAlias.Copy();
                            }
                            else
                            {
                                oldAlias = aliases.FirstOrDefault(a => a.Id == newAlias.Id);
                            }

                            List<WcfToolOriginalPartNumbers> originals = dal.GetWcfOriginalPartNumbers();
                            // Rejects a default that is already mapped to a different alias part
                            // number. Defaults already mapped to this alias's current part number
                            // pass, because those records match oldAlias.PartNumber.
                            if (originals.Any(a => !a.PartNumber.Equals(oldAlias.PartNumber, StringComparison.OrdinalIgnoreCase) &&
                                                   newAlias.DefaultPartNumbers.Any(d => a.OriginalPartNumber.Equals(d, StringComparison.OrdinalIgnoreCase))))
                            {
                                Log.Write("Attempt to associate a default that is already associated: {0}", newAlias.LogInfo());
                                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.InvalidArgument)
                                {
                                    Message = "Attempt to associate a default that is already associated"
                                });
                            }

                            oldAlias.DefaultPartNumbers = originals
                                .Where(a => a.PartNumber.Equals(oldAlias.PartNumber, StringComparison.OrdinalIgnoreCase))
                                .Select(a => a.OriginalPartNumber)
                                .ToArray();
                            evtLogs.AddRange(ToolAliasReportChanges(newAlias, oldAlias, responsibleEmployeeId));

                            // This comparison is case-sensitive, unlike the uniqueness check. A
                            // change in case alone therefore takes the re-create path: all old
                            // associations are removed, the alias record is deleted and re-added
                            // under a new Id. Passing -1 makes ToolAliasAdd write no "created"
                            // log, since the change is already reported.
                            if (!oldAlias.PartNumber.Equals(newAlias.PartNumber))
                            {
                                dal.ToolAliasRemoveAssociations(oldAlias.DefaultPartNumbers.Distinct(StringComparer.OrdinalIgnoreCase).ToList());
                                dal.RemoveApplyToAllPart(newAlias.Id);
                                ToolAliasAdd(newAlias, -1, dal);
                                if (oldAlias.ImageUpdated.HasValue && newAlias.ImageUpdated.HasValue)
                                {
                                    try
                                    {
                                        // Copies the image from the file of the old Id, still held
                                        // in OriginalId, to the file of the new Id; a missing
                                        // source file is silently skipped.
                                        string sourcePath = GetAliasImageFilePath(newAlias.OriginalId);
                                        if (File.Exists(sourcePath))
                                        {
                                            string targetPath = GetAliasImageFilePath(newAlias.Id);
                                            File.Copy(sourcePath, targetPath);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Write(Log.Type.ERROR, "Failed to transfer alias image. Removing image association: {0}", ex);
                                        // Clearing ImageUpdated keeps admins from being told about
                                        // an image that was not copied, while the rest of the
                                        // update goes ahead.
                                        newAlias.ImageUpdated = null;
                                    }
                                }
                                dal.ToolAliasAddAssociations(newAlias.DefaultPartNumbers.Distinct(StringComparer.OrdinalIgnoreCase).ToList(), newAlias.PartNumber);
                            }
                            else
                            {
                                // When the part number is unchanged, only the difference is
                                // written, ignoring case: defaults missing from the request are
                                // unlinked and new ones are linked.
                                List<string> removed = oldAlias.DefaultPartNumbers.Except(newAlias.DefaultPartNumbers, StringComparer.OrdinalIgnoreCase).ToList();
                                dal.ToolAliasRemoveAssociations(removed);
                                dal.UpdateApplyToAllPart(newAlias);
                                List<string> added = newAlias.DefaultPartNumbers.Except(oldAlias.DefaultPartNumbers, StringComparer.OrdinalIgnoreCase).ToList();
                                dal.ToolAliasAddAssociations(added, newAlias.PartNumber);
                            }
                            // Both old and new defaults are included, so devices holding tools
                            // with a removed default also get pending updates.
                            affectedDefaults = newAlias.DefaultPartNumbers.Union(oldAlias.DefaultPartNumbers).ToList();
                        }

                        affectedSerialNumbers = ToolAliasDevicesUpdate(affectedDefaults, dal);
                        scope.Complete();
                    }
                    // The event logs are sent after the transaction scope has ended, so admins are
                    // told only about work that has committed.
                    EventLogAdminsUpdate(evtLogs);
                }

                ToolAliasAdminsUpdate(newAlias);
                // Pending updates run under the same mDeviceConnections lock that
                // ToolAliasDevicesUpdate takes, once for each affected serial number.
                lock (mDeviceConnections)
                {
                    foreach (string serialNumber in affectedSerialNumbers)
                    {
                        ProcessPendingUpdates(serialNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed: {0}", ex);
                throw;
            }
            return newAlias;
        }

        /// <summary>
        /// Builds one event log for each changed field: part number, tool name, verification flag
        /// and image time, followed by the association logs. Part number and name are compared
        /// case-sensitively. Image times are compared as nullable values, so two nulls count as
        /// equal.
        /// </summary>
        private List<WcfEventLog> ToolAliasReportChanges(WcfToolAlias newAlias, WcfToolAlias oldAlias, int responsibleEmployeeId)
        {
            List<WcfEventLog> evtLogs = new List<WcfEventLog>();
            if (!newAlias.PartNumber.Equals(oldAlias.PartNumber))
            {
                evtLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) LogActions.ToolAliasChanged,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    Data = string.Format("{0}: {1}", GUIStrings.PartNumAbbrev, EventLogDataChangeFieldCreate(oldAlias.PartNumber, newAlias.PartNumber))
                }));
            }
            if (!newAlias.ToolName.Equals(oldAlias.ToolName))
            {
                evtLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) LogActions.ToolAliasChanged,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    Data = string.Format("{0} {1}: {2}", newAlias.PartNumber, GUIStrings.ToolName, EventLogDataChangeFieldCreate(oldAlias.ToolName, newAlias.ToolName))
                }));
            }
            if (newAlias.VerificationRequired != oldAlias.VerificationRequired)
            {
                evtLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) LogActions.ToolAliasChanged,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    Data = string.Format("{0} {1}: {2}", newAlias.PartNumber, GUIStrings.VerificationRequired, EventLogDataChangeFieldCreate(oldAlias.VerificationRequired, newAlias.VerificationRequired))
                }));
            }
            if (newAlias.ImageUpdated != oldAlias.ImageUpdated)
            {
                evtLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) LogActions.AliasPhotoChange,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    Data = newAlias.PartNumber
                }));
            }
            evtLogs.AddRange(ToolAliasAssociationsReportChanges(newAlias, oldAlias, responsibleEmployeeId));
            return evtLogs;
        }

        /// <summary>
        /// Defaults in the old list but not the new one, ignoring case, are logged as removed, and
        /// the reverse as added. For alias X1, a removed D9 gives "Alias / Default - X1 D9" and an
        /// added D9 gives "Alias / Default - X1/D9".
        /// </summary>
        private List<WcfEventLog> ToolAliasAssociationsReportChanges(WcfToolAlias toolAlias, WcfToolAlias oldAlias, int responsibleEmployeeId)
        {
            List<WcfEventLog> evtLogs = new List<WcfEventLog>();
            foreach (string removed in oldAlias.DefaultPartNumbers.Except(toolAlias.DefaultPartNumbers, StringComparer.OrdinalIgnoreCase).ToList())
            {
                evtLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) LogActions.ToolAliasDefaultRemoved,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    Data = string.Format("{0}{1} {2}", "Alias / Default - ", toolAlias.PartNumber, removed)
                }));
            }
            foreach (string added in toolAlias.DefaultPartNumbers.Except(oldAlias.DefaultPartNumbers, StringComparer.OrdinalIgnoreCase).ToList())
            {
                evtLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) LogActions.ToolAliasDefaultAdded,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    Data = string.Format("{0}{1}/{2}", "Alias / Default - ", toolAlias.PartNumber, added)
                }));
            }
            return evtLogs;
        }

        /// <summary>
        /// Inserts the alias as an ApplyToAllPart and writes the returned Id back onto the caller's
        /// alias object. A negative Id throws, which rolls back any surrounding transaction.
        /// Returns a "created" log only when the employee Id is zero or more, and null otherwise.
        /// </summary>
        private WcfEventLog ToolAliasAdd(WcfToolAlias toolAlias, int responsibleEmployeeId, IReadWriteDal dal)
        {
            ApplyToAllPart part = new ApplyToAllPart();
            part.LoadFromWcfToolAlias(toolAlias);
            toolAlias.Id = dal.AddApplyToAllPart(part);
            if (toolAlias.Id < 0)
            {
                throw new Exception("Failed to save new alias in the database");
            }

            WcfEventLog evtLog = null;
            if (responsibleEmployeeId >= 0)
            {
                evtLog = HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) LogActions.ToolAliasCreated,
                    EventTime = DateTime.UtcNow,
                    EmployeeId = responsibleEmployeeId,
                    Data = part.PartNumber
                });
            }
            return evtLog;
        }

        /// <summary>
        /// Deletes the alias record by Id and returns the matching "deleted" event log; its
        /// associations must be removed separately, as the caller does.
        /// </summary>
        private WcfEventLog ToolAliasDelete(WcfToolAlias oldAlias, int responsibleEmployeeId, IReadWriteDal dal)
        {
            dal.RemoveApplyToAllPart(oldAlias.Id);
            return HandleEventLogEvent(new WcfEventLog
            {
                ActionId = (int) LogActions.ToolAliasDeleted,
                EventTime = DateTime.UtcNow,
                EmployeeId = responsibleEmployeeId,
                Data = oldAlias.PartNumber
            });
        }

        /// <summary>
        /// For each default, queues a pending update for every tool that has it, and collects the
        /// device serial numbers involved. Union removes duplicates, so D1 giving [S1, S2] and D2
        /// giving [S2, S3] yields [S1, S2, S3]. An empty list queues nothing and returns no
        /// devices.
        /// </summary>
        private List<string> ToolAliasDevicesUpdate(List<string> affectedDefaults, IReadWriteDal dal)
        {
            List<string> serialNumbers = new List<string>();
            lock (mDeviceConnections)
            {
                foreach (string defaultPartNumber in affectedDefaults)
                {
                    dal.AddPendingUpdateAllToolsWithDefaultPartNumber(defaultPartNumber);
                    serialNumbers = serialNumbers.Union(dal.GetSerialNumbersForDefaultPartNumber(defaultPartNumber)).ToList();
                }
            }
            return serialNumbers;
        }

        /// <summary>
        /// Sends the alias to every admin connection; a failing admin is logged and the loop moves
        /// on.
        /// </summary>
        private void ToolAliasAdminsUpdate(WcfToolAlias toolAlias)
        {
            foreach (var admin in GetAdminConnections())
            {
                try
                {
                    admin.ToolAliasUpdated(toolAlias);
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Failed to send update to admin ... moving on: {0}", ex);
                }
            }
        }

        #endregion

        #region util

        /// <summary>
        /// Compares one language's localized names and appends a single event log only when they
        /// differ. A null list is replaced with a new one and the list is returned, so calls for
        /// several languages can share it. Data is the upper-cased culture string, a colon, then
        /// the original name, CHANGE_SYMBOL and the new name with no spaces between.
        /// </summary>
        private List<WcfEventLog> StatusTypeNameAddUpdateEventLogs(LogActions action, WcfLocalizedString originalNames, WcfLocalizedString updatedNames, Languages language, DateTime updateTime, int respEmpId, List<WcfEventLog> evtLogs)
        {
            if (evtLogs == null) evtLogs = new List<WcfEventLog>();
            string original = originalNames.GetLocalized(language);
            string modified = updatedNames.GetLocalized(language);
            string cultureName = language.ToCultureString().ToUpper();
            if (!original.Equals(modified))
            {
                evtLogs.Add(HandleEventLogEvent(new WcfEventLog
                {
                    ActionId = (int) action,
                    EventTime = updateTime,
                    EmployeeId = respEmpId,
                    Data = string.Format("{0}: {1}{2}{3}", cultureName, original, CHANGE_SYMBOL, modified)
                }));
            }
            return evtLogs;
        }

        #endregion
    }
}
