/*
 * Lays out an event history report whose rows are pulled one at a time from the supplied
 * enumerable, with UTC times shown in a chosen time zone and action codes turned into text. When
 * Excel output is on, the same content is also written into a SpreadBuilder workbook.
 * OnReportStart writes the title, the filter text and a header row, and builds mOrderLookup.
 * OnDataInitialize declares the fields and opens the enumerator. For each record, OnFetchData
 * fills the fields and OnDetailFormat copies the rendered detail text boxes into the next sheet
 * row. All these steps share mRowIndex, mColumnIndex and mOrderLookup.
 */
using System;
using Common.Constants;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;

namespace ElnoNia
{
    /// <summary>
    /// Summary description for EventHistoryReport.
    /// </summary>
    public class EventHistoryReport : GrapeCity.ActiveReports.SectionReport
    {
        /// <summary>
        /// Enumerator over mEventHistoryData. It is opened in OnDataInitialize and advanced once
        /// per OnFetchData call, so records are read in the order the enumerable yields them.
        /// </summary>
        private IEnumerator<DranoRio.Reports.EventHistoryData> mDatasource;
        private IEnumerable<DranoRio.Reports.EventHistoryData> mEventHistoryData;
        private string mFilteredBy;
        /// <summary>
        /// Converts a LogActions value to display text for the Action field, using the current UI
        /// culture.
        /// </summary>
        private System.ComponentModel.TypeConverter mActionConverter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(DranoRio.LogActions));
        private TimeZoneInfo mTimeZone;
        private bool mGenerateExcel;
        /// <summary>
        /// Next sheet row to write. OnReportStart sets it to 3 for the header row, so data rows
        /// start at row 4.
        /// </summary>
        private int mRowIndex;
        /// <summary>
        /// Position of the current text box among the detail text boxes. It is reset to 0 after
        /// each row and used as the index into mOrderLookup.
        /// </summary>
        private int mColumnIndex;
        private const int SHEET_INDEX = 0;
        /// <summary>
        /// Multiplier from a MeasureString width in pixels to a SpreadBuilder column width. For
        /// example, text measuring 50 pixels gives a width of 720.
        /// </summary>
        private const double EXCEL_PIXELS_TO_SPREADSHEET_WIDTH = 14.4;
        /// <summary>
        /// Pixel-unit graphics used only to measure text for column widths. It exists only when
        /// generateExcel is true.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Maps the k-th text box in detail.Controls to its spreadsheet column, ranked by
        /// horizontal position. It is built once and reused on later runs.
        /// </summary>
        private int[] mOrderLookup;

        private GrapeCity.ActiveReports.SectionReportModel.PageHeader pageHeader;
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        private GrapeCity.ActiveReports.SectionReportModel.PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PartNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Employee1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Location1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxName1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox AffectedEmployee1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox EventTime1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Action1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Location11;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Data1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxId1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolName1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox WorkOrder1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Drawer1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox reportTitle;
        private GrapeCity.ActiveReports.SectionReportModel.ReportHeader reportHeader1;
        private GrapeCity.ActiveReports.SectionReportModel.ReportFooter reportFooter1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox filteringBy;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox eventTimeHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox actionHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox partNumberHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox toolNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox employeeHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox affectedEmployeeHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox dataHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox workOrderHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox childLocationHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox parentLocationHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox drawerHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox boxIdHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox boxNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.Label dateRun;

        /// <summary>
        /// Workbook filled during the run. OnReportStart replaces it with a new one at each start,
        /// so it holds only the latest run.
        /// </summary>
        public GrapeCity.SpreadBuilder.Workbook SpreadBuilderExcelWorkBook { get; protected set; }
        /// <summary>
        /// Start of the range shown in the title, read as UTC. ConvertTimeFromUtc throws
        /// ArgumentException if its Kind is Local, and EndDate is handled the same way.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Same as the four-argument constructor with Excel generation turned on.
        /// </summary>
        public EventHistoryReport(IEnumerable<DranoRio.Reports.EventHistoryData> data,
            String filteredBy, TimeZoneInfo timeZone)
            : this(data, filteredBy, timeZone, true)
        {
            ;
        }

