/*
 * Describes a report for the GUI, built either from a ReportTypes value or from a WcfReport. For a
 * built-in type, a fixed switch supplies the localized name, the description and the interval
 * behaviour, and the enum's integer value becomes the Id. A WcfReport yields a custom report that
 * keeps the contract's id, name and description, with Snapshot as its interval behaviour.
 */
using System;
using AtcDataContracts;
using Common.Resources;

namespace DranoRio.DisplayClasses
{
    /// <summary>
    /// An instance of a report intended for display in a GUI.
    /// </summary>
    public class ReportDisplay
    {
        /// <summary>
        /// For built-in reports this is the ReportTypes integer value; for custom reports it is the
        /// WcfReport's Id.
        /// </summary>
        public int Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// False when built from a ReportTypes value, true when built from a WcfReport.
        /// </summary>
        public bool Custom { get; set; }

        public ReportIntervalOptions IntervalBehavior { get; set; }

        public ReportDisplay(ReportTypes type)
        {
            Id = (int)type;
            Custom = false;

            // Three groups: access summary, event history and tool usage look backward; box
            // inspection, calibration status and inspection status look forward; device access,
            // tool inventory, tool status and tools issued are snapshots.
            switch (type)
            {
                case ReportTypes.AccessSummary:
                    Name = GUIStrings.AccessSummary;
                    Description = GUIStrings.AccessSummaryDescription;
                    IntervalBehavior = ReportIntervalOptions.BackwardLooking;
                    break;
                case ReportTypes.EventHistory:
                    Name = GUIStrings.EventHistory;
                    Description = GUIStrings.EventHistoryDescription;
                    IntervalBehavior = ReportIntervalOptions.BackwardLooking;
                    break;
                case ReportTypes.ToolUsage:
                    Name = GUIStrings.ToolUsage;
                    Description = GUIStrings.ToolUsageDescription;
                    IntervalBehavior = ReportIntervalOptions.BackwardLooking;
                    break;
                case ReportTypes.BoxInspection:
                    Name = GUIStrings.BoxInspection;
                    Description = GUIStrings.BoxInspectionDescription;
                    IntervalBehavior = ReportIntervalOptions.ForwardLooking;
                    break;
                case ReportTypes.CalibrationStatus:
                    Name = GUIStrings.CalibrationStatus;
                    Description = GUIStrings.CalibrationStatusDescription;
                    IntervalBehavior = ReportIntervalOptions.ForwardLooking;
                    break;
                case ReportTypes.InspectionStatus:
                    Name = GUIStrings.InspectionStatus;
                    Description = GUIStrings.InspectionStatusDescription;
                    IntervalBehavior = ReportIntervalOptions.ForwardLooking;
                    break;
                case ReportTypes.DeviceAccess:
                    Name = GUIStrings.DeviceAccess;
                    Description = GUIStrings.DeviceAccessDescription;
                    IntervalBehavior = ReportIntervalOptions.Snapshot;
                    break;
                case ReportTypes.ToolInventory:
                    Name = GUIStrings.ToolInventory;
                    Description = GUIStrings.ToolInventoryDescription;
                    IntervalBehavior = ReportIntervalOptions.Snapshot;
                    break;
                case ReportTypes.ToolStatus:
                    Name = GUIStrings.ToolStatus;
                    Description = GUIStrings.ToolStatusDescription;
                    IntervalBehavior = ReportIntervalOptions.Snapshot;
                    break;
                case ReportTypes.ToolsIssued:
                    Name = GUIStrings.ToolsIssued;
                    Description = GUIStrings.ToolsIssuedDescription;
                    IntervalBehavior = ReportIntervalOptions.Snapshot;
                    break;
                default:
                    // Any ReportTypes value without a case ends up here, so adding an enum member
                    // needs a matching case or construction throws.
                    throw new NotImplementedException(
                        $"ReportTypes {type.ToString()} support not implemented");
            }
        }

        public ReportDisplay(WcfReport report)
        {
            Id = report.Id;
            Name = report.Name;
            Description = report.Description;
            Custom = true;
            // Custom reports carry no interval information in the contract, so they are always
            // treated as snapshots.
            IntervalBehavior = ReportIntervalOptions.Snapshot;
        }

        private WcfReport ToWcfReport()
        {
            // Only Id, Name and Description go into the contract; Custom and IntervalBehavior are
            // left out.
            return new WcfReport { Id = Id, Name = Name, Description = Description};
        }
    }
}
