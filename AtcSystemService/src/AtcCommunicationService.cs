/*
 * Serves web-service callers with reads and changes over one database of boxes, tools, employees,
 * work locations, system parameters and event logs. Each call that needs data opens its own
 * read-only data adapter through GetServiceDataAdapterLibrary and disposes it with a using block.
 * The instance shares only two fields: the mediator, whose preferences supply the database
 * settings, and the admin service proxy, which carries every change request and the online-device
 * query. Most change operations come in three entry points: by internal employee ID, by employee
 * number, or anonymously under the employee whose number is AdminConsts.WebService. Each set
 * funnels into one Base method that checks the acting employee and the target record before
 * sending a request through the proxy. Most failures are logged with a 'WS:' prefix and returned
 * as null or false instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AtcAdminDatabase;
using AtcDataContracts;
using DranoRio;
using AlriTra.Common;
using Common;

namespace AtcSystemService
{
    /// <summary>
    /// All debug statements in this class should use 'WS: {0}' at the start of their format
    /// string so it is easier to sort them out.
    /// </summary>
    public class AtcCommunicationService : IAtcCommunicationService, IDisposable
    {
        /// <summary>
        /// Value that GetEmployeeIdByEmployeeNumber is compared against to mean "no employee has
        /// this number". The by-number and anonymous entry points stop on it before reaching any
        /// Base method.
        /// </summary>
        private const int InvalidEmployeeId = 0;
        /// <summary>
        /// Marker for "do not filter on this field" in box-profile filters.
        /// GetEmployeeBoxCommonProfiles writes it into unused ID fields, and
        /// BaseGetEmployeeBoxProfiles uses it to tell whether the group and admin-profile filters
        /// are both set.
        /// </summary>
        private const int NoFilterId = -1;
        /// <summary>
        /// Length limit for employee text fields. It is handled differently by path: updates keep
        /// the stored value when the new one is longer, while adds truncate. For example, a
        /// 60-character title is replaced by the old title on update, but cut to its first 50
        /// characters on add.
        /// </summary>
        private const int MaxFieldLength = 50;

        /// <summary>
        /// Taken from the static AtcSystemService.mMediator at construction. Its Preferences are
        /// read on every GetServiceDataAdapterLibrary call, so each new adapter uses whatever
        /// database settings the preferences hold at that moment.
        /// </summary>
        private Mediator mMediator;
        /// <summary>
        /// Single outbound channel for all writes, ID checkouts, online-device lookups and the
        /// maintenance-date setting. It is created per instance and closed in Dispose.
        /// </summary>
        private IAdminCommunicationService mServiceProxy;

        /// <summary>
        /// The static mediator must already be assigned before construction. Otherwise mMediator
        /// stays null and the first GetServiceDataAdapterLibrary call fails inside a try block and
        /// ends as a null or false result.
        /// </summary>
        public AtcCommunicationService()
        {
            mMediator = AtcSystemService.mMediator;
            // Each service instance builds its own AtcSystemService object as the proxy, typed
            // only through IAdminCommunicationService.
            mServiceProxy = new AtcSystemService();
        }

        #region Legacy platform method calls
        /// <summary>
        /// Answers from a constant string without touching the database or the proxy, so it works
        /// even when the database settings are unusable.
        /// </summary>
        public string GetSoftwareVersion()
        {
            Log.Write("WS: Got request for ATC software version.");
            return "8.10.2.0";
        }

        /// <summary>
        /// Returns the serial numbers of boxes that are not deactivated. The result is an empty
        /// array when there are none and null when the lookup throws, so callers can tell "no
        /// boxes" from "failure".
        /// </summary>
        public string[] GetBoxSerialNumbersInSystem ()
        {
            Log.Write("WS: Got request to get serial numbers of the boxes in the system.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    // ToArray runs the query inside the using block, so the adapter is still open
                    // while the results are read. A lazy sequence returned from here would be
                    // enumerated after disposal.
                    return db.GetBoxesInSystem()
                        .Where(x => x.Deactivated == false)
                        .Select(x => x.SerialNumber)
                        .ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get box serial numbers in the system. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Maps one box, found by serial number, into the AtcBox contract. A null or empty serial
        /// number, an unknown box, or any exception all yield null; only the log line tells them
        /// apart.
        /// </summary>
        public AtcBox GetBoxFromSerialNumber (string serialNumber)
        {
            Log.Write("WS: Got request for box from serial number {0}.", serialNumber);

            if (string.IsNullOrEmpty(serialNumber))
            {
                Log.Write(Log.Type.ERROR, "WS: serialNumber was null or empty string.");
                return null;
            }

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    // The existence check comes first, so GetBoxBySerialNumber is only reached for
                    // serial numbers the database knows.
                    if (!db.IsBoxInSystem(serialNumber))
                    {
                        Log.Write(Log.Type.ERROR, "WS: serialNumber was not a valid box in the system. {0}", serialNumber);
                        return null;
                    }

                    Box box = db.GetBoxBySerialNumber(serialNumber);
                    // AtcBox takes 17 positional values. The same argument list is repeated in
                    // GetBoxFromBoxId and GetBoxesWithIssuedTools, so any change to the
                    // constructor's order must be mirrored in all three places.
                    return new AtcBox(box.SerialNumber, box.BoxId, box.BoxName, box.AuditImages, box.DualAudit, box.NotYourToolPrompt, 
                        box.AutoLogoutTime, box.AutoLogoutEnabled, box.CompleteOpens, box.Language, box.WorkOrderEntryEnabled, box.EmployeeId, box.InspectionDate, 
                        box.Notes, box.SecondLookKitVerify, box.AudioAlertLevel, box.ImageQuality);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get box from serial number. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Same shape as GetBoxSerialNumbersInSystem, but projects BoxId. Deactivated boxes are
        /// excluded, and null means the lookup threw.
        /// </summary>
        public string[] GetBoxIdsInSystem()
        {
            Log.Write("WS: Got request to get the box IDs of the boxes in the system.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return db.GetBoxesInSystem()
                        .Where(x => x.Deactivated == false)
                        .Select(x => x.BoxId)
                        .ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get box IDs in the system. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Looks up a box by its box ID rather than its serial number. Unlike the serial-number
        /// variant, it goes straight to the lookup; any failure there or in the mapping is caught
        /// below and returns null.
        /// </summary>
        public AtcBox GetBoxFromBoxId(string boxId)
        {
            Log.Write("WS: Got request for box from box ID {0}.", boxId);

            if (string.IsNullOrEmpty(boxId))
            {
                Log.Write(Log.Type.ERROR, "WS: boxId was null or empty string.");
                return null;
            }

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    Box box = db.GetBoxByBoxIdNoRelationships(boxId);
                    return new AtcBox(box.SerialNumber, box.BoxId, box.BoxName, box.AuditImages, box.DualAudit, box.NotYourToolPrompt,
                        box.AutoLogoutTime, box.AutoLogoutEnabled, box.CompleteOpens, box.Language, box.WorkOrderEntryEnabled, box.EmployeeId, box.InspectionDate,
                        box.Notes, box.SecondLookKitVerify, box.AudioAlertLevel, box.ImageQuality);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get box from boxId. {0}", ex);
            }

            return null;
        }
        
        /// <summary>
        /// Maps whatever GetBoxesInSystemWithIssuedTools returns. No Deactivated filter is applied
        /// here, unlike the serial-number and box-ID list calls.
        /// </summary>
        public AtcBox[] GetBoxesWithIssuedTools()
        {
            Log.Write("WS: Got request for boxes with issued tools.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return db.GetBoxesInSystemWithIssuedTools()
                        .Select(box => new AtcBox(box.SerialNumber, box.BoxId, box.BoxName, box.AuditImages, box.DualAudit, box.NotYourToolPrompt,
                        box.AutoLogoutTime, box.AutoLogoutEnabled, box.CompleteOpens, box.Language, box.WorkOrderEntryEnabled, box.EmployeeId,
                        box.InspectionDate, box.Notes, box.SecondLookKitVerify, box.AudioAlertLevel, box.ImageQuality))
                        .ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get boxes with issued tools. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Builds a status row for each active box. Status is true when the box's serial number
        /// appears in the proxy's online-device list.
        /// </summary>
        public AtcBoxStatus[] GetBoxStatuses(bool onlineOnly)
        {
            Log.Write("WS: Got request to get the box statuses of the system.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    AtcBoxStatus[] toReturn;
                    // Boxes are loaded without links because only SerialNumber, BoxId, BoxName and
                    // Deactivated are read.
                    var boxes = db.GetBoxesInSystemNoLinks();
                    // The online list is fetched once and probed with Contains for each box, so
                    // one proxy round trip serves the whole result.
                    var online = mServiceProxy.GetOnlineDevices();
                    // Worked case: boxes A (active, online), B (active, offline) and C
                    // (deactivated). With onlineOnly true the result is [A:true]. With false it is
                    // [A:true, B:false]. C is dropped either way.
                    if (onlineOnly)
                    {
                        toReturn = boxes
                            .Where(x => !x.Deactivated && online.Contains(x.SerialNumber))
                            .Select(x => new AtcBoxStatus
                            {
                                SerialNumber = x.SerialNumber,
                                BoxId = x.BoxId,
                                BoxName = x.BoxName,
                                Status = true
                            }).ToArray();
                    }
                    else
                    {
                        toReturn = boxes
                            .Where(x => !x.Deactivated)
                            .Select(x => new AtcBoxStatus
                            {
                                SerialNumber = x.SerialNumber,
                                BoxId = x.BoxId,
                                BoxName = x.BoxName,
                                Status = online.Contains(x.SerialNumber)
                            }).ToArray();
                    }
                    return toReturn;
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get box statuses in the system. {0}", ex);
            }

            return null;
        }
        #endregion

        #region Tool methods
        /// <summary>
        /// Returns the active tools in one box, each converted by ToolToAtcTool. An empty serial
        /// number or an unknown box gives null, as does any exception.
        /// </summary>
        public AtcTool[] GetToolsInBox(string serialNumber)
        {
            Log.Write("WS: Got request for tools in box {0}", serialNumber);
            
            if (string.IsNullOrEmpty(serialNumber))
            {
                Log.Write(Log.Type.ERROR, "WS: serialNumber was null or empty string.");
                return null;
            }

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    if (!db.IsBoxInSystem(serialNumber))
                    {
                        Log.Write(Log.Type.ERROR, "WS: serialNumber was not a valid box in the system. {0}", serialNumber);
                        return null;
                    }

                    // This Where is lazy. The tools are enumerated only by the Select/ToArray at
                    // the return, which still runs inside the using block.
                    var tools = db.GetToolsInBox(serialNumber)
                        .Where(x => x.Deactivated == false);
                    // Aliases and both user-defined field labels are loaded once per request and
                    // handed to every conversion, so converting N tools adds no per-tool queries
                    // for them.
                    var aliases = db.GetToolOriginalPartNumbers();
                    var label1 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName01);
                    var label2 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName02);
                    
                    // An element can be null if its conversion failed before the AtcTool was
                    // built. A conversion that throws later yields a partly filled object, as
                    // ToolToAtcTool swallows its own exceptions.
                    return tools.Select(x => ToolToAtcTool(x, aliases, label1, label2)).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get the tools in a box. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Same result as GetToolsInBox, but the caller names the box by box ID.
        /// GetSerialNumberForBoxId returning null is treated as "no such box".
        /// </summary>
        public AtcTool[] GetToolsInBoxForBoxId(string boxId)
        {
            Log.Write("WS: Got request for tools in box {0}", boxId);

            if(string.IsNullOrEmpty(boxId))
            {
                Log.Write(Log.Type.ERROR, "WS: box ID was null or empty string.");
                return null;
            }

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    string serialNumber = db.GetSerialNumberForBoxId(boxId);

                    if (serialNumber == null)
                    {
                        Log.Write(Log.Type.ERROR, "WS: box ID was not a valid box in the system. {0}", boxId);
                        return null;
                    }

                    var tools = db.GetToolsInBox(serialNumber).Where(x => x.Deactivated == false);
                    var aliases = db.GetToolOriginalPartNumbers();
                    var label1 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName01);
                    var label2 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName02);

                    return tools.Select(x => ToolToAtcTool(x, aliases, label1, label2)).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get the tools in a box from box ID. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Converts a database Tool into the web contract. It applies, in order: the base fields,
        /// the calibration and inspection due dates, any alias override, the non-null user-defined
        /// fields, and issue data. Exceptions are logged and whatever was built so far is returned.
        /// </summary>
        private AtcTool ToolToAtcTool(Tool tool, List<ToolOriginalPartNumber> aliases, string label1, string label2)
        {
            if (tool == null)
            {
                return null;
            }

            AtcTool toReturn = null;
            
            try
            {
                toReturn = new AtcTool
                {
                    ToolId = tool.ToolId,
                    SerialNumber = tool.SerialNumber,
                    ToolName = tool.ToolName,
                    PartNumber = tool.PartNumber,
                    Drawer = tool.Drawer,
                    StatusIds = tool.ToolStatuses.Where(t => t.State != (int)ToolStatusState.Added).Select(x => x.StatusId).ToArray(),
                    VerificationRequired = tool.VerificationRequired,
                    Deactivated = tool.Deactivated,
                    Tag = tool.Tag
                };

                // Maintenance rows are scanned in order, and a later row of the same type
                // overwrites the earlier due date. Types other than Calibration and Inspection are
                // ignored.
                foreach (CombinedMaintenance mainItem in tool.CombinedMaintenances)
                {
                    switch ((MaintenanceTypes)mainItem.Type)
                    {
                        case MaintenanceTypes.Calibration:
                            toReturn.CalibrationDueDate = mainItem.DueDate;
                            break;
                        case MaintenanceTypes.Inspection:
                            toReturn.InspectionDueDate = mainItem.DueDate;
                            break;
                        default:
                            break;
                    }
                }

                // Aliases match on the tool's DefaultPartNumber, ignoring case, and the first
                // match wins. For example, default part "ab-12" matches an alias whose original
                // part is "AB-12". A null DefaultPartNumber never matches, because string.Equals
                // with a null argument returns false.
                ToolOriginalPartNumber alias = aliases.Where(x => x.OriginalPartNumber.Equals(tool.DefaultPartNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                // When aliased, the displayed part number, name and verification flag come from
                // the alias's shared part. BaseUpdateTool reads ToolHasAlias to decide how to
                // route edits to these three fields.
                if (alias != null)
                {
                    toReturn.ToolHasAlias = true;
                    toReturn.PartNumber = alias.PartNumber;
                    toReturn.ToolName = alias.ApplyToAllPart.ToolName;
                    toReturn.VerificationRequired = alias.ApplyToAllPart.VerificationRequired;
                }

                // Only non-null values are sent, each paired with its system-wide label.
                // SendToolUpdate later maps a field back to slot 01 or 02 by comparing that label,
                // so the label is the key that round-trips.
                List<AtcUserDefinedField> udfs = new List<AtcUserDefinedField>();
                if (tool.UserDefined01 != null)
                {
                    udfs.Add(new AtcUserDefinedField { UserDefinedLabel = label1, UserDefinedValue = tool.UserDefined01 });
                }
                if (tool.UserDefined02 != null)
                {
                    udfs.Add(new AtcUserDefinedField { UserDefinedLabel = label2, UserDefinedValue = tool.UserDefined02 });
                }

                toReturn.UserDefinedFields = udfs.ToArray();

                // IssuedToolData is left unset for tools that are not currently issued.
                IssuedTool issued = tool.IssuedTool;
                if (issued != null)
                {
                    toReturn.IssuedToolData = new AtcIssuedTool(issued.ToolID, issued.SerialNumber, issued.DateIssued, issued.EmployeeId, issued.ParentId, issued.ChildId, issued.WorkOrder);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: ToolToAtcTool failed to convert the tool: {0}", ex);
            }

            return toReturn;
        }

        /// <summary>
        /// Updates a tool on behalf of an employee given by internal ID. The null check happens
        /// before logging because the log line reads ToolId and SerialNumber.
        /// </summary>
        public bool UpdateTool(AtcTool tool, int atcEmployeeId)
        {
            try
            {
                if(tool == null)
                {
                    Log.Write("WS: UpdateTool received a null value for tool!");
                    return false;
                }

                Log.Write("WS: Got request to update tool {0}/{1}", tool.ToolId, tool.SerialNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateTool(tool, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateTool failed! {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Resolves the employee number to an internal ID first. An unknown number stops here,
        /// before BaseUpdateTool runs any of its checks.
        /// </summary>
        public bool UpdateToolByEmployeeNumber(AtcTool tool, string employeeNumber)
        {
            try
            {
                if (tool == null)
                {
                    Log.Write("UpdateToolByEmployeeNumber received a null value for tool!");
                    return false;
                }

                Log.Write("WS: Got request to update tool {0}/{1} by employee number {2}", tool.ToolId, tool.SerialNumber, employeeNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee number {0} for employee.", employeeNumber);
                        return false;
                    }
                    else
                    {
                        return BaseUpdateTool(tool, atcEmployeeId, db);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateToolByEmployeeNumber failed! {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Acts as the employee whose number is AdminConsts.WebService. If that account is missing,
        /// control falls through to the error log below and returns false.
        /// </summary>
        public bool AnonymousUpdateTool(AtcTool tool)
        {
            try
            {
                if (tool == null)
                {
                    Log.Write("AnonymousUpdateTool received a null value for tool!");
                    return false;
                }

                Log.Write("WS: Got request to update tool {0}/{1} anonymously", tool.ToolId, tool.SerialNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateTool(tool, atcEmployeeId, db);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousUpdateTool failed! {0}", ex);
            }

            // Reached both when the service account lookup fails and after a caught exception, so
            // this message also follows exception logs.
            Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous tool update!");
            return false;
        }

        /// <summary>
        /// Lists checked-in and checked-out status rows, optionally narrowed by serial number,
        /// employee and status. Each filter that is supplied is combined with AND.
        /// </summary>
        public AtcToolWithStatus[] GetToolsWithStatuses(string serialNumber, int? employeeId, int? statusId)
        {
            Log.Write("WS: Got request for tools with status. serialNumber = {0}, employeeId = {1}, statusId = {2}", serialNumber, employeeId, statusId);

            try
            {
                List<ToolStatus> toolsStatus;
                using (var db = GetServiceDataAdapterLibrary())
                {
                    // ToList runs the query before the adapter is disposed at the end of the using
                    // block. The filtering that follows works on this in-memory list.
                    toolsStatus = db.GetToolStatuses()
                        .Where(t => t.State == (int) ToolState.CheckedIn || t.State == (int) ToolState.CheckedOut)
                        .ToList();
                }

                // A null or empty serial number means "all boxes". For example, serialNumber "S1",
                // employeeId null and statusId 3 keep only S1 rows with StatusId 3, for any
                // employee.
                if (!string.IsNullOrEmpty(serialNumber))
                    toolsStatus = toolsStatus.Where(t => t.SerialNumber == serialNumber).ToList();

                // The comparison uses C# lifted equality on int?. It runs only when employeeId has
                // a value, so null means "any employee".
                if (employeeId != null)
                    toolsStatus = toolsStatus.Where(t => t.EmployeeId == employeeId).ToList();

                if (statusId != null)
                    toolsStatus = toolsStatus.Where(t => t.StatusId == statusId).ToList();
                
                return toolsStatus.Select(x => new AtcToolWithStatus(x.ToolId, x.SerialNumber, x.EmployeeId, 
                    x.DateApplied, x.StatusId)).ToArray();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get the tools in a box. {0}", ex);
            }

            return null;
        }

        //tool, employee number of employee updating the tool
        private bool BaseUpdateTool(AtcTool tool, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                // Rejects a null tool, a ToolId that is not positive, or an empty serial number
                // before any database access.
                if (tool == null || tool.ToolId <= 0 || tool.ToolId > Int32.MaxValue || string.IsNullOrEmpty(tool.SerialNumber))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid tool indentifier.");
                    return false;
                }

                // The acting employee must be active, not merely present, according to
                // IsEmployeeIdActive.
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0}.", atcEmployeeId);
                    return false;
                }

                //check whether tool belongs to this system
                Tool oldTool = dal.GetTool(tool.ToolId, tool.SerialNumber);
                // GetTool matches on both ToolId and SerialNumber, so a tool ID from another box
                // fails here.
                if (oldTool == null)
                {
                    Log.Write(Log.Type.ERROR, "WS: Tool not in the system! {0}/{1}", tool.ToolId, tool.SerialNumber);
                    return false;
                }

                // Deactivated tools cannot be edited through this path at all, including their
                // aliases.
                if (oldTool.Deactivated)
                {
                    Log.Write("WS: User tried to update a deactivated tool.");
                    return false;
                }

                // Aliases are keyed on DefaultPartNumber, so a tool without one has nothing to
                // attach an alias to.
                if (oldTool.DefaultPartNumber == null && tool.ToolHasAlias == true)
                {
                    Log.Write("WS: User tried to add an alias to a tool that does not have a part number.");
                    return false;
                }

                //check to see if we're updating the alias of this tool
                if (oldTool.DefaultPartNumber != null)
                {
                    // Finds the alias that currently lists this tool's default part number, if
                    // there is one. The three branches below combine that result with the
                    // requested ToolHasAlias.
                    WcfToolAlias alias = dal.GetAliasFromOriginalPartNumber(oldTool.DefaultPartNumber);

                    //alias exists, tool aliased, update alias
                    if (alias != null && tool.ToolHasAlias == true)
                    {
                        // Edits the alias in place with the requested display part number, name
                        // and verification flag. The alias's list of default part numbers stays
                        // unchanged.
                        WcfToolAlias aliasUpdate = new WcfToolAlias()
                        {
                            Delete = false,
                            Id = alias.Id,
                            PartNumber = tool.PartNumber,
                            ToolName = tool.ToolName,
                            VerificationRequired = tool.VerificationRequired,
                            DefaultPartNumbers = alias.DefaultPartNumbers
                        };
                        mServiceProxy.RequestUpdateToolAlias(aliasUpdate, atcEmployeeId);
                    }
                    //alias exists, tool not aliased, remove from alias list
                    else if(alias != null && tool.ToolHasAlias == false)
                    {
                        WcfToolAlias aliasUpdate = dal.GetAliasFromOriginalPartNumber(oldTool.DefaultPartNumber);
                        aliasUpdate.Id = alias.Id;
                        aliasUpdate.PartNumber = alias.PartNumber;
                        aliasUpdate.ToolName = alias.ToolName;
                        aliasUpdate.VerificationRequired = alias.VerificationRequired;
                        // Drops this tool's default part number, ignoring case. For example,
                        // ["A","B"] minus "a" gives ["B"] with Delete false, while ["A"] minus "A"
                        // gives [] with Delete true, so the alias is removed.
                        aliasUpdate.DefaultPartNumbers = aliasUpdate.DefaultPartNumbers.Where(d => !d.Equals(oldTool.DefaultPartNumber, StringComparison.OrdinalIgnoreCase)).ToArray();

                        //we don't want to leave an alias hanging out there with no default parts
                        aliasUpdate.Delete = aliasUpdate.DefaultPartNumbers.Count() == 0;
                        
                        mServiceProxy.RequestUpdateToolAlias(aliasUpdate, atcEmployeeId);
                    }
                    //alias doesn't exist, tool aliased, create new alias
                    else if(alias == null && tool.ToolHasAlias == true)
                    {
                        // Looks for another alias whose display part number equals the requested
                        // one, ignoring case, so this tool can join it rather than create a
                        // duplicate.
                        WcfToolAlias existingAlias = dal.GetToolAliases().Where(x => x.PartNumber.Equals(tool.PartNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                        WcfToolAlias aliasUpdate = new WcfToolAlias()
                        {
                            Delete = false,
                            PartNumber = tool.PartNumber,
                            ToolName = tool.ToolName,
                            VerificationRequired = tool.VerificationRequired
                        };

                        // Joining an existing alias: its defaults ["A"] plus this tool's default
                        // "B" become ["A","B"], sent under the existing alias's Id.
                        if (existingAlias != null)
                        {
                            var defaultParts = existingAlias.DefaultPartNumbers.ToList();
                            defaultParts.Add(oldTool.DefaultPartNumber);
                            aliasUpdate.DefaultPartNumbers = defaultParts.ToArray();
                            aliasUpdate.Id = existingAlias.Id;
                        }
                        else
                        {
                            // No alias shares the requested part number, so the request carries a
                            // one-element default list with Id -1.
                            aliasUpdate.DefaultPartNumbers = new string[] { oldTool.DefaultPartNumber };
                            aliasUpdate.Id = -1;
                        }

                        mServiceProxy.RequestUpdateToolAlias(aliasUpdate, atcEmployeeId);
                    }

                    // Whenever an alias was involved, the name, part number and verification flag
                    // are reset to the tool's stored values. The tool update that follows then
                    // leaves those fields as they were; changes to them travel only in the alias
                    // request above.
                    if (alias != null || tool.ToolHasAlias == true)
                    {
                        tool.ToolName = oldTool.ToolName;
                        tool.PartNumber = oldTool.PartNumber;
                        tool.VerificationRequired = oldTool.VerificationRequired;
                    }
                }

                // The alias request, if any, is sent before this tool update.
                SendToolUpdate(dal, oldTool, tool, atcEmployeeId);

                return true;
            }

            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to update tool {0}/{1}. {2}", tool.ToolId, tool.SerialNumber, ex);
            }

            return false;
        }

        /// <summary>
        /// Builds the tool update from a copy of the stored tool, so fields the contract does not
        /// carry keep their database values. It then overwrites the editable fields from the
        /// request.
        /// </summary>
        private void SendToolUpdate(IServiceReadOnlyDal dal, Tool oldTool, AtcTool tool, int atcEmployeeId)
        {
            var label1 = dal.LoadTextParameter(AdminDbParameterNames.UserDefinedName01);
            var label2 = dal.LoadTextParameter(AdminDbParameterNames.UserDefinedName02);

            WcfTool wcfTool = oldTool.CopyToWcfTool();
            wcfTool.ToolName = tool.ToolName;
            wcfTool.PartNumber = tool.PartNumber;
            wcfTool.VerificationRequired = tool.VerificationRequired;
            wcfTool.CalibrationDate = tool.CalibrationDueDate;
            wcfTool.InspectionDate = tool.InspectionDueDate;
            wcfTool.Tag = tool.Tag;

            // Each incoming field is matched against both current labels. A field whose label
            // matches neither is ignored, and a field matching both sets both slots.
            // UserDefinedFields must not be null; if it is, the loop throws and BaseUpdateTool's
            // catch returns false.
            foreach (AtcUserDefinedField field in tool.UserDefinedFields)
            {
                if (field.UserDefinedLabel != null && field.UserDefinedLabel == label1)
                {
                    wcfTool.UserDefinedField01 = field.UserDefinedValue;
                }

                if (field.UserDefinedLabel != null && field.UserDefinedLabel == label2)
                {
                    wcfTool.UserDefinedField02 = field.UserDefinedValue;
                }
            }

            // Sent under the acting employee's ID, which the proxy receives with the update.
            mServiceProxy.UpdateTool(wcfTool, atcEmployeeId);
        }

        /// <summary>
        /// Sets a status on a tool identified by ID and box serial number. The cast to ToolState is
        /// only for the log text; BaseUpdateToolStatus checks the value separately.
        /// </summary>
        public bool SetToolStatus(int toolId, string serialNumber, int atcEmployeeId, int statusId)
        {
            try
            {
                Log.Write("WS: Got request by {0} to set {1} tool status for {2}/{3}", atcEmployeeId, (ToolState)statusId, toolId, serialNumber);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateToolStatus(toolId, serialNumber, atcEmployeeId, statusId, true, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: SetToolStatus failed! {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// The by-number variant also takes a box ID instead of a serial number. It resolves both
        /// the employee and the box before calling the shared status routine.
        /// </summary>
        public bool SetToolStatusByEmployeeNumber(int toolId, string boxId, string employeeNumber, int statusId)
        {
            try
            {
                Log.Write("WS: Got request by employee number {0} to set {1} tool status for {2}/{3}", employeeNumber, (ToolState)statusId, toolId, boxId);

                using(var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee number {0}.", employeeNumber);
                        return false;
                    }

                    string serialNumber = db.GetSerialNumberForBoxId(boxId);
                    if (serialNumber == null)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Box ID not in the system! {0}", boxId);
                        return false;
                    }

                    return BaseUpdateToolStatus(toolId, serialNumber, atcEmployeeId, statusId, true, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: SetToolStatusByEmployeeNumber failed {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Uses the AdminConsts.WebService account as the acting employee. A missing account falls
        /// through to the error log and returns false.
        /// </summary>
        public bool AnonymousSetToolStatus(int toolId, string serialNumber, int statusId)
        {
            try
            {
                Log.Write("WS: Got request to set {0} tool status {1}/{2} anonymously", (ToolState)statusId, toolId, serialNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateToolStatus(toolId, serialNumber, atcEmployeeId, statusId, true, db);
                    } 
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousSetToolStatus failed! {0}", ex);
            }

            Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous set tool status update!");
            return false;
        }

        /// <summary>
        /// Identical to SetToolStatus except that it passes false, which the status change carries
        /// as a removal.
        /// </summary>
        public bool RemoveToolStatus(int toolId, string serialNumber, int atcEmployeeId, int statusId)
        {
            try
            {
                Log.Write("WS: Got request by {0} to remove {1} tool status for {2}/{3}", atcEmployeeId, (ToolState)statusId, toolId, serialNumber);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateToolStatus(toolId, serialNumber, atcEmployeeId, statusId, false, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: RemoveToolStatus failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Resolves the employee number and the box ID, then requests removal through the shared
        /// routine.
        /// </summary>
        public bool RemoveToolStatusByEmployeeNumber(int toolId, string boxId, string employeeNumber, int statusId)
        {
            try
            {
                Log.Write("WS: Got request by employee number {0} to remove {1} tool status for {2}/{3}", employeeNumber, (ToolState)statusId, toolId, boxId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee number {0}.", employeeNumber);
                        return false;
                    }

                    string serialNumber = db.GetSerialNumberForBoxId(boxId);
                    if (serialNumber == null)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Box ID not in the system! {0}", boxId);
                        return false;
                    }

                    return BaseUpdateToolStatus(toolId, serialNumber, atcEmployeeId, statusId, false, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: RemoveToolStatusByEmployeeNumber failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Anonymous removal. Like the other anonymous calls, it reaches the final error log
        /// whenever the service account lookup or the call itself fails.
        /// </summary>
        public bool AnonymousRemoveToolStatus(int toolId, string serialNumber, int statusId)
        {
            try
            {
                Log.Write("WS: Got request to remove {0} tool status {1}/{2} anonymously", (ToolState)statusId, toolId, serialNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateToolStatus(toolId, serialNumber, atcEmployeeId, statusId, false, db);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousRemoveToolStatus failed: {0}", ex);
            }

            Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous remove tool status update!");
            return false;
        }

        /// <summary>
        /// Shared body for setting and clearing a status. It checks, in order: the tool identifier,
        /// the acting employee, that the tool exists, that the status is a declared ToolState
        /// value, and that the tool is not deactivated. Only then does it send a single status
        /// change.
        /// </summary>
        public bool BaseUpdateToolStatus(int toolId, string serialNumber, int atcEmployeeId, int statusId, bool setStatus, IReadOnlyDal dal)
        {
            try
            {
                if (toolId <= 0 || toolId > Int32.MaxValue || string.IsNullOrEmpty(serialNumber))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid tool indentifier.");
                    return false;
                }

                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0}.", atcEmployeeId);
                    return false;
                }

                if (!dal.IsToolInSystem(serialNumber, toolId))
                {
                    Log.Write(Log.Type.ERROR, "WS: Tool not in the system! {0}/{1}", toolId, serialNumber);
                    return false;
                }
                
                // IsStatusValid writes its own error log, so nothing more is logged here.
                if(!IsStatusValid(statusId))
                {
                    return false;
                }

                // IsToolInSystem has already passed, so this lookup is expected to find the tool.
                var oldTool = dal.GetTool(toolId, serialNumber);

                if (oldTool.Deactivated)
                {
                    Log.Write("WS: User tried to update status of a deactivated tool.");
                    return false;
                }


                // The full stored tool is sent, with StatusUpdates replaced by exactly one change.
                // That change is stamped with DateTime.UtcNow and the acting employee, and
                // setStatus chooses between applying and removing the status.
                var tool = oldTool.CopyToWcfTool();
                tool.StatusUpdates = new WcfToolStatusChange[] { new WcfToolStatusChange(new WcfToolStatus(statusId, atcEmployeeId, DateTime.UtcNow),
                    toolId, serialNumber, setStatus, false) };
                mServiceProxy.UpdateTool(tool, atcEmployeeId);

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to remove {0} tool status for {1}/{2}. {3}", (ToolState)statusId, toolId, serialNumber, ex);
            }

            return false;
        }

        /// <summary>
        /// Fetches one tool by ID and serial number, mapped the same way as the list calls. Null
        /// covers both "not found" and errors.
        /// </summary>
        public AtcTool GetTool(int toolId, string serialNumber)
        {
            try
            {
                Log.Write("WS: Got request to get tool {0}/{1}", toolId, serialNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseGetTool(toolId, serialNumber, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetTool failed: {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Converts the box ID to a serial number first. An unknown box ID returns null without
        /// calling BaseGetTool.
        /// </summary>
        public AtcTool GetToolByBoxId(int toolId, string boxId)
        {
            try
            {
                Log.Write("WS: Got request to get tool by box ID {0}/{1}", toolId, boxId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    string serialNumber = db.GetSerialNumberForBoxId(boxId);
                    if (serialNumber == null)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Box ID not in the system! {0}", boxId);
                        return null;
                    }

                    return BaseGetTool(toolId, serialNumber, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetToolByBoxId failed: {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Validates the identifier and checks that the tool exists before loading the tool, the
        /// aliases and the labels. Because it serves a single tool, the alias list and labels are
        /// loaded on every call.
        /// </summary>
        public AtcTool BaseGetTool(int toolId, string serialNumber, IReadOnlyDal dal)
        {
            try
            {
                if (toolId <= 0 || toolId > Int32.MaxValue || string.IsNullOrEmpty(serialNumber))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid tool indentifier.");
                    return null;
                }

                if (!dal.IsToolInSystem(serialNumber, toolId))
                {
                    Log.Write(Log.Type.ERROR, "WS: Tool not in the system! {0}/{1}", toolId, serialNumber);
                    return null;
                }

                Tool tool = dal.GetTool(toolId, serialNumber);
                var aliases = dal.GetToolOriginalPartNumbers();
                var label1 = dal.LoadTextParameter(AdminDbParameterNames.UserDefinedName01);
                var label2 = dal.LoadTextParameter(AdminDbParameterNames.UserDefinedName02);
                return ToolToAtcTool(tool, aliases, label1, label2);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get tool. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns tools whose displayed part number matches, which the DAL resolves, including
        /// deactivated tools when requested. Each tool is then converted with the shared alias list
        /// and labels.
        /// </summary>
        public AtcTool[] GetToolsByPartNumber(string partNumber, bool includeDeactivated)
        {
            try
            {
                Log.Write("WS: Got request to get tools by part number {0}", partNumber);

                using(var db = GetServiceDataAdapterLibrary())
                {
                    var tools = db.GetToolsByDisplayedPartNumber(partNumber, includeDeactivated);
                    var aliases = db.GetToolOriginalPartNumbers();
                    var label1 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName01);
                    var label2 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName02);

                    return tools.Select(x => ToolToAtcTool(x, aliases, label1, label2)).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get tools by part number. {0}", ex);
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Returns one AtcToolAlias for each apply-to-all part. Each lists the original part
        /// numbers that point at it.
        /// </summary>
        public AtcToolAlias[] GetToolAliases()
        {
            Log.Write("WS: Got request to get the tool aliases in the system.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    // ToList reads the parts into memory, so the Select below can run while the
                    // adapter stays open.
                    var applyToAllParts = db.GetApplyToAllParts().ToList();
                    var toolOriginals = db.GetToolOriginalPartNumbers();
                    return applyToAllParts.Select(a => new AtcToolAlias
                    {
                        PartNumber = a.PartNumber,
                        ToolName = a.ToolName,
                        VerificationRequired = a.VerificationRequired,
                        AssociatedPartNumbers = toolOriginals
                            .Where(o => o.PartNumber == a.PartNumber)
                            .Select(p => p.OriginalPartNumber).ToArray()
                    }).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get tool aliases: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns zero, one or two label titles. Null titles are skipped, so a position does not
        /// identify the slot: with only Tool02 set, the result is [Tool02 title] at index 0.
        /// </summary>
        public string[] GetUserDefinedToolFields()
        {
            Log.Write("WS: Got request to get user defined tool fields.");

            try
            {
                using(var db = GetServiceDataAdapterLibrary())
                {
                    UserDefinedFieldTitles titles = db.GetUserDefinedFieldTitles();
                    List<string> fields = new List<string>();
                    if(titles.Tool01 != null)
                    {
                        fields.Add(titles.Tool01);
                    }
                    if(titles.Tool02 != null)
                    {
                        fields.Add(titles.Tool02);
                    }

                    return fields.ToArray();
                }

            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get user defined tool fields: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Issued tools for one box, or for every box when serialNumber is null or empty. The work
        /// is done by BaseGetIssuedTools with this call's adapter.
        /// </summary>
        public AtcIssuedTool[] GetIssuedTools(string serialNumber)
        {
            try
            {
                Log.Write("WS: Got request to get issued tools for serial number [{0}]", serialNumber);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseGetIssuedTools(serialNumber, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetIssuedTools failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Same selection as GetIssuedTools, but each issued record's Tool is converted with
        /// ToolToAtcTool. The result therefore carries aliases, user-defined fields and issue data.
        /// </summary>
        public AtcTool[] GetIssuedToolsAsAtcTools(string serialNumber)
        {
            try
            {
                Log.Write("WS: Got request to get issued tools as ATC tools for serial number [{0}]", serialNumber);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    var aliases = db.GetToolOriginalPartNumbers();
                    var label1 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName01);
                    var label2 = db.LoadTextParameter(AdminDbParameterNames.UserDefinedName02);

                    List<IssuedTool> list;

                    if (string.IsNullOrEmpty(serialNumber))
                    {
                        list = db.GetIssuedToolsInSystem();
                    }
                    //check to ensure box is valid
                    else
                    {
                        // An unknown box returns null without a log entry, whereas an empty serial
                        // number means all boxes.
                        if (!db.IsBoxInSystem(serialNumber))
                        {
                            return null;
                        }

                        list = db.GetIssuedToolsInSystem(serialNumber);
                    }

                    // Build the list of AtcTools using the list of issued tools from the database.
                    return list.Select(tool => tool.Tool).Select(x => ToolToAtcTool(x, aliases, label1, label2)).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetIssuedToolsAsAtcTools failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// An empty box ID leaves serialNumber null, so BaseGetIssuedTools returns issued tools
        /// across all boxes. Only a non-empty, unknown box ID is rejected.
        /// </summary>
        public AtcIssuedTool[] GetIssuedToolsByBoxId(string boxId)
        {
            try
            {
                Log.Write("WS: Got request to get issued tools for box ID [{0}]", boxId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    string serialNumber = null;
                    if (!string.IsNullOrEmpty(boxId))
                    {
                        serialNumber = db.GetSerialNumberForBoxId(boxId);
                        if (serialNumber == null)
                        {
                            Log.Write(Log.Type.ERROR, "WS: Box ID not in the system! {0}", boxId);
                            return null;
                        }
                    }

                    return BaseGetIssuedTools(serialNumber, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetIssuedToolsByBoxId failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Null or empty serialNumber selects all issued tools, an unknown box gives null, and
        /// otherwise the box's issued tools are returned. Each is mapped into the seven-field
        /// AtcIssuedTool contract.
        /// </summary>
        public AtcIssuedTool[] BaseGetIssuedTools(string serialNumber, IReadOnlyDal dal)
        {
            try
            {
                List<IssuedTool> list;

                if (string.IsNullOrEmpty(serialNumber))
                {
                    list = dal.GetIssuedToolsInSystem();
                }
                //check to ensure box is valid
                else
                {
                    if (!dal.IsBoxInSystem(serialNumber))
                    {
                        return null;
                    }

                    list = dal.GetIssuedToolsInSystem(serialNumber);
                }

                return list.Select(issuedTool =>
                    new AtcIssuedTool(issuedTool.ToolID, issuedTool.SerialNumber, 
                        issuedTool.DateIssued, issuedTool.EmployeeId, issuedTool.ParentId, issuedTool.ChildId, issuedTool.WorkOrder)
                    ).ToArray();
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get issued tools for [{0}]: {1}", serialNumber, ex);
            }

            return null;
        }

        /// <summary>
        /// Issued tools for one employee, skipping those whose tool is deactivated. The employee is
        /// not checked for existence here, so an unknown ID yields whatever the DAL returns for it.
        /// </summary>
        public AtcIssuedTool[] GetIssuedToolsForEmployee(int employeeId)
        {
            try
            {
                Log.Write("WS: Got request to get issued tools for employee Id [{0}]", employeeId);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return db
                        .GetIssuedToolsForEmployeeId(employeeId)
                        .Where(x => x.Tool.Deactivated == false)
                        .Select(x => new AtcIssuedTool(x.ToolID, x.SerialNumber,
                                    x.DateIssued, x.EmployeeId, x.ParentId, x.ChildId, x.WorkOrder)
                        ).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetIssuedTools failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Lists the boolean parameters that can be read and set through this service. Index is the
        /// AdminDbParameterNames value clients pass to GetAtcSystemParameter and
        /// SetAtcSystemBooleanParameter, and Value is its name.
        /// </summary>
        public AtcEnum[] GetAtcSystemBooleanParametersEnum()
        {
            try
            {
                Log.Write("WS: Got request for the list of boolean system parameters.");
                List<AtcEnum> enums = new List<AtcEnum>();

                //only one so far
                AtcEnum num = new AtcEnum () { Index = (int)AdminDbParameterNames.IsToolMaintenanceEditableThroughWebService, Value = AdminDbParameterNames.IsToolMaintenanceEditableThroughWebService.ToString() };
                enums.Add(num);

                return enums.ToArray();
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetAtcSystemBooleanParametersEnum failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns null for a negative ID or an exception. It returns Result false for an
        /// unsupported ID or a parameter never stored, and Result true with BooleanValue when a
        /// stored value exists.
        /// </summary>
        public AtcSystemParameter GetAtcSystemParameter(int atcSystemParameter)
        {
            try
            {
                Log.Write("WS: Got request for boolean system parameter {0}.", atcSystemParameter);
                if (atcSystemParameter < 0)
                {
                    Log.Write("Bad system parameter value!");
                    return null;
                }

                using(var db = GetServiceDataAdapterLibrary())
                {
                    // The public ID IsToolMaintenanceEditableThroughWebService is answered from
                    // the stored AllowAtcMaintenanceDateEdit parameter.
                    if (atcSystemParameter == (int)AdminDbParameterNames.IsToolMaintenanceEditableThroughWebService)
                    {
                        bool? value = db.LoadBooleanParameter(AdminDbParameterNames.AllowAtcMaintenanceDateEdit);
                        // A null from LoadBooleanParameter means no stored value. It is reported
                        // as Result false rather than as a default of false.
                        if(value == null)
                        {
                            return new AtcSystemParameter() { Result = false };
                        }
                        else
                        {
                            return new AtcSystemParameter
                            {
                                Result = true,
                                BooleanValue = (bool)value
                            };
                        }

                    }
                    else
                    {
                        Log.Write("WS: User tried to update an invalid parameter {0}", atcSystemParameter);
                        return new AtcSystemParameter () { Result = false };
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetAtcSystemParameter failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// The acting employee only has to exist (IsEmployeeInSystem); it is not checked for active
        /// status as the Base routines do. The adapter is disposed before the proxy call, which
        /// handles the actual write.
        /// </summary>
        public bool SetAtcSystemBooleanParameter(int atcSystemParameter, bool value, int employeeId)
        {
            try
            {
                Log.Write("WS: Got request to set boolean system parameter {0} to value {1} by employeeId {2}.", atcSystemParameter, value, employeeId);

                using(var db = GetServiceDataAdapterLibrary())
                {
                    //validate 
                    if(!db.IsEmployeeInSystem(employeeId))
                    {
                        Log.Write ("SetAtcSystemBooleanParameter received a bad employee ID: {0}", employeeId);
                        return false;
                    }
                }

                bool result = false;
                
                if(atcSystemParameter == (int)AdminDbParameterNames.IsToolMaintenanceEditableThroughWebService)
                {
                    // The proxy's own return value becomes the result, so a rejection there
                    // surfaces as false here.
                    result = mServiceProxy.SetAtcEditableMaintenanceDates(value, employeeId);
                }
                else
                {
                    Log.Write("Invalid system parameter: this parameter either doesn't exist or is not settable through the web service.");
                }

                return result;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Resolves the service account, then calls the public setter, which opens a second adapter
        /// while this one is still held open.
        /// </summary>
        public bool AnonymousSetAtcSystemBooleanParameter(int atcSystemParameter, bool value)
        {
            try
            {
                Log.Write("WS: Got request to set boolean system parameter {0} to value {1}.", atcSystemParameter, value);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return SetAtcSystemBooleanParameter(atcSystemParameter, value, atcEmployeeId);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousSetAtcSystemBooleanParameter failed: {0}", ex);
            }

            Log.Write(Log.Type.ERROR, "WS: Failed to anonymously update boolean system parameter.");
            return false;
        }

        /// <summary>
        /// Checks that the acting employee exists (not that it is active) before the shared custody
        /// routine. BaseChangeToolCustody does not check the actor again.
        /// </summary>
        public bool ChangeToolCustody(int toolId, string serialNumber, int newCustodianEmployeeId, int employeeId)
        {
            try
            {
                Log.Write("WS: Got request to change tool custody for tool {0}/{1} to {2} by {3}", toolId, serialNumber, newCustodianEmployeeId, employeeId);

                using(var db = GetServiceDataAdapterLibrary())
                {
                    if(!db.IsEmployeeInSystem(employeeId))
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0}.", employeeId);
                        return false;
                    }

                    return BaseChangeToolCustody(toolId, serialNumber, newCustodianEmployeeId, employeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: ChangeToolCustody failed! {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Performs the custody change as the AdminConsts.WebService account. Any path that does
        /// not return from the inner call ends at the error log below.
        /// </summary>
        public bool AnonymousChangeToolCustody(int toolId, string serialNumber, int newCustodianEmployeeId)
        {
            try
            {
                Log.Write("WS: Got anonymous request to change tool custody for tool {0}/{1} to {2}", toolId, serialNumber, newCustodianEmployeeId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int employeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (employeeId != InvalidEmployeeId)
                    {
                        return BaseChangeToolCustody(toolId, serialNumber, newCustodianEmployeeId, employeeId, db);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousChangeToolCustody failed: {0}", ex);
            }

            Log.Write(Log.Type.ERROR, "WS: Failed to anonymously transfer tool custody.");
            return false;
        }

        /// <summary>
        /// Moves an issued tool to a new custodian. In order, the tool must exist in this database,
        /// be active, be issued, and have an issuing employee. A new custodian equal to the current
        /// one succeeds without a request, and the new custodian must be active.
        /// </summary>
        private bool BaseChangeToolCustody(int toolId, string serialNumber, int newCustodianEmployeeId, int employeeId, IReadOnlyDal dal)
        {
            try
            {
                // Only negative IDs are rejected here; zero goes on to the GetTool lookup.
                if (toolId < 0)
                {
                    Log.Write(Log.Type.ERROR, "WS: ToolId was invalid");
                    return false;
                }

                if (serialNumber == null)
                {
                    Log.Write(Log.Type.ERROR, "WS: SerialNumber was null");
                    return false;
                }

                //tool must be in this database
                var tool = dal.GetTool(toolId, serialNumber);
                if (tool == null)
                {
                    Log.Write(Log.Type.ERROR, "WS: Tool is not in the system.");
                    return false;
                }

                if (tool.Deactivated)
                {
                    Log.Write(Log.Type.ERROR, "WS: Can't change tool custody on deactivated tool");
                    return false;
                }

                //tool must be issued
                if (tool.IssuedTool == null)
                {
                    Log.Write(Log.Type.ERROR, "Can't change custody on a tool that isn't issued!");
                    return false;
                }

                if (tool.IssuedTool.Employee == null)
                {
                    Log.Write(Log.Type.ERROR, "BaseChangeCustody issuedTool.Employee is null!");
                    return false;
                }

                //are we even going to transfer it anywhere?
                if (tool.IssuedTool.EmployeeId == newCustodianEmployeeId)
                {
                    Log.Write("WS BaseToolCustody newCustodian was same employee that currently had tool checked out.");
                    return true;
                }

                //is the receiving employee in the system and active
                if (!dal.IsEmployeeIdActive(newCustodianEmployeeId))
                {
                    Log.Write(Log.Type.ERROR, "BaseChangeCustody new custodian not active in system!");
                    return false;
                }

                //transfer the custody
                WcfTool wcfTool = tool.CopyToWcfTool();
                wcfTool.IssuedTool.EmployeeId = newCustodianEmployeeId;
                mServiceProxy.UpdateTool(wcfTool, employeeId);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: BaseChangeToolCustoday failed {0}", ex);
                return false;
            }
        }
        #region Employee methods
        /// <summary>
        /// With getDeactivated true every employee is returned; otherwise only active ones. The
        /// AdminProfileId comes straight from the employee row.
        /// </summary>
        public AtcEmployee[] GetEmployees(bool getDeactivated)
        {
            Log.Write("WS: Got request for employees in system.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    var workingEmployees = getDeactivated ? db.GetEmployeesNoRelationships() : db.GetEmployeesNoRelationships().Where(x => x.Deactivated == false);
                    return workingEmployees
                        .Select(emp =>
                            new AtcEmployee(emp.EmployeeId, emp.EmployeeNumber, emp.UserName, emp.Password, emp.ForcePasswordChange, emp.BadgeNumber, emp.Title, 
                            emp.FirstName, emp.MiddleInitial, emp.LastName, emp.Deactivated, emp.AdminProfileId, emp.Email)).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get employees in the system. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Maps the DAL's employees-with-issued-tools set using the same 13-argument AtcEmployee
        /// constructor as GetEmployees.
        /// </summary>
        public AtcEmployee[] GetEmployeesWithIssuedTools()
        {
            Log.Write("WS: Got request for employees with issued tools.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return db.GetEmployeesWithIssuedTools().Select(emp =>
                            new AtcEmployee(emp.EmployeeId, emp.EmployeeNumber, emp.UserName, emp.Password, emp.ForcePasswordChange, emp.BadgeNumber, emp.Title, 
                                emp.FirstName, emp.MiddleInitial, emp.LastName, emp.Deactivated, emp.AdminProfileId, emp.Email)).ToArray();
                }
            }
            catch(Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get employees with issued tools. {0}", ex);
            }

            return null;
        }

        public AtcEmployee GetEmployee(int employeeId)
        {
            try
            {
                Log.Write("WS: Got request to get employee {0}", employeeId);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseGetEmployee(employeeId, db);
                }
            }
            catch(Exception ex)
            {
                Log.Write("WS: GetEmployee failed: {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Resolves the employee number, treating InvalidEmployeeId as "not found", before the
        /// shared lookup.
        /// </summary>
        public AtcEmployee GetEmployeeByEmployeeNumber(string employeeNumber)
        {
            try
            {
                Log.Write("WS: Got request to get employee for employee number {0}", employeeNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int employeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (employeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Employee number not in the system! {0}", employeeNumber);
                        return null;
                    }
                    return BaseGetEmployee(employeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetEmployeeByEmployeeNumber failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Confirms the employee exists, then maps it. The admin profile ID is read through the
        /// AdminProfile navigation and is null when none is attached.
        /// </summary>
        private AtcEmployee BaseGetEmployee(int employeeId, IReadOnlyDal dal)
        {
            try
            {
                if (!dal.IsEmployeeInSystem(employeeId))
                {
                    Log.Write(Log.Type.ERROR, "WS: Employee not in the system! {0}", employeeId);
                    return null;
                }

                var employee = dal.GetEmployeeByEmployeeId(employeeId);
                int? adminProfileId = employee.AdminProfile == null ? (int?)null : employee.AdminProfile.ProfileId;
                return new AtcEmployee(employee.EmployeeId, employee.EmployeeNumber, employee.UserName, employee.Password, employee.ForcePasswordChange, employee.BadgeNumber, employee.Title,
                    employee.FirstName, employee.MiddleInitial, employee.LastName, employee.Deactivated, adminProfileId, employee.Email);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get employee. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Updates an employee on behalf of an actor given by ID. The log line reads
        /// employee.EmployeeId before BaseUpdateEmployee sees the object.
        /// </summary>
        public bool UpdateEmployee(AtcEmployee employee, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request by employee ID {0} to update employee {1}", atcEmployeeId, employee.EmployeeId);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateEmployee(employee, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateEmployee failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Resolves the acting employee's number to an ID. An unknown number returns false before
        /// the target employee is examined.
        /// </summary>
        public bool UpdateEmployeeByEmployeeNumber(AtcEmployee employee, string employeeNumber)
        {
            try
            {
                Log.Write("WS: Got request by employee number {0} to update employee {1}", employeeNumber, employee.EmployeeId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if(atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee number {0} for employee doing the updating.", employeeNumber);
                        return false;
                    }

                    return BaseUpdateEmployee(employee, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateEmployeeByEmployeeNumber failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the target employee from its stored copy plus the allowed changes, then sends
        /// it as an update. Last name and employee number are required. Over-length values fall
        /// back to stored ones, and the password is handled in three distinct ways.
        /// </summary>
        public bool BaseUpdateEmployee(AtcEmployee employee, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                //employee doing update is in the database and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0} for employee doing the updating.", atcEmployeeId);
                    return false;
                }

                //check actual employee data
                if (employee.LastName == null || employee.EmployeeNumber == null)
                {
                    Log.Write(Log.Type.ERROR, "WS: Update employee had a null last name or employee number.");
                    return false;
                }

                //employee being updated is valid
                Employee oldEmployee = dal.GetEmployeeByEmployeeId(employee.EmployeeId);
                if (oldEmployee == null)
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0} for employee being updated.", employee.EmployeeId);
                    return false;
                }

                //create the object we're going to update db with
                WcfEmployee updatedEmployee = oldEmployee.CopyToWcfEmployee();

                //values that are too long keep their old value
                updatedEmployee.EmployeeNumber = employee.EmployeeNumber.Length <= MaxFieldLength ? employee.EmployeeNumber : oldEmployee.EmployeeNumber;
                // UserName is copied without a length check, unlike the neighbouring fields.
                updatedEmployee.UserName = employee.UserName;
                updatedEmployee.ForcePasswordChange = employee.ForcePasswordChange;

                // Null or empty sends null. A value identical to the stored one is kept as is; for
                // example, a client that read the employee through GetEmployee and sends the same
                // Password back leaves it unchanged. Any other value is passed through
                // Encryption.DesEncrypt.
                updatedEmployee.Password = string.IsNullOrEmpty(employee.Password) ? null
                    : employee.Password == oldEmployee.Password ? oldEmployee.Password : Encryption.DesEncrypt(employee.Password);

                // For these fields null is allowed and written through, and only an over-length
                // value falls back to the stored one.
                updatedEmployee.BadgeNumber = employee.BadgeNumber == null || employee.BadgeNumber.Length <= MaxFieldLength ? employee.BadgeNumber : oldEmployee.BadgeNumber;
                updatedEmployee.Title = employee.Title == null || employee.Title.Length <= MaxFieldLength ? employee.Title : oldEmployee.Title;
                updatedEmployee.FirstName = employee.FirstName == null || employee.FirstName.Length <= MaxFieldLength ? employee.FirstName : oldEmployee.FirstName;
                updatedEmployee.MiddleInitial = employee.MiddleInitial == null || employee.MiddleInitial.Length <= MaxFieldLength ? employee.MiddleInitial : oldEmployee.MiddleInitial;
                // LastName was checked for null above, so its length can be read directly.
                updatedEmployee.LastName = employee.LastName.Length <= MaxFieldLength ? employee.LastName : oldEmployee.LastName;
                updatedEmployee.Deactivated = employee.Deactivated;
                // When AdminProfile is null, the profile ID copied from the stored employee stays
                // in place.
                if (employee.AdminProfile != null)
                {
                    updatedEmployee.AdminProfileId = (int)employee.AdminProfile;
                }
                // Email works the other way round from the fields above: a null Email keeps the
                // stored address, so this call cannot clear it.
                updatedEmployee.Email = employee.Email != null && employee.Email.Length <= MaxFieldLength ? employee.Email : oldEmployee.Email;

                mServiceProxy.UpdateEmployee(updatedEmployee, atcEmployeeId, false);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to update employee {0}. {1}", employee.EmployeeId, ex);
            }

            return false;
        }

        /// <summary>
        /// Anonymous employee update under the AdminConsts.WebService account. The explicit false
        /// return inside the try means the final return is reached only after an exception.
        /// </summary>
        public bool AnonymousUpdateEmployee(AtcEmployee employee)
        {
            try
            {
                Log.Write("WS: Got request to update employee {0} anonymously", employee.EmployeeId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateEmployee(employee, atcEmployeeId, db);
                    }
                }
                Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous employee update!");
                return false;
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousUpdateEmployee failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Adds a batch on behalf of an actor given by ID. It returns the same array with
        /// EmployeeId filled in for each entry that was added.
        /// </summary>
        public AtcEmployee[] AddEmployees(AtcEmployee[] employees, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request by {0} to add new employees.", atcEmployeeId);
                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseAddEmployees(employees, atcEmployeeId, db);
                }
            }
            catch(Exception ex)
            {
                Log.Write("WS: AddEmployees failed: {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Resolves the acting employee's number first. An unknown number returns null rather than
        /// the input array.
        /// </summary>
        public AtcEmployee[] AddEmployeesByEmployeeNumber(AtcEmployee[] employees, string employeeNumber)
        {
            try
            {
                Log.Write("WS: Got request by employee name {0} to add new employees.", employeeNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee name {0} for employee doing the adding.", employeeNumber);
                        return null;
                    }

                    return BaseAddEmployees(employees, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AddEmployeesByEmployeeNumber failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Anonymous add under the AdminConsts.WebService account. A missing account logs an error
        /// and returns null.
        /// </summary>
        public AtcEmployee[] AnonymousAddEmployees(AtcEmployee[] employees)
        {
            try
            {
                Log.Write("WS: Got request to add employees anonymously");

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseAddEmployees(employees, atcEmployeeId, db);
                    }
                }
                Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous employee update!");
                return null;
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousAddEmployees failed: {0}", ex);
            }

            return null;

        }

        /// <summary>
        /// Adds each acceptable employee one at a time and returns the caller's own array. Skipped
        /// entries keep whatever EmployeeId the caller supplied, so callers must compare IDs to see
        /// which were added. On an exception part-way, the earlier employees have already been
        /// sent, and the array comes back with the IDs assigned so far.
        /// </summary>
        private AtcEmployee[] BaseAddEmployees(AtcEmployee[] employees, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                Log.Write("WS: BaseAddEmployees got request to add new employees.");
                //employee doing update is in the database and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0} for employee doing the adding.", atcEmployeeId);
                    return null;
                }

                foreach (AtcEmployee newEmployee in employees)
                {
                    // An entry is skipped if its number is empty, already in the system, or longer
                    // than 50 characters. Only employees that already exist count as duplicates;
                    // the check does not compare entries within the batch.
                    if (string.IsNullOrEmpty(newEmployee.EmployeeNumber) || dal.IsEmployeeNumberInSystem(newEmployee.EmployeeNumber) || newEmployee.EmployeeNumber.Length > MaxFieldLength)
                    {
                        Log.Write(Log.Type.ERROR, "WS: AddEmployees got an employee with a bad employee number! [{0}] Skipping...", newEmployee.EmployeeNumber);
                        continue;
                    }
                    if(string.IsNullOrEmpty(newEmployee.LastName))
                    {
                        Log.Write(Log.Type.ERROR, "WS: AddEmployee got an employee with no last name. Skipping...");
                        continue;
                    }

                    // The new ID is checked out from the proxy before the record is built, and
                    // written back into the caller's object so it appears in the returned array.
                    newEmployee.EmployeeId = mServiceProxy.CheckOutEmployeeId();

                    // New employees start active, with empty box and group lists.
                    WcfEmployee wcfEmployee = new WcfEmployee()
                    {
                        EmployeeId = newEmployee.EmployeeId,
                        EmployeeNumber = newEmployee.EmployeeNumber,
                        ForcePasswordChange = newEmployee.ForcePasswordChange,
                        Boxes = new WcfEmployeeBoxes[0],
                        Groups = new WcfEmployeeGroups[0],
                        Deactivated = false
                    };
                    
                    // An over-length password is dropped, sending null, rather than truncated as
                    // the other text fields are.
                    if(newEmployee.Password != null && newEmployee.Password.Length <= MaxFieldLength)
                    {
                        wcfEmployee.Password = Encryption.DesEncrypt(newEmployee.Password);
                    }
                    else
                    {
                        wcfEmployee.Password = null;
                    }

                    //values that are too long are truncated
                    wcfEmployee.BadgeNumber = newEmployee.BadgeNumber == null || newEmployee.BadgeNumber.Length <= MaxFieldLength ? newEmployee.BadgeNumber : newEmployee.BadgeNumber.Substring(0, MaxFieldLength);
                    wcfEmployee.UserName = newEmployee.UserName == null || newEmployee.UserName.Length <= MaxFieldLength ? newEmployee.UserName : newEmployee.UserName.Substring(0, MaxFieldLength);
                    wcfEmployee.Title = newEmployee.Title == null || newEmployee.Title.Length <= MaxFieldLength ? newEmployee.Title : newEmployee.Title.Substring(0, MaxFieldLength);
                    wcfEmployee.FirstName = newEmployee.FirstName == null || newEmployee.FirstName.Length <= MaxFieldLength ? newEmployee.FirstName : newEmployee.FirstName.Substring(0, MaxFieldLength);
                    wcfEmployee.MiddleInitial = newEmployee.MiddleInitial == null || newEmployee.MiddleInitial.Length <= MaxFieldLength ? newEmployee.MiddleInitial : newEmployee.MiddleInitial.Substring(0, MaxFieldLength);
                    wcfEmployee.LastName = newEmployee.LastName.Length <= MaxFieldLength ? newEmployee.LastName : newEmployee.LastName.Substring(0, MaxFieldLength);

                    // Employees added without a profile get the one named
                    // ProfileConsts.ToolBoxOnlyAccess, looked up by name for each such entry.
                    if (newEmployee.AdminProfile.HasValue)
                    {
                        wcfEmployee.AdminProfileId = newEmployee.AdminProfile.Value;
                    }
                    else
                    {
                        wcfEmployee.AdminProfileId = dal.GetAdminProfileByName(ProfileConsts.ToolBoxOnlyAccess).ProfileId;
                    }

                    wcfEmployee.Email = newEmployee.Email == null || newEmployee.Email.Length <= MaxFieldLength ? newEmployee.Email : newEmployee.Email.Substring(0, MaxFieldLength);
                    
                    // The synchronous update is used, so each employee is sent through the proxy
                    // before the loop moves to the next one.
                    mServiceProxy.SynchronousUpdateEmployee(wcfEmployee, atcEmployeeId, false);
                }
                return employees;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to Add new employees to the system. {0}", ex);
            }
            return employees;
        }
        #endregion

        #region Employee Box Profile methods
        /// <summary>
        /// Validates the caller's filter fields against the database, upper-cases the serial
        /// number, and maps the shared query's results back to the web contract. Null means a bad
        /// filter or an error.
        /// </summary>
        public AtcEmployeeBoxProfileData[] GetEmployeeBoxProfiles(AtcEmployeeBoxProfileData filter)
        {
            try
            {
                Log.Write("WS: Got request to get the employee box profiles in the system.");

                using(var db = GetServiceDataAdapterLibrary())
                {
                    //check filter data
                    if(!string.IsNullOrEmpty(filter.SerialNumber))
                    {
                        if(!db.IsBoxInSystem(filter.SerialNumber))
                        {
                            Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by an invalid box serial number.");
                            return null;
                        }
                    }
                    // EmployeeId equal to NoFilterId (-1) means "any employee"; any other value
                    // must belong to an existing employee.
                    if(filter.EmployeeId != NoFilterId)
                    {
                        if(!db.IsEmployeeInSystem(filter.EmployeeId))
                        {
                            Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by an invalid employee ID.");
                            return null;
                        }
                    }
                    
                    //make sure we get this right
                    if(!string.IsNullOrEmpty(filter.SerialNumber))
                        filter.SerialNumber = filter.SerialNumber.ToUpper();
                    
                    // BaseGetEmployeeBoxProfiles returns null when the group and admin-profile
                    // filters are both set. Select then throws on the null source, and the catch
                    // below turns that into a null result.
                    var profiles = BaseGetEmployeeBoxProfiles(filter.CopyToWcf(), db).Select(m =>
                   {
                       AtcEmployeeBoxProfileData result = new AtcEmployeeBoxProfileData();
                       result.CopyFromWcf(m);
                       return result;
                   }).ToArray();
                    Log.Write("PcP: Converted profile data to web service format");
                    return profiles;
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get the employee box profiles. {0}", ex);
            }

            return null;
        }
        
        /// <summary>
        /// Takes a filter written in names and numbers (box ID, employee number, profile, group and
        /// admin-profile names). It checks each supplied value exists, converts them to the IDs the
        /// shared query expects, and maps the rows to the common-data contract.
        /// </summary>
        public AtcEmployeeBoxProfileCommonData[] GetEmployeeBoxCommonProfiles(AtcEmployeeBoxProfileCommonData filter)
        {
            try
            {
                Log.Write("WS: Got request to get the employee box profiles common data in the system.");

                using (var db = GetServiceDataAdapterLibrary())
                {
                    BoxProfile foundProfile = null;
                    
                    //check filter data
                    if (!string.IsNullOrEmpty(filter.BoxId))
                    {
                        if (!db.IsBoxIdInSystem(filter.BoxId))
                        {
                            Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by an invalid box ID.");
                            return null;
                        }
                    }
                    if (!string.IsNullOrEmpty(filter.EmployeeNumber))
                    {
                        if (!db.IsEmployeeNumberInSystem(filter.EmployeeNumber))
                        {
                            Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by an invalid employee number.");
                            return null;
                        }
                    }
                    if(!string.IsNullOrEmpty(filter.BoxProfile))
                    {
                        // The profile found here is reused below for its ProfileId, so the name is
                        // looked up only once.
                        foundProfile = db.GetBoxProfileByName(filter.BoxProfile);
                        if(foundProfile == null)
                        {
                            Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by an invalid box profile name.");
                            return null;
                        }
                    }
                    if(!string.IsNullOrEmpty(filter.Group))
                    {
                        if (!db.IsGroupNameInSystem(filter.Group))
                        {
                            Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by an invalid group name.");
                            return null;
                        }
                    }
                    if (!string.IsNullOrEmpty(filter.AdminProfile))
                    {
                        if (!db.VerifyAdminProfileExists(filter.AdminProfile))
                        {
                            Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by an invalid admin profile name.");
                            return null;
                        }
                    }
                    
                    // Each unused filter becomes null or NoFilterId. For example, BoxId "B7" with
                    // everything else empty becomes {SerialNumber of B7, EmployeeId -1, BoxProfile
                    // -1, GroupId -1, AdminProfile -1}.
                    WcfEmployeeBoxProfileData newData = new WcfEmployeeBoxProfileData();
                    //we're going to use these to search against a filter
                    
                    if(string.IsNullOrEmpty(filter.BoxId))
                    {
                        newData.SerialNumber = null;
                    }
                    else
                    {
                        newData.SerialNumber = db.GetSerialNumberForBoxId(filter.BoxId);
                    }
                    
                    if(string.IsNullOrEmpty(filter.EmployeeNumber))
                    {
                        newData.EmployeeId = NoFilterId;
                    }
                    else
                    {
                        newData.EmployeeId = db.GetEmployeeIdByEmployeeNumber(filter.EmployeeNumber);
                    }
                    
                    if(foundProfile == null)
                    {
                        newData.BoxProfile = NoFilterId;
                    }
                    else
                    {
                        newData.BoxProfile = foundProfile.ProfileId;
                    }
                                        
                    if (string.IsNullOrEmpty(filter.Group))
                    {
                        newData.GroupId = NoFilterId;
                    }
                    else
                    {
                        // First matches the group name exactly. Existence was verified above, so a
                        // match is expected.
                        newData.GroupId = db.GetGroupsInSystem().Where( x => x.Name == filter.Group).Select(x => x.GroupId).First();
                    }

                    if (string.IsNullOrEmpty(filter.AdminProfile))
                    {
                        newData.AdminProfile = NoFilterId;
                    }
                    else
                    {
                        newData.AdminProfile = db.GetAdminProfileByName(filter.AdminProfile).ProfileId;
                    }

                    var profiles = BaseGetEmployeeBoxProfiles(newData, db).Select(m =>
                    {
                        AtcEmployeeBoxProfileCommonData result = new AtcEmployeeBoxProfileCommonData();
                        result.CopyFromWcf(m);
                        return result;
                    }).ToArray();
                    Log.Write("PcP: Converted profile data to web service format");
                    return profiles;
                }
            }
            catch(Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get the employee box profiles. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Passes the filter to the DAL unless both the group and admin-profile filters are set.
        /// That combination is refused with null.
        /// </summary>
        private IEnumerable<WcfEmployeeBoxProfileData> BaseGetEmployeeBoxProfiles(WcfEmployeeBoxProfileData filter, IReadOnlyDal dal)
        {
            try
            {
                //error checking
                if (filter.GroupId != NoFilterId && filter.AdminProfile != NoFilterId)
                {
                    Log.Write("WS: GetEmployeeBoxProfiles got request to filter data by group and admin profile.");
                    return null;
                }
                
                return dal.GetEmployeeBoxProfileData(filter);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get the employee box profiles. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Applies box-profile assignments on behalf of an actor given by ID. The whole batch is
        /// handled by BaseUpdateEmployeeBoxProfile with one adapter.
        /// </summary>
        public bool UpdateEmployeeBoxProfile(UpdateAtcEmployeeBoxProfileData[] data, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request by {0} to update employee box profiles", atcEmployeeId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateEmployeeBoxProfile(data, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: UpdateEmployeeBoxProfile failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Anonymous variant. Only the exception path and the missing-account path reach the false
        /// return.
        /// </summary>
        public bool AnonymousUpdateEmployeeBoxProfile(UpdateAtcEmployeeBoxProfileData[] data)
        {
            try
            {
                Log.Write("WS: Got request to update employee box profiles anonymously");

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateEmployeeBoxProfile(data, atcEmployeeId, db);
                    }
                }
                Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous employee box profile update!");
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousUpdateEmployeeBoxProfile failed: {0}", ex);
            }
            return false;
        }

        /// <summary>
        /// Applies each entry in order to an in-memory copy of the employee's box list, then sends
        /// one update per employee touched. Entries naming an inactive device, an inactive employee
        /// or an unknown profile are skipped without a log, and the method still returns true.
        /// </summary>
        private bool BaseUpdateEmployeeBoxProfile(IEnumerable<UpdateAtcEmployeeBoxProfileData> data, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                Log.Write("WS: BaseUpdateEmployeeBoxProfile got request by {0} to update employee box profiles", atcEmployeeId);

                //employee doing update is in the database and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0} for employee doing the updating.", atcEmployeeId);
                    return false;
                }

                //mapping of employeeId to Employee object - this way we cache employee profiles to save queries
                Dictionary<int, Employee> employeeDictionary = new Dictionary<int, Employee>();

                //employee being updated and serial number are both in the system
                foreach (UpdateAtcEmployeeBoxProfileData update in data)
                {
                    // The device-profile list is fetched again for every entry in the batch.
                    if (dal.IsSerialNumberActiveDevice(update.SerialNumber) && dal.IsEmployeeIdActive(update.EmployeeId) && 
                        dal.GetDeviceProfiles().Where(x => x.Id == update.BoxProfile).FirstOrDefault() != null)
                    {
                        //get current employee profile
                        if (!employeeDictionary.ContainsKey(update.EmployeeId))
                        {
                            Employee emp = dal.GetEmployeeByEmployeeId(update.EmployeeId);
                            employeeDictionary.Add(update.EmployeeId, emp);
                        }

                        Employee oldEmp;
                        employeeDictionary.TryGetValue(update.EmployeeId, out oldEmp);

                        if (!update.AddDelete)
                        {
                            // Removal needs both the box (ignoring case) and the profile to match.
                            // Asking to remove profile 3 from a box the employee holds under
                            // profile 2 changes nothing.
                            Employees_Boxes boxToDelete = oldEmp.Employees_Boxes.Where(x => x.ProfileId == update.BoxProfile && x.SerialNumber.Equals(update.SerialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if(boxToDelete != null)
                            {
                                oldEmp.Employees_Boxes.Remove(boxToDelete);                                
                            }
                        }
                        else
                        {                       
                            // Adding replaces any existing assignment for the box, whatever its
                            // profile, so an employee holds at most one profile per box through
                            // this path. For example, S1 under profile 2 becomes S1 under profile
                            // 3.
                            Employees_Boxes boxToDelete = oldEmp.Employees_Boxes.Where(x => x.SerialNumber.Equals(update.SerialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if(boxToDelete != null)
                            {
                                oldEmp.Employees_Boxes.Remove(boxToDelete);                                
                            }

                            oldEmp.Employees_Boxes.Add(new Employees_Boxes()
                            {
                                SerialNumber = update.SerialNumber,
                                EmployeeId = update.EmployeeId,
                                ProfileId = update.BoxProfile
                            });
                        }
                    }
                }

                //we've now cached all the updates in the dictionary, so send them out
                foreach (var pair in employeeDictionary)
                {
                    // Each employee is sent once, with all of its batch's changes applied, after
                    // every entry has been processed.
                    mServiceProxy.UpdateEmployee(pair.Value.CopyToWcfEmployee(), atcEmployeeId, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to update the employee box profiles. {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Same as UpdateEmployeeBoxProfile, but entries name box IDs, employee numbers and profile
        /// names instead of IDs.
        /// </summary>
        public bool UpdateEmployeeBoxProfileCommonData(UpdateAtcEmployeeBoxProfileCommonData[] data, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request by {0} to update employee box profiles", atcEmployeeId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateEmployeeBoxProfileCommonData(data, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateEmployeeBoxProfileCommonData failed: {0}", ex);
            }

            return false;
        }

        public bool AnonymousUpdateEmployeeBoxProfileCommonData(UpdateAtcEmployeeBoxProfileCommonData[] data)
        {
            try
            {
                Log.Write("WS: Got request to update employee box profiles with common data anonymously");

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateEmployeeBoxProfileCommonData(data, atcEmployeeId, db);
                    }
                }
                Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous employee box profile update!");
                return false;
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousUpdateEmployeeBoxProfileCommonData failed: {0}", ex);
            }
            return false;
        }

        /// <summary>
        /// Mirrors BaseUpdateEmployeeBoxProfile but keys the cache by employee number. It resolves
        /// the profile name and box ID for every entry, and compares serial numbers with
        /// case-sensitive ==.
        /// </summary>
        private bool BaseUpdateEmployeeBoxProfileCommonData(IEnumerable<UpdateAtcEmployeeBoxProfileCommonData> data, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                Log.Write("WS: BaseUpdateEmployeeBoxProfileCommonData got request by {0} to update employee box profiles", atcEmployeeId);

                //employee doing update is in the database and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0} for employee doing the updating.", atcEmployeeId);
                    return false;
                }

                //mapping of employeeNumber to Employee object - this way we cache employee profiles to save queries
                Dictionary<string, Employee> employeeDictionary = new Dictionary<string, Employee>();

                foreach (UpdateAtcEmployeeBoxProfileCommonData update in data)
                {
                    // The profile is resolved by name before the validity checks, because its ID
                    // is needed for the device-profile check that follows.
                    int profileId = dal.GetBoxProfileByName(update.BoxProfile).ProfileId;
                    if (dal.IsBoxIdActiveDevice(update.BoxId) && dal.IsEmployeeNumberActive(update.EmployeeNumber) && 
                        dal.GetDeviceProfiles().Where(x => x.Id == profileId).FirstOrDefault() != null)
                    {
                        //get current employee profile
                        if (!employeeDictionary.ContainsKey(update.EmployeeNumber))
                        {
                            Employee emp = dal.GetEmployeeByEmployeeNumber(update.EmployeeNumber);
                            employeeDictionary.Add(update.EmployeeNumber, emp);
                        }

                        //get serial number
                        string serialNumber = dal.GetSerialNumberForBoxId(update.BoxId);
                        
                        Employee oldEmp;
                        employeeDictionary.TryGetValue(update.EmployeeNumber, out oldEmp);

                        if (!update.AddDelete)
                        {
                            Employees_Boxes boxToDelete = oldEmp.Employees_Boxes.Where(x => x.ProfileId == profileId && x.SerialNumber == serialNumber).FirstOrDefault();
                            if(boxToDelete != null)
                            {
                                oldEmp.Employees_Boxes.Remove(boxToDelete);                                
                            }
                        }
                        else
                        {                        
                            
                            Employees_Boxes boxToDelete = oldEmp.Employees_Boxes.Where(x => x.SerialNumber == serialNumber).FirstOrDefault();
                            if(boxToDelete != null)
                            {
                                oldEmp.Employees_Boxes.Remove(boxToDelete);                                
                            }

                            // EmployeeId comes from the cached employee, since this entry
                            // identifies the employee only by number.
                            oldEmp.Employees_Boxes.Add(new Employees_Boxes()
                            {
                                SerialNumber = serialNumber,
                                EmployeeId = oldEmp.EmployeeId,
                                ProfileId = profileId
                            });
                        }
                    }
                }

                //we've now cached all the updates in the dictionary, so send them out
                foreach (var pair in employeeDictionary)
                {
                    mServiceProxy.UpdateEmployee(pair.Value.CopyToWcfEmployee(), atcEmployeeId, false);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to update the employee box profiles with common data. {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// An employee counts as valid only when IsEmployeeIdActive says it is active. A thrown
        /// exception is logged and also counts as invalid.
        /// </summary>
        private bool IsEmployeeValid(int employeeId, IReadOnlyDal dal)
        {
            try
            {
                return dal.IsEmployeeIdActive(employeeId);

            }
            catch (Exception ex)
            {
                Log.Write("WS: Failed while trying to validate employee ID {0}", ex);
            }
            return false;
        }
        #endregion

        #region Parent Location methods
        /// <summary>
        /// Returns every parent location with its child locations nested inside. Both levels carry
        /// ID, name, deactivation and work-order flags.
        /// </summary>
        public AtcParentLocation[] GetParentLocations()
        {
            Log.Write("WS: Got request for parent locations in system.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    var parentLocations = db.GetParentWorkLocationsInSystem();
                    List<AtcParentLocation> result = new List<AtcParentLocation>();
                    foreach (var parent in parentLocations)
                    {
                        var atcParent = new AtcParentLocation
                        {
                            ParentId = parent.ParentId,
                            Location = parent.Location,
                            Deactivated = parent.Deactivated,
                            WorkOrderEntryEnabled = parent.WorkOrderEntryEnabled
                        };

                        List<AtcChildLocation> childList = new List<AtcChildLocation>();

                        foreach (ChildLocation child in parent.ChildLocations)
                        {
                            var atcChild = new AtcChildLocation
                            {
                                ChildId = child.ChildId,
                                Location = child.Location,
                                Deactivated = child.Deactivated,
                                WorkOrderEntryEnabled = child.WorkOrderEntryEnabled
                            };
                            childList.Add(atcChild);
                        }

                        atcParent.Children = childList.ToArray();

                        result.Add(atcParent);
                    }
                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get parent locations in the system. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Updates a parent location on behalf of an actor given by ID. The log line reads the
        /// location before any null check.
        /// </summary>
        public bool UpdateParentLocation(AtcParentLocation location, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request from {0} to update parent location {1}/{2}", atcEmployeeId, location.ParentId, location.Location);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateParentLocation(location, atcEmployeeId, db);
                }
            }
            catch(Exception ex)
            {
                Log.Write("WS: UpdateParentLocation failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Resolves the acting employee's number. An unknown number returns false before the
        /// location is examined.
        /// </summary>
        public bool UpdateParentLocationByEmployeeNumber(AtcParentLocation location, string employeeNumber)
        {
            try
            {
                Log.Write("WS: Got request from employee number {0} to update parent location {1}/{2}", employeeNumber, location.ParentId, location.Location);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee name {0} for employee doing the adding.", employeeNumber);
                        return false;
                    }

                    return BaseUpdateParentLocation(location, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateParentLocationByEmployeeNumber failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Anonymous parent-location update under the AdminConsts.WebService account.
        /// </summary>
        public bool AnonymousUpdateParentLocation(AtcParentLocation location)
        {
            try
            {
                Log.Write("WS: Got request to update parent location {0}/{1} anonymously", location.ParentId, location.Location);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateParentLocation(location, atcEmployeeId, db);
                    }
                }
                Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous parent location update!");
                return false;
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousUpdateParentLocation failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// In order: the ID must be positive and the name non-empty, the name must not belong to
        /// another parent, the actor must be active, and the parent must exist. The update is then
        /// built from the request plus stored relationships.
        /// </summary>
        private bool BaseUpdateParentLocation(AtcParentLocation location, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                Log.Write("WS: BaseUpdateParentLocation got request from {0} to update parent location {1}/{2}", atcEmployeeId, location.ParentId, location.Location);
                if (location.ParentId <= 0 || location.ParentId > Int32.MaxValue || string.IsNullOrEmpty(location.Location))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid location information.");
                    return false;
                }

                // Names are compared with ==, so case-sensitively. For example, renaming parent 7
                // to "Hangar A" when parent 4 already has that name is refused, but resaving
                // parent 4 as "Hangar A" passes.
                if (dal.GetParentWorkLocationsInSystem().ToList().Any(l => l.Location == location.Location && l.ParentId != location.ParentId))
                {
                    Log.Write (Log.Type.WARN, "WS: UpdateParentLocation got a request to update a parent location to a value that already exists. {0}", location.Location);
                    return false;
                }

                //doing employee is in db and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0}.", atcEmployeeId);
                    return false;
                }

                //parent being updated is in db and active
                if (!dal.IsParentLocationInSystem(location.ParentId))
                {
                    Log.Write(Log.Type.ERROR, "WS: Parent location not in the system! {0}/{1}", location.ParentId, location.Location);
                    return false;
                }

                WcfLocation loc = location.ToWcf(atcEmployeeId);
                
                // Zone, devices and groups come from the stored parent, so a rename does not drop
                // the relationships the request does not carry.
                var parentLoc = dal.GetParentLocationFromId(location.ParentId);
                loc.ZoneId = parentLoc.ZoneId;
                loc.Devices = parentLoc.Boxes.Select(x => x.SerialNumber).ToArray();
                loc.Groups = parentLoc.Groups.Select(x => x.GroupId).ToArray();
                
                mServiceProxy.UpdateParentLocation(loc);
                return true;
            }
            catch(Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to update parent location {0}/{1}. {2}", location.ParentId, location.Location, ex);
            }

            return false;
        }

        /// <summary>
        /// Adds parent locations on behalf of an actor given by ID. It returns the input array with
        /// ParentId set on each entry that was added.
        /// </summary>
        public AtcParentLocation[] AddParentLocations(AtcParentLocation[] locations, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request by employee ID {0} to add new parent locations.", atcEmployeeId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseAddParentLocations(locations, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AddParentLocations failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// An unknown acting employee number returns null here, whereas the Base method returns the
        /// input array when the actor is inactive.
        /// </summary>
        public AtcParentLocation[] AddParentLocationsByEmployeeNumber(AtcParentLocation[] locations, string employeeNumber)
        {
            try
            {
                Log.Write("WS: Got request by employee number {0} to add new parent locations.", employeeNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee name {0} for employee doing the adding.", employeeNumber);
                        return null;
                    }

                    return BaseAddParentLocations(locations, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AddParentLocationsByEmployeeNumber failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// If the service account is missing, this returns the input array unchanged rather than
        /// null. Null is returned only after an exception.
        /// </summary>
        public AtcParentLocation[] AnonymousAddParentLocations(AtcParentLocation[] locations)
        {
            try
            {
                Log.Write("WS: Got request to add parent locations anonymously");

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseAddParentLocations(locations, atcEmployeeId, db);
                    }
                }
                Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous parent locations update!");
                return locations;
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousAddParentLocations failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Checks the actor, then adds each location with a non-empty name under a freshly
        /// checked-out ParentId. Each is sent synchronously, and the caller's array is returned in
        /// every outcome.
        /// </summary>
        private AtcParentLocation[] BaseAddParentLocations(AtcParentLocation[] locations, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                Log.Write("WS: BaseAddParentLocations got request to add new parent locations.");
                //employee doing update is in the database and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0} for employee doing the adding.", atcEmployeeId);
                    // An inactive actor gets the unchanged input back instead of null, so the
                    // result looks the same as a batch where every entry was skipped.
                    return locations;
                }

                foreach (var singleLocation in locations)
                {
                    AtcParentLocation location = singleLocation;
                    
                    //only sanity check, base add doesn't do these here
                    if (string.IsNullOrEmpty(location.Location))
                    {
                        Log.Write(Log.Type.ERROR, "WS: AddParentLocations got a bad parent location! [{0}/{1}] Skipping...", location.ParentId, location.Location);
                        continue;
                    }

                    // The checked-out ID is written into the caller's object. That is how the
                    // returned array reports the new IDs.
                    singleLocation.ParentId = mServiceProxy.CheckOutParentId();

                    // The new location carries only what ToWcf builds from the request; no zone,
                    // devices or groups are added here.
                    WcfLocation loc = singleLocation.ToWcf(atcEmployeeId);

                    mServiceProxy.SynchronousUpdateParentLocation(loc);
                }
                return locations;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to Add new parent locations to the system. {0}", ex);
            }
            return locations;
        }
        #endregion

        #region Child Location methods
        /// <summary>
        /// Returns every child location as a flat list, without its parents.
        /// </summary>
        public AtcChildLocation[] GetChildLocations()
        {
            Log.Write("WS: Got request for child locations in system.");

            try
            {
                using (var db = GetServiceDataAdapterLibrary())
                {
                    var childLocations = db.GetChildWorkLocationsInSystem();
                    List<AtcChildLocation> result = new List<AtcChildLocation>();
                    foreach (var child in childLocations)
                    {
                        var atcChild = new AtcChildLocation
                        {
                            ChildId = child.ChildId,
                            Location = child.Location,
                            Deactivated = child.Deactivated,
                            WorkOrderEntryEnabled = child.WorkOrderEntryEnabled
                        };

                        result.Add(atcChild);
                    }
                    return result.ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to get child locations in the system. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Updates a child location on behalf of an actor given by ID, through
        /// BaseUpdateChildLocation.
        /// </summary>
        public bool UpdateChildLocation(AtcChildLocation location, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request from employee ID {0} to update child location {1}/{2}", atcEmployeeId, location.ChildId, location.Location);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseUpdateChildLocation(location, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateChildLocation failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Resolves the acting employee's number to an ID. An unknown number returns false.
        /// </summary>
        public bool UpdateChildLocationByEmployeeNumber(AtcChildLocation location, string employeeNumber)
        {
            try
            {
                Log.Write("WS: Got request from employee number {0} to update child location {1}/{2}", employeeNumber, location.ChildId, location.Location);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee name {0} for employee doing the adding.", employeeNumber);
                        return false;
                    }

                    return BaseUpdateChildLocation(location, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: UpdateChildLocationByEmployeeNumber failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Anonymous child-location update under the AdminConsts.WebService account.
        /// </summary>
        public bool AnonymousUpdateChildLocation(AtcChildLocation location)
        {
            try
            {
                Log.Write("WS: Got request to update child location {0}/{1} anonymously", location.ChildId, location.Location);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseUpdateChildLocation(location, atcEmployeeId, db);
                    }
                }
                Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous child location update!");
                return false;
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousUpdateChildLocation failed: {0}", ex);
            }

            return false;
        }

        /// <summary>
        /// Follows the same order of checks as BaseUpdateParentLocation. The child list loaded for
        /// the duplicate-name check is reused below to copy the stored zone and parent links.
        /// </summary>
        private bool BaseUpdateChildLocation(AtcChildLocation location, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                Log.Write("WS: BaseUpdateChildLocation got request from {0} to update child location {1}/{2}", atcEmployeeId, location.ChildId, location.Location);
                if (location.ChildId <= 0 || location.ChildId > Int32.MaxValue || string.IsNullOrEmpty(location.Location))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid location information.");
                    return false;
                }

                // Loaded once. The same list serves the duplicate check and the later lookup of
                // the stored child.
                var childLocations = dal.GetChildWorkLocationsInSystem().ToList();
                // Another child with the same exact name blocks the update; keeping a child's own
                // current name passes.
                if (childLocations.Any(l => l.Location == location.Location && l.ChildId != location.ChildId))
                {
                    Log.Write(Log.Type.WARN, "WS: UpdateChildLocation got a request to update a child location to a value that already exists. {0}", location.Location);
                    return false;
                }

                //doing employee is in db and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0}.", atcEmployeeId);
                    return false;
                }

                //child being updated is in db
                if (!dal.IsChildLocationInSystem(location.ChildId))
                {
                    Log.Write(Log.Type.ERROR, "WS: Child location not in the system! {0}/{1}", location.ChildId, location.Location);
                    return false;
                }

                WcfLocation loc = location.ToWcf(atcEmployeeId);

                // IsChildLocationInSystem has confirmed the ID, so First is expected to find the
                // child in the list loaded above.
                var child = childLocations.First(x => x.ChildId == location.ChildId);
                loc.ZoneId = child.ZoneId;
                // Parent links are copied without their own relationships, keeping the update
                // limited to this child's links.
                loc.Locations = child.ParentLocations.Select(parent => parent.CopyToWcfNoRelationships()).ToArray();

                mServiceProxy.UpdateChildLocation(loc);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to update child location {0}/{1}. {2}", location.ChildId, location.Location, ex);
            }

            return false;
        }

        /// <summary>
        /// Adds child locations on behalf of an actor given by ID. It returns the input array with
        /// ChildId set on each entry that was added.
        /// </summary>
        public AtcChildLocation[] AddChildLocations(AtcChildLocation[] locations, int atcEmployeeId)
        {
            try
            {
                Log.Write("WS: Got request from employee ID {0} to add new child locations.", atcEmployeeId);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    return BaseAddChildLocations(locations, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AddChildLocations failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// An unknown acting employee number returns null before any location is examined.
        /// </summary>
        public AtcChildLocation[] AddChildLocationsByEmployeeNumber(AtcChildLocation[] locations, string employeeNumber)
        {
            try
            {
                Log.Write("WS: Got request from employee number {0} to add new child locations.", employeeNumber);

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(employeeNumber);
                    if (atcEmployeeId == InvalidEmployeeId)
                    {
                        Log.Write(Log.Type.ERROR, "WS: Invalid employee name {0} for employee doing the adding.", employeeNumber);
                        return null;
                    }

                    return BaseAddChildLocations(locations, atcEmployeeId, db);
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AddChildLocationsByEmployeeNumber failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// A missing service account returns the input array unchanged; only an exception yields
        /// null.
        /// </summary>
        public AtcChildLocation[] AnonymousAddChildLocations(AtcChildLocation[] locations)
        {
            try
            {
                Log.Write("WS: Got request to add child locations anonymously");

                using (var db = GetServiceDataAdapterLibrary())
                {
                    int atcEmployeeId = db.GetEmployeeIdByEmployeeNumber(AdminConsts.WebService);
                    if (atcEmployeeId != InvalidEmployeeId)
                    {
                        return BaseAddChildLocations(locations, atcEmployeeId, db);
                    }
                    Log.Write(Log.Type.ERROR, "WS: Failed to get web service employee ID for anonymous child locations update!");
                    return locations;
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: AnonymousAddChildLocations failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Same pattern as BaseAddParentLocations: entries with an empty name are skipped, the rest
        /// get a checked-out ChildId and are sent synchronously, and the caller's array comes back
        /// in all cases.
        /// </summary>
        private AtcChildLocation[] BaseAddChildLocations(AtcChildLocation[] locations, int atcEmployeeId, IReadOnlyDal dal)
        {
            try
            {
                Log.Write("WS: BaseAddChildLocations got request to add new child locations.");
                //doing employee is in db and active
                if (!IsEmployeeValid(atcEmployeeId, dal))
                {
                    Log.Write(Log.Type.ERROR, "WS: Invalid employee ID {0} for employee doing the adding.", atcEmployeeId);
                    return locations;
                }

                foreach (var child in locations)
                {
                    //only sanity check, base add doesn't do these here
                    if (string.IsNullOrEmpty(child.Location))
                    {
                        Log.Write(Log.Type.ERROR, "WS: AddChildLocations got a bad child location! [{0}/{1}] Skipping...", child.ChildId, child.Location);
                        continue;
                    }

                    // The new ID is written into the caller's object so the returned array shows
                    // which entries were added.
                    child.ChildId = mServiceProxy.CheckOutChildId();

                    WcfLocation loc = child.ToWcf(atcEmployeeId);

                    mServiceProxy.SynchronousUpdateChildLocation(loc);
                }
                
            }

            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: Failed to Add new child locations to the system. {0}", ex);
            }
            return locations;
        }
        #endregion

        #region Log Event methods
        /// <summary>
        /// Lists every LogActions value as an index and name pair, read through reflection, so a
        /// value added to the enum appears here without other changes.
        /// </summary>
        public AtcEnum[] GetLogActionsEnum()
        {
            try
            {
                Log.Write("WS: Got request for the list of log action enumerations.");
                Array logActions = Enum.GetValues(typeof(LogActions));
                List<AtcEnum> toReturn = new List<AtcEnum>();
                foreach (var item in logActions)
                {
                    // Casting the boxed enum to int gives its underlying number, which matches the
                    // ActionId values in AtcLogEvent.
                    AtcEnum log = new AtcEnum { Index = (int)item, Value = item.ToString() };
                    toReturn.Add(log);
                }
                Log.Write("WS: sending {0} log action values back.", toReturn.Count);
                return toReturn.ToArray();
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetLogActionsEnum failed: {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Same reflection as GetLogActionsEnum, but over ToolState, whose values are the status
        /// IDs the status calls accept.
        /// </summary>
        public AtcEnum[] GetLogToolStatusEnum()
        {
            try
            {
                Log.Write("WS: Got request for the list of tool status enumerations.");
                Array toolstats = Enum.GetValues(typeof(ToolState));
                List<AtcEnum> toReturn = new List<AtcEnum>();
                foreach (var item in toolstats)
                {
                    AtcEnum log = new AtcEnum { Index = (int)item, Value = item.ToString() };
                    toReturn.Add(log);
                }

                Log.Write("WS: sending {0} tool status values back.", toReturn.Count);
                return toReturn.ToArray();
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetLogToolStatusEnum failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Maps each custom status type to its ID and its names in nine languages, read from
        /// NameCommon.
        /// </summary>
        public AtcStatus[] GetCustomToolStatuses()
        {
            Log.Write("WS: Got GetCustomToolStatuses() request.");

            try
            {
                using(var db = GetServiceDataAdapterLibrary())
                {
                    return db.GetStatusTypes().Select(wcfType => new AtcStatus
                    {
                        Index = wcfType.Id,
                        EnglishName = wcfType.NameCommon.EN,
                        FrenchName = wcfType.NameCommon.FR,
                        GermanName = wcfType.NameCommon.DE,
                        ItalianName = wcfType.NameCommon.IT,
                        PortugueseName = wcfType.NameCommon.PT,
                        SpanishName = wcfType.NameCommon.ES,
                        JapaneseName = wcfType.NameCommon.JA,
                        ChineseName = wcfType.NameCommon.ZH,
                        KoreanName = wcfType.NameCommon.KO
                    }).ToList().ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: Failed to get custom tool statuses. {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Unfiltered range query; it passes null as the filter to BaseGetLogEvents.
        /// </summary>
        public AtcLogEvent[] GetLogEvents(int fromIndex, int toIndex)
        {
            try
            {
                Log.Write("WS: Got request for event logs from {0} to {1}.", fromIndex, toIndex);
                return BaseGetLogEvents(fromIndex, toIndex, null);
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetLogEvents failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Same range query, with the filter array passed through to the DAL unchanged.
        /// </summary>
        public AtcLogEvent[] GetFilteredLogEvents(int fromIndex, int toIndex, int[] filter)
        {
            try
            {
                Log.Write("WS: Got request for filtered event logs from {0} to {1}.", fromIndex, toIndex);
                return BaseGetLogEvents(fromIndex, toIndex, filter);
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetFilteredLogEvents failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the DAL's highest event log ID. There is no try/catch here, so a database
        /// failure reaches the caller as an exception instead of a null or default value.
        /// </summary>
        public int GetMaxLogEventId()
        {
            using (var db = GetServiceDataAdapterLibrary())
            {
                return db.GetMaxEventLogId();
            }
        }

        /// <summary>
        /// Rejects a reversed range, but allows fromIndex equal to toIndex. It opens its own
        /// adapter and returns EventTime exactly as stored, with no time-zone conversion.
        /// </summary>
        private AtcLogEvent[] BaseGetLogEvents(int fromIndex, int toIndex, int[] filter)
        {
            AtcLogEvent[] toReturn = null;
            try
            {
                if (fromIndex > toIndex)
                {
                    Log.Write(Log.Type.ERROR, "WS: bad range values provided!");
                    return null;
                }
                using (var db = GetServiceDataAdapterLibrary())
                {
                    toReturn = db.GetEventLogRange(fromIndex, toIndex, filter).Select(eventLog =>
                        new AtcLogEvent
                        {
                            EventId = eventLog.EventId,
                            EventTime = eventLog.EventTime,
                            ActionId = eventLog.ActionId,
                            ToolId = eventLog.ToolId,
                            SerialNumber = eventLog.SerialNumber,
                            EmployeeId = eventLog.EmployeeId,
                            AffectedEmployeeId = eventLog.AffectedEmployeeId,

                            ParentId = eventLog.ParentId,
                            ChildId = eventLog.ChildId,
                            Drawer = eventLog.Drawer,
                            WorkOrder = eventLog.WorkOrder,
                            Data = eventLog.Data
                        }).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetLogEvents failed to get log events. {0} ", ex);
            }

            return toReturn;
        }

        /// <summary>
        /// Treats the dates as local times; BaseGetLogEventsByDate converts them to UTC before
        /// querying.
        /// </summary>
        public AtcLogEvent[] GetLogEventsByDate(DateTime fromDate, DateTime toDate)
        {
            try
            {
                Log.Write("WS: Got request for event logs from {0} to {1}.", fromDate, toDate);
                return BaseGetLogEventsByDate(fromDate, toDate, true, null);
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetLogEventsByDate failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Local-time date query with an action filter passed through to the DAL.
        /// </summary>
        public AtcLogEvent[] GetFilteredLogEventsByDate(DateTime fromDate, DateTime toDate, int[] filter)
        {
            try
            {
                Log.Write("WS: Got request for event logs from {0} to {1}.", fromDate, toDate);
                return BaseGetLogEventsByDate(fromDate, toDate, true, filter);
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetFilteredLogEventsByDate failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// Treats the dates as already UTC and queries with them unchanged.
        /// </summary>
        public AtcLogEvent[] GetLogEventsByUtcDates(DateTime fromDate, DateTime toDate)
        {
            try
            {
                Log.Write("WS: GetLogEventsByUtcDates: Got request for event logs from {0} to {1}.", fromDate, toDate);
                return BaseGetLogEventsByDate(fromDate, toDate, false, null);
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetLogEventsByDate failed: {0}", ex);
            }

            return null;
        }

        /// <summary>
        /// UTC date query with a filter. Its results are still converted to local time like the
        /// others.
        /// </summary>
        public AtcLogEvent[] GetFilteredLogEventsByUtcDates(DateTime fromDate, DateTime toDate, int[] filter)
        {
            try
            {
                Log.Write("WS: GetFilteredLogEventsByUtcDates: Got request for event logs from {0} to {1}.", fromDate, toDate);
                return BaseGetLogEventsByDate(fromDate, toDate, false, filter);
            }
            catch (Exception ex)
            {
                Log.Write("WS: GetFilteredLogEventsByDate failed: {0}", ex);
            }

            return null;
        }

        //boolean convertToUTC - true to convert to utc, false to leave it alone
        public AtcLogEvent[] BaseGetLogEventsByDate(DateTime fromDate, DateTime toDate, bool convertToUtc, int[] filter)
        {
            // Stays null unless the query completes, so an exception inside the try returns null.
            AtcLogEvent[] toReturn = null;
            try
            {
                // Unlike the index query, an empty range is refused: from equal to to is rejected.
                if (fromDate >= toDate)
                {
                    Log.Write(Log.Type.ERROR, "WS:GetLogEventsByDate had bad range values provided!  fromDate = {0}, toDate = {1}", fromDate, toDate);
                    return null;
                }
                using (var db = GetServiceDataAdapterLibrary())
                {
                    List<AtcAdminDatabase.EventLog> logEvents;
                    if (convertToUtc)
                    {
                        // ToUniversalTime treats Local and Unspecified kinds as local time. For
                        // example, 08:00 Unspecified on a server at UTC+2 becomes 06:00 UTC.
                        logEvents = db.GetEventLogRangeByDates(fromDate.ToUniversalTime(), toDate.ToUniversalTime(), filter);
                    }
                    else
                    {
                        logEvents = db.GetEventLogRangeByDates(fromDate, toDate, filter);
                    }
                    toReturn = logEvents.Select(eventLog =>
                    new AtcLogEvent
                    {
                        EventId = eventLog.EventId,
                        EventTime = eventLog.EventTime.ToLocalTime(),
                        ActionId = eventLog.ActionId,
                        ToolId = eventLog.ToolId,
                        SerialNumber = eventLog.SerialNumber,
                        EmployeeId = eventLog.EmployeeId,
                        AffectedEmployeeId = eventLog.AffectedEmployeeId,

                        ParentId = eventLog.ParentId,
                        ChildId = eventLog.ChildId,
                        Drawer = eventLog.Drawer,
                        WorkOrder = eventLog.WorkOrder,
                        Data = eventLog.Data
                    }).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "WS: GetLogEvents failed to get log events. {0} ", ex);
            }

            return toReturn;
        }
        #endregion Log Event methods

        #region Private methods
        /// <summary>
        /// Sets up a new service data adapter from the database settings currently held by the mediator's preferences.
        /// </summary>
        /// <returns>The database connection</returns>
        public IReadOnlyDal GetServiceDataAdapterLibrary()
        {
            // Builds a new adapter on each call from the mediator's current preferences. The
            // caller owns it and disposes it with using; the Base methods borrow the caller's
            // adapter instead of opening one.
            return SimpleAdminDalFactory.GetReadOnlyDataAdapterLibrary(mMediator.Preferences.DatabaseServer,
                mMediator.Preferences.DatabaseName, mMediator.Preferences.DatabaseUser, mMediator.Preferences.DatabasePassword);
        }
      
        /// <summary>
        /// Accepts only integers declared in ToolState. Failures are logged here, so callers just
        /// return false.
        /// </summary>
        private static bool IsStatusValid(int statusId)
        {
            if(Enum.IsDefined(typeof (ToolState), statusId) == false)
            {
                Log.Write(Log.Type.ERROR, "WS: Invalid tool status: {0}", statusId);
                return false;
            }
            return true;
        }
        #endregion private methods

        /// <summary>
        /// Closes the proxy gracefully. If Close throws, the failure is logged and Abort tears the
        /// channel down, following the usual WCF close-or-abort pattern.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Log.Write(Log.Type.INFO, "Closing service connection");
                ((ICommunicationObject)mServiceProxy).Close();
            }
            catch (Exception e)
            {
                Log.Write(Log.Type.ERROR, "Failed to close service proxy: {0}", e);
                ((ICommunicationObject) mServiceProxy).Abort();
            }
        }
    }
}