        public EventHistoryReport(IEnumerable<DranoRio.Reports.EventHistoryData> data, String filteredBy, 
            TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();
            mEventHistoryData = data;
            mFilteredBy = filteredBy;
            // Each detail text box gets the same caption as its page header box. At ReportStart
            // these captions are still in the detail boxes, and OnReportStart copies them into the
            // sheet as the header row.
            eventTimeHeader.Text = Common.Resources.GUIStrings.DateTime;
            EventTime1.Text = Common.Resources.GUIStrings.DateTime;
            actionHeader.Text = Common.Resources.GUIStrings.ActionHeader;
            Action1.Text = Common.Resources.GUIStrings.ActionHeader;
            partNumberHeader.Text = Common.Resources.GUIStrings.PartNumber;
            PartNumber1.Text = Common.Resources.GUIStrings.PartNumber;
            toolNameHeader.Text = Common.Resources.GUIStrings.ToolName;
            ToolName1.Text = Common.Resources.GUIStrings.ToolName;
            employeeHeader.Text = Common.Resources.GUIStrings.Employee;
            Employee1.Text = Common.Resources.GUIStrings.Employee;
            affectedEmployeeHeader.Text = Common.Resources.GUIStrings.AffectedEmployee;
            AffectedEmployee1.Text = Common.Resources.GUIStrings.AffectedEmployee;
            boxNameHeader.Text = Common.Resources.GUIStrings.BoxName;
            BoxName1.Text = Common.Resources.GUIStrings.BoxName;
            boxIdHeader.Text = Common.Resources.GUIStrings.BoxID;
            BoxId1.Text = Common.Resources.GUIStrings.BoxID;
            drawerHeader.Text = Common.Resources.GUIStrings.DrawerAbbrev;
            Drawer1.Text = Common.Resources.GUIStrings.DrawerAbbrev;
            parentLocationHeader.Text = Common.Resources.GUIStrings.ParentLocationHeader;
            Location1.Text = Common.Resources.GUIStrings.ParentLocationHeader;
            childLocationHeader.Text = Common.Resources.GUIStrings.ChildLocationHeader;
            Location11.Text = Common.Resources.GUIStrings.ChildLocationHeader;
            workOrderHeader.Text = Common.Resources.GUIStrings.WorkOrder;
            WorkOrder1.Text = Common.Resources.GUIStrings.WorkOrder;
            dataHeader.Text = Common.Resources.GUIStrings.Data;
            Data1.Text = Common.Resources.GUIStrings.Data;
            // Run time is the current UTC time shifted into timeZone, labelled with the zone's
            // standard name even when daylight time applies.
            dateRun.Text = String.Format("{0} : {1}", 
                TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone), timeZone.StandardName);
            mTimeZone = timeZone;
            mGenerateExcel = generateExcel;
            if (mGenerateExcel)
            {
                SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                // A throwaway Label supplies a Graphics object so text can be measured without a
                // visible form.
                g = (new System.Windows.Forms.Label()).CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }

        /// <summary>
        /// Copies one rendered detail row into the sheet. Each text box goes to column
        /// mOrderLookup[mColumnIndex], so this depends on OnReportStart having built the lookup
        /// first.
        /// </summary>
        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (var controlCandidate in this.detail.Controls)
                {
                    if (controlCandidate is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        var columnIndex = mOrderLookup[mColumnIndex];
                        var width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns(
                            Convert.ToInt16(columnIndex)).Width;
                        var text = controlCandidate as GrapeCity.ActiveReports.SectionReportModel.TextBox;
                        // Estimated width of the cell text in the box's own font, scaled to sheet
                        // units.
                        var padding = (int)(g.MeasureString(text.Text.Truncate(250), text.Font).Width * EXCEL_PIXELS_TO_SPREADSHEET_WIDTH);
                        // Data cells are capped at MAX_EXCEL_COL_WIDTH so one long value cannot
                        // make a column huge. Header cells are not capped.
                        if (padding > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            padding = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }
                        // Column widths only grow, so each column ends up as wide as its widest
                        // measured cell or header.
                        width = width > padding ?  width : padding;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns(Convert.ToInt16(columnIndex)).Width = width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(
                            mRowIndex, columnIndex).SetValue(text.Text);

                        mColumnIndex++;
                    }
                }
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        private IEnumerable<DranoRio.Reports.EventHistoryData> GetIEnumerableData()
        {
            return mEventHistoryData;
        }

