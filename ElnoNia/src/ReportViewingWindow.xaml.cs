/*
 * Shows inventory, usage, issue, access, status, inspection, calibration, event history and device
 * access reports in a Windows Forms report viewer hosted inside this WPF window, and can also load
 * a custom report from streams. A caller sets the filter properties, then calls LoadReport.
 * LoadReport creates the viewer host once, picks one Create method by report type, filters and
 * sorts the display collections passed to the constructor into row objects, runs the report and
 * puts its document in the viewer. Every Create method stores its report in mReport and its Excel
 * workbook in ExcelWorkBook, and DisposeReport releases the report when the window is hidden by
 * the back button or the close button. Most integer filters use -1 and the string filters use null
 * to mean no filtering.
 */
using DranoRio;
using DranoRio.DisplayClasses;
using DranoRio.Reports;
using Common.Resources;
using AlriTra.Common;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Viewer.Win;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using GrapeCity.SpreadBuilder;




namespace ElnoNia
{
    /// <summary>
    /// Interaction logic for ReportViewingWindow.xaml
    /// </summary>
    public partial class ReportViewingWindow
    {
        #region Contract/Layout Initialization

        //declare required variables
        private WindowsFormsHost mHost;
        /// <summary>
        /// Last report built by a Create method or LoadCustomReport; DisposeReport disposes its
        /// document and then the report itself.
        /// </summary>
        public SectionReport mReport;
        /// <summary>
        /// One viewer is reused for every report. InitializeHost sets up its toolbar and hyperlink
        /// handler once, and LoadReport swaps only its Document.
        /// </summary>
        public Viewer mViewer = new Viewer();
        private ReportTypes mReportType;
        /// <summary>
        /// Guards InitializeHost so the export button is inserted and the hyperlink handler
        /// attached only on the first load, not once per report.
        /// </summary>
        private bool mHostCreated;
        /// <summary>
        /// Passed unchanged to each report constructor except the box inspection report, and kept
        /// so that re-sorting the tool usage report can rebuild it with the same text.
        /// </summary>
        private string mFilteredBy;
        /// <summary>
        /// Raised at the end of LoadReport even when creation failed and the error message is
        /// shown, and at the end of a successful LoadCustomReport.
        /// </summary>
        public event EventHandler DoneCreatingReport;
        /// <summary>
        /// Raised before the window hides, from both the back button and the window's closing
        /// handler.
        /// </summary>
        public event EventHandler ReportViewingWindowClosing;
        /// <summary>
        /// Source collections are stored as passed and each Create method queries them at call
        /// time, so a report reflects their contents when it is built rather than when the window
        /// was constructed.
        /// </summary>
        private readonly RangeObservableCollection<InventoryDisplay> mInventoryInSystemDisplay;
        private readonly RangeObservableCollection<DeviceDisplay> mDevicesInSystemDisplay;
        private readonly RangeObservableCollection<EventDisplay> mEventsInSystemDisplay;
        private readonly RangeObservableCollection<EmployeeDisplay> mEmployeesInSystemDisplay;
        private readonly RangeObservableCollection<LocationDisplay> mParentLocationsInSystemDisplay;
        private readonly RangeObservableCollection<GroupDisplay> mGroupsInSystemDisplay;
        private readonly StatusTypeDisplay[] mStatusTypeArray;
        /// <summary>
        /// Workbook of the most recently run report, read from SpreadBuilderExcelWorkBook after
        /// Run; LoadCustomReport clears it first and leaves it null when the custom report has
        /// none.
        /// </summary>
        public Workbook ExcelWorkBook { get; set; }


        /// <summary>
        /// Takes the display data that every report is built from; nothing is filtered here, so the
        /// filter properties can be set at any time before LoadReport.
        /// </summary>
        public ReportViewingWindow(
            RangeObservableCollection<InventoryDisplay> inventory,
            RangeObservableCollection<DeviceDisplay> devices,
            RangeObservableCollection< EventDisplay> events,
            RangeObservableCollection<EmployeeDisplay> employees,
            RangeObservableCollection<LocationDisplay> parentLocations,
            RangeObservableCollection<GroupDisplay> groups,
            StatusTypeDisplay[] statusTypes)
        {
            // Runs first so that the XAML-declared ReportGrid and ErrorMessage exist before any
            // report is loaded.
            InitializeComponent();
            mInventoryInSystemDisplay = inventory;
            mDevicesInSystemDisplay = devices;
            mEventsInSystemDisplay = events;
            mEmployeesInSystemDisplay = employees;
            mParentLocationsInSystemDisplay = parentLocations;
            mGroupsInSystemDisplay = groups;
            mStatusTypeArray = statusTypes;
        }

        /// <summary>
        /// Back button: notifies listeners, hides the window instead of closing it, then releases
        /// the current report so the window can be loaded again later.
        /// </summary>
        private void OnReportViewingWindowBackClick(object sender, RoutedEventArgs e)
        {
            if (ReportViewingWindowClosing != null)
            {
                ReportViewingWindowClosing(this, null);
            }

            Visibility = Visibility.Hidden;
            DisposeReport();
        }

        #endregion

