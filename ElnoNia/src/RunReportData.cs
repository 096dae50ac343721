/*
 * Carries the inputs for one report run: the scheduled report definition, its time window and
 * schedule time, optional naming and filter text, and one list per report data kind. As a struct
 * it is copied on assignment, but the lists are references, so copies share the same list
 * contents.
 */
using System;
using System.Runtime.CompilerServices;

namespace ElnoNia
{
    public struct RunReportData
    {
        public AtcDataContracts.WcfScheduledReport WcfReport;
        public DateTime StartTime;
        public DateTime EndTime;
        public DateTime ScheduledTime;
        public string CustomReportName;
        public string FilteredBy;

        /// <summary>
        /// Every list field is null in a default instance until assigned.
        /// </summary>
        public System.Collections.Generic.List<DranoRio.Reports.ToolInventoryData> ToolInventoryData;
        public System.Collections.Generic.List<DranoRio.Reports.ToolUsageData> ToolUsageData;
        public System.Collections.Generic.List<DranoRio.Reports.ToolsIssuedData> ToolsIssuedData;
        public System.Collections.Generic.List<DranoRio.Reports.AccessSummaryData> AccessSummaryData;
        public System.Collections.Generic.List<DranoRio.Reports.ToolStatusData> ToolStatusData;
        public System.Collections.Generic.List<DranoRio.Reports.BoxInspectionData> BoxInspectionData;
        public System.Collections.Generic.List<DranoRio.Reports.CalibrationStatusData> CalibrationStatusData;
        public System.Collections.Generic.List<DranoRio.Reports.InspectionStatusData> InspectionStatusData;
        public System.Collections.Generic.List<DranoRio.Reports.EventHistoryData> EventHistoryData;
        public System.Collections.Generic.List<DranoRio.Reports.DeviceAccessData> DeviceAccessData;
    }
}
