/*
 * Helpers for Mediator that turn edits of a tool into audit event logs, queue and run pending
 * device updates for tools, whole boxes or single drawers, and move issued tools from one employee
 * to another. InventoryChangesReport compares a stored Tool with an incoming WcfTool field by
 * field and returns one handled event per detected change. The refresh methods queue pending
 * updates through the data layer and then process them for the box while holding the
 * mDeviceConnections lock. ToolTransfers checks the destination employee's access to the boxes
 * first, then transfers through the data layer, notifies connected admin clients, records custody
 * events and starts device processing for each affected box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Transactions;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.DirectoryServices;
using Common;
using AlriTra.Common;
using AtcAdminDatabase;
using ElnoNia;
using AtcDataContracts;
using DranoRio;
using DateTime = System.DateTime;
using DirectoryEntry = System.DirectoryServices.DirectoryEntry;
using DirectorySearcher = System.DirectoryServices.DirectorySearcher;
using System.Data;

namespace AtcSystemService
{
    public partial class Mediator
    {
        /// <summary>
        /// Determine the changes between an old tool record and our updated tool information.
        /// Log them to the event log.
        /// </summary>
        private List<WcfEventLog> InventoryChangesReport(Tool oldTool, WcfTool newTool, int currentEmployeeId, 
            IReadWriteDal dal)
        {
            // Each check below compares one field of the stored Tool with the incoming WcfTool. On
            // a difference it builds a WcfEventLog, passes it through HandleEventLogEvent and
            // keeps the returned log, so an unchanged tool with no status updates yields an empty
            // list.
            List<WcfEventLog> eventLogs = new List<WcfEventLog>();

            try
            {
                // A null StatusUpdates list means the caller sent no status changes, so both
                // status passes are skipped.
                if (newTool.StatusUpdates != null)
                {
                    // First pass makes one event per status update, with Data set to the status
                    // name looked up through dal. Set events take the status's DateEffective as
                    // their time, while cleared events take the current UTC time.
                    newTool.StatusUpdates.Select(su => new WcfEventLog
                    {
                        ActionId = su.Effect ? (int)LogActions.StatusSet : (int)LogActions.StatusCleared,
                        EventTime = su.Effect ? su.Status.DateEffective : DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = dal.GetToolStatusName(su.Status.Status)
                    }).ToList().ForEach(el => eventLogs.Add(HandleEventLogEvent(el)));

                    // Second pass over the same updates makes the matching StatusUpdateSet or
                    // StatusUpdateClear event with the raw status value as text. Each update
                    // therefore yields two events, so three updates give six.
                    newTool.StatusUpdates.Select(su => new WcfEventLog
                    {
                        ActionId = su.Effect ? (int)LogActions.StatusUpdateSet : (int)LogActions.StatusUpdateClear,
                        EventTime = su.Effect ? su.Status.DateEffective : DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = su.Status.Status.ToString()
                    }).ToList().ForEach(el => eventLogs.Add(HandleEventLogEvent(el)));
                }

                // Field changes record both the old and the new value through
                // EventLogDataChangeFieldCreate, and all are stamped with the current UTC time.
                if (newTool.PartNumber != oldTool.PartNumber)
                {
                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int)LogActions.PartNumberChange,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = EventLogDataChangeFieldCreate(oldTool.PartNumber, newTool.PartNumber)
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }

                if (newTool.ToolName != oldTool.ToolName)
                {
                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int)LogActions.ToolNameChange,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = EventLogDataChangeFieldCreate(oldTool.ToolName, newTool.ToolName)
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }

                if (newTool.Tag != oldTool.Tag)
                {
                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int) LogActions.ToolTagChange,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = EventLogDataChangeFieldCreate(oldTool.Tag, newTool.Tag) 
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }

                // The three inner branches below exclude each other: the new value is null,
                // negative or positive. A new value of zero differs from the old but matches none
                // of them, so it logs nothing.
                if (newTool.ColorTag != oldTool.ColorTag)
                {
                    // Going from a value to null records only the old value in hexadecimal, for
                    // example 255 becomes "FF".
                    if (newTool.ColorTag == null && oldTool.ColorTag != null)
                    {
                        // went from an actual color to no color
                        WcfEventLog el = new WcfEventLog
                        {
                            ActionId = (int)LogActions.DeletedColorTag,
                            EventTime = DateTime.UtcNow,
                            ToolId = newTool.ToolId,
                            SerialNumber = newTool.SerialNumber,
                            EmployeeId = currentEmployeeId,
                            Drawer = newTool.Drawer,
                            Data = ((int) oldTool.ColorTag).ToString("X")
                        };
                        eventLogs.Add(HandleEventLogEvent(el));
                    }

                    // The negative value is negated before formatting, so -4080 is logged as
                    // "FF0".
                    if (newTool.ColorTag != null && newTool.ColorTag < 0)
                    {
                        // was added, now deleted
                        WcfEventLog el = new WcfEventLog
                        {
                            ActionId = (int)LogActions.ToolColorTagRemove,
                            EventTime = DateTime.UtcNow,
                            ToolId = newTool.ToolId,
                            SerialNumber = newTool.SerialNumber,
                            EmployeeId = currentEmployeeId,
                            Drawer = newTool.Drawer,
                            Data = ((int) (newTool.ColorTag * -1)).ToString("X") // color tag values are negative when removed
                        };
                        eventLogs.Add(HandleEventLogEvent(el));
                    }

                    // Both sides are formatted in hexadecimal, and a missing old value becomes an
                    // empty string. For example, an old null and a new 16711680 give "" and
                    // "FF0000".
                    if (newTool.ColorTag != null && newTool.ColorTag > 0)
                    {
                        // added or changed
                        WcfEventLog el = new WcfEventLog
                        {
                            ActionId = (int) LogActions.AddedColorTag,
                            EventTime = DateTime.UtcNow,
                            ToolId = newTool.ToolId,
                            SerialNumber = newTool.SerialNumber,
                            EmployeeId = currentEmployeeId,
                            Drawer = newTool.Drawer,
                            Data = EventLogDataChangeFieldCreate(
                                        oldTool.ColorTag == null ? "" : ((int)oldTool.ColorTag).ToString("X"),
                                        newTool.ColorTag == null ? "" : ((int) newTool.ColorTag).ToString("X")
                            )
                        };
                        eventLogs.Add(HandleEventLogEvent(el));
                    }
                }

                // The stored and incoming user field properties have different names. The admin
                // parameter label is loaded only when the value changed and is put in front of the
                // change text, so a label "Owner" gives "Owner " followed by the old/new text.
                if (newTool.UserDefinedField01 != oldTool.UserDefined01)
                {
                    string labelUserDefined01 = dal.LoadTextParameter(AdminDbParameterNames.UserDefinedName01);
                    string data = string.Format("{0} {1}", labelUserDefined01,
                        EventLogDataChangeFieldCreate(oldTool.UserDefined01, newTool.UserDefinedField01));

                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int) LogActions.ToolUserDefinedField01Change,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = data
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }

                // The same label-prefixed pattern as the first user field, using the second label
                // parameter.
                if (newTool.UserDefinedField02 != oldTool.UserDefined02)
                {
                    string labelUserDefined02 = dal.LoadTextParameter(AdminDbParameterNames.UserDefinedName02);
                    string data = string.Format("{0} {1}", labelUserDefined02,
                        EventLogDataChangeFieldCreate(oldTool.UserDefined02, newTool.UserDefinedField02));

                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int) LogActions.ToolUserDefinedField02Change,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = data
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }

                // Logs the old and new verification flag whenever the two differ.
                if (newTool.VerificationRequired != oldTool.VerificationRequired)
                {
                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int) LogActions.ToolVerificationChange,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                        Data = EventLogDataChangeFieldCreate(oldTool.VerificationRequired, newTool.VerificationRequired)
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }

                // The photo event carries no Drawer and no Data; it records only that the image
                // flag differs.
                if (newTool.ImageUpdated != oldTool.ImageUpdated)
                {
                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int) LogActions.InventoryPhotoChange,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }

                // Reads the enum names and parses each one back, so every declared
                // MaintenanceTypes member is visited once.
                string[] maintenanceTypeNames = System.Enum.GetNames(typeof(MaintenanceTypes));
                for (int i = 0; i < maintenanceTypeNames.Length; i++)
                {
                    MaintenanceTypes maintenanceType = (MaintenanceTypes)
                        System.Enum.Parse(typeof(MaintenanceTypes), maintenanceTypeNames[i]);

                    // The old due date comes from the first CombinedMaintenance of the matching
                    // type. If there is none, the old date stays null.
                    CombinedMaintenance combinedMaintenance = oldTool.CombinedMaintenances.FirstOrDefault(cm => cm.Type == (int)maintenanceType);

                    DateTime? oldToolDueDate = null;
                    if (combinedMaintenance != null)
                    {
                        oldToolDueDate = combinedMaintenance.DueDate;
                    }

                    DateTime? newToolDueDate = null;
                    int dateEditedActionId = -1;
                    // Only Calibration and Inspection supply a new date and an action id. Any
                    // other member keeps a null date and -1.
                    switch (maintenanceType)
                    {
                        case MaintenanceTypes.Calibration: 
                            newToolDueDate = newTool.CalibrationDate;
                            dateEditedActionId = (int) LogActions.CalibrationChange;
                            break;
                        case MaintenanceTypes.Inspection:
                            newToolDueDate = newTool.InspectionDate;
                            dateEditedActionId = (int) LogActions.InspectionChange;
                            break;
                    }

                    // This is a nullable comparison: two nulls are equal and log nothing. A date
                    // that was removed (old set, new null) or added counts as a change.
                    if (newToolDueDate != oldToolDueDate)
                    {
                        WcfEventLog el = new WcfEventLog
                        {
                            ActionId = dateEditedActionId,
                            EventTime = DateTime.UtcNow,
                            ToolId = newTool.ToolId,
                            SerialNumber = newTool.SerialNumber,
                            EmployeeId = currentEmployeeId,
                            Drawer = newTool.Drawer,
                            Data = EventLogDataChangeFieldCreate(oldToolDueDate, newToolDueDate)
                        };
                        eventLogs.Add(HandleEventLogEvent(el));
                    }
                }
  
                // Only the step from active to deactivated is logged. Reactivating a tool produces
                // no event here.
                if (newTool.Deactivated && !oldTool.Deactivated)
                {
                    WcfEventLog el = new WcfEventLog
                    {
                        ActionId = (int) LogActions.ToolDeactivated,
                        EventTime = DateTime.UtcNow,
                        ToolId = newTool.ToolId,
                        SerialNumber = newTool.SerialNumber,
                        EmployeeId = currentEmployeeId,
                        Drawer = newTool.Drawer,
                    };
                    eventLogs.Add(HandleEventLogEvent(el));
                }
            }
            catch (Exception e)
            {
                // The error is logged and rethrown, so events built before the failure are not
                // returned to the caller.
                Log.Write(Log.Type.Error, "ReportToolChanges failed to save the updated tool information. {0}", e);
                throw;
            }

            return eventLogs;
        }

        /// <summary>
        /// Queue pending updates for the specified tools on their devices (boxes).
        /// </summary>
        public void QueueToolUpdatesForBox(List<ToolIdentifier> tools, IReadWriteDal dal)
        {
            // One timestamp is taken for the whole batch, so every queued update carries the same
            // DateUpdated.
            DateTime timeOfUpdate = DateTime.UtcNow;

            // Builds one PendingUpdate per identifier, and duplicate identifiers give duplicate
            // entries. An empty list passes an empty list on to AddPendingUpdates.
            List<PendingUpdate> pendingUpdates = tools.Select(t => new PendingUpdate
            {
                BoxSerialNumber = t.SerialNumber,
                ToolId = t.ToolId,
                DateUpdated = timeOfUpdate
            }).ToList();

            AddPendingUpdates(pendingUpdates, dal);
        }

        /// <summary>
        /// Queues updates for all the tools in the specified box and processes them.
        /// </summary>
        public void ToolsInBoxRefresh(string serialNumber)
        {
            Log.Write("Got a request to refresh the tools in box {0}", serialNumber);
            // The data adapter is disposed when the block ends, even when the rethrow below leaves
            // it.
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // Holding the mDeviceConnections lock serialises queueing and processing with
                    // any other code that takes the same lock.
                    lock (mDeviceConnections)
                    {
                        // Queueing has to come before processing so that ProcessPendingUpdates
                        // sees the new entries for this box.
                        dal.AddPendingUpdateAllToolsInDevice(serialNumber);
                        ProcessPendingUpdates(serialNumber);
                    }
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed: {0}", e);
                    throw;
                }
            }

            Log.Write("Completed for box {0}", serialNumber);
        }

        /// <summary>
        /// This is the drawer-scoped form of ToolsInBoxRefresh: only the tools in the given drawer
        /// are queued, then the whole box's pending updates are processed under the same lock. Its
        /// log messages name only the box.
        /// </summary>
        public void ToolsInDrawerRefresh(string serialNumber, int drawer)
        {
            Log.Write("Got a request to refresh the tools in box {0}", serialNumber);
            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    lock (mDeviceConnections)
                    {
                        dal.AddPendingUpdateAllToolsInDrawer(serialNumber, drawer);
                        ProcessPendingUpdates(serialNumber);
                    }
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Failed: {0}", e);
                    throw;
                }
            }

            Log.Write("Completed for box {0}", serialNumber);
        }

        /// <summary>
        /// Tranfer the issued tools from one employee to another.
        /// If a serialNumber is provided, this only applies to the issuedtools on that device ... otherwise
        /// all the issued tools for the source employee are transferred to the target employee.
        /// If the target employee doesn't have access to at least one of the devices that will be updated,
        /// throws and no update is performed.
        /// </summary>
        public void ToolTransfers(int sourceEmployeeId, int destinationEmployeeId, string serialNumber, int? toolId, int currentEmployeeId)
        {
            Log.Write("EmployeeId {0} requested tool transfer from employeeId {1} to employeeId {2} on box {3} of toolId {4}", 
                currentEmployeeId, sourceEmployeeId, destinationEmployeeId, serialNumber, toolId);

            using (IReadWriteDal dal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    // release is completed only at the end of the block. An exception anywhere
                    // before then skips Complete, and the using block then disposes it without
                    // completion.
                    using (EmployeeUpdateOnIssuedTool release = new EmployeeUpdateOnIssuedTool(dal, this))
                    {
                        // With no serial number, every tool issued to the source employee on any
                        // box is transferred, and toolId is not used.
                        if (serialNumber == null)
                        {
                            List<IssuedTool> toolsCheckedOutToSourceEmployee = dal.GetIssuedToolsForEmployeeId(sourceEmployeeId);
                            // Each box is checked and processed once, so tools on boxes A, A and B
                            // give the list A, B.
                            List<string> serialNumbers = toolsCheckedOutToSourceEmployee.Select(it => it.SerialNumber).Distinct().ToList();
                            Employee destinationEmployee = dal.GetEmployeeByEmployeeId(destinationEmployeeId);

                            // iterate over the target employee boxes, validating that user has access to the boxes that will need updated
                            foreach (string sn in serialNumbers)
                            {
                                // Every box is checked before any transfer call, so the first box
                                // the destination employee cannot reach stops the method before
                                // the data layer changes anything here.
                                if ( ! EmployeeHasBoxPresence(destinationEmployee, sn, dal))
                                {
                                    throw new Exception(string.Format(
                                        "Target employee does not have access to target device {0}", sn));
                                }
                            }

                            Employee sourceEmployee = dal.GetEmployeeByEmployeeId(sourceEmployeeId);
                            string data = EventLogDataChangeFieldCreate(sourceEmployee, destinationEmployee);
                            // Caps the change text at 550 characters, so a 600-character text
                            // keeps its first 550.
                            if (data.Length > 550)
                            {
                                data = data.Substring(0, 550);    
                            }


                            // One time value is shared by the data-layer transfer and every
                            // custody event, so the records and the audit entries match.
                            DateTime sendTime = DateTime.UtcNow;
                            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
                            List<ToolIdentifier> transferredTools = dal.ToolTransferAllEmployeeTools(
                                sourceEmployeeId, destinationEmployeeId, currentEmployeeId, data, sendTime);
                            List<WcfTool> transferredWcfTools = new List<WcfTool>();
                            foreach (ToolIdentifier id in transferredTools)
                            {
                                // Make the fake wcf tool look like the tool transfer worked from the clients standpoint
                                // which is different then what happens before it gets back to the admin/bridge, since we go 
                                // last pull of updates + server update to just a transfer.
                                // Have to do this after the dal call as data may not have existed before then. :(
                                WcfTool wcfTool = toolsCheckedOutToSourceEmployee.First(t => t.ToolID == id.ToolId && t.SerialNumber == id.SerialNumber).Tool.CopyToWcfTool();
                                // The tool is looked up in the list read before the transfer, and
                                // First throws InvalidOperationException if a transferred
                                // identifier is missing from it. The copy's custodian is then set
                                // to the destination employee so that clients see the new holder.
                                wcfTool.IssuedTool.EmployeeId = destinationEmployeeId;
                                // EmployeeId is the employee who made the request.
                                // AffectedEmployeeId is the one who now holds the tool.
                                eventLogs.Add(new WcfEventLog
                                              {
                                                  ActionId = (int) LogActions.ToolCustodyChange,
                                                  EventTime = sendTime,
                                                  ToolId = id.ToolId,
                                                  SerialNumber = id.SerialNumber,
                                                  EmployeeId = currentEmployeeId,
                                                  Drawer = wcfTool.Drawer,
                                                  Data = data,
                                                  AffectedEmployeeId = destinationEmployeeId
                                              });
                                transferredWcfTools.Add(wcfTool);
                            }

                            // Update any connected admin clients with tool update so audit history is changed
                            foreach (AtcSystemService s in GetAdminConnections())
                            {
                                // Each admin connection gets its own try, so one failing client is
                                // logged and skipped without stopping the others or the transfer.
                                try { s.ToolsUpdated(transferredWcfTools); }
                                catch (Exception e) { Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e); }
                            }
                            // The audit events go out to admins after the tool updates have been
                            // sent.
                            EventLogAdminsUpdate(eventLogs);

                            foreach (string sn in serialNumbers)
                            {
                                // Processing is started per distinct box that held the source
                                // employee's tools.
                                StartProcessingPendingUpdates(sn); // asynchronously update the devices
                            }
                        }
                        else
                        {
                            // Make sure the target user can actually use this box ... 
                            Employee destinationEmployee = dal.GetEmployeeByEmployeeId(destinationEmployeeId);
                            // Only this one box is checked, before any transfer call is made.
                            if ( ! EmployeeHasBoxPresence(destinationEmployee, serialNumber, dal))
                            {
                                throw new Exception("Target employee does not have access to target device");
                            }

                            // Now we need to update the audit info, need wcf objects for messages
                            Employee sourceEmployee = dal.GetEmployeeByEmployeeId(sourceEmployeeId);
                            string data = EventLogDataChangeFieldCreate(sourceEmployee, destinationEmployee);
                            if (data.Length > 550)
                            {
                                data = data.Substring(0, 550);    
                            }

                            DateTime sendTime = DateTime.UtcNow;
                            List<WcfEventLog> eventLogs = new List<WcfEventLog>();
                            List<int> toolIdsTransferred;
                            List<Tool> transferredTools;
                            // With no tool id, every tool the source employee holds in this box is
                            // transferred.
                            if (toolId == null)
                            {
                                toolIdsTransferred = dal.ToolTransferWholeBox(sourceEmployeeId, destinationEmployeeId, currentEmployeeId, serialNumber, data, sendTime);
                                // The box's tools are read after the transfer, so the copies
                                // reflect the stored result.
                                transferredTools = dal.GetToolsInBox(serialNumber);
                            }
                            else
                            {
                                // The cast cannot fail because this branch runs only when toolId
                                // has a value.
                                int confirmedToolId = (int)toolId;
                                toolIdsTransferred = new List<int> { confirmedToolId };
                                dal.ToolTransferSingleTool(confirmedToolId, sourceEmployeeId, destinationEmployeeId, currentEmployeeId, serialNumber, data, sendTime);
                                transferredTools = new List<Tool> { dal.GetTool(confirmedToolId, serialNumber) };
                            }

                            List<WcfTool> updatedWcfTools = new List<WcfTool>();
                            foreach (int id in toolIdsTransferred)
                            {
                                // Need to do some work to make the fake wcf tool look like the tool transfer worked from the clients standpoint
                                // which is different then what happens before it gets back to the admin/bridge, since we go 
                                // last pull of updates + server update to just a transfer ...
                                // Should do this after the dal call as I am unsure if the records relevant to this will always exist.
                                WcfTool wcfTool = transferredTools.First(t => t.ToolId == id).CopyToWcfTool();
                                // Tools here all come from the one box, so the lookup above
                                // matches on ToolId alone. It throws if a transferred id is not
                                // among the reloaded tools.
                                eventLogs.Add(new WcfEventLog
                                {
                                    ActionId = (int)LogActions.ToolCustodyChange,
                                    EventTime = sendTime,
                                    ToolId = id,
                                    SerialNumber = wcfTool.SerialNumber,
                                    EmployeeId = currentEmployeeId,
                                    Drawer = wcfTool.Drawer,
                                    Data = data,
                                    AffectedEmployeeId = destinationEmployeeId
                                });
                                updatedWcfTools.Add(wcfTool); 
                            }

                            // Update any connected admin clients with tool update so audit history is changed
                            foreach (AtcSystemService s in GetAdminConnections())
                            {
                                // This is the same per-connection isolation as in the all-boxes
                                // path, so one failed admin client does not stop the rest.
                                try { s.ToolsUpdated(updatedWcfTools); }
                                catch (Exception e) { Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e); }
                            }
                            EventLogAdminsUpdate(eventLogs);

                            // Starts processing only this box's pending updates.
                            StartProcessingPendingUpdates(serialNumber);  // asynchronously update the device
                        }

                        // Reached only after validation, transfer, notifications and device
                        // processing start have all run without an exception.
                        release.Complete();
                    }
                }
                catch (Exception e)
                {
                    // Logs the failure and rethrows it to the caller after the using blocks above
                    // have disposed release and the data adapter.
                    Log.Write(Log.Type.Error, "Failed: {0}", e);
                    throw;
                }
            }

            Log.Write("Completed requested tool transfer for EmployeeId {0} from employeeId {1} to employeeId {2} on box {3} of toolId {4}"
                , currentEmployeeId, sourceEmployeeId, destinationEmployeeId, serialNumber, toolId);
        }
    }
}
