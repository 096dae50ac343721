/*
 * Reconciles per-pocket detection reports with the tool record held for each pocket.
 * PreProcessPalletInfo edits the reportedStates dictionary in place, so its changes reach Detect
 * only if it runs first on the same dictionary. Detect seeds each PocketTransactionData from that
 * dictionary through InitForScan, then applies ordered passes that set Issued, Wrong and Confirmed
 * by detected state and color tag. When a tag shows a tool sits in another pocket, it exchanges
 * tools through SwapToolsInPocket. Swap partners come from pocketsByPartNumber, so their flag
 * changes show in pocketList only when both hold the same instances.
 */
using AlriTra.Common;

using System.Collections.Generic;
using System.Linq;

namespace ATCGUI.BusinessClasses
{
    public class WrongToolData
    {
        public DetectedState ErrorType;
        public BoxToolDisplay WrongTool;
    }

    public static class ToolMonitorColorado
    {
        public static void PreProcessPalletInfo(List<PalletAndListOfChildren> palletInfo,
            Dictionary<int, PocketDetectionData> reportedStates)
        {
            foreach (var palletAndChildren in palletInfo)
            {
                var ptd = reportedStates[palletAndChildren.ParentPocketData.PocketId];
                // Because && binds tighter than ||, the Issued/not-Confirmed test qualifies only
                // Angle_Sensor_Error. Correct_Unsecured or MissingToolOrCover on the parent always
                // propagates. Example: a parent with Angle_Sensor_Error, Issued false and
                // Confirmed true leaves its children unchanged.
                if (ptd.State == DetectedState.Correct_Unsecured ||
                    ptd.State == DetectedState.MissingToolOrCover ||
                    ptd.State == DetectedState.Angle_Sensor_Error &&
                    (palletAndChildren.ParentPocketData.Issued || !palletAndChildren.ParentPocketData.Confirmed))
                {
                    foreach (var childPocket in palletAndChildren.ChildrenPocketIds)
                    {
                        // This writes through to the shared PocketDetectionData object, so Detect
                        // later sees the child as Correct_Unsecured whatever its own sensor
                        // reported.
                        reportedStates[childPocket].State = DetectedState.Correct_Unsecured;
                    }
                }
            }
        }

        /// <summary>
        /// Later passes depend on flags set by earlier ones. Every PocketId must be a key in
        /// reportedStates, and every PartNumberCached consulted must be a key in
        /// pocketsByPartNumber, or the indexer throws KeyNotFoundException.
        /// </summary>
        public static void Detect(List<PocketTransactionData> pocketList,
            Dictionary<int, PocketDetectionData> reportedStates,
            Dictionary<string, List<PocketTransactionData>> pocketsByPartNumber)
        {
            foreach (var pocket in pocketList)
            {
                // This resets Issued and Wrong from the tool record so the previous scan does not
                // carry over. Confirmed is not reset here.
                pocket.InitForScan(reportedStates[pocket.PocketId]);
            }

            // Pockets whose DetectionData stayed Angle_Sensor_Error match none of the passes and
            // keep the values InitForScan gave them.
            foreach (var pocket in pocketList.Where(st => st.DetectionData.State == DetectedState.Correct_Unsecured))
            {
                pocket.Issued = true;
                pocket.Wrong = false;
                pocket.Confirmed = true;
            }

            foreach (var pocket in pocketList.Where(st => st.DetectionData.State == DetectedState.MissingToolOrCover))
            {
                pocket.Issued = true;
                pocket.Wrong = true;
                pocket.Confirmed = true;
            }

            foreach (var presentTagDetect in
                pocketList.Where(st => st.DetectionData.State == DetectedState.Correct_No_Source_Detected &&
                                       st.DetectionData.ColorTag.HasValue))
            {
                if (presentTagDetect.DetectionData.ColorTag == presentTagDetect.ToolInPocket.ColorTag)
                {
                    presentTagDetect.Issued = false;
                    presentTagDetect.Wrong = false;
                    presentTagDetect.Confirmed = true;
                }
                else
                {
                    // The search covers only pockets of the same part number. The current pocket
                    // cannot match, because its tool's tag differs from the tag that was read.
                    var swapPocket =
                        pocketsByPartNumber[presentTagDetect.PartNumberCached].FirstOrDefault(
                            pocket => pocket.ToolInPocket.ColorTag == presentTagDetect.DetectionData.ColorTag);

                    if (swapPocket != null)
                    {
                        // After the swap, tool records follow the tags. Example: pocket 5 expects
                        // tag A but reads B, and pocket 9 holds the B tool. Pocket 5 ends with the
                        // B tool checked in and confirmed, and pocket 9 holds the A tool flagged
                        // Issued.
                        presentTagDetect.SwapToolsInPocket(swapPocket);
                        swapPocket.Issued = true;
                        presentTagDetect.Issued = false;
                        presentTagDetect.Wrong = false;
                        presentTagDetect.Confirmed = true;
                    }
                    else
                    {
                        presentTagDetect.Issued = true;
                        presentTagDetect.Wrong = true;
                    }
                }
            }

            foreach (
                var presentNoTag in
                    pocketList.Where(
                        st => st.DetectionData.State == DetectedState.Correct_No_Source_Detected && !st.DetectionData.ColorTag.HasValue))
            {
                // Don't overwrite data that might have a final value.
                if (presentNoTag.Issued)
                {
                    // Clearing Confirmed only for a pocket that was out marks a returned tool as
                    // unconfirmed. A pocket already checked in keeps its Confirmed value.
                    presentNoTag.Confirmed = false;
                }
                presentNoTag.Issued = false;
                presentNoTag.Wrong = false;
            }

            // This is a separate loop so every untagged present pocket has already had Issued
            // cleared. Such pockets can therefore never be picked as emptyPocket, which requires
            // Issued.
            foreach (
                var presentNoTag in
                    pocketList.Where(
                        st => st.DetectionData.State == DetectedState.Correct_No_Source_Detected && !st.DetectionData.ColorTag.HasValue))
            {
                // Only look for swap if this tool has a ColorTag.  Don't swap with empty pockets when this
                // tool belongs in a tagged tool pocket but has no tag stuck on.
                if (presentNoTag.ToolInPocket.ColorTag.HasValue)
                {
                    // Candidates are same-part pockets whose current tool has no tag and is still
                    // out. After a swap, the candidate's tool carries a tag, so the same pocket is
                    // not picked twice.
                    var emptyPocket =
                        pocketsByPartNumber[presentNoTag.PartNumberCached].FirstOrDefault(
                            pocket => !pocket.ToolInPocket.ColorTag.HasValue && pocket.Issued);

                    if (emptyPocket != null)
                    {
                        presentNoTag.SwapToolsInPocket(emptyPocket);
                        presentNoTag.Confirmed = false;
                    }
                    else
                    {
                        presentNoTag.Confirmed = true;
                        presentNoTag.Issued = true;
                        presentNoTag.Wrong = true;
                    }
                }
            }
        }
    }

