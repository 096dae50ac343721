/*
 * Reconciles the color tags a camera reports for one drawer with the tool records in the database,
 * then saves the result. Camera IDs are mapped to pockets through the drawer's tool regions, and
 * pockets are mapped to tools, giving a tool-to-tag map that is then adjusted in stages. A
 * same-part tag swap is accepted, and tags claimed twice in the map or already held by tools
 * outside the scan are dropped. The remaining tags are written onto the tools, while dropped tools
 * get ColorTag -1, a duplicate-tag log event and a system alert. It returns the number of tags
 * kept, or -1 if any step throws.
 */
using ATCGUI;
using DranoRio;
using AlriTra.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Resources;

namespace ATCGUI.BusinessClasses {
    public static class ColorTagUpdater {
        /// <summary>
        /// cameraTagData maps a camera ID to its detected tag; scannedPocketIds limits the update
        /// to those pockets, and null or an empty list means the whole drawer.
        /// </summary>
        public static int UpdateColorTags(MediatorGUI mediator, int drawer, Dictionary<int, int> cameraTagData, List<int> scannedPocketIds) {
            Log.Write("Entering...");

            var result = 0;
            try {
                using (AtcBoxEntities context = new AtcBoxEntities(mediator.DbConnection)) {
                    // An empty list is turned into null so that both mean a full-drawer scan.
                    if (scannedPocketIds?.Count == 0) { scannedPocketIds = null; }
                    var tools = context.Tools.Where(t => t.Drawer == drawer).ToList();
                    var regions = context.ToolRegions.Where(t => t.Pocket.Drawer == drawer);
                    Log.Write("Convert camera IDs to pocket IDs");
                    var pocketData = new Dictionary<int, int>();
                    foreach (KeyValuePair<int, int> tagData in cameraTagData) {
                        // First throws if no region of this drawer has the camera ID, and Value
                        // throws if the region has no pocket; either ends in the catch with a -1
                        // result.
                        var pocketID = regions.First(t => t.cameraID == tagData.Key).PocketId.Value;
                        int prevTag;
                        // Two cameras may cover one pocket. The same tag from both is kept once,
                        // but different tags abort the whole update: for example, cameras 5 and 6
                        // on pocket 3 reporting 1A and 1B throw here.
                        if (pocketData.TryGetValue(pocketID, out prevTag)) {
                            if (prevTag != tagData.Value) {
                                Log.Write(Log.Type.RELEASE, "Multiple tag values reported for pocket id {0}: {1:X}, {2:X}", pocketID, prevTag, tagData.Value);
                                throw new ArgumentException("Multiple tag values reported for one tool pocket");
                            }
                        } else if ((scannedPocketIds == null) || scannedPocketIds.Contains(pocketID)) {
                            // Pockets outside the scan list are skipped, so they never reach
                            // toolData.
                            pocketData.Add(pocketID, tagData.Value);
                        }
                    }

                    Log.Write("Convert pocket IDs to tool IDs");
                    var toolData = new Dictionary<int, int>();
                    foreach (KeyValuePair<int, int> tagData in pocketData) {
                        // First throws if the pocket has no tool in this drawer, and Add throws if
                        // two pockets resolve to one tool.
                        toolData.Add(tools.First(t => t.PocketId == tagData.Key).ToolID, tagData.Value);
                    }

                    // Scanned pockets become tool IDs so the later filters can work by tool; null
                    // again means the whole drawer.
                    List<int> scannedToolIds = new List<int>();
                    if (scannedPocketIds != null) {
                        foreach (var id in scannedPocketIds) {
                            scannedToolIds.Add(tools.First(t => t.PocketId == id).ToolID);
                        }
                    } else {
                        scannedToolIds = null;
                    }

                    Log.Write("pocket swap where appropriate");
                    foreach (var tag in toolData.Values.ToList()) {  // Assume 1 of 2 (or 3) situations. (i.e. "Key" represents the TOOL_ID gien the DETECTED tag)
                                                                     //  a) Neither tools have this tag - loose drawers being added / removed
                                                                     //  b) 2-3 tools have this tag:
                                                                     //       i)  Tool tag swapped -or-
                                                                     //       ii) Tool pocket swapped (tag is ambiguous in this case)
                        var dt = toolData.First(t => t.Value == tag);
                        var detectedToolId = dt.Key;        // Assume the device detected that this pocketTag was placed on this tool pocket
                        var swapTool = tools.FirstOrDefault(t => t.ColorTag == tag);   // The tool that "should" have the tool tag.
                        // Only a tag that the database already gives to a different tool counts as
                        // a swap; a tag new to the drawer, or already on the detected tool, is
                        // left alone.
                        if ((swapTool != null) && (detectedToolId != swapTool.ToolID)) {
                            // Tool and Pocket tag swap suspected.
                            // The order of the ToolPockets (plural) has changed significant enough for the camera to report swapped tag values
    
                            //  Check for TOOL tag swap:
                            if (string.Equals(tools.First(t => t.ToolID == detectedToolId).DefaultPartNumber, swapTool.DefaultPartNumber, StringComparison.OrdinalIgnoreCase)) {
                                // 2 reported tools are the same Part Numbers...  assume TOOL TAG SWAP
                                // Trust the device.  The assumption is the device ADDED the pinged tool to the drawer and the device won't allow incorrect color tags.
                                // Ensure that the "swapped" tools are present
                                if (toolData.ContainsKey(swapTool.ToolID)) {
                                    // Worked case: the camera sees 10 on T1 and 20 on T2, while
                                    // the database has 10 on T2. With equal part numbers, T1 takes
                                    // the 20 and T2 then takes the 10.
                                    toolData[detectedToolId] = toolData[swapTool.ToolID];
                                } else {
                                    // If T2 was not detected, T1 is dropped and T2 takes the tag;
                                    // in a partial scan, T2 also replaces T1 in the scan list so
                                    // that it gets updated.
                                    toolData.Remove(detectedToolId);
                                    if (scannedToolIds != null) {
                                        scannedToolIds.Remove(detectedToolId);
                                        scannedToolIds.Add(swapTool.ToolID);
                                    }
                                }
                                toolData[swapTool.ToolID] = tag;
                            } else {
                                // The parts ARE different.  Assume the pockets were swapped.  Ignore, and let the DB
                                // update with the ColorTag mismatches handling the error-checking
                            }
                        }
                    }


                    var badTags = new List<int>();
                    foreach (var toolTag in toolData.ToList()) {
                        // toolData shrinks while this loop runs over a snapshot, so removing one
                        // of two tools that share a tag leaves the other with a count of 1. For
                        // example, with T1:10 (stored 10) and T2:10 (stored null), T2 is dropped;
                        // if neither stored tag matches, only the first one visited is dropped.
                        if (toolData.Count(tag => tag.Value == toolTag.Value) > 1) {
                            var tool = tools.First(t => t.ToolID == toolTag.Key);
                            if (!tool.ColorTag.HasValue || (tool.ColorTag != toolTag.Value)) {
                                Log.Write(Log.Type.WARNING, "Color Tag {0} conflict between drawer {1} / tool {2} and drawer {3} / tool {4}. Ignoring the first", toolTag.Value, drawer, toolTag.Key, tool.Drawer, tool.ToolID);
                                toolData.Remove(toolTag.Key);
                                badTags.Add(toolTag.Key);
                                BoxToolDisplay tempBox = new BoxToolDisplay();
                                tempBox.PopulateBoxToolDisplay(tool, mediator.StatusTypeArray);
                                mediator.CreateLogEvent(LogActions.DuplicateTag, tempBox, toolTag.Value.ToString());
                            }
                        }
                    }

                    // Tags held by tools in other drawers, and in a partial scan by unscanned
                    // tools of this drawer, count as taken, so a detected tool that claims one
                    // loses its new tag.
                    var bogusTools = context.Tools.Where(t => (t.Drawer != drawer) && (t.ColorTag != null)).ToList();
                    if (scannedToolIds != null) {
                        bogusTools.AddRange(tools.Where(t => (t.ColorTag.HasValue) && (!scannedToolIds.Contains(t.ToolID))));
                    }
                    foreach (var toolTag in toolData.ToList()) {
                        var badTool = bogusTools.FirstOrDefault(tool => tool.ColorTag == toolTag.Value);
                        if (badTool != null) {
                            Log.Write(Log.Type.WARNING, "Color Tag {0} conflict between drawer {1} / tool {2} and drawer {3} / tool {4}. Ignoring new pocket tag", toolTag.Value, drawer, toolTag.Key, badTool.Drawer, badTool.ToolID);
                            toolData.Remove(toolTag.Key);
                            badTags.Add(toolTag.Key);
                            var toolOfConcern = tools.First(tool => tool.ToolID == toolTag.Key);
                            BoxToolDisplay tempBox = new BoxToolDisplay();
                            tempBox.PopulateBoxToolDisplay(toolOfConcern, mediator.StatusTypeArray);
                            mediator.CreateLogEvent(LogActions.DuplicateTag, tempBox, toolTag.Value.ToString());
                        }
                    }

                    Log.Write("update the db");
                    // In a partial scan only the scanned tools are touched, so unscanned tools
                    // keep their tags.
                    var allDrawerTools = (scannedToolIds == null) ? tools : tools.Where(t => scannedToolIds.Contains(t.ToolID)).ToList();

                    foreach (var t in allDrawerTools) {
                        // A negative tag is the -1 marker set for dropped tools below, and its
                        // alert is cleared before the tool is evaluated again; a null tag compares
                        // false.
                        if (t.ColorTag < 0) {
                            mediator.ClearDuplicateTagAlert(t.ToolID);
                        }
                        // A tool with no entry in toolData, including one just dropped, has its
                        // tag removed.
                        if (toolData.ContainsKey(t.ToolID)) {
                            if (t.ColorTag != toolData[t.ToolID]) {
                                t.ColorTag = toolData[t.ToolID];
                                Log.Write("Added {0:X} color tag to {1}", t.ColorTag, t.ToolID);
                                mediator.CreateLogEvent(LogActions.AddedColorTag, mediator.ToolDisplayList.Where(x => x.ToolId == t.ToolID).First(), mediator.CurrentEmployee.EmployeeId, (t.ColorTag.Value).ToString("X"));
                            }
                        } else {
                            if (t.ColorTag != null) {
                                Log.Write("Removing {0:X} color tag from {1}", t.ColorTag, t.ToolID);
                                mediator.CreateLogEvent(LogActions.DeletedColorTag, mediator.ToolDisplayList.Where(x => x.ToolId == t.ToolID).First(), mediator.CurrentEmployee.EmployeeId, (t.ColorTag.Value).ToString("X"));
                                t.ColorTag = null;
                            }
                        }
                    }

                    // This runs after the update loop, so the -1 marker overrides the null just
                    // written for dropped tools.
                    foreach (var toolId in badTags) {
                        tools.Where(t => t.ToolID == toolId).First().ColorTag = -1;
                        string details = string.Format("{0} - ({1} = {2}/{3})", GUIStrings.LogActions_DuplicateTag, GUIStrings.Tool, toolId, tools.Where(t => t.ToolID == toolId).First().PartNumber);
                        mediator.SystemAlertsAdd(new AlertItem(ReturnValue.DO_NOT_ISSUE, details, DateTime.UtcNow) { ToolID = toolId });
                    }

                    if (badTags.Count > 0) {
                        mediator.PlaySound(SoundFiles.Tag_Error);
                    }

                    // All tag changes are saved together; the result counts the tags that passed
                    // every filter.
                    context.SaveChanges();
                    result = toolData.Count;
                }
            } catch (Exception ex) {
                Log.Write(ex);
                result = -1;
            }

            return result;
        }
    }
}
