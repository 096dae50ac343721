/*
 * Reads and writes tool rows through mAtcAdminContext. Query methods find tools by displayed or
 * default part number, by tag, by serial number plus tool id, or by a pending image update. Write
 * methods create one tool with a generated id, add or update a batch of tools, update a single
 * tool, or deactivate tools. The private UpdateTool(WcfTool, Tool) step is shared by the batch and
 * single updates: it validates the input, copies fields, and applies status and maintenance
 * changes, and its callers then save once. Deactivation is a soft delete: it keeps the Tool row,
 * clears its tags, and deletes the tool's dependent rows and pending updates before the caller
 * saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Objects;
using System.Data.Objects.SqlClient;
using System.Transactions;

using DranoRio;

using AtcDataContracts;

using AlriTra.Common;

namespace AtcAdminDatabase
{
    public partial class AdminSqlDal : IReadWriteDal, IReadOnlyDal, IAdminClientDal, IDisposable, IServiceReadOnlyDal
    {
        /// <summary>
        /// Builds the result in two passes. First, every ToolOriginalPartNumbers row whose
        /// PartNumber matches supplies an OriginalPartNumber, and tools whose DefaultPartNumber
        /// equals it are added. Second, tools whose current PartNumber matches are added, but only
        /// when their DefaultPartNumber appears in no ToolOriginalPartNumbers row. Example for "A":
        /// a row {A to X} brings in tools with DefaultPartNumber "X", and a tool with PartNumber
        /// "A" and an unmapped DefaultPartNumber "Y" comes from the second pass.
        /// </summary>
        public List<Tool> GetToolsByDisplayedPartNumber(string partNumber, bool includeDeactivated)
        {
            // Get all tools which existed with a match on their current system part number or their previous (original) part number.
            //  Matching on a previous part number will return tools that have been renamed via editing a report or from an evaluation.
            List<Tool> result = new List<Tool>();

            // Each original part number runs its own query against Tools, so the number of queries
            // grows with the number of mapping rows.
            foreach (var originalPartNumber in mAtcAdminContext.ToolOriginalPartNumbers.Where(d => (d.PartNumber.Equals(partNumber, StringComparison.OrdinalIgnoreCase))).Select(d => d.OriginalPartNumber))
            {
                var matchedTools = mAtcAdminContext.Tools.Where(d => d.DefaultPartNumber.Equals(originalPartNumber, StringComparison.OrdinalIgnoreCase));

                if (includeDeactivated)
                {
                    result.AddRange(matchedTools);
                }
                else
                {
                    // Without includeDeactivated, soft-deleted tools found through a mapping row
                    // are filtered out here. The second pass filters them with the Deactivated
                    // check in its own query.
                    result.AddRange(matchedTools.Where(d => d.Deactivated == false));
                }
            }

            // This returns the tool's definitions to be used in the inventory update wizard's calibration/inspection date tabs, which pulls DefaultPartNumber values as "Tool Number".
            // These should also be pulling from the ToolOriginalPartNumbers, but that breaks the Load Tool Now feature (Since the issued tools are being pulled separately from PartNumbers).
            result.AddRange(
                includeDeactivated ? 
                mAtcAdminContext.Tools.Where(d => d.PartNumber.Equals(partNumber, StringComparison.OrdinalIgnoreCase) && !mAtcAdminContext.ToolOriginalPartNumbers.Any(top => d.DefaultPartNumber != null && top.OriginalPartNumber.Equals(d.DefaultPartNumber, StringComparison.OrdinalIgnoreCase))) 
                : mAtcAdminContext.Tools.Where(d => d.PartNumber.Equals(partNumber, StringComparison.OrdinalIgnoreCase) && d.Deactivated.Equals(false) && !mAtcAdminContext.ToolOriginalPartNumbers.Any(top => d.DefaultPartNumber != null && top.OriginalPartNumber.Equals(d.DefaultPartNumber, StringComparison.OrdinalIgnoreCase))));

            return result;
        }

        /// <summary>
        /// Unlike the displayed lookup, this uses plain equality on DefaultPartNumber. It
        /// eager-loads the box, the issued tool with its employee and locations, the maintenances
        /// and the statuses, so callers can read them without further loads.
        /// </summary>
        public List<Tool> GetToolsByDefaultPartNumber(string partNumber)
        {
            return mAtcAdminContext.Tools
                .Include("Box")
                .Include("IssuedTool")
                .Include("IssuedTool.Employee")
                .Include("CombinedMaintenances")
                .Include("IssuedTool.ParentLocation")
                .Include("IssuedTool.ChildLocation")
                .Include("ToolStatuses")
                .Where(d => d.DefaultPartNumber == partNumber).ToList();
        }

        /// <summary>
        /// Tools whose ImageUpdated is set. ToolImageUpdatedClear sets the field back to null once
        /// the images are handled.
        /// </summary>
        public List<Tool> GetToolsWithImages()
        {
            return mAtcAdminContext.Tools.Where(d => d.ImageUpdated != null).ToList();
        }

        /// <summary>
        /// Returns null both for a blank tag and for no match. If several tools share a tag, only
        /// the first one returned by the query is used.
        /// </summary>
        public ToolIdentifier InventoryIdGetByTag(string tag)
        {
            if (String.IsNullOrWhiteSpace(tag))
            {
                return null;
            }

            var tool = mAtcAdminContext.Tools.Where(d => d.Tag == tag).FirstOrDefault();

            return (tool != null) ? tool.ToToolIdentifier() : null;
        }

        public bool IsToolInSystem(string serialNumber, int toolId)
        {
            // Both conditions must hold: the serial number matches regardless of case, and the
            // tool id matches exactly.
            return mAtcAdminContext.Tools.Any(u => u.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && u.ToolId == toolId);
        }

        /// <summary>
        /// The camera check throws before the try block, so that rejection reaches the caller.
        /// Every later failure is logged and turned into a return value of -1.
        /// </summary>
        public int InventorySkeletonAdd(WcfTool inventory)
        {
            if (inventory.DetectionType.HasFlag(DetectionTypeFlags.ExtendedCameraSystem))
            {
                Log.Write(Log.Type.ERROR, "Attempt to add camera detected tool outside of a foam file process: {0}", inventory.LogInfo());
                throw new ArgumentException("Camera system detection type not supported");
            }

            // The default part number and name fall back to the incoming current values when
            // blank. The current PartNumber and ToolName are stored empty.
            Tool newTool = new Tool
            {
                SerialNumber = inventory.SerialNumber,
                DetectionType = (int)inventory.DetectionType,
                Drawer = inventory.Drawer,
                DefaultPartNumber = String.IsNullOrWhiteSpace(inventory.DefaultPartNumber) ? inventory.PartNumber : inventory.DefaultPartNumber,
                DefaultToolName = String.IsNullOrWhiteSpace(inventory.DefaultToolName) ? inventory.ToolName : inventory.DefaultToolName,
                ToolName = String.Empty,
                PartNumber = String.Empty,
                ImageUpdated = null
            };

            try
            {
                // This is done because we would need to write trigger and adjust objectcontext utilities to support generated keys, adjusting/changing ids results in an undesirable ui experince, and manually checking id damages system performance.
                List<Tool> solidStateTools = mAtcAdminContext.Tools.Where(d => d.Box.SerialNumber.Equals(inventory.SerialNumber, StringComparison.OrdinalIgnoreCase) && d.DetectionType == (int)DetectionTypeFlags.SolidStateSystem).ToList();
                // Solid-state tool ids for a box are "100" followed by a counter, and only tools
                // linked to a box with this serial number are counted. When there are none, the
                // first id is 1001.
                if (solidStateTools.Count == 0)
                {
                    newTool.ToolId = 1001;
                }
                else
                {
                    var currentMaxToolId = solidStateTools.Max(i => i.ToolId);
                    string toolIdString = currentMaxToolId.ToString();

                    // The maximum must have at least four digits and start with "100" so its
                    // counter can be split off. For example, 999 or 2001 is logged and thrown, and
                    // the catch below returns -1.
                    if (toolIdString.Length < 4 || toolIdString.Substring(0, 3) != "100")
                    {
                        Log.Write(Log.Type.ERROR, "Maximum RFID tool id is invalid: {0}", currentMaxToolId);

                        throw new Exception("Database value error");
                    }

                    // Worked example: a maximum of 1009 gives counter "9", which becomes 10 and id
                    // 10010. A maximum of 10099 gives 99, which becomes 100 and id 100100, so ids
                    // grow by a digit as the counter rolls over.
                    int number = int.Parse(toolIdString.Substring(3));
                    ++number;

                    // If the joined digits exceed the int range, int.Parse throws an
                    // OverflowException, and the catch returns -1.
                    newTool.ToolId = int.Parse("100" + number.ToString());
                }

                // The tool and its optional issued tool are added to the context first and stored
                // together by the single SaveChanges below.
                mAtcAdminContext.Tools.AddObject(newTool);

                if (inventory.IssuedTool != null)
                {
                    IssuedTool newIssuedTool = new IssuedTool();

                    newIssuedTool.LoadFromWcfIssuedTool(inventory.IssuedTool, inventory.GetToolIdentifier());

                    // The issued tool's key is set explicitly from the id computed above, because
                    // that id is assigned here in code.
                    newIssuedTool.ToolID = newTool.ToolId;
                    mAtcAdminContext.IssuedTools.AddObject(newIssuedTool);
                }

                mAtcAdminContext.SaveChanges();

                return newTool.ToolId;
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to add inventory to database. {0}:{1}", inventory.LogInfo(), ex);

                return -1;
            }
        }

        /// <summary>
        /// An empty sequence returns true without touching the database. Any exception, including a
        /// validation ArgumentException from UpdateTool, is logged and gives false, and SaveChanges
        /// is skipped because it runs only after the whole loop.
        /// </summary>
        public bool AddTools(IEnumerable<WcfTool> wcfTools)
        {
            try
            {
                if (wcfTools.Any())
                {
                    // Get all Tools
                    var serialNumber = wcfTools.First().SerialNumber;
                    // Existing tools are loaded once with the serial number of the first incoming
                    // tool. ToolStatuses and CombinedMaintenances are included because UpdateTool
                    // reads and edits both collections.
                    var allDbTools = mAtcAdminContext.Tools.Include("ToolStatuses").Include("CombinedMaintenances")
                        .Where(t => t.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).ToList();

                    // foreach Tool
                    foreach (WcfTool wcfTool in wcfTools)
                    {
                        // A local copy of the loop variable is used by the lambdas below.
                        WcfTool temp = wcfTool;
                        Tool dbTool = allDbTools.FirstOrDefault(t => t.ToolId == temp.ToolId);
                        // if the Tool is not in the database, add it to the table
                        if (dbTool == null)
                        {
                            // A new row gets only its key, drawer and image fields here.
                            // UpdateTool fills in everything else right after.
                            dbTool = new Tool
                            {
                                ToolId = temp.ToolId,
                                SerialNumber = temp.SerialNumber,
                                Drawer = temp.Drawer,
                                ImageUpdated = temp.ImageUpdated
                            };
                            mAtcAdminContext.Tools.AddObject(dbTool);
                        }
                        // if the Tool is in the database, check if it is deactivated.
                        else if (dbTool.Deactivated)
                        {
                            // if it is deactivated remove the logically removed record
                            dbTool.Deactivated = false;
                        }

                        // UpdateTool later assigns Deactivated from the incoming tool, so the
                        // incoming value decides the final state even after the reactivation
                        // above.
                        UpdateTool(temp, dbTool);
                    }

                    mAtcAdminContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "AtcAdminDatabase: Failed to add tools to the Tools table. {0}", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every check runs before any field is written, so a thrown ArgumentException leaves
        /// existingTool's fields unchanged. The 255 limit applies to all six strings and matches
        /// the varchar(255) columns named in the comments.
        /// </summary>
        private void UpdateTool(WcfTool updateTool, Tool existingTool)
        {
            // Validate data up to maximum length
            if (updateTool.PartNumber != null && updateTool.PartNumber.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", updateTool.LogInfo());

                // exceeds partnumber varchar(255) in db
                throw new ArgumentException("String length violation: PartNumber");
            }

            if (updateTool.DefaultPartNumber != null && updateTool.DefaultPartNumber.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", updateTool.LogInfo());

                // exceeds partnumber varchar(255) in db
                throw new ArgumentException("String length violation: DefaultPartNumber");
            }

            if (updateTool.ToolName != null && updateTool.ToolName.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", updateTool.LogInfo());

                throw new ArgumentException("String length violation: ToolName");
            }

            if (updateTool.DefaultToolName != null && updateTool.DefaultToolName.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", updateTool.LogInfo());

                throw new ArgumentException("String length violation: DefaultToolName");
            }

            if (updateTool.UserDefinedField01 != null && updateTool.UserDefinedField01.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", updateTool.LogInfo());

                throw new ArgumentException("String length violation: UserDefinedField01");
            }

            if (updateTool.UserDefinedField02 != null && updateTool.UserDefinedField02.Length > 255)
            {
                Log.Write(Log.Type.ERROR, "Maximum string length violation: {0}", updateTool.LogInfo());

                throw new ArgumentException("String length violation: UserDefinedField02");
            }

            // A detection type of Invalid is rejected. Any other flag value is stored as its int.
            if (updateTool.DetectionType == DetectionTypeFlags.Invalid)
            {
                Log.Write(Log.Type.ERROR, "Must have a valid detection type: {0}", updateTool.LogInfo());

                throw new ArgumentException("Invalid detection type");
            }

            // Fields are overwritten as given, so a null in the incoming tool clears the stored
            // value.
            existingTool.DetectionType = (int)updateTool.DetectionType;
            existingTool.ToolName = updateTool.ToolName;
            existingTool.PartNumber = updateTool.PartNumber;
            existingTool.DefaultToolName = updateTool.DefaultToolName;
            existingTool.DefaultPartNumber = updateTool.DefaultPartNumber;
            existingTool.VerificationRequired = updateTool.VerificationRequired;
            existingTool.Tag = updateTool.Tag;
            existingTool.ColorTag = updateTool.ColorTag;
            existingTool.UserDefined01 = updateTool.UserDefinedField01;
            existingTool.UserDefined02 = updateTool.UserDefinedField02;
            existingTool.Deactivated = updateTool.Deactivated;
            existingTool.ImageUpdated = updateTool.ImageUpdated;

            if (updateTool.StatusUpdates != null)
            {
                foreach (WcfToolStatusChange status in updateTool.StatusUpdates)
                {
                    // Trying to remove a non-existent entry throws an ObjectNotFoundException, attempt to find it before trying to remove it
                    ToolStatus existingToolStatus =  new ToolStatus();
                    // When ToolStatuses exists, the lookup replaces the placeholder. Its result is
                    // null if no status has the same StatusId.
                    if (existingTool.ToolStatuses != null)
                    {
                        existingToolStatus = existingTool.ToolStatuses.FirstOrDefault(ts => ts.StatusId == status.Status.Status);
                    }

                    // Effect true means set: any entry with the same status id is removed first,
                    // so the tool keeps one entry per status id, and the new one is marked Added.
                    if (status.Effect)
                    {
                        if (existingToolStatus != null)
                        {
                            existingTool.ToolStatuses.Remove(existingToolStatus);
                        }

                        // Truncates DateEffective to whole seconds in the incoming object itself.
                        // For example, 10:15:30.750 becomes 10:15:30.
                        status.Status.DateEffective = status.Status.DateEffective.AddTicks(-(status.Status.DateEffective.Ticks % TimeSpan.TicksPerSecond));
                        var newToolStatus = new ToolStatus();
                        newToolStatus.LoadFromWcfToolStatusChange(status);
                        newToolStatus.State = (int) ToolStatusState.Added;
                        existingTool.ToolStatuses.Add(newToolStatus);
                    }
                    else if (existingToolStatus != null)
                    {
                        // Effect false clears a status. For a tool being deactivated the entry is
                        // removed outright; otherwise it stays and is marked Deleted. When no
                        // entry exists, nothing happens.
                        if (updateTool.Deactivated)
                        {
                            existingTool.ToolStatuses.Remove(existingToolStatus);
                        }
                        else
                        {
                            existingToolStatus.State = (int) ToolStatusState.Deleted;
                        }
                    }
                }
            }

            // Calibration and inspection are handled the same way, each matched by its maintenance
            // type.
            UpdateToolMaintenanceDueDate(existingTool, updateTool.CalibrationDate, MaintenanceTypes.Calibration);
            UpdateToolMaintenanceDueDate(existingTool, updateTool.InspectionDate, MaintenanceTypes.Inspection);
        }

        /// <summary>
        /// Only the first maintenance entry of the given type is examined. Dates are compared by
        /// calendar day, so two times on the same day keep the existing entry unchanged.
        /// </summary>
        private static void UpdateToolMaintenanceDueDate(Tool tool, DateTime? dueDate, MaintenanceTypes type)
        {
            var dbCombinedMaintenance = tool.CombinedMaintenances.Where(cm => cm.Type == (int) type).FirstOrDefault();
            bool addNewMaintenanceItem = false;

            // if the due dates are different, remove the entry
            if (dbCombinedMaintenance != null)
            {
                if (dbCombinedMaintenance.DueDate != null)
                {
                    // A cleared due date, or one on a different day, removes the stored entry. A
                    // new entry is added below only if a date was given, so a null date simply
                    // drops the entry.
                    if (!dueDate.HasValue || dueDate.Value.Date != dbCombinedMaintenance.DueDate.Value.Date)
                    {
                        tool.CombinedMaintenances.Remove(dbCombinedMaintenance);
                        addNewMaintenanceItem = true;
                    }
                }
                else
                {
                    // due date is null in the database

                    addNewMaintenanceItem = true;
                }
            }
            else
            {
                // tool has no record in the database

                addNewMaintenanceItem =  true;
            }

            // if there is a date associated, add it to the Tool's CombinedMaintenances collection
            if (dueDate.HasValue && addNewMaintenanceItem)   
            {

                // This runs when no entry of this type existed, when the old one was removed, or
                // when the stored date was null.
                tool.CombinedMaintenances.Add(new CombinedMaintenance
                {
                    Type = (int)type, DueDate = dueDate
                });
            }
        }

        /// <summary>
        /// Unlike AddTools, failures are logged and rethrown. First throws when no tool matches
        /// both the serial number and the tool id. On success the saved entity is copied back so
        /// the caller sees the stored state.
        /// </summary>
        public WcfTool UpdateTool(WcfTool tool)
        {
            try
            {
                Tool dbTool = mAtcAdminContext.Tools.Include("CombinedMaintenances").Include("IssuedTool").Include("ToolStatuses").Where(d => d.SerialNumber.Equals(tool.SerialNumber, StringComparison.OrdinalIgnoreCase) && d.ToolId == tool.ToolId).First();
                UpdateTool(tool, dbTool);
                mAtcAdminContext.SaveChanges();
                return dbTool.CopyToWcfTool();
            }
            catch(Exception ex)
            {
                Log.Write(Log.Type.ERROR, "DAL: UpdateTool failed to update the tool for {0}. {1}", tool, ex);
                throw;
            }
        }

        public void ToolImageUpdatedClear(List<Tool> tools)
        {
            try
            {
                // Changes are persisted only for tools tracked by this context, such as the list
                // returned by GetToolsWithImages.
                tools.ForEach(t => t.ImageUpdated = null);
                mAtcAdminContext.SaveChanges();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        private void DeactivateToolsForDevice(string serialNumber)
        {
           // The issued tool, maintenances and statuses are eager-loaded because DeactivateTool
           // deletes each of them. ToList materialises the tools before their entities are
           // changed.
           foreach (Tool i in mAtcAdminContext.Tools.Include("IssuedTool").Include("CombinedMaintenances").Include("ToolStatuses").Where(tools => tools.SerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase)).ToList())
           {
               DeactivateTool(i);
           }

            // Only pending updates that carry a ToolId are deleted, so rows for the box with a
            // null ToolId remain.
            var deletedTools = mAtcAdminContext.PendingUpdates.Where(pu => pu.BoxSerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && (pu.ToolId != null)).ToList(); 
            deletedTools.ForEach(pu => mAtcAdminContext.PendingUpdates.DeleteObject(pu));

            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// Deletes only the pending updates for this box whose ToolId belongs to a listed tool. One
        /// SaveChanges at the end stores all the deactivations together.
        /// </summary>
        public void DeactivateTools(List<Tool> tools, string serialNumber)
        {
            var deletedTools = mAtcAdminContext.PendingUpdates.Where(pu => pu.BoxSerialNumber.Equals(serialNumber, StringComparison.OrdinalIgnoreCase) && (pu.ToolId != null)).ToList(); 

            foreach (Tool tool in tools)
            {
                DeactivateTool(tool);
                
                var deletedTool = deletedTools.FirstOrDefault(pu => pu.ToolId == tool.ToolId);

                if (deletedTool != null)
                {
                    mAtcAdminContext.PendingUpdates.DeleteObject(deletedTool);
                }
            }

            mAtcAdminContext.SaveChanges();
        }

        /// <summary>
        /// A soft delete: the Tool row stays with Deactivated set, and its Tag and ColorTag are
        /// freed. Each kind of dependent row is deleted in its own try, so one failure is logged
        /// without stopping the rest. Nothing is saved here; the caller calls SaveChanges.
        /// </summary>
        private void DeactivateTool(Tool theTool)
        {
            theTool.Deactivated = true;
            theTool.Tag = null;
            theTool.ColorTag = null;

            try
            {
                if (theTool.IssuedTool != null)
                {
                    mAtcAdminContext.IssuedTools.DeleteObject(theTool.IssuedTool);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to remove issued tool {0}/{1}: {2}", theTool.SerialNumber, theTool.ToolId, ex);
            }

            try
            {
                // The collection is copied first so that deleting an entity does not alter the
                // collection being enumerated.
                foreach (var i in theTool.CombinedMaintenances.ToList())
                {
                    mAtcAdminContext.CombinedMaintenances.DeleteObject(i);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to remove maintenance dates from tool {0}/{1}: {2}", theTool.SerialNumber, theTool.ToolId, ex);
            }

            try
            {
                // Copied to a list for the same reason as the maintenance entries above.
                var toolStatuses = theTool.ToolStatuses.ToList();
                foreach (var i in toolStatuses)
                {
                    mAtcAdminContext.ToolStatuses.DeleteObject(i);
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "Failed to remove tool statuses from tool {0}/{1}: {2}", theTool.SerialNumber, theTool.ToolId, ex);
            }
        }
    }
}