        #region Incoming Filters for Reports
        /// <summary>
        /// A value of -1 on the drawer, employee, affected employee, parent location, log action
        /// and group filters, or null on the string filters, turns that filter off;
        /// ReportToolStatusFilter instead turns off when no status type has that id.
        /// </summary>
        public string ReportBoxNameFilter {get; set; }
        public string ReportPartNumberFilter { get; set; }
        public int ReportDrawerFilter { get; set; }
        public int ReportEmployeeIdFilter { get; set; }
        public int ReportAffectedEmployeeIdFilter { get; set; }
        /// <summary>
        /// When false, the calibration and inspection reports ignore ReportStartDate and get a null
        /// StartDate; the tool usage, access summary and event history reports use ReportStartDate
        /// regardless.
        /// </summary>
        public bool StartDateValid { get; set; }
        public DateTime ReportStartDate { get; set; }
        public DateTime ReportEndDate { get; set; }
        public int ReportParentIdFilter { get; set; }
        public int ReportToolStatusFilter { get; set; }
        public int ReportLogActionFilter { get; set; }
        public string ReportWorkOrderFilter { get; set; }
        public int ReportGroupFilter { get; set; }
        /// <summary>
        /// Passed to each event's ViewableByCurrentEmployee in the event history report; the other
        /// reports check the ViewableToCurrentEmployee flag on devices and employees instead.
        /// </summary>
        public EmployeeCurrentDisplay CurrentEmployee { get; set; }
        public string ReportName { get; set; }

        #endregion

        #region Report Viewer Executions
        /// <summary>
        /// Records the type and filter text, which the hyperlink sort handler reads later, makes
        /// sure the host exists, then builds and shows the selected report.
        /// </summary>
        public void LoadReport(ReportTypes reportType, string filteredBy)
        {
            mReportType = reportType;
            mFilteredBy = filteredBy;
            
            InitializeHost();

            try
            {
                // A type not listed here assigns no new document, and the host is still placed in
                // the grid.
                switch (reportType)
                {
                    case ReportTypes.ToolInventory:
                        mViewer.Document = CreateToolInventoryReport(false);
                        break;

                    case ReportTypes.ToolUsage:
                        mViewer.Document = CreateToolUsageReport(false);
                        break;

                    case ReportTypes.ToolsIssued:
                        mViewer.Document = CreateToolsIssuedReport(false);
                        break;

                    case ReportTypes.AccessSummary:
                        mViewer.Document = CreateAccessSummaryReport(false);
                        break;

                    case ReportTypes.ToolStatus:
                        mViewer.Document = CreateToolStatusReport(false);
                        break;

                    case ReportTypes.BoxInspection:
                        mViewer.Document = CreateBoxInspectionReport(false);
                        break;

                    case ReportTypes.CalibrationStatus:
                        mViewer.Document = CreateCalibrationStatusReport(false);
                        break;

                    case ReportTypes.InspectionStatus:
                        mViewer.Document = CreateInspectionStatusReport(false);
                        break;

                    case ReportTypes.EventHistory:
                        mViewer.Document = CreateEventHistoryReport(false);
                        break;

                    case ReportTypes.DeviceAccess:
                        mViewer.Document = CreateDeviceAccessReport(false);
                        break;
                }

                // The viewer is attached and the grid cleared only after the document was built,
                // so a failing Create method leaves the grid as it was.
                mHost.Child = mViewer;

                // Clear also removes ErrorMessage; the check after the try block puts it back.
                ReportGrid.Children.Clear();

                ReportGrid.Children.Add(mHost);

                ErrorMessage.Visibility = Visibility.Hidden;
            }
            catch (OutOfMemoryException e)
            {
                // This handler comes before the general one so that running out of memory shows
                // its own message; in both cases the error is logged and the window is still
                // shown.
                ErrorMessage.Text = GUIStrings.HistoryLoadOutOfMemory;
                ErrorMessage.Visibility = Visibility.Visible;

                Log.Write("LoadReport failed to load the {0} report: {1}", reportType, e);
            }
            catch (Exception e)
            {
                ErrorMessage.Text = GUIStrings.LoadReportFailed;
                ErrorMessage.Visibility = Visibility.Visible;

                Log.Write("LoadReport failed to load the {0} report: {1}", reportType, e);

            }

            // Puts the message block back after a successful Clear, or adds it if it was never in
            // the grid, so the Visibility set above takes effect.
            if (!ReportGrid.Children.Contains(ErrorMessage))
            {
                ReportGrid.Children.Add(ErrorMessage);
            }

            // Shown after success and failure alike, so DoneCreatingReport listeners always find
            // the window visible.
            Visibility = Visibility.Visible;

            if (DoneCreatingReport != null)
            {
                DoneCreatingReport(this, null);
            }
        }


