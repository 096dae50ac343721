using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.ServiceModel;
using AtcAdminDatabase;
using AtcDataContracts;
using AlriTra.Common;
using System.Windows;
using Tool = AtcAdminDatabase.Tool;

namespace AtcSystemService
{
    public partial class Mediator
    {
        #region Tools
        /// <summary>
        /// Updates the changes to the tool list that resulted from the latest inventory run
        /// </summary>
        /// <param name="drawer">Drawer Number tht should be updated</param>
        /// <param name="boxSerialNumber">Box Serial number of the tools that needs to be updated</param>
        /// <param name="employeeId">Employee ID of the employee that updated the tool inventory</param>
        /// <param name="newToolList">The latest device tool list for the given drawer</param>
        public void ToolsInDrawerUpdate(int drawer, string boxSerialNumber, int? employeeId, WcfTool[] newToolList)
        {
            using (var sal = GetServiceDataAdapterLibrary())
            {
                try
                {
                    Log.Write("About to try updating the tools for drawer {0} on box {1}", drawer, boxSerialNumber);

                    // Events are collected and sent to admins only after the transaction commits.
                    List<WcfEventLog> eventsForAdmins = new List<WcfEventLog>(); //First, create the events to send to the admins
                    List<WcfTool> toolsChanged = new List<WcfTool>(); //also create a list of the changes that resulted

                    //Do the transaction within a transaction scope so we can change both the config value and the database in one transaction
                    using (var transaction = new TransactionScope())
                    {
                        // Everything in this scope runs in the transaction, so a throw before
                        // Complete rolls back the adds and deactivations together.
                        using (var employeeUpdate = new EmployeeUpdateOnIssuedTool(sal, this))
                        {
                            //Get the current list of valid tools
                            var currentToolList = sal.GetToolsInDrawer(boxSerialNumber, drawer).Where(t => !t.Deactivated);
                            // Deactivated slots are left out, so a previously deactivated id in
                            // the new list counts as added.
                            var currentToolIdList = currentToolList.Select(t => t.ToolId);
                            var newToolIdList = newToolList.Select(t => t.ToolId);

                            //Compare them and find the tools that were deactivated and added
                            List<int> deactivatedToolIds = currentToolIdList.Except(newToolIdList).ToList(); //get the ids removed
                            List<int> addedToolIds = newToolIdList.Except(currentToolIdList).ToList(); //and the ids added
                            List<int> unchangedToolIds = currentToolIdList.Intersect(newToolIdList).ToList(); //and existing tools
                            
                            //Add the new tools
                            var newTools = new List<WcfTool>(addedToolIds.Count());
                            foreach (var addId in addedToolIds)
                            {
                                // First cannot fail since each id came from newToolList.
                                var toolToAdd = newToolList.First(t => t.ToolId == addId);
                                toolToAdd.SerialNumber = boxSerialNumber; //set the serial number so it is correct
                                newTools.Add(toolToAdd);
                            }
                            if (!sal.AddTools(newTools))
                            {
                                // Throwing here skips transaction.Complete and so rolls back the
                                // whole drawer update.
                                throw new Exception("Add Tools call failed"); //If there are issues, this throw will cancel the transaction
                            }
                            foreach (var newTool in newTools)
                            {
                                // Reads the stored tool back so admins get the database values,
                                // not the incoming copy.
                                var addedTool = sal.GetTool(newTool.ToolId, newTool.SerialNumber).CopyToWcfTool();
                                toolsChanged.Add(addedTool); //add tool to event to send
                                var evt = new WcfEventLog
                                {
                                    ActionId = 8201,
                                    EventTime = DateTime.UtcNow,
                                    ToolId = newTool.ToolId,
                                    SerialNumber = newTool.SerialNumber,
                                    EmployeeId = employeeId,
                                    Drawer = newTool.Drawer,
                                    RoiData = newTool.Roi
                                };
                                eventsForAdmins.Add(HandleEventLogEvent(evt));
                            }

                            //update roi in case any changed
                            try
                            {
                                // Only tools kept from before get new ROI; added tools already
                                // carry theirs.
                                sal.UpdateRoiCoordinates(newToolList.Where(t => t.Roi != null && unchangedToolIds.Contains(t.ToolId)).ToList(), boxSerialNumber, drawer);
                            }
                            catch(Exception exception)
                            {
                                Log.Write(Log.Type.Warning, "Failed to update the existing inventory items' ROI coordinates.  This shouldn't happen but it is non-critical so don't make a fuss: {0}", exception);
                            }

                            //Deactivate the tools removed
                            //IMPORTANT: the deactivated must be at the end so that a deletion from one drawer
                            //won't affect the tools that haven't been updated yet
                            var deltools = new List<AtcAdminDatabase.Tool>();
                            foreach (var delId in deactivatedToolIds)
                            {
                                Log.Write("     Deactivating toolID {0}", delId);
                                var toolToDelete = currentToolList.First(t => t.ToolId == delId);
                                deltools.Add(toolToDelete);
                            }
                            // Deactivation runs after the adds so a tool moving in from another
                            // drawer is not affected before it is updated.
                            sal.DeactivateTools(deltools, boxSerialNumber);

                            foreach (var tool in deltools)
                            {
                                var deletedTool = sal.GetTool(tool.ToolId, tool.SerialNumber).CopyToWcfTool();
                                toolsChanged.Add(deletedTool); //add tool to event to send
                                var evt = new WcfEventLog
                                {
                                    ActionId = 8202,
                                    EventTime = DateTime.UtcNow,
                                    ToolId = tool.ToolId,
                                    SerialNumber = tool.SerialNumber,
                                    EmployeeId = employeeId,
                                    Drawer = tool.Drawer,
                                };
                                eventsForAdmins.Add(HandleEventLogEvent(evt));
                            }

                            //Anything above that throws will get back back to here void calling complete which will cause it to roll back
                            lock (mDeviceConnections)
                            {
                                ToolsInDrawerRefresh(boxSerialNumber, drawer);
                                employeeUpdate.Complete();
                            }
                        }

                        //Commit the transaction
                        transaction.Complete();
                    }

                    EventLogAdminsUpdate(eventsForAdmins);

                    //If we get to this point, the transaction has been completed so we can send out any notifications
                    foreach (var adminConnection in GetAdminConnections())
                    {
                        // One unreachable admin must not stop the notice from going to the others.
                        try
                        {
                            adminConnection.ToolsUpdated(toolsChanged);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.Warning, "Failed to send update to admin ... moving on: {0}", ex);
                            //move on ... the admin must not be around
                        }
                    }

                    Log.Write("Successfully updated the tools for box {0} drawer {1}", boxSerialNumber, drawer);
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.Warning, "Box Service: Unable to update tools for box {0} drawer {1} : {2}", boxSerialNumber, drawer, ex);
                    // Any failure goes back to the client as a drawer update fault carrying the
                    // original message.
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.DrawerUpdate) { Message = ex.Message });
                }
            }
        }

        /// <summary>
        /// Updates the changes to the tool list that resulted from the latest inventory run.
        /// Along with updating key information like box Id and drawer, also checks validity
        /// </summary>
        /// <param name="drawer">Drawer Number tht should be updated</param>
        /// <param name="boxSerialNumber">Box Serial number of the tools that needs to be updated</param>
        /// <param name="employeeId">Employee ID of the employee that updated the tool inventory</param>
        /// <param name="newInventory">The latest device tool list for the given drawer</param>
        /// <param name="suppressNotifications">If true controls which notifications will be suppressed</param>
        public WcfRemap[] ToolsInDrawerUpdateNew(int drawer, string boxSerialNumber, int employeeId, WcfTool[] newInventory, bool suppressNotifications)
        {
            Log.Write("Received new tools: drawer={0}, serialNumber={1}, employeeId={2}, nTools={3}, suppressNotifications={4}", drawer, boxSerialNumber, employeeId, newInventory.Count(), suppressNotifications);
            var remaps = new List<WcfRemap>();
            using (var sal = GetServiceDataAdapterLibrary())
            {
                var oldInventory = sal.GetToolsInDrawer(boxSerialNumber, drawer);
                var toolsNew = new List<WcfTool>();
                var toolsExisting = new List<WcfTool>();

				foreach (var updatedInventoryItem in newInventory)
                {
                    // Strings are trimmed on both sides so the part number and name comparison
                    // ignores padding.
                    updatedInventoryItem.TrimAllStringProperties();

                    //Find whether this item is already in the drawer and act accordingly
                    var foundOldInventoryItem = oldInventory.FirstOrDefault(oi => oi.ToolId == updatedInventoryItem.ToolId);
                    // An id not seen before for this drawer goes to the add list.
                    if (foundOldInventoryItem == null)
                    {
                        //This new inventory item wasn't in the old inventory.
                        //It might have been remapped down because we upgraded a drawer to have more slots
                        //so remap and add
                        toolsNew.Add(updatedInventoryItem);
                        continue;
                    }
                    
                    foundOldInventoryItem.TrimAllStringProperties();
                    // Removing matched items leaves oldInventory holding only the slots missing
                    // from the new inventory, which are deactivated further down.
                    oldInventory.Remove(foundOldInventoryItem);
                    if (foundOldInventoryItem.DefaultPartNumber == updatedInventoryItem.DefaultPartNumber
                        && foundOldInventoryItem.DefaultToolName == updatedInventoryItem.DefaultToolName)
                    {
                        //Part number and tool name have not changed so check whether this slot was previously deactivated so we know how
                        //to process the slot (add vs. update and activate)
                        if (foundOldInventoryItem.Deactivated)
                        {
                            //Item was previously deactive ... so add this item now (and update in AddTools next to activate)
                            toolsNew.Add(updatedInventoryItem);
                            continue;
                        }
                        //otherwise update the tool normally
                        toolsExisting.Add(updatedInventoryItem);
                        continue;
                    }
                    //otherwise part number or name changed
                    remaps.Add(new WcfRemap(updatedInventoryItem.ToolId, -1, false, false));
                }

                // When any slot changed part number or name, nothing is written and only the
                // remaps go back, so the box must resolve them before sending the inventory again.
                if (remaps.Count > 0)
                {
                    //This box Service refuses to update the inventory because we can't allow Part numbers to be changed
                    //by updating the storage so either because the slot wasn't used or the part number was changed
                    //Part numbers can be changed outside the storage but not inside or you'll be upset
                    //So send back the remaps to either add it or change part number back ... remap will have add attribute
                    var remapLog = $"UpdateInventoryStorage request resulted in {remaps.Count} remap requirements:";
                    // Every id the drawer knows about, including the remapped ones, counts as
                    // occupied, so no remap target can collide with an existing slot. The list
                    // must be sorted for the free-slot walk below.
                    var nonRemappedIds = oldInventory.Select(t => t.ToolId)
                                                    .Concat(toolsNew.Select(aii => aii.ToolId))
                                                    .Concat(toolsExisting.Select(eii => eii.ToolId))
                                                    .Concat(remaps.Select(item => item.OriginalId))
                                                    .OrderBy(i => i)
                                                    .Select(i => AlriTra.FoamFileSupport.ConvertToolIdToFoamPosition(i, drawer))
                                                    .ToArray();
                    
                    // Assigns each remap the lowest foam position not taken by any id in the
                    // drawer, walking positions upward from 0 in step with the sorted occupied
                    // list.
                    int d = 0;      // loop over desired remapped Ids
                    int index = 0;  // loop over Remaps structure
                    int numNonRemapped = nonRemappedIds.Count();
                    int numRemap = remaps.Count;
                    // Ends once every remap has a target; d keeps rising past the occupied list,
                    // so the loop cannot stall while remaps remain.
                    while (numRemap != index)
                    {
                        //Remaps with an add flag have not been added yet, so the SQL DB does not know about them.
                        //Therefore, we cannot compare its state to those stored in the FOAM file, because the user did 
                        //not removed a tool from the slot before inserting a new one. Therefore, this condition is 
                        //artificial and must be treated differently.
                        int check_val = d - index;
                        // A slot d is free when the sorted occupied positions, shifted by the
                        // count already assigned, do not hold d at that offset. Example: occupied
                        // positions 0,1,3 and one remap: d=0 and d=1 match, d=2 sees 3 at offset 2
                        // and takes slot 2.
                        if ((check_val >= numNonRemapped) || (nonRemappedIds[check_val] != d)) {
                            // The remap is the next available slot in the foam file
                            remaps[index].RemapId = AlriTra.FoamFileSupport.ConvertFoamPositionToToolId(d, drawer);
                            // Only moving to the next remap after a free slot is found keeps d -
                            // index aligned with the occupied list.
                            index++;
                        }
                        d++;
                    }
                    foreach (var mapping in remaps)
                    {
                        remapLog += $"\n\tId {mapping.OriginalId}\tRemap {mapping.RemapId}";
                    }
                    Log.Write(Log.Type.Info, remapLog);
                    return remaps.ToArray();
                }
                
                //Tag conflicts here
                var toolsWithTags = newInventory.Where(i => !string.IsNullOrWhiteSpace(i.Tag)).ToList();
                // Tag uniqueness is checked across the whole box, not only this drawer.
                if (toolsWithTags.Count() > 0)
                {
                    Log.Write("This drawer has tags so compare with existing inventory for uniqueness");
                    var existingInventoryTags = sal.GetToolsWithTags(boxSerialNumber);
                    Log.Write("{0} tools have associated tags", existingInventoryTags.Count());

                    string tagConflictLog = string.Empty;
                    var tagConflictUpdates = new List<WcfEventLog>();
                    foreach (var invTag in toolsWithTags)
                    {
                        // Only tags already held by a tool in this box count as conflicts.
                        if (!existingInventoryTags.ContainsKey(invTag.Tag))
                        {
                            continue;
                        }

                        //This tag is used, compare drawer and slot to see whether its current
                        var usedIn = existingInventoryTags[invTag.Tag];
                        tagConflictLog += $"\n\tId {invTag.ToolId}\tTag {invTag.Tag}\tConflicting Tool {usedIn.SerialNumber}/{usedIn.ToolId}";

                        //Find out which was stolen
                        var evt = new WcfEventLog
                        {
                            ActionId = (int) DranoRio.LogActions.ToolTagConflict,
                            EventTime = DateTime.UtcNow,
                            ToolId = usedIn.ToolId,
                            SerialNumber = usedIn.SerialNumber,
                            EmployeeId = employeeId,
                            Data = $"{invTag.SerialNumber}/{invTag.ToolId}"
                        };
                        tagConflictUpdates.Add(HandleEventLogEvent(evt));

                        // A slot may already have a remap from an earlier check, so the conflict
                        // flag is set on it instead of adding a second entry for the same id.
                        var existingRemap = remaps.FirstOrDefault(r => r.OriginalId == invTag.ToolId);
                        if (existingRemap == null)
                        {
                            // A tag conflict keeps the tool on its own id and only marks the
                            // conflict.
                            remaps.Add(new WcfRemap(invTag.ToolId, invTag.ToolId, true, false));
                        }
                        else
                        {
                            existingRemap.TagConflict = true;
                        }
                    }

                    if (tagConflictUpdates.Count() > 0)
                    {
                        EventLogAdminsUpdate(tagConflictUpdates);
                    }

                    //We know tag conflicts exist, so remap for those
                    var tagConflictLogMessage = $"UpdateInventoryStorage request resulted in {remaps.Count} tag conflicts:{tagConflictLog}";
                    Log.Write(Log.Type.Info, tagConflictLogMessage);
                }

                //Color Tag conflicts here
                var toolsWithColorTags = newInventory.Where(i => (i.ColorTag != null && i.ColorTag > 0)).ToList();
                if (toolsWithColorTags.Count() > 0)
                {
                    Log.Write("This drawer has color tags so compare with existing inventory for uniqueness");
                    var colorTagsInDevice = sal.GetToolsOutsideDeviceWithColorTags(boxSerialNumber);
                    Log.Write("{0} tools have associated color tags", colorTagsInDevice.Count());

                    string colorTagConflictLog = string.Empty;
                    var colorTagConflictUpdates = new List<WcfEventLog>();
                    foreach (var invTag in toolsWithColorTags)
                    {
                        var colorTag = invTag.ColorTag.Value;
                        if (!colorTagsInDevice.Contains(colorTag))
                        {
                            continue;
                        }

                        //This tag is used, compare drawer and slot to see whether its current
                        colorTagConflictLog += $"\n\tId {invTag.ToolId}\tColorTag {invTag.ColorTag}";

                        // Same merging rule as tag conflicts so each slot has at most one remap
                        // entry.
                        var existingRemap = remaps.FirstOrDefault(r => r.OriginalId == invTag.ToolId);
                        if (existingRemap == null)
                        {
                            remaps.Add(new WcfRemap(invTag.ToolId, invTag.ToolId, false, true));
                        }
                        else
                        {
                            existingRemap.ColorTagConflict = true;
                        }
					}

                    if (colorTagConflictUpdates.Count() > 0)
                    {
                        EventLogAdminsUpdate(colorTagConflictUpdates);
                    }

                    //We know tag conflicts exist, so remap for those
                    var colorTagConflictLogMessage = $"UpdateInventoryStorage request resulted in {remaps.Count} color tag conflicts:{colorTagConflictLog}";
                    Log.Write(Log.Type.Info, colorTagConflictLogMessage);
                }

                // Any tag or color tag conflict also stops the update before the database is
                // touched.
                if (remaps.Count > 0)
                {
                    return remaps.ToArray();
                }

                //Otherwise handle the tool updates normally

                //Now handle the normal inventory updates
                //First, create the events to send to the admins
                var eventsForAdmins = new List<WcfEventLog>();

                var inventoryUpdateChangeLog = string.Format("UpdateInventoryStorage added the following inventory:");

                // The box serial number is set before the overdue checks and AddTools so the new
                // rows belong to this box.
                toolsNew.ForEach(ait =>
                {
                    ait.SerialNumber = boxSerialNumber;
                    OverdueDateCheck(null, ait, ToolState.ToolInserted); //check the issued inventory for tools overdue date and make adjustments
                    OverdueDateCheck(null, ait, ToolState.MissingTool);  //check the issued inventory for tools overdue date and make adjustments
                });
                // This method has no transaction scope, so a failure here leaves any earlier
                // writes in place.
                if (!sal.AddTools(toolsNew))
                {
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ToolUpdate) { Message = "Failed to add new tools to db" });
                }
                if (!sal.InventoryStatusSyncWithService(boxSerialNumber, toolsExisting))
                {
                    throw new FaultException<AtcFault>(new AtcFault(ExceptionTypes.ToolUpdate) { Message = "Failed to update statuses of existing tools in db" });
                }

                foreach (var newTool in toolsNew)
                {
                    inventoryUpdateChangeLog += string.Format("\n\tId {0}\t {1}", newTool.ToolId, newTool.DefaultPartNumber);

                    if (!suppressNotifications)
                    {
                        var evt = new WcfEventLog
                        {
                            ActionId = (int)DranoRio.LogActions.ToolAdded,
                            EventTime = DateTime.UtcNow,
                            ToolId = newTool.ToolId,
                            SerialNumber = newTool.SerialNumber,
                            EmployeeId = employeeId,
                            Drawer = newTool.Drawer,
                            RoiData = newTool.Roi
                        };
                        eventsForAdmins.Add(HandleEventLogEvent(evt));
                    }
                }

                //Update the ROI is case changed
                try
                {
                    sal.UpdateRoiCoordinates(toolsExisting.Where(i => i.Roi != null).ToList(), boxSerialNumber, drawer);
                }
                catch (Exception exception)
                {
                    Log.Write(Log.Type.Warning, "Failed to update the existing inventory items' ROI coordinates.  This shouldn't happen but it is non-critical so don't make a fuss: {0}", exception);
                }
                
                //Update color tags in case existing tools' color tags changed
                try
                {
                    // Errors here are logged and skipped, so a failed color tag update does not
                    // stop the rest of the sync.
                    foreach (var existingTool in toolsExisting)
                    {
                        WcfColorTagUpdate tagUpdate = new WcfColorTagUpdate()
                        {
                            ToolId = existingTool.ToolId,
                            SerialNumber = existingTool.SerialNumber,
                            EmployeeId = employeeId,
                            ColorTag = existingTool.ColorTag
                        };
                        UpdateColorTag(tagUpdate);
                    }
                }
                catch (Exception exception)
                {
                    Log.Write(Log.Type.Warning, "Failed to update the existing inventory items' color tags.  {0}", exception);
                }
                
                //Deactivate the old tools and add the new ones
                var toolsChanged = new List<WcfTool>();
                using (var employeeUpdate = new EmployeeUpdateOnIssuedTool(sal, this))
                {
                    inventoryUpdateChangeLog += string.Format("\nUpdateInventoryStorage deactivated the following inventory:");

                    // Only the leftover slots still active are deactivated; ones already inactive
                    // are left alone and raise no event.
                    var deactivatedTools = oldInventory.Where(t => !t.Deactivated).ToList();
                    sal.DeactivateTools(deactivatedTools, boxSerialNumber);

                    foreach (var deactivatedTool in deactivatedTools)
                    {
                        var deactivatedToolWcf = sal.GetTool(deactivatedTool.ToolId, deactivatedTool.SerialNumber).CopyToWcfTool();
                        toolsChanged.Add(deactivatedToolWcf); //add tool to event to send 
                        inventoryUpdateChangeLog += string.Format("\n\tId {0}\t {1}", deactivatedTool.ToolId, deactivatedTool.DefaultPartNumber);

                        if (!suppressNotifications)
                        {
                            var evt = new WcfEventLog
                            {
                                ActionId = (int)DranoRio.LogActions.ToolDeactivated,
                                EventTime = DateTime.UtcNow,
                                ToolId = deactivatedTool.ToolId,
                                SerialNumber = deactivatedTool.SerialNumber,
                                EmployeeId = employeeId,
                                Drawer = deactivatedTool.Drawer,
                            };
                            eventsForAdmins.Add(HandleEventLogEvent(evt));
                        }
                    }

                    //Also need to make sure the issue tool adjusted based on the new inventory - i.e. remove old, add new
                    var eventTime = DateTime.UtcNow; //get this so both item_added and item_removed notification will have the same time stamp
                    var currentIssues = sal.IssuedInventoryInDrawerGet(boxSerialNumber, drawer);
                    var changedTools = toolsNew.Union(toolsExisting).ToList();
                    var toolsToAdd = new List<IssuedTool>();

                    foreach (var t in changedTools)
                    {
						// Employee should be auto-removed from the tool when inserted back in the box, which should remove it from the Issued Tool Table, but check here and remove employee ref if needed.
						var issueItem = currentIssues.FirstOrDefault(it => it.ToolID == t.ToolId);

                        // Incoming issue data is always re-added, whether the tool was issued
                        // before or not.
                        if (t.IssuedTool != null)
                        {
                            var newIssue = new IssuedTool();
                            newIssue.LoadFromWcfIssuedTool(t.IssuedTool, t.GetToolIdentifier());
                            toolsToAdd.Add(newIssue);

                            if (!suppressNotifications)
                            {
								// If there is no issue for this tool create a tool removed (from the issued tool table) log
                                if (issueItem == null)
                                {
                                    var issuedLog = new WcfEventLog
                                    {
                                        ActionId = (int)DranoRio.LogActions.ToolTakenOut,
                                        EventTime = eventTime,
                                        ToolId = t.ToolId,
                                        SerialNumber = t.SerialNumber,
                                        EmployeeId = t.IssuedTool.EmployeeId,
                                        Drawer = t.Drawer,
                                        ParentId = t.IssuedTool.ParentId,
                                        ChildId = t.IssuedTool.ChildId,
                                        WorkOrder = t.IssuedTool.WorkOrder
                                    };
                                    sal.SaveLogEvent(issuedLog);
                                    eventsForAdmins.Add(issuedLog);
                                }
								// If the tool is being assigned to another employee create a reassign log 
								else if (t.IssuedTool.EmployeeId != issueItem.EmployeeId)
                                {
                                    var reassignTool = new WcfEventLog
                                    {
                                        ActionId = (int)DranoRio.LogActions.ToolReassigned,
                                        EventTime = eventTime,
                                        ToolId = t.ToolId,
                                        SerialNumber = t.SerialNumber,
                                        EmployeeId = employeeId,
                                        Drawer = t.Drawer,
                                        Data = EventLogDataChangeFieldCreate(issueItem.EmployeeId, t.IssuedTool.EmployeeId),
                                        AffectedEmployeeId = t.IssuedTool.EmployeeId,
                                    };
                                    sal.SaveLogEvent(reassignTool);
                                    eventsForAdmins.Add(reassignTool);
                                }
                            }

                        }
						// If new tool issue information does not exist but the old one did, remove old issue information. This tool was probably returned via the tool storage UI on the box.
						else if (issueItem != null)
                        {
                            sal.RemoveIssuedTool(issueItem.SerialNumber, issueItem.ToolID);
							//Note: eventHandler still logs tool returned (chainOfEvents) event, but Admin UI also generates item_removed log
							// this will cause duplicate logs so don't duplicate logs in those cases
							if (!suppressNotifications)
                            {
                                var issuedLog = new WcfEventLog
                                {
                                    ActionId = (int)DranoRio.LogActions.ItemRemoved,
                                    EventTime = eventTime,      //Note: use the shared time stamp here so the item_taken_out events have the same TS
                                    ToolId = t.ToolId,
                                    SerialNumber = t.SerialNumber,
                                    EmployeeId = employeeId,
                                    Drawer = t.Drawer,
                                    ParentId = issueItem.ParentId,
                                    ChildId = issueItem.ChildId,
                                    WorkOrder = issueItem.WorkOrder
                                };
                                sal.SaveLogEvent(issuedLog);
                                eventsForAdmins.Add(issuedLog);
                            }
                        }
                    }
                    // Issue rows are added after the loop so removals from existing issues happen
                    // first.
                    sal.AddIssuedTools(toolsToAdd);
                    // Complete runs only when every step above succeeded; an exception skips it.
                    employeeUpdate.Complete();
                }

                inventoryUpdateChangeLog += string.Format("\nUpdateInventoryStorage found the following already existing items:");
                foreach (var existingTool in toolsExisting)
                {
                    inventoryUpdateChangeLog += string.Format("\n\tId {0}\t {1}", existingTool.ToolId, existingTool.DefaultPartNumber);
                }
                Log.Write(inventoryUpdateChangeLog);

                if (!suppressNotifications)
                {
                    // Drawer 0 is reported as the tool storage doors closing, any other drawer as
                    // a drawer closing.
                    EventLogCreate(new WcfEventLog
                    {
                        ActionId = drawer == 0 ? (int)DranoRio.LogActions.DoorClosed : (int)DranoRio.LogActions.DrawerClosed,
                        SerialNumber = boxSerialNumber,
                        Drawer = drawer,
                        EventTime = DateTime.UtcNow
                    });
                }
                if (!suppressNotifications)
                {
                    EventLogAdminsUpdate(eventsForAdmins);

                    //Send the latest update after the changes were made, so the clients will be quicker
                    foreach (var adminConnection in GetAdminConnections())
                    {
                        try
                        {
                            adminConnection.ToolsUpdated(toolsChanged);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(Log.Type.Warning, "Failed to send update to admin ... moving on: {0}", ex);
                            //move on ... the admin must not be around
                        }
                    }
                }

                Log.Write("Successfully updated the tools for box {0} drawer {1}", boxSerialNumber, drawer);
            }

            // Reached only with no remaps, so an empty array means the update was applied.
            return remaps.ToArray();
        }

        #endregion
    }
}