        /// <summary>
        /// Field names must match the DataField values on the detail text boxes; for example,
        /// Employee1 binds to "EmployeeNumber".
        /// </summary>
        private void OnDataInitialize(object sender, EventArgs e)
        {
            Fields.Add("EventTime");
            Fields.Add("Action");
            Fields.Add("PartNumber");
            Fields.Add("ToolName");
            Fields.Add("EmployeeNumber");
            Fields.Add("AffectedEmployee");
            Fields.Add("BoxName");
            Fields.Add("BoxId");
            Fields.Add("Drawer");
            Fields.Add("ParentLocation");
            Fields.Add("ChildLocation");
            Fields.Add("WorkOrder");
            Fields.Add("Data");
            // Opening the enumerator here gives each data pass a fresh read of the data.
            mDatasource = GetIEnumerableData().GetEnumerator();
        }

        private void OnFetchData(object sender, FetchEventArgs eArgs)
        {
            // When the enumerator has no more records, EOF ends the detail section. With an empty
            // input, no detail rows are produced and the sheet holds only the title, filter and
            // header rows.
            if (mDatasource.MoveNext())
            {
                // Stored times are UTC and are shifted into the report's time zone before the
                // EventTime1 output format is applied.
                Fields["EventTime"].Value = TimeZoneInfo.ConvertTimeFromUtc(mDatasource.Current.EventTime, mTimeZone);
                Fields["Action"].Value = mActionConverter.ConvertToString(null, 
                    System.Threading.Thread.CurrentThread.CurrentUICulture, mDatasource.Current.Action);
                // Null text values become empty strings, so blank cells print and export as "".
                // Drawer is passed through unchanged.
                Fields["PartNumber"].Value = mDatasource.Current.PartNumber ?? "";
                Fields["ToolName"].Value = mDatasource.Current.ToolName ?? "";
                Fields["EmployeeNumber"].Value = mDatasource.Current.EmployeeNumber ?? "";
                Fields["AffectedEmployee"].Value = mDatasource.Current.AffectedEmployee ?? "";
                Fields["BoxName"].Value = mDatasource.Current.BoxName ?? "";
                Fields["BoxId"].Value = mDatasource.Current.BoxId ?? "";
                Fields["Drawer"].Value = mDatasource.Current.Drawer;
                Fields["ParentLocation"].Value = mDatasource.Current.ParentLocation ?? "";
                Fields["ChildLocation"].Value = mDatasource.Current.ChildLocation ?? "";
                Fields["WorkOrder"].Value = mDatasource.Current.WorkOrder ?? "";
                Fields["Data"].Value = mDatasource.Current.Data ?? "";
                eArgs.EOF = false;
            }
            else
            {
                eArgs.EOF = true;
            }
        }