        //Tool Inventory Report Creating
        public SectionDocument CreateToolInventoryReport(bool exportToExcel)
        {
            // Keeps active tools in boxes viewable to the current employee, narrowed by box name,
            // part number and drawer, and ordered by box id, drawer, part number, then tool id.
            // Unlike most reports, the box is matched directly on Device.Name rather than by
            // serial number, and a deactivated box is not excluded.
            var report = new ArToolInventoryReport(mInventoryInSystemDisplay
                .Where( t => ((t.Device.Name == ReportBoxNameFilter || ReportBoxNameFilter == null) &&
                              (t.PartNumber == ReportPartNumberFilter || ReportPartNumberFilter == null) &&
                              (t.Drawer == ReportDrawerFilter || ReportDrawerFilter == -1) &&
                              (t.Deactivated == false) &&
                              (t.Device.ViewableToCurrentEmployee)))
                .OrderBy( t => t.Device.DeviceId)
                .ThenBy( t => t.Drawer)
                .ThenBy( t => t.PartNumber)
                .ThenBy( t => t.Id)
                .Select( t => new ToolInventoryData
                {
                    ToolId = t.Id,
                    BoxId = t.Device.DeviceId,
                    ToolName = t.Description,
                    PartNumber = t.PartNumber,
                    BoxName = t.Device.Name,
                    Drawer = t.Drawer
                })
                .ToList(), mFilteredBy, TimeZoneInfo.Local);

            // mReport is set before Run so DisposeReport can release the report and its document
            // even if Run throws.
            mReport = report;
            // Run lays out the report; Document and SpreadBuilderExcelWorkBook are read only after
            // it.
            report.Run();
           
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Tool Usage Report Creating
        public SectionDocument CreateToolUsageReport(bool exportToExcel)
        {
            // The data is sorted ascending by TimesIssued, matching Sort "Asc" and Column
            // "TimesIssued" below, so the data order and the Sort setting start out in agreement;
            // OnViewerHyperLink rebuilds the report with the opposite order.
            var report = new ArToolUsageReport(GetToolUsageData("Asc"),mFilteredBy, TimeZoneInfo.Local);

            mReport = report;
            report.StartDate = ReportStartDate;
            report.EndDate = ReportEndDate;
            report.Sort = "Asc";
            report.Column = "TimesIssued";
            report.Run();
            
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Tools Issued Report Creating
        public SectionDocument CreateToolsIssuedReport(bool exportToExcel)
        {
            // Converts the selected box name into that box's serial number, which the tool filter
            // compares case-insensitively; First throws when no device has that name, and
            // LoadReport's catch reports that as a load failure.
            var boxFilter = ReportBoxNameFilter == null ? ReportBoxNameFilter :
                mDevicesInSystemDisplay.First( d => d.Name == ReportBoxNameFilter).SerialNumber;

            // Only tools with an IssuedTime count as issued, which also makes the later cast of
            // IssuedTime to DateTime valid. A status flagged HideIssuedToolState removes a tool
            // from the list. The employee, parent location and group filters also drop tools that
            // lack that link, and both the tool and its box must be active.
            var report = new ArToolsIssuedReport(mInventoryInSystemDisplay
                .Where(t => (t.IssuedTime != null && t.Device.ViewableToCurrentEmployee) && 
                    (boxFilter == null || t.Device.SerialNumber.Equals(boxFilter, StringComparison.OrdinalIgnoreCase)) && 
                    (ReportPartNumberFilter == null || t.PartNumber.Equals(ReportPartNumberFilter, StringComparison.OrdinalIgnoreCase)) &&
                    (ReportDrawerFilter == -1 || t.Drawer == ReportDrawerFilter) &&
                    (ReportEmployeeIdFilter == -1 || (t.IssuedToEmployee != null && t.IssuedToEmployee.Id == ReportEmployeeIdFilter)) &&
                    (ReportParentIdFilter == -1 || (t.ParentLocation != null && t.ParentLocation.Id == ReportParentIdFilter)) &&
                    (ReportWorkOrderFilter == null || t.WorkOrder == ReportWorkOrderFilter) &&
                    (t.Statuses.Any(x => x.Status.HideIssuedToolState) == false) &&
                    (ReportGroupFilter == -1 || t.Device.GroupMemberships.Any( g => g.Id == ReportGroupFilter)) &&
                    (t.Deactivated == false && t.Device.Deactivated == false))
                .OrderBy(t => t.Device.Name)
                .ThenBy(t => t.Drawer)
                .ThenBy(t => t.PartNumber)
                .ThenBy(t => t.Id)
                .Select(t => new ToolsIssuedData
                {
                    BoxName = t.Device.Name,
                    ToolId = t.Id,
                    PartNumber = t.PartNumber,
                    ToolName = t.Description,
                    Drawer = t.Drawer,
                    DateIssued = (DateTime)t.IssuedTime,
                    EmployeeName = t.IssuedToEmployee == null ? null : t.IssuedToEmployee.Name,
                    ParentLocation = t.ParentLocation == null ? null : t.ParentLocation.Name,
                    ChildLocation = t.ChildLocation == null ? null : t.ChildLocation.Name,
                    WorkOrder = t.WorkOrder
                })
                .ToList(), mFilteredBy, TimeZoneInfo.Local);


            mReport = report;
            report.Run();
           

            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Access Summary Report Creating
        public SectionDocument CreateAccessSummaryReport(bool exportToExcel)
        {
            // Same name-to-serial-number conversion; here it narrows which box unlocks are
            // counted.
            var boxFilter = ReportBoxNameFilter == null ? ReportBoxNameFilter : 
                mDevicesInSystemDisplay.First(d => d.Name == ReportBoxNameFilter).SerialNumber;

            // Takes box unlock events that have both a device and an employee and fall inside the
            // inclusive ReportStartDate to ReportEndDate range, ordered by box name then employee
            // name, so the rows below come out in that order.
            var eventsRedux = mEventsInSystemDisplay
                .Where(e => e.Action == LogActions.BoxUnlocked && 
                    e.Device != null && 
                    (boxFilter == null || e.Device.SerialNumber.Equals(boxFilter, StringComparison.OrdinalIgnoreCase)) && 
                    e.Employee != null && 
                    (ReportEmployeeIdFilter == -1 || e.Employee.Id == ReportEmployeeIdFilter) && 
                    (e.EventTime >= ReportStartDate && e.EventTime <= ReportEndDate) &&
                    (e.Device.ViewableToCurrentEmployee))
                .OrderBy(e => e.Device.Name)
                .ThenBy(e => e.Employee.Name)
                .ToList();
            // Only the first box unlock for each pair accepted by MyEventLogComparer is kept; Contains
            // with a comparer makes this quadratic in the number of unlocks.
            var customList = new List<EventDisplay>();
            foreach (var unlockEvent in eventsRedux)
            {
                if ((unlockEvent.Device != null) && (unlockEvent.Employee != null) 
                    && (!customList.Contains(unlockEvent, new ArAccessSummaryReport.MyEventLogComparer())))
                    customList.Add(unlockEvent);
            }
            var accessSummary = new List<AccessSummaryData>();
            // Accesses counts every event in eventsRedux with the same Device and Employee as the
            // kept event. For example, three unlocks of one box by one employee in range give a
            // single row with Accesses 3, provided the comparer kept only one of them.
            foreach (var eventLog in customList)
            {
                var access = new AccessSummaryData
                {
                    BoxName = eventLog.Device.Name,
                    EmployeeName = eventLog.Employee.Name,
                    Accesses = eventsRedux.Count(e => e.Device == eventLog.Device && e.Employee == eventLog.Employee)
                };
                accessSummary.Add(access);
            }

            var report = new ArAccessSummaryReport(accessSummary, mFilteredBy, TimeZoneInfo.Local);

            mReport = report;
            report.StartDate = ReportStartDate;
            report.EndDate = ReportEndDate;
            report.Run();
            
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Tool Status Report Creating
        public SectionDocument CreateToolStatusReport(bool exportToExcel)
        {
            // Resolves the status id to a status type; an id that matches none gives null, which
            // turns the status filter off.
            var statusFilter = mStatusTypeArray.FirstOrDefault(t => t.Id == ReportToolStatusFilter);

            // Lists only tools that have at least one status, from active tools in active,
            // viewable boxes, optionally narrowed by box name, ordered by box name then drawer.
            var inventory = mInventoryInSystemDisplay
                .Where(t => t.Statuses != null && t.Statuses.Count() != 0 &&
                    (statusFilter == null || t.Statuses.Any(s => s.Status == statusFilter)) &&
                    (t.Deactivated == false && t.Device.Deactivated == false) &&
                    (ReportBoxNameFilter == null || t.Device.Name == ReportBoxNameFilter) &&
                    t.Device.ViewableToCurrentEmployee)
                .OrderBy(t => t.Device.Name)
                .ThenBy(t => t.Drawer)
                .ToList();

            ToolStatusData[] toolData;
            // With no status filter, each status becomes its own row, so a tool with two statuses
            // appears twice. With a filter, each matching tool appears once under the filter's
            // status name, even if it has other statuses too.
            if (statusFilter == null)
            {
                var toolStatusData = new List<ToolStatusData>();
                foreach (var tool in inventory)
                {
                    toolStatusData.AddRange(tool.Statuses.Select(display => new ToolStatusData
                    {
                        ToolId = tool.Id,
                        BoxName = tool.Device.Name,
                        PartNumber = tool.PartNumber,
                        ToolName = tool.Description,
                        Drawer = tool.Drawer,
                        Status = display.Status.NameCommon.ToString()
                    }));
                }
                toolData = toolStatusData.ToArray();

            }
            else
            {
                toolData = inventory
                .Select(t => new ToolStatusData
                {
                    ToolId = t.Id,
                    BoxName = t.Device.Name,
                    PartNumber = t.PartNumber,
                    ToolName = t.Description,
                    Drawer = t.Drawer,
                    Status = statusFilter.NameCommon.ToString()
                }).ToArray();
            }

            var report = new ArToolStatusReport(toolData, mFilteredBy, TimeZoneInfo.Local);

            mReport = report;
            report.Run();
           
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Box Inspection Report Creating
        public SectionDocument CreateBoxInspectionReport(bool exportToExcel)
        {
            // Lists active, viewable boxes whose inspection is due on or before ReportEndDate,
            // overdue ones included, soonest first and then by device id. There is no start bound,
            // and this constructor takes no filter text. Due dates use the "d" short date pattern
            // of the current culture.
            var report = new BoxInspectionReport(mDevicesInSystemDisplay
                .Where(d =>  d.DeviceInspectionDueDate != null && d.DeviceInspectionDueDate <= ReportEndDate && d.Deactivated == false && d.ViewableToCurrentEmployee)
                .OrderBy(d =>  d.DeviceInspectionDueDate)
                .ThenBy(d =>  d.DeviceId)
                .Select( d => new BoxInspectionData
                {
                    BoxName = d.Name,
                    BoxId = d.DeviceId,
                    InspectionDate = ((DateTime) d.DeviceInspectionDueDate).ToString("d"),
                })
                .ToList(), TimeZoneInfo.Local);

            mReport = report;
            report.EndDate = ReportEndDate;
            report.Run();
            
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Calibration Status Report Creating
        public SectionDocument CreateCalibrationStatusReport(bool exportToExcel)
        {
            // Same name-to-serial-number conversion, matched case-insensitively against each
            // tool's box.
            var boxFilter = ReportBoxNameFilter == null ? ReportBoxNameFilter : 
                mDevicesInSystemDisplay.First(d => d.Name == ReportBoxNameFilter).SerialNumber;
            // Calibration dates are kept up to midnight at the start of ReportEndDate's day, and
            // from the date part of ReportStartDate only when StartDateValid. Rows are ordered by
            // calibration date, then box id, drawer, part number and tool id.
            var report = new ArCalibrationStatusReport(mInventoryInSystemDisplay
                .Where(t => (t.CalibrationDate != null && t.CalibrationDate <= ReportEndDate.Date) && 
                    (StartDateValid == false || t.CalibrationDate >= ReportStartDate.Date) &&
                    (boxFilter == null || t.Device.SerialNumber.Equals(boxFilter, StringComparison.OrdinalIgnoreCase)) &&
                    (ReportDrawerFilter == -1 || t.Drawer == ReportDrawerFilter) &&
                    (t.Device.Deactivated == false && t.Deactivated == false) &&
                    t.Device.ViewableToCurrentEmployee)
                .OrderBy(t => t.CalibrationDate)
                .ThenBy(t => t.Device.DeviceId)
                .ThenBy(t => t.Drawer)
                .ThenBy(t => t.PartNumber)
                .ThenBy(t => t.Id)
                .Select(t => new CalibrationStatusData
                {
                    BoxId = t.Device.DeviceId,
                    ToolId = t.Id,
                    ToolName = t.Description,
                    PartNumber = t.PartNumber,
                    Drawer = t.Drawer,
                    CalibrationDate = ((DateTime)t.CalibrationDate).ToString("d")
                })
                .ToArray(), mFilteredBy, TimeZoneInfo.Local)
            {
                // The report gets a null start date when StartDateValid is false, matching the
                // filter above, which skipped the start bound in that case.
                StartDate = StartDateValid ? ReportStartDate : (DateTime?) null,
                EndDate = ReportEndDate
            };
            mReport = report;
            report.Run();
            
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Inspection Status Report Creating
        public SectionDocument CreateInspectionStatusReport(bool exportToExcel)
        {
            var boxFilter = ReportBoxNameFilter == null ? ReportBoxNameFilter : mDevicesInSystemDisplay.First(d => d.Name == ReportBoxNameFilter).SerialNumber;
            // Same shape as the calibration report but on InspectionDate; here the end bound is
            // ReportEndDate including its time of day, while the start bound uses the date part.
            var report = new ArInspectionStatusReport(mInventoryInSystemDisplay
                .Where(t => (t.InspectionDate != null && t.InspectionDate <= ReportEndDate) && 
                    (StartDateValid == false || t.InspectionDate >= ReportStartDate.Date) &&
                    (boxFilter == null || t.Device.SerialNumber.Equals(boxFilter, StringComparison.OrdinalIgnoreCase)) &&
                    (ReportDrawerFilter == -1 || t.Drawer == ReportDrawerFilter) &&
                    (t.Device.Deactivated == false && t.Deactivated == false) &&
                    t.Device.ViewableToCurrentEmployee)
                .OrderBy(t => t.InspectionDate)
                .ThenBy(t => t.Device.DeviceId)
                .ThenBy(t => t.Drawer)
                .ThenBy(t => t.PartNumber)
                .ThenBy(t => t.Id)
                .Select(t => new InspectionStatusData
                {
                    BoxId = t.Device.DeviceId,
                    ToolId = t.Id,
                    ToolName = t.Description,
                    PartNumber = t.PartNumber,
                    Drawer = t.Drawer,
                    InspectionDate = ((DateTime)t.InspectionDate).ToString("d"),
                })
                .ToArray(), mFilteredBy, TimeZoneInfo.Local)
            {
                StartDate = StartDateValid ? ReportStartDate : (DateTime?) null,
                EndDate = ReportEndDate
            };
            mReport = report;
            report.Run();
            
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Event History Report Creating
        public SectionDocument CreateEventHistoryReport(bool exportToExcel)
        {
            // Box name converted to serial number; events without a device are dropped only when a
            // box is selected.
            var boxFilter = ReportBoxNameFilter == null ? ReportBoxNameFilter :
                mDevicesInSystemDisplay.First( d => d.Name == ReportBoxNameFilter).SerialNumber;

            // Keeps events within the inclusive date range, narrowed by each filter that is set;
            // the employee, affected employee, tool, work order and box filters drop events that
            // lack that link. The log action filter is an int cast to LogActions. Rows are ordered
            // by descending event id and built after ToList. Each row's Drawer comes from the
            // event's tool, while the drawer filter tests the event's own Drawer.
            var report = new EventHistoryReport(mEventsInSystemDisplay
                .Where(e => (e.EventTime >= ReportStartDate && e.EventTime <= ReportEndDate) && 
                    (ReportEmployeeIdFilter == -1 ||  (e.Employee != null && e.Employee.Id == ReportEmployeeIdFilter)) && 
                    (ReportAffectedEmployeeIdFilter == -1 || (e.AffectedEmployee != null && e.AffectedEmployee.Id == ReportAffectedEmployeeIdFilter)) && 
                    (ReportLogActionFilter == -1 || e.Action == (LogActions)ReportLogActionFilter) && 
                    (ReportPartNumberFilter == null || (e.Inventory != null && e.Inventory.PartNumber == ReportPartNumberFilter)) &&
                    (ReportDrawerFilter == -1 || e.Drawer == ReportDrawerFilter) &&
                    (ReportWorkOrderFilter == null || (e.WorkOrder != null && e.WorkOrder == ReportWorkOrderFilter)) &&
                    (boxFilter == null || (e.Device != null && e.Device.SerialNumber.Equals(boxFilter, StringComparison.OrdinalIgnoreCase)))   &&
                    (e.ViewableByCurrentEmployee(CurrentEmployee)))
                .OrderByDescending(e => e.Id)
                .ToList()
                .Select(t => new EventHistoryData
                {
                    EventTime = t.EventTime,
                    Action = t.Action,
                    PartNumber = t.Inventory == null ? null : t.Inventory.PartNumber,
                    ToolName = t.Inventory == null ? null : t.Inventory.Description,
                    EmployeeNumber = t.Employee == null ? null : t.Employee.Number,
                    AffectedEmployee = t.AffectedEmployee == null ? null : t.AffectedEmployee.Name,
                    BoxName = t.Device == null ? null : t.Device.Name,
                    BoxId = t.Device == null ? null : t.Device.DeviceId,
                    Drawer = t.Inventory == null ? null : (int?) t.Inventory.Drawer,
                    ParentLocation = t.ParentLocation == null ? null : t.ParentLocation.Name,
                    ChildLocation = t.ChildLocation == null ? null : t.ChildLocation.Name,
                    WorkOrder = t.WorkOrder,
                    Data = t.Data
                })
                .ToArray(), mFilteredBy, TimeZoneInfo.Local);

            mReport = report;
            report.StartDate = ReportStartDate;
            report.EndDate = ReportEndDate;
            report.Run();
            
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }

        //Device Access Report Creating
        public SectionDocument CreateDeviceAccessReport(bool exportToExcel)
        {
            // Box name converted to serial number for the box and group device filters below.
            var boxFilter = ReportBoxNameFilter == null ? ReportBoxNameFilter : 
                mDevicesInSystemDisplay.First(d => d.Name == ReportBoxNameFilter).SerialNumber;

            // Candidate employees are active, have a badge and match the employee filter; only the
            // full-box-access and zone-admin rows come from this list.
            var allEmployees = mEmployeesInSystemDisplay
                .Where(e => (e.Deactivated == false) && 
                            !string.IsNullOrEmpty(e.Badge) && 
                            ((ReportEmployeeIdFilter == -1) || e.Id == ReportEmployeeIdFilter))
                .ToList();

            // Boxes in scope by serial number and group. They are not filtered by deactivation or
            // visibility here; viewability is checked per row below.
            var boxes = mDevicesInSystemDisplay
                .Where(d => (boxFilter == null || d.SerialNumber == boxFilter) && 
                            (ReportGroupFilter == -1 || d.GroupMemberships.Any( g => g.Id == ReportGroupFilter)))
                .ToList();

            // Each employee whose admin profile grants full box access gets one row that names
            // that access instead of a box, with the profile name as the source; these rows stay
            // ahead of all others in the result.
            var boxAccess = allEmployees.Where(e => e.AdminProfile.GetPermission(AdminProfileTasks.FullBoxAccess)).Select( emp => new DeviceAccessData
            {
                Employee = emp.Name,
                Device = GUIStrings.AdminProfileTasks_FullBoxAccess,
                Source = emp.AdminProfile.Name
            }).ToList();

            // Zone admins that have a zone; each gets a row for every in-scope box in the same
            // zone.
            var allEmployeesInZone = allEmployees.Where( e => e.AdminProfile.GetPermission(AdminProfileTasks.ZoneAdmin) && e.Zone != null).ToList();

            var finalList = new List<DeviceAccessData>();

            foreach (var emp in allEmployeesInZone)
            {
                finalList.AddRange(boxes.Where(box => emp.Zone == box.Zone && emp.ViewableToCurrentEmployee && !String.IsNullOrEmpty(emp.Badge))
                    .Select( box => new DeviceAccessData
                {
                    Employee = emp.Name,
                    Device = box.Name,
                    Source = GUIStrings.AdminProfileTasks_ZoneAdmin
                }));
            }

            // Direct grants come from each box's employee access entries whose profile allows
            // opening. Badge and employee filter are checked again here because these employees do
            // not come from allEmployees.
            foreach (var box in boxes)
            {
                finalList.AddRange(box.EmployeeAccess
                    .Where(emp => emp.Profile.GetPermission(BoxProfileTasks.Open) &&
                                  !string.IsNullOrEmpty(emp.Employee.Badge) && (ReportEmployeeIdFilter == -1 || emp.Employee.Id == ReportEmployeeIdFilter) && box.ViewableToCurrentEmployee)
                    .Select( emp => new DeviceAccessData
                    {
                        Employee = emp.Employee.Name,
                        Device = box.Name,
                        Source = emp.Profile.Name
                    }));
            }

          // Group grants: for each group matching the group filter, every employee entry that may
          // open yields a row for each viewable assigned device that passes the box filter, with
          // the source showing profile and group name.
          foreach (var group in mGroupsInSystemDisplay.Where(g => g.Id == ReportGroupFilter || ReportGroupFilter == -1))
          {
                foreach (var emp in group.EmployeeAccess.Where(e => e.Profile.GetPermission(BoxProfileTasks.Open) && !string.IsNullOrEmpty(e.Employee.Badge) && (ReportEmployeeIdFilter == -1 || ReportEmployeeIdFilter == e.Employee.Id)))
                {
                    finalList.AddRange(group.DevicesAssigned.Where( d => (d.SerialNumber == boxFilter || boxFilter == null) && d.ViewableToCurrentEmployee)
                        .Select( box => new DeviceAccessData
                    {
                        Employee = emp.Employee.Name,
                        Device = box.Name,
                        Source = emp.Profile.Name + " - " + group.Name
                    }));
                } 
            }
            // Only the per-box rows are sorted, by device name then source; an employee reached
            // through several sources gets one row per source.
            var tempList =
                finalList.OrderBy(x => x.Device)
                    .ThenBy(x => x.Source);

            // Appended after the full-access rows, which keep allEmployees order at the top.
            boxAccess.AddRange(tempList);

            var report = new DeviceAccess(boxAccess, mFilteredBy, TimeZoneInfo.Local);

            mReport = report;
            report.Run();
            
            ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
            return report.Document;
        }
        #endregion

        #region Tool Usage Sorting Helper Methods
        //This is what happens when you click one of the sort buttons in the Tool Usage Report.
        private void OnViewerHyperLink(object sender, HyperLinkEventArgs e)
        {
            // The viewer is disabled during the rebuild and re-enabled after it, including for
            // report types that do nothing with the link.
            mViewer.Enabled = false;
            if (mReportType == ReportTypes.ToolUsage)
            {
                // The link text is read as column:current order, and the data is fetched in the
                // opposite order. For example, "TimesIssued:Asc" rebuilds with Column TimesIssued
                // and descending data. GetToolUsageData sorts only by TimesIssued whatever the
                // column; the column is just passed to the report.
                var report = new ArToolUsageReport(GetToolUsageData(e.HyperLink.Split(':')[1] == "Asc" ? "Desc" : "Asc"), mFilteredBy, TimeZoneInfo.Local);
                report.StartDate = ReportStartDate;
                report.EndDate = ReportEndDate;
                report.Column = e.HyperLink.Split(':')[0];
                report.Sort = (e.HyperLink.Split(':')[1] == "Asc"? "Desc" : "Asc");
                report.Run();
                
                ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
                // LoadDocument puts the rebuilt document into the existing viewer without going
                // through LoadReport.
                mViewer.LoadDocument(report.Document);
            }
            mViewer.Enabled = true;

            // Handled is set for every link click, whatever the report type.
            e.Handled = true;
        }

        //This helper method finds the Tool Usage along with the count of the uses. We do this here so the sort function can get at it
        //as well as the ArToolUsageReport function
        private List<ToolUsageData> GetToolUsageData(string sortMode)
        {
            // Same name-to-serial-number conversion, shared by the tool grouping and the event
            // counting below.
            var boxFilter = ReportBoxNameFilter == null ? ReportBoxNameFilter : mDevicesInSystemDisplay.First(d => d.Name == ReportBoxNameFilter).SerialNumber;
                
            // Groups active, viewable tools that pass the box, part number and drawer filters by
            // serial number concatenated with part number, so all tools with one part number in
            // one box form one row.
            var toolCalFailsGroupByIdPartNumber =
                mInventoryInSystemDisplay.Where(
                    t => (boxFilter == null || t.Device.SerialNumber.Equals(boxFilter, StringComparison.OrdinalIgnoreCase)) && 
                        (ReportPartNumberFilter == null || t.PartNumber == ReportPartNumberFilter) && 
                        (ReportDrawerFilter == -1 || t.Drawer == ReportDrawerFilter) & 
                        t.Device.ViewableToCurrentEmployee &&
                        t.Deactivated == false)
                    .GroupBy(p => p.Device.SerialNumber + p.PartNumber);
            var toolDictionary = new Dictionary<String, ToolUsageData>();

            foreach (var tool in toolCalFailsGroupByIdPartNumber)
            {
                // Name, part number and box id come from the group's first tool; Quantity counts
                // the group's active tools.
                var toolUsage = new ToolUsageData
                {
                    PartNumber = tool.First().PartNumber,
                    BoxId = tool.First().Device.DeviceId,
                    ToolName = tool.First().Description,
                    Quantity = tool.Count(t => t.Deactivated == false)
                };
                toolDictionary.Add(tool.Key, toolUsage);
            }
            // The box filter reads e.Device.SerialNumber without a null check, so a ToolIssued
            // event with Inventory but no Device throws when a box is selected and again in the
            // lookups below.
            foreach (
                var eventLog in
                    mEventsInSystemDisplay.Where(
                        e =>
                            e.Inventory != null && e.Action == LogActions.ToolIssued &&
                            (boxFilter == null || e.Device.SerialNumber.Equals(boxFilter, StringComparison.OrdinalIgnoreCase)) &&
                            (ReportDrawerFilter == -1 || e.Drawer == ReportDrawerFilter) &&
                            (ReportEmployeeIdFilter == -1 || (e.Employee != null && e.Employee.Id == ReportEmployeeIdFilter)) &&
                            (ReportParentIdFilter == -1 || (e.ParentLocation != null && e.ParentLocation.Id == ReportParentIdFilter))
                            &&
                            e.EventTime >= ReportStartDate && e.EventTime <= ReportEndDate).ToList())

            {
                // The same serial-plus-part-number key links each issue event to its row; events
                // for tools with no row add nothing. For example, two issue events in range for
                // part P in box S add 2 to the TimesIssued of row S+P.
                if (toolDictionary.ContainsKey(eventLog.Device.SerialNumber + eventLog.Inventory.PartNumber))
                {
                    var toolUsage = toolDictionary[eventLog.Device.SerialNumber + eventLog.Inventory.PartNumber];
                    toolUsage.TimesIssued += 1;
                    toolDictionary[eventLog.Device.SerialNumber + eventLog.Inventory.PartNumber] = toolUsage;
                }
            }
            //add a check to see if the employee ID is the -1. That means we aren't filtering on employees and. 
            //we can short circuit the linQ queries.

            List<ToolUsageData> toolUsageData;
            
            // -1 means no employee filter; with an employee filter, rows with zero issues by that
            // employee are dropped.
            if (ReportEmployeeIdFilter == -1)
            {
                toolUsageData = toolDictionary.Values.ToList();
            }
            else
            {
                //Remove tools with 0 TimeIssued if the report is being filtered by Employee
                toolUsageData = toolDictionary.Values.Where(x => x.TimesIssued > 0).ToList();
            }
            // Any sortMode other than "Asc" sorts descending. List.Sort is not stable, so rows
            // with equal TimesIssued can come out in any order.
            if (sortMode == "Asc")
            {
                toolUsageData.Sort((p1, p2) => p1.TimesIssued.CompareTo(p2.TimesIssued));
            }
            else
            {
                toolUsageData.Sort((p1, p2) => p2.TimesIssued.CompareTo(p1.TimesIssued));

            }
            return toolUsageData;
        }

        #endregion

        #region Misc Report Functions
        /// <summary>
        /// Disposes the report's document, then the report, and detaches the viewer from the host;
        /// mHost is checked because the window can be closed before any report has loaded.
        /// </summary>
        private void DisposeReport()
        {
            if (mReport != null)
            {
                mReport.Document.Dispose();
                mReport.Dispose();
                GC.Collect();
            }
            if (mHost != null)
                mHost.Child = null;
            foreach (var child in ReportGrid.Children)
            {
                if (child.GetType() == typeof (TextBlock) && ((TextBlock) child).Name != "ErrorMessage")
                {

                    ReportGrid.Children.Remove(child as UIElement);
                }
            }
        }
        /// <summary>
        /// The close is cancelled and the window hidden instead, so the same instance stays
        /// available for the next LoadReport; listeners are told first, as with the back button.
        /// </summary>
        private void OnReportWindowClosing(object sender, CancelEventArgs e)
        {
            if (ReportViewingWindowClosing != null)
            {
                ReportViewingWindowClosing(this, null);
            }
            Visibility = Visibility.Hidden;
            e.Cancel = true;
            DisposeReport();
        }
        /// <summary>
        /// Builds a report from the given template and query streams and connection string, and
        /// returns false after logging any exception. Unlike LoadReport it shows no error message,
        /// and the grid stays as it was if the failure comes before it is cleared.
        /// </summary>
        public bool LoadCustomReport(Stream reportStream, Stream queryStream, string connectionString)
        {
            try
            {
                //fill the windows forms host
                InitializeHost();
                // Cleared so that a workbook from a previous report does not remain when the
                // custom report produces none.
                ExcelWorkBook = null;
                var report = new CustomReportTemplate(reportStream, queryStream, connectionString, true);
                mReport = report;
                // The viewer gets the report's document before Run, whereas the built-in reports
                // assign it after Run.
                mViewer.Document = report.Document;
                mReport.Name = "super test 2";
                mViewer.Document.Name = "super test";
                report.Run();
                if (report.SpreadBuilderExcelWorkBook != null)
                {
                    ExcelWorkBook = report.SpreadBuilderExcelWorkBook;
                }

                mHost.Child = mViewer;

                ReportGrid.Children.Clear();

                ReportGrid.Children.Add(mHost);
                Visibility = Visibility.Visible;

                if (DoneCreatingReport != null)
                {
                    DoneCreatingReport(this, null);
                }

            }
            catch (Exception e)
            {
                Log.Write("LoadCustomReport failed: {0}", e);
                return false;
            }
            return true;
        }


        /// <summary>
        /// On the first call only, creates the host, inserts the export button at position 3 of the
        /// viewer toolbar and subscribes the sort handler; later calls do nothing. LoadReport and
        /// LoadCustomReport call it before they touch mHost.
        /// </summary>
        private void InitializeHost()
        {
            //if the host hasn't been created then create the host and start up the viewer
            if (!mHostCreated)
            {
                mHostCreated = true;

                //LOAD THE VIEWER STUFF
                var exportButton = new ExportToolStripButton(mViewer, this);
                mViewer.Toolbar.ToolStrip.Items.Insert(3, exportButton);


                // Subscribed once here, so sort links keep working across reports without handlers
                // stacking up.
                mViewer.HyperLink += OnViewerHyperLink;

                mHost = new WindowsFormsHost();
            }
        }
        #endregion
    }
}
