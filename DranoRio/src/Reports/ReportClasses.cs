/*
 * Row structs, one for each report in ReportTypes, each holding the fields of one result line.
 * Being structs, an unset row has null strings and zero numbers.
 */
using System;

namespace DranoRio.Reports
{
    public struct ToolInventoryData
    {
        public int ToolId;
        public string BoxId;
        public string ToolName;
        public string PartNumber;
        public string BoxName;
        public int Drawer;
    }

    public struct ToolUsageData
    {
        public string BoxId;
        public string PartNumber;
        public int Quantity;
        public string ToolName;
        public int TimesIssued;
    }

    public struct ToolsIssuedData
    {
        public string BoxName;
        public int ToolId;
        public string PartNumber;
        public string ToolName;
        public int Drawer;
        /// <summary>
        /// Stored as a DateTime, unlike the date fields of the inspection and calibration rows,
        /// which are strings.
        /// </summary>
        public DateTime DateIssued;
        public string EmployeeName;
        public string ParentLocation;
        public string ChildLocation;
        public string WorkOrder;
    }

    public struct AccessSummaryData
    {
        public string BoxName;
        public string EmployeeName;
        public int Accesses;
    }

    public struct ToolStatusData
    {
        public int ToolId;
        public string BoxName;
        public string PartNumber;
        public string ToolName;
        public int Drawer;
        public string Status;
    }

    public struct BoxInspectionData
    {
        public string BoxName;
        public string BoxId;
        /// <summary>
        /// Kept as text, so any sorting or comparing of this field is done on strings rather than
        /// on dates.
        /// </summary>
        public string InspectionDate;
    }

    public struct CalibrationStatusData
    {
        public string BoxId;
        public int ToolId;
        public string ToolName;
        public string PartNumber;
        public int Drawer;
        /// <summary>
        /// Text as well, with the same string ordering as the inspection dates.
        /// </summary>
        public string CalibrationDate;
    }

    public struct InspectionStatusData
    {
        public string BoxId;
        public int ToolId;
        public string ToolName;
        public string PartNumber;
        public int Drawer;
        public string InspectionDate;
    }

    public struct EventHistoryData
    {
        public DateTime EventTime;
        /// <summary>
        /// A code from LogActions; an unset row reads as LogError, its zero value.
        /// </summary>
        public LogActions Action;
        public string PartNumber;
        public string ToolName;
        public string EmployeeNumber;
        public string AffectedEmployee;
        public string BoxName;
        public string BoxId;
        /// <summary>
        /// Nullable, so a row can carry no drawer at all, while the int Drawer fields of the other
        /// rows default to 0.
        /// </summary>
        public int? Drawer;
        public string ParentLocation;
        public string ChildLocation;
        public string WorkOrder;
        public string Data;
    }

    public struct DeviceAccessData
    {
        public string Employee;
        public string Device;
        public string Source;
    }
}