    public class PalletAndListOfChildren
    {
        public PocketTransactionData ParentPocketData;
        public List<int> ChildrenPocketIds;

        public PalletAndListOfChildren(PocketTransactionData palletPocket)
        {
            ParentPocketData = palletPocket;
            ChildrenPocketIds = new List<int>();
        }
    }

    public class PocketTransactionData
    {
        public int PocketId;
        public bool Issued;
        public bool Wrong;
        public bool Confirmed;
        public bool ManuallyConfirmed;
        public bool NotVerified;
        public bool NotConfirmedForOtherUser;

        /// <summary>
        /// This is copied from the tool at construction and not changed by swaps, so it stays the
        /// key for finding swap partners.
        /// </summary>
        public string PartNumberCached;
        public BoxToolDisplay ToolInPocket;
        public PocketDetectionData DetectionData;

        public void InitForScan(PocketDetectionData reportedDetectionData)
        {
            Issued = (ToolInPocket.EmployeeId != -1);
            Wrong = ToolInPocket.Statuses.Any(
                st => st.Status.Id == 11);

            if (reportedDetectionData.State != DetectedState.Angle_Sensor_Error)
            {
                // Wait until the angle sensor calibrates to make the state == unavailable
                // Only change the state when it is not an Angle_Sensor_Error
                DetectionData = reportedDetectionData;
            }

            ManuallyConfirmed = false;
            NotVerified = false;
            NotConfirmedForOtherUser = false;
        }

        // Used when the Colorado cab is built with all tools, but we want to check in some on startup.
        //
        public PocketTransactionData(BoxToolDisplay tool)
        {
            PocketId = tool.PocketId.Value;
            PartNumberCached = tool.PartNumber;
            ToolInPocket = tool;
            Confirmed = true;
            // The Angle_Sensor_Error placeholder keeps Detect's passes off this pocket until
            // InitForScan receives a different state.
            DetectionData = new PocketDetectionData {ColorTag = null, PocketId = PocketId, State = DetectedState.Angle_Sensor_Error};
        }

        // Updates the following ToolInPocket information so keep the system data consistant after the swap
        //  -ToolId
        //  -ToolKey
        //  -EmployeeId
        //  -PartNumber
        //  -ColorTag
        //  -Statuses
        public void SwapToolsInPocket(PocketTransactionData swapPocket)
        {
            // Only the ToolInPocket references are exchanged. PocketId, PartNumberCached,
            // DetectionData and all flags stay with their pockets.
            var tool = swapPocket.ToolInPocket;

            swapPocket.ToolInPocket = ToolInPocket;
            ToolInPocket = tool;
        }

        /// <summary>
        /// Equality rests on PocketId alone, whatever the tool or flags. GetHashCode returns that
        /// same id, so hashing agrees.
        /// </summary>
        public override bool Equals(object obj)
        {
            var op = obj as PocketTransactionData;
            if (op == null) { return false; }
            return (op.PocketId == PocketId);
        }

        public override int GetHashCode()
        {
            return PocketId;
        }

        public static string LogInfoHeader()
        {
            return string.Format("{0,6} {1,5} {2,5} {3,5} {4,5} {5,5} {6,5} {7,7} {8,6} {9,6:X} {10,6:X}", "PcktID", "Issd", "Wrong", "Conf", "MConf", "NVer", "NCOU", "Detect",
                "ToolId", "ToolTag", "DetTag");
        }

        public string LogInfo()
        {
            return string.Format("{0,6} {1,5} {2,5} {3,5} {4,5} {5,5} {6,5} {7,7} {8,6} {9,6:X} {10,6:X}",
                PocketId, Issued, Wrong, Confirmed, ManuallyConfirmed, NotVerified, NotConfirmedForOtherUser,
                DetectionData.State, ToolInPocket.ToolId, ToolInPocket.ColorTag, DetectionData.ColorTag);
        }
    }
}
