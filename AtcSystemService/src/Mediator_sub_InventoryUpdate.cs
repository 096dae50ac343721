/*
 * Validates, normalizes and stores a change to one inventory item, then notifies devices and
 * admins. The public entry calls the private overload with device updates on and with the caller
 * treated as a user. Passing true for the service flag lets protected statuses and colour tags
 * pass from that source. The overload trims the image timestamp and locks on the serial number.
 * Inside one transaction it loads the stored item and runs InventoryUpdateValidate, which changes
 * the update in place and dispatches to the camera or RFID validator. It then adds a skeleton row
 * for a new item, builds change and custody events, writes the tool and queues device updates.
 * After commit it submits the events and notifies each admin.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Transactions;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;

#endregion

//  -------------------------------------------------------
//  -------------------------------------------------------
//  INVENTORY UPDATE -----------------------------
//  -------------------------------------------------------
//  -------------------------------------------------------
namespace AtcSystemService
{
#pragma warning disable 1998

    public partial class Mediator
    {
        /// <summary>
        /// Camera items must already exist, so this path cannot add them. An active camera item may
        /// also not be deactivated; the reverse change is already refused in
        /// InventoryUpdateValidate.
        /// </summary>
        private void InventoryUpdateCameraValidate(WcfTool update, Tool existing)
        {
            if (existing == null)
            {
                Log.Write("UpdateTool: Bailing due to bad data id={0} serialnumber={1} detectiontype={2}",
                    update.ToolId, update.SerialNumber, update.DetectionType);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Invalid tool identifiers" });
            }

            if (!existing.Deactivated && update.Deactivated)
            {
                Log.Write(Log.Type.Error,
                        "Cannot change the activation status of a camera system inventory item: {0}",
                    update.LogInfo());
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Altering activation status of a camera system inventory item is not allowed" });
            }
        }


        /// <summary>
        /// For RFID items, a ToolId below 1 means a new item. The device must exist and allow
        /// manual additions, the serial number is replaced by the stored one, and the custodian
        /// must pass the device access check. A positive id must match a stored item.
        /// </summary>
        private void InventoryUpdateRfidValidate(WcfTool update, Tool existing, int respEmpId, IReadWriteDal dal)
        {
            if (update.ToolId < 1)
            {
                Log.Write("Adding new non-camera tool: {0}", update.LogInfo());

                var device = dal.DeviceGet(update.SerialNumber);
                if (device == null)
                {
                    Log.Write(
                        "Bailing due to bad device identifier id={0} serialnumber={1} detectiontype={2}",
                        update.ToolId, update.SerialNumber, update.DetectionType);
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Invalid device identifiers" });
                }

                if (!DeviceHardware.CanManuallyAddInventoryItem(device.DeviceHardware))
                {
                    Log.Write(
                        "Inventory items cannot be added to this device id={0} serialnumber={1} detectiontype={2}",
                        update.ToolId, update.SerialNumber, update.DetectionType);
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Invalid device hardware" });
                }

                // From here on the update carries the serial string from the database. The
                // per-serial lock, however, was already taken with the requested string.
                if (device.SerialNumber != update.SerialNumber)
                {
                    Log.Write("Forcing serial number to match current database value {0} => {1}", update.SerialNumber, device.SerialNumber);
                    update.SerialNumber = device.SerialNumber;
                }

                // With no custodian given, the new item is issued to the requesting employee at
                // the current UTC time.
                if (update.IssuedTool == null)
                {
                    Log.Write(Log.Type.Warning, "Issued tool information was not provided so use the requesting employee id: {0}",
                        respEmpId);
                    update.IssuedTool = new WcfIssuedTool
                    {
                        EmployeeId = respEmpId,
                        DateIssued = DateTime.UtcNow
                    };
                }

                var employee = dal.GetEmployeeByEmployeeId(update.IssuedTool.EmployeeId);
                if (!EmployeeDeviceAccessCheck(employee, update.SerialNumber, dal))
                {
                    Log.Write(Log.Type.Error,
                        "Specified employee cannot accept inventory custody: {0}",
                        update.LogInfo());

                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_ACCESS_DENIED) { Message = "Employee cannot accept inventory custody" });
                }
            }
            else if (existing == null)
            {
                // A positive ToolId with no stored item is refused.
                Log.Write("UpdateTool: Bailing due to bad data id={0} serialnumber={1} detectiontype={2}",
                    update.ToolId, update.SerialNumber, update.DetectionType);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Invalid tool identifiers" });
            }
        }

        /// <summary>
        /// Changes the update in place before anything is written. It first checks the serial
        /// number. It then either strips a deactivated item or checks statuses, tag and colour tag
        /// on an active one. Next it checks custody, then validates by detection type, and last
        /// runs the two overdue checks.
        /// </summary>
        private void InventoryUpdateValidate(WcfTool update, Tool existing, int respEmpId, IReadWriteDal dal, bool inputFromService)
        {
            if (update.SerialNumber == null)
            {
                Log.Write("UpdateTool: Bailing due to bad device serial number id={0} serialnumber={1} detectiontype={2}",
                    update.ToolId, update.SerialNumber, update.DetectionType);
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Invalid device serial number" });
            }

            // Deactivation wipes the tag, colour tag, dates and statuses. It replaces any status
            // changes the caller sent with one entry for each stored status.
            if (update.Deactivated)
            {
                //  clear out tag
                update.Tag = null;

                //  clear out color tag
                update.ColorTag = null;

                //  should not have a calibration date
                update.CalibrationDate = null;

                //  should not have an inspection date
                update.InspectionDate = null;

                //  clear out all statuses
                update.Statuses = new WcfToolStatus[0];


                //  report status removals
                if (existing != null && existing.ToolStatuses != null)
                {
                    var statusChanges = new List<WcfToolStatusChange>();
                    // ToList takes a snapshot of the stored statuses before the loop reads them.
                    foreach (var status in existing.ToolStatuses.ToList())
                    {
                        statusChanges.Add(status.ToWcfToolStatusChange(false, false));
                    }
                    update.StatusUpdates = statusChanges.ToArray();
                }
                else
                {
                    update.StatusUpdates = new WcfToolStatusChange[0];
                }
            }
            else
            {
                // A stored item that is deactivated cannot be reactivated by sending Deactivated =
                // false.
                if (existing != null && existing.Deactivated)
                {
                    Log.Write(Log.Type.Error,
                        "Cannot reactivate an inventory item through this method: {0}",
                        update.LogInfo());
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Reactivating an inventory item is not allowed through this path" });
                }

                //  status updates
                if (update.StatusUpdates != null)
                {
                    //  Order them so we do the negations first and make sure there are no tool statuses that can not be overwritten
                    update.StatusUpdates = update.StatusUpdates
                                                 .OrderBy(s => s.Effect).ToArray();

                    // Every status change is stamped with the current UTC time, which overrides
                    // any date the caller sent.
                    foreach (var su in update.StatusUpdates)
                    {
                        su.Status.DateEffective = DateTime.UtcNow;

                        // A non-service caller may touch a protected status only to remove
                        // ExistanceProven. Adding any protected status, or removing any other one,
                        // throws. Service input skips this check.
                        if (!inputFromService && StatusTypeConsts.ProtectedTypes.Any(t => (int)t == su.Status.Status))
                        {
                            if (su.Effect || su.Status.Status != (int)ToolState.ExistanceProven)
                            {
                                Log.Write(Log.Type.Error, "User is trying to alter a protect status: {0}", update.LogInfo());
                                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Altering protected statuses is prohibited." });
                            }
                        }
                    }
                }
                else
                {
                    // A null list is turned into an empty array so the later code can loop over it
                    // without null checks.
                    update.StatusUpdates = new WcfToolStatusChange[0];
                }

                if (update.Statuses == null)
                {
                    update.Statuses = new WcfToolStatus[0];
                }


                //  tag conflicts
                var tool = dal.InventoryIdGetByTag(update.Tag);
                // The tag belongs to another item when either the id or the serial number
                // (compared without case) differs. For example, the same id on another device
                // still counts as a conflict, while a match with itself passes.
                if (tool != null)
                {
                    if (tool.ToolId != update.ToolId || !tool.SerialNumber.Equals(update.SerialNumber, StringComparison.OrdinalIgnoreCase))
                    {
                        Log.Write(Log.Type.Error, "RFID Tag already exists: {0}", update.LogInfo());
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "RFID Tag already exists" });
                    }
                }

                //  if this is coming from the service, then just pass it on to the handlers to sort it out
                if (inputFromService)
                {
                    // For service input, a positive colour tag already held by an item on a
                    // different serial number is kept but negated, so 12 becomes -12, and the
                    // negated value is logged. A match on the same serial number is left alone.
                    if (update.ColorTag != null && update.ColorTag > 0)
                    {
                        var tmpTool = dal.GetToolByColorTag((int)update.ColorTag);
                        if (tmpTool != null && !tmpTool.SerialNumber.Equals(update.SerialNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            update.ColorTag = update.ColorTag == null ? (int?)null : -(int)update.ColorTag;
                            Log.Write(Log.Type.Warning, "ReportEventLogEvent tool {0}/{1} was assigned a color tag {2} already assigned to tool {3}/{4}",
                                update.ToolId,
                                update.SerialNumber,
                                update.ColorTag,
                                tmpTool.ToolId,
                                tmpTool.SerialNumber);
                        }
                    }
                }
                else
                {
                    //  only the service can alter color tags
                    if (existing == null)
                    {
                        // A new item from a non-service caller never keeps a colour tag.
                        if (update.ColorTag != null)
                        {
                            Log.Write("Blocking non-service update from adding a tool with a Color Tag: Update Tag = {0:X}", update.ColorTag);
                            update.ColorTag = null;
                        }
                    }
                    else
                    {
                        // For existing items, non-service callers get the stored colour tag back,
                        // so any change they sent is silently undone rather than refused.
                        if (update.ColorTag != existing.ColorTag)
                        {
                            Log.Write("Blocking non-service update from changing the Color Tag: Service Tag = {0:X}, Update Tag = {1:X}",
                                existing.ColorTag, update.ColorTag);
                            update.ColorTag = existing.ColorTag;
                        }
                    }
                }
            }


            //  Validate issueing (the update has different issued tool information than the existing ... whether new owner or none)
            if (update.IssuedTool != null)
            {
                // This path only reassigns custody. An item that is stored without a custodian has
                // the requested issuance dropped instead of starting one.
                if (existing != null && existing.IssuedTool == null)
                {
                    Log.Write("Attempt to issue a tool that is not already issued is ignored: {0}", update.LogInfo());
                    update.IssuedTool = null;
                }
                else if (existing == null || existing.IssuedTool == null || existing.IssuedTool.EmployeeId != update.IssuedTool.EmployeeId)
                {
                    // The access check runs only for a new item or a change of custodian.
                    // Resending the current custodian skips it.
                    var employee = dal.GetEmployeeByEmployeeId(update.IssuedTool.EmployeeId);
                    if (!EmployeeDeviceAccessCheck(employee, update.SerialNumber, dal))
                    {
                        Log.Write(Log.Type.Error,
                            "Specified employee cannot accept inventory custody: {0}",
                            update.LogInfo());
                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_ACCESS_DENIED) { Message = "Employee cannot accept inventory custody" });
                    }
                }
            }

            //  validate by type
            switch (update.DetectionType)
            {
                // Detection types are matched by exact value, so a combined flag value falls to
                // the default branch and is refused.
                case DetectionTypeFlags.Camera:
                    InventoryUpdateCameraValidate(update, existing);
                    break;
                case DetectionTypeFlags.Rfid:
                    InventoryUpdateRfidValidate(update, existing, respEmpId, dal);
                    break;
                default:
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Unsupported Detection Type" });
            }

            // Runs for replacement first and then removal, after all the normalizing above, so
            // both checks see the final update.
            OverdueDateCheck(existing, update, ToolState.ReplacementRequired);
            OverdueDateCheck(existing, update, ToolState.RemovalRequired);
        }


        #region public interface

        /// <summary>
        /// External callers always queue device updates and are treated as non-service input.
        /// </summary>
        public WcfTool InventoryUpdate(ToolUpdateData data)
        {
            return InventoryUpdate(data, true, false);
        }

        /// <summary>
        /// Setting updateDevices to false skips queueing updates for the box. Setting
        /// inputFromService to true relaxes the protected-status and colour-tag rules.
        /// </summary>
        private WcfTool InventoryUpdate(ToolUpdateData data, bool updateDevices, bool inputFromService)
        {
            //  ensure data is in the right ballpark to attempt to process it
            if (data == null)
            {
                Log.Write("ToolUpdateData was null");
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Argument cannot be null" });
            }

            var update = data.Tool;
            if (update == null)
            {
                Log.Write("wcfTool was null");
                throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_ATTRIBUTE_CHANGE) { Message = "Sub-argument cannot be null" });
            }

            //  strip off fractional seconds so that tick comparisons work reliably in cross platform implementations

            if (data.Tool.ImageUpdated.HasValue)
            {
                var imageUpdated = data.Tool.ImageUpdated.Value;
                // Subtracts the sub-second remainder of the ticks. For example, 10:15:30.750
                // becomes 10:15:30.000, because 7,500,000 ticks are removed.
                data.Tool.ImageUpdated = imageUpdated.AddTicks(-(imageUpdated.Ticks % TimeSpan.TicksPerSecond));
            }


            var respEmpId = data.CurrentEmployeeId;
            Log.Write("EmployeeId {0} requested update of tool {1}", respEmpId, update.LogInfo());

            // Updates for the same serial number run one at a time. The key is the serial number
            // as requested.
            lock (mNamedLocker.GetLock(update.SerialNumber))
            {
                using (var dal = GetServiceDataAdapterLibrary())
                {
                    try
                    {
                        var eventLogList = new List<WcfEventLog>();

                        using (var scope = new TransactionScope())
                        {
                            // Complete on this object is called only after the tool is written and
                            // device updates are queued. An exception earlier leaves it disposed
                            // without Complete.
                            using (var employeeUpdate = new EmployeeUpdateOnIssuedTool(dal, this))
                            {
                                // Get the existing data for comparison later
                                var existing = dal.GetTool(update.ToolId, update.SerialNumber);

                                //  basic validation
                                InventoryUpdateValidate(update, existing, respEmpId, dal, inputFromService);

                                //  new item ... insert base object and forge on
                                if (update.ToolId < 1)
                                {
                                    // A negative id from the skeleton insert means the insert
                                    // failed, which aborts the transaction.
                                    var tmpItemId = dal.InventorySkeletonAdd(update);
                                    if (tmpItemId < 0)
                                    {
                                        Log.Write("Failed to add new inventory {0}", update.LogInfo());
                                        throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ATC_FAULT_INVALID_TOOL_IDENTIFIER) { Message = "Failed to add inventory" });
                                    }

                                    // The new id is written back so the events, the reload and the
                                    // final write all refer to the inserted row.
                                    update.ToolId = tmpItemId;

                                    eventLogList.Add(
                                    HandleEventLogEvent(
                                    new WcfEventLog
                                    {
                                        ActionId = (int)DranoRio.LogActions.ToolAdded,
                                        EventTime = DateTime.UtcNow,
                                        SerialNumber = update.SerialNumber,
                                        ToolId = update.ToolId,
                                        EmployeeId = respEmpId,
                                        Drawer = update.Drawer,
                                    }
                                    ));

                                    // Generate an event from the adding user to the custodian
                                    if (update.IssuedTool != null)
                                    {
                                        // The issue event names the custodian as EmployeeId, not
                                        // the employee who added the item.
                                        eventLogList.Add(HandleEventLogEvent(new WcfEventLog
                                        {
                                            ActionId = (int)DranoRio.LogActions.ToolIssued,
                                            EventTime = DateTime.UtcNow,
                                            SerialNumber = update.SerialNumber,
                                            ToolId = update.ToolId,
                                            EmployeeId = update.IssuedTool.EmployeeId,
                                            Drawer = update.Drawer,
                                        }));
                                    }

                                    // The existing version is now stale because we added a base entry
                                    existing = dal.GetTool(update.ToolId, update.SerialNumber);
                                }

                                //  prepare event logs based on updates and insert
                                eventLogList = eventLogList.Union(InventoryChangesReport(existing, update, respEmpId, dal)).ToList();

                                //  handle deactivation release
                                if (update.Deactivated)
                                {
                                    // A deactivated item loses its custodian, and the stored
                                    // issuance row is deleted if there is one.
                                    update.IssuedTool = null;
                                    if (existing.IssuedTool != null)
                                    {
                                        Log.Write("Removing issued tool status from deactivated tool");
                                        dal.RemoveIssuedTool(existing.SerialNumber, existing.ToolId);
                                    }
                                }
                                else if (update.IssuedTool != null && existing.IssuedTool != null && update.IssuedTool.EmployeeId != existing.IssuedTool.EmployeeId)
                                {
                                    // A custody swap happens only when both the stored and the
                                    // updated item have a custodian and the employee ids differ.
                                    Log.Write("UpdateTool: Tool changes require a custody swap. Old employee ID = {0}, new employee ID = {1}", existing.IssuedTool.EmployeeId, update.IssuedTool.EmployeeId);

                                    // The stored issuance record is changed in place. If none is
                                    // found, the swap and its event are skipped.
                                    var issuedTool = dal.GetIssuedTool(update.ToolId, update.SerialNumber);
                                    if (issuedTool != null)
                                    {
                                        // replace will remove the issued tool from any existing pending update
                                        // and set it to add a new issued tool with the new employee ID

                                        issuedTool.EmployeeId = update.IssuedTool.EmployeeId;
                                        dal.UpdateIssuedTool(issuedTool);

                                        // The previous and new employees feed the change text
                                        // stored in the event.
                                        var previous = dal.GetEmployeeByEmployeeId(existing.IssuedTool.EmployeeId);
                                        var current = dal.GetEmployeeByEmployeeId(update.IssuedTool.EmployeeId);

                                        var custodyLogEvent = new WcfEventLog
                                        {
                                            ActionId = (int)DranoRio.LogActions.ToolCustodyChange,
                                            EventTime = DateTime.UtcNow,
                                            ToolId = update.ToolId,
                                            SerialNumber = update.SerialNumber,
                                            EmployeeId = respEmpId,
                                            Drawer = update.Drawer,
                                            Data = EventLogDataChangeFieldCreate(previous, current),
                                            AffectedEmployeeId = update.IssuedTool.EmployeeId
                                        };

                                        // Negative employee ids are logged as null. For example, a
                                        // requester id of -1 gives EmployeeId = null, while the
                                        // custodian is still recorded.
                                        if (respEmpId < 0)
                                        {
                                            custodyLogEvent.EmployeeId = null;
                                        }
                                        if (update.IssuedTool.EmployeeId < 0)
                                        {
                                            custodyLogEvent.AffectedEmployeeId = null;
                                        }
                                        eventLogList.Add(HandleEventLogEvent(custodyLogEvent));

                                    }
                                }


                                //  submit changes to tool
                                update = dal.UpdateTool(update);

                                // The device connection lock covers both the queueing and
                                // employeeUpdate.Complete.
                                lock (mDeviceConnections)
                                {
                                    if (updateDevices)
                                    {
                                        QueueToolUpdatesForBox(new List<ToolIdentifier>
                                        {
                                        new ToolIdentifier {ToolId = update.ToolId, SerialNumber = update.SerialNumber}
                                        }, dal);
                                    }
                                    employeeUpdate.Complete();
                                }
                            }

                            Log.Write("Service completed database update for the {0}/{1} tool.", update.SerialNumber, update.ToolId);
                            // Commits the tool write and every change made in the scope.
                            scope.Complete();
                        }

                        // Events are submitted after commit. If this throws, the exception is
                        // logged and rethrown, but the database changes remain.
                        EventLogAdminsUpdate(eventLogList);

                        var toolId = new ToolIdentifier();
                        toolId.SerialNumber = update.SerialNumber;
                        toolId.ToolId = update.ToolId;

                        var admins = GetAdminConnections();
                        Log.Write("Notifying {0} admins of the tool update for {1}/{2}", admins.Length, update.SerialNumber, update.ToolId);
                        // Each send is isolated, so one failing admin does not stop the others or
                        // undo the committed update.
                        foreach (var admin in admins)
                        {
                            // wrap this in a try block so as to insure that all admins get an update message even if an individual send fails.
                            try
                            {
                                admin.ToolUpdated(update);
                            }
                            catch (Exception e)
                            {
                                Log.Write(Log.Type.Error, "Failed to send update to admin ... moving on: {0}", e);
                            }
                        }
                    }
                    catch (FaultException<AtcFault> fault)
                    {
                        // Faults are logged from their detail and rethrown unchanged. Other
                        // exceptions are logged in full text and also rethrown.
                        Log.Write(Log.Type.Error, fault.Detail.GetErrorForLog());
                        throw;
                    }
                    catch (Exception exception)
                    {
                        Log.Write(Log.Type.Error, "UpdateTool failed to update the tool in the database. {0}", exception);
                        throw;
                    }
                }
            }
            // Returns the object from dal.UpdateTool, which holds the stored state rather than the
            // caller's request.
            return update;
        }

        #endregion
    }
}