        private void OnReportStart(object sender, EventArgs e)
        {
            // Title has the form "<title>: <start label> = <start>, <end label> = <end>", with
            // both dates in the short "g" format in the report's time zone.
            this.reportTitle.Text = String.Format("{0}: {1} = {2}, {3} = {4}", 
                Common.Resources.GUIStrings.EventHistoryReportTitle,
                Common.Resources.GUIStrings.StartDate,
                TimeZoneInfo.ConvertTimeFromUtc(this.StartDate, mTimeZone).ToString("g"), 
                Common.Resources.GUIStrings.EndDate,
                TimeZoneInfo.ConvertTimeFromUtc(this.EndDate, mTimeZone).ToString("g"));
            filteringBy.Text = mFilteredBy;
            Document.Printer.PrinterName = "";

            if (mGenerateExcel)
            {
                // The lookup is built only on the first run, from the Left positions the detail
                // boxes had at that time.
                if (mOrderLookup == null)
                {
                    var columns = new List<float>();
                    foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl controlCandidate in this.detail.Controls)
                    {
                        if (controlCandidate is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                        {
                            columns.Add(controlCandidate.Location.X);
                        }
                    }
                    // Pairs each X position with its index, sorts by X and numbers the ranks, then
                    // restores index order and keeps the ranks. With the designer layout,
                    // PartNumber1 is first in Controls and third from the left, so mOrderLookup[0]
                    // is 2; EventTime1 is sixth and leftmost, so mOrderLookup[5] is 0. OrderBy is
                    // stable, so boxes with equal X keep their Controls order.
                    IEnumerable<int> orderedColumns = columns
                        .Select((x, i) => new KeyValuePair<float, int>(x, i))
                        .OrderBy(t => t.Key)
                        .Select((t, i) => new KeyValuePair<int, int>(t.Value, i))
                        .OrderBy(s => s.Key)
                        .Select(s => s.Value);

                    mOrderLookup = orderedColumns.ToArray();
                }
                SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();

                // Row 0 holds the title in bold at size 14, row 1 holds the filter text, and row 2
                // is left blank.
                mRowIndex = 0;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14.0;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(reportTitle.Text);
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(this.filteringBy.Text);
                mRowIndex = 3;

                // Writes the header row from the detail boxes' captions and sizes each column to
                // fit its bold caption.
                foreach (var controlCandidate in this.detail.Controls)
                {
                    if (controlCandidate is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        var columnIndex = mOrderLookup[mColumnIndex];
                        var width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns(
                            Convert.ToInt16(columnIndex)).Width;
                        var text = controlCandidate as GrapeCity.ActiveReports.SectionReportModel.TextBox;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontSize = 12;
                        var fontToUse = new Font(SpreadBuilderExcelWorkBook.Sheets[
                            SHEET_INDEX].Cell(mRowIndex, columnIndex).FontName, 12, FontStyle.Bold);
                        // Header text is measured in a bold 12-point font built from the cell's
                        // font name, so the column width fits the bold caption.
                        var padding = (int)(g.MeasureString(text.Text, fontToUse).Width * EXCEL_PIXELS_TO_SPREADSHEET_WIDTH);
                        width = width > padding ? width : padding;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns(Convert.ToInt16(columnIndex)).Width = width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(
                            mRowIndex, columnIndex).SetValue(text.Text);

                        mColumnIndex++;
                    }
                }
                // Data rows start at row 4, and mColumnIndex is reset so OnDetailFormat starts
                // again at the first text box.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the report sections, sets control positions and wires the report events. The Left
        /// values of the detail text boxes set the spreadsheet column order through mOrderLookup.
        /// The order of those boxes in detail.Controls must stay the same between OnReportStart and
        /// OnDetailFormat.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EventHistoryReport));
            this.pageHeader = new GrapeCity.ActiveReports.SectionReportModel.PageHeader();
            this.eventTimeHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.actionHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.partNumberHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.toolNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.employeeHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.affectedEmployeeHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.dataHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.workOrderHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.childLocationHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.parentLocationHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.drawerHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.boxIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.boxNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
            this.PartNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Employee1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Location1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxName1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.AffectedEmployee1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.EventTime1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Action1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Location11 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Data1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxId1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ToolName1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.WorkOrder1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Drawer1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.pageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
            this.reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportHeader1 = new GrapeCity.ActiveReports.SectionReportModel.ReportHeader();
            this.filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.dateRun = new GrapeCity.ActiveReports.SectionReportModel.Label();
            this.reportFooter1 = new GrapeCity.ActiveReports.SectionReportModel.ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(this.eventTimeHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.employeeHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.affectedEmployeeHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.workOrderHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.childLocationHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parentLocationHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.drawerHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Employee1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Location1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AffectedEmployee1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventTime1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Action1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Location11)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Data1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WorkOrder1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // pageHeader
            // 
            this.pageHeader.CanShrink = true;
            this.pageHeader.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.eventTimeHeader,
            this.actionHeader,
            this.partNumberHeader,
            this.toolNameHeader,
            this.employeeHeader,
            this.affectedEmployeeHeader,
            this.dataHeader,
            this.workOrderHeader,
            this.childLocationHeader,
            this.parentLocationHeader,
            this.drawerHeader,
            this.boxIdHeader,
            this.boxNameHeader});
            this.pageHeader.Height = 0.2708333F;
            this.pageHeader.Name = "pageHeader";
            // 
            // eventTimeHeader
            // 
            this.eventTimeHeader.CanShrink = true;
            this.eventTimeHeader.Height = 0.1979167F;
            this.eventTimeHeader.Left = 0F;
            this.eventTimeHeader.Name = "eventTimeHeader";
            this.eventTimeHeader.Style = "background-color: LightGrey";
            this.eventTimeHeader.Text = "textBox1";
            this.eventTimeHeader.Top = 0F;
            this.eventTimeHeader.Width = 1.532F;
            // 
            // actionHeader
            // 
            this.actionHeader.CanShrink = true;
            this.actionHeader.Height = 0.1979167F;
            this.actionHeader.Left = 1.609F;
            this.actionHeader.Name = "actionHeader";
            this.actionHeader.Style = "background-color: LightGrey";
            this.actionHeader.Text = "textBox1";
            this.actionHeader.Top = 0F;
            this.actionHeader.Width = 1.573F;
            // 
            // partNumberHeader
            // 
            this.partNumberHeader.CanShrink = true;
            this.partNumberHeader.Height = 0.1979167F;
            this.partNumberHeader.Left = 3.245F;
            this.partNumberHeader.Name = "partNumberHeader";
            this.partNumberHeader.Style = "background-color: LightGrey";
            this.partNumberHeader.Text = "textBox1";
            this.partNumberHeader.Top = 0F;
            this.partNumberHeader.Width = 1.069F;
            // 
            // toolNameHeader
            // 
            this.toolNameHeader.CanShrink = true;
            this.toolNameHeader.Height = 0.1979167F;
            this.toolNameHeader.Left = 4.369F;
            this.toolNameHeader.Name = "toolNameHeader";
            this.toolNameHeader.Style = "background-color: LightGrey";
            this.toolNameHeader.Text = "textBox1";
            this.toolNameHeader.Top = 0F;
            this.toolNameHeader.Width = 3.708001F;
            // 
            // employeeHeader
            // 
            this.employeeHeader.CanShrink = true;
            this.employeeHeader.Height = 0.1979167F;
            this.employeeHeader.Left = 8.151F;
            this.employeeHeader.Name = "employeeHeader";
            this.employeeHeader.Style = "background-color: LightGrey";
            this.employeeHeader.Text = "textBox1";
            this.employeeHeader.Top = 0F;
            this.employeeHeader.Width = 1.545001F;
            // 
            // affectedEmployeeHeader
            // 
            this.affectedEmployeeHeader.CanShrink = true;
            this.affectedEmployeeHeader.Height = 0.1979167F;
            this.affectedEmployeeHeader.Left = 9.766001F;
            this.affectedEmployeeHeader.Name = "affectedEmployeeHeader";
            this.affectedEmployeeHeader.Style = "background-color: LightGrey";
            this.affectedEmployeeHeader.Text = "textBox1";
            this.affectedEmployeeHeader.Top = 0F;
            this.affectedEmployeeHeader.Width = 1.481998F;
            // 
            // dataHeader
            // 
            this.dataHeader.CanShrink = true;
            this.dataHeader.Height = 0.1979167F;
            this.dataHeader.Left = 17.776F;
            this.dataHeader.Name = "dataHeader";
            this.dataHeader.Style = "background-color: LightGrey";
            this.dataHeader.Text = "textBox1";
            this.dataHeader.Top = 0F;
            this.dataHeader.Width = 2.577999F;
            // 
            // workOrderHeader
            // 
            this.workOrderHeader.CanShrink = true;
            this.workOrderHeader.Height = 0.1979167F;
            this.workOrderHeader.Left = 16.467F;
            this.workOrderHeader.Name = "workOrderHeader";
            this.workOrderHeader.Style = "background-color: LightGrey";
            this.workOrderHeader.Text = "textBox1";
            this.workOrderHeader.Top = 0F;
            this.workOrderHeader.Width = 1.257F;
            // 
            // childLocationHeader
            // 
            this.childLocationHeader.CanShrink = true;
            this.childLocationHeader.Height = 0.1979167F;
            this.childLocationHeader.Left = 15.317F;
            this.childLocationHeader.Name = "childLocationHeader";
            this.childLocationHeader.Style = "background-color: LightGrey";
            this.childLocationHeader.Text = "textBox1";
            this.childLocationHeader.Top = 0F;
            this.childLocationHeader.Width = 1.093999F;
            // 
            // parentLocationHeader
            // 
            this.parentLocationHeader.CanShrink = true;
            this.parentLocationHeader.Height = 0.1979167F;
            this.parentLocationHeader.Left = 14.213F;
            this.parentLocationHeader.Name = "parentLocationHeader";
            this.parentLocationHeader.Style = "background-color: LightGrey";
            this.parentLocationHeader.Text = "textBox1";
            this.parentLocationHeader.Top = 0F;
            this.parentLocationHeader.Width = 1.051999F;
            // 
            // drawerHeader
            // 
            this.drawerHeader.CanShrink = true;
            this.drawerHeader.Height = 0.1979167F;
            this.drawerHeader.Left = 13.745F;
            this.drawerHeader.Name = "drawerHeader";
            this.drawerHeader.Style = "background-color: LightGrey";
            this.drawerHeader.Text = "textBox1";
            this.drawerHeader.Top = 0F;
            this.drawerHeader.Width = 0.4059992F;
            // 
            // boxIdHeader
            // 
            this.boxIdHeader.CanShrink = true;
            this.boxIdHeader.Height = 0.1979167F;
            this.boxIdHeader.Left = 12.49F;
            this.boxIdHeader.Name = "boxIdHeader";
            this.boxIdHeader.Style = "background-color: LightGrey";
            this.boxIdHeader.Text = "textBox1";
            this.boxIdHeader.Top = 0F;
            this.boxIdHeader.Width = 1.201F;
            // 
            // boxNameHeader
            // 
            this.boxNameHeader.CanShrink = true;
            this.boxNameHeader.Height = 0.1979167F;
            this.boxNameHeader.Left = 11.318F;
            this.boxNameHeader.Name = "boxNameHeader";
            this.boxNameHeader.Style = "background-color: LightGrey";
            this.boxNameHeader.Text = "textBox1";
            this.boxNameHeader.Top = 0F;
            this.boxNameHeader.Width = 1.104F;
            // 
            // detail
            // 
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.PartNumber1,
            this.Employee1,
            this.Location1,
            this.BoxName1,
            this.AffectedEmployee1,
            this.EventTime1,
            this.Action1,
            this.Location11,
            this.Data1,
            this.BoxId1,
            this.ToolName1,
            this.WorkOrder1,
            this.Drawer1});
            this.detail.Name = "detail";
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            // 
            // PartNumber1
            // 
            this.PartNumber1.CanShrink = true;
            this.PartNumber1.DataField = "PartNumber";
            this.PartNumber1.Height = 0.206F;
            this.PartNumber1.Left = 3.245F;
            this.PartNumber1.Name = "PartNumber1";
            this.PartNumber1.Style = "color: Black; text-align: left";
            this.PartNumber1.Text = "PartNumber";
            this.PartNumber1.Top = 0F;
            this.PartNumber1.Width = 1.069F;
            // 
            // Employee1
            // 
            this.Employee1.CanShrink = true;
            this.Employee1.DataField = "EmployeeNumber";
            this.Employee1.Height = 0.206F;
            this.Employee1.Left = 8.151F;
            this.Employee1.Name = "Employee1";
            this.Employee1.Style = "color: Black; text-align: left";
            this.Employee1.Text = "EmployeeNumber";
            this.Employee1.Top = 0F;
            this.Employee1.Width = 1.545F;
            // 
            // Location1
            // 
            this.Location1.CanShrink = true;
            this.Location1.DataField = "ParentLocation";
            this.Location1.Height = 0.206F;
            this.Location1.Left = 14.213F;
            this.Location1.Name = "Location1";
            this.Location1.Style = "color: Black; text-align: left";
            this.Location1.Text = "Location";
            this.Location1.Top = 0F;
            this.Location1.Width = 1.052F;
            // 
            // BoxName1
            // 
            this.BoxName1.CanShrink = true;
            this.BoxName1.DataField = "BoxName";
            this.BoxName1.Height = 0.206F;
            this.BoxName1.Left = 11.318F;
            this.BoxName1.Name = "BoxName1";
            this.BoxName1.Style = "color: Black; text-align: left";
            this.BoxName1.Text = "BoxName";
            this.BoxName1.Top = 0F;
            this.BoxName1.Width = 1.104167F;
            // 
            // AffectedEmployee1
            // 
            this.AffectedEmployee1.CanShrink = true;
            this.AffectedEmployee1.DataField = "AffectedEmployee";
            this.AffectedEmployee1.Height = 0.206F;
            this.AffectedEmployee1.Left = 9.766001F;
            this.AffectedEmployee1.Name = "AffectedEmployee1";
            this.AffectedEmployee1.Style = "color: Black; text-align: left";
            this.AffectedEmployee1.Text = "AffectedEmployee";
            this.AffectedEmployee1.Top = 0F;
            this.AffectedEmployee1.Width = 1.482F;
            // 
            // EventTime1
            // 
            this.EventTime1.CanShrink = true;
            this.EventTime1.DataField = "EventTime";
            this.EventTime1.Height = 0.206F;
            this.EventTime1.Left = 0F;
            this.EventTime1.Name = "EventTime1";
            this.EventTime1.OutputFormat = resources.GetString("EventTime1.OutputFormat");
            this.EventTime1.Style = "color: Black; text-align: left";
            this.EventTime1.Text = "EventTime";
            this.EventTime1.Top = 0F;
            this.EventTime1.Width = 1.532F;
            // 
            // Action1
            // 
            this.Action1.CanShrink = true;
            this.Action1.DataField = "Action";
            this.Action1.Height = 0.206F;
            this.Action1.Left = 1.609F;
            this.Action1.Name = "Action1";
            this.Action1.Style = "color: Black; text-align: left";
            this.Action1.Text = "Action";
            this.Action1.Top = 0F;
            this.Action1.Width = 1.573F;
            // 
            // Location11
            // 
            this.Location11.CanShrink = true;
            this.Location11.DataField = "ChildLocation";
            this.Location11.Height = 0.206F;
            this.Location11.Left = 15.317F;
            this.Location11.Name = "Location11";
            this.Location11.Style = "color: Black; text-align: left";
            this.Location11.Text = "Location1";
            this.Location11.Top = 0F;
            this.Location11.Width = 1.094F;
            // 
            // Data1
            // 
            this.Data1.CanShrink = true;
            this.Data1.DataField = "Data";
            this.Data1.Height = 0.206F;
            this.Data1.Left = 17.776F;
            this.Data1.Name = "Data1";
            this.Data1.Style = "color: Black; text-align: left";
            this.Data1.Text = "Data";
            this.Data1.Top = 0F;
            this.Data1.Width = 2.577917F;
            // 
            // BoxId1
            // 
            this.BoxId1.CanShrink = true;
            this.BoxId1.DataField = "BoxId";
            this.BoxId1.Height = 0.206F;
            this.BoxId1.Left = 12.49F;
            this.BoxId1.Name = "BoxId1";
            this.BoxId1.Style = "color: Black; text-align: left";
            this.BoxId1.Text = "BoxId";
            this.BoxId1.Top = 0F;
            this.BoxId1.Width = 1.201389F;
            // 
            // ToolName1
            // 
            this.ToolName1.CanShrink = true;
            this.ToolName1.DataField = "ToolName";
            this.ToolName1.Height = 0.206F;
            this.ToolName1.Left = 4.369F;
            this.ToolName1.Name = "ToolName1";
            this.ToolName1.Style = "color: Black; text-align: left";
            this.ToolName1.Text = "ToolName";
            this.ToolName1.Top = 0F;
            this.ToolName1.Width = 3.708001F;
            // 
            // WorkOrder1
            // 
            this.WorkOrder1.CanShrink = true;
            this.WorkOrder1.DataField = "WorkOrder";
            this.WorkOrder1.Height = 0.206F;
            this.WorkOrder1.Left = 16.467F;
            this.WorkOrder1.Name = "WorkOrder1";
            this.WorkOrder1.Style = "color: Black; text-align: left";
            this.WorkOrder1.Text = "WorkOrder";
            this.WorkOrder1.Top = 0F;
            this.WorkOrder1.Width = 1.257001F;
            // 
            // Drawer1
            // 
            this.Drawer1.CanShrink = true;
            this.Drawer1.DataField = "Drawer";
            this.Drawer1.Height = 0.206F;
            this.Drawer1.Left = 13.745F;
            this.Drawer1.Name = "Drawer1";
            this.Drawer1.Style = "color: Black; text-align: left";
            this.Drawer1.Text = "Drawer";
            this.Drawer1.Top = 0F;
            this.Drawer1.Width = 0.40625F;
            // 
            // pageFooter
            // 
            this.pageFooter.Height = 0.2503333F;
            this.pageFooter.Name = "pageFooter";
            // 
            // reportTitle
            // 
            this.reportTitle.Height = 0.1979167F;
            this.reportTitle.Left = 0F;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Text = "report title";
            this.reportTitle.Top = 0.052F;
            this.reportTitle.Width = 7.016F;
            // 
            // reportHeader1
            // 
            this.reportHeader1.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.reportTitle,
            this.filteringBy,
            this.dateRun});
            this.reportHeader1.Height = 0.8854167F;
            this.reportHeader1.Name = "reportHeader1";
            // 
            // filteringBy
            // 
            this.filteringBy.Height = 0.1979167F;
            this.filteringBy.Left = 0F;
            this.filteringBy.Name = "filteringBy";
            this.filteringBy.Text = "filtering report by...";
            this.filteringBy.Top = 0.333F;
            this.filteringBy.Width = 12F;
            // 
            // dateRun
            // 
            this.dateRun.Height = 0.1979167F;
            this.dateRun.HyperLink = null;
            this.dateRun.Left = 0F;
            this.dateRun.Name = "dateRun";
            this.dateRun.Style = "";
            this.dateRun.Text = "label1";
            this.dateRun.Top = 0.625F;
            this.dateRun.Width = 7.016001F;
            // 
            // reportFooter1
            // 
            this.reportFooter1.Name = "reportFooter1";
            // 
            // EventHistoryReport
            // 
            this.MasterReport = false;
            this.PageSettings.DefaultPaperSize = false;
            this.PageSettings.Margins.Bottom = 0.5F;
            this.PageSettings.Margins.Left = 0.25F;
            this.PageSettings.Margins.Right = 0.25F;
            this.PageSettings.Margins.Top = 0.5F;
            this.PageSettings.Orientation = PageOrientation.Landscape;
            this.PageSettings.PaperHeight = 11F;
            this.PageSettings.PaperWidth = 8.5F;
            this.PrintWidth = 20.35416F;
            this.Sections.Add(this.reportHeader1);
            this.Sections.Add(this.pageHeader);
            this.Sections.Add(this.detail);
            this.Sections.Add(this.pageFooter);
            this.Sections.Add(this.reportFooter1);
            this.FetchData += new GrapeCity.ActiveReports.SectionReport.FetchEventHandler(this.OnFetchData);
            this.ReportStart += new System.EventHandler(this.OnReportStart);
            this.DataInitialize += new System.EventHandler(this.OnDataInitialize);
            ((System.ComponentModel.ISupportInitialize)(this.eventTimeHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.employeeHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.affectedEmployeeHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.workOrderHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.childLocationHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parentLocationHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.drawerHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Employee1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Location1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AffectedEmployee1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventTime1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Action1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Location11)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Data1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WorkOrder1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
