/*
 * Builds a landscape section report of issued tools, one detail row per ToolsIssuedData item, and
 * can also copy what is printed into a SpreadBuilder workbook. The constructor sets localized
 * captions and the run timestamp. ReportStart works out the sheet column order from the detail
 * controls' X positions, then writes the title, filter, run date and a bold header row.
 * DataInitialize registers the fields and opens an enumerator over the data, which FetchData
 * advances once per row. Each detail Format then writes that row's texts into the sheet and widens
 * columns as needed, sharing the row and column counters with ReportStart.
 */
using System;
using Common.Constants;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using System.Collections.Generic;
using DranoRio.Reports;
using System.Windows.Forms;
using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Linq;
using GrapeCity.SpreadBuilder;

namespace ElnoNia
{
    /// <summary>
    /// Summary description for ArToolsIssuedReport.
    /// </summary>
    public class ArToolsIssuedReport : GrapeCity.ActiveReports.SectionReport
    {
        /// <summary>
        /// Null until OnDataInitialize creates it; OnFetchData advances it once per detail record.
        /// </summary>
        private IEnumerator<ToolsIssuedData> mDatasource;
        private IEnumerable<ToolsIssuedData> mToolsIssuedData;
        private String mFilteredBy;
        private TimeZoneInfo mTimeZone;
        /// <summary>
        /// When false, no workbook or Graphics is created and every Excel step in the event
        /// handlers is skipped.
        /// </summary>
        private Boolean mGenerateExcel;

        // Used by methods adding data to the Excel spreadsheet
        private int mRowIndex;
        /// <summary>
        /// All sheet writes target the first sheet, which OnReportStart adds to a fresh workbook.
        /// </summary>
        private const int SHEET_INDEX = 0;
        
        /// <summary>
        /// Position among the detail textboxes within the row being written; both handlers reset it
        /// to 0 after each row.
        /// </summary>
        private int mColumnIndex;
        //Used to determine how long the column should be when sorted in 12 pt font Excel.
        private System.Drawing.Graphics g;
        // Index to access correct column order (the order in which they are defined may be different from the order that are show on the view's X axis)
        private Int32[] mOrderLookup;

        private PageHeader pageHeader;
        private Detail detail;
        private PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.Label PageNofM1_3;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PageNofM1_2;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PageNofM1;
        private ReportHeader reportHeader1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox reportTitle;
        private ReportFooter reportFooter1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolId;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ParentLocation;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Drawer;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ChildLocation;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox EmployeeNumber;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxName;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PartNumber;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox DateIssued;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolName;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolIdHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PartNumberHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox DrawerHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox DateIssuedHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox EmployeeNaneHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ParentLocationHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ChildLocationHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox dateRun;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox filteringBy;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox workOrderHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox WorkOrder;

        /// <summary>
        /// Replaced with a new workbook in OnReportStart on every run.
        /// </summary>
        public Workbook SpreadBuilderExcelWorkBook { get; protected set; }


        /// <summary>
        /// Excel output is on by default.
        /// </summary>
        public ArToolsIssuedReport(IEnumerable<ToolsIssuedData> data, String filteredBy, TimeZoneInfo timeZone) : this(data, filteredBy, timeZone, true)  { }

        public ArToolsIssuedReport(IEnumerable<ToolsIssuedData> data, String filteredBy, TimeZoneInfo timeZone, Boolean generateExcel)
        {
            // Must run first, because every control field used below is created there and the
            // report events are wired there.
            InitializeComponent();
            this.mToolsIssuedData = data;
            this.mFilteredBy = filteredBy;
            this.reportTitle.Text = Common.Resources.GUIStrings.ToolsIssuedReport;
            // Header row strings.
            this.BoxNameHeader.Text = Common.Resources.GUIStrings.BoxName;
            // The detail textboxes also get the caption strings, because OnReportStart reads the
            // detail textboxes' Text to write the sheet's header row before any data is bound.
            this.BoxName.Text = Common.Resources.GUIStrings.BoxName;
            this.ToolIdHeader.Text = Common.Resources.GUIStrings.ToolID;
            this.ToolId.Text = Common.Resources.GUIStrings.ToolID;
            this.PartNumberHeader.Text = Common.Resources.GUIStrings.PartNumber;
            this.PartNumber.Text = Common.Resources.GUIStrings.PartNumber;
            this.ToolNameHeader.Text = Common.Resources.GUIStrings.ToolName;
            this.ToolName.Text = Common.Resources.GUIStrings.ToolName;
            this.DrawerHeader.Text = Common.Resources.GUIStrings.DrawerAbbrev;
            this.Drawer.Text = Common.Resources.GUIStrings.DrawerAbbrev;
            this.DateIssuedHeader.Text = Common.Resources.GUIStrings.DateIssued;
            this.DateIssued.Text = Common.Resources.GUIStrings.DateIssued;
            this.EmployeeNaneHeader.Text = Common.Resources.GUIStrings.EmployeeName;
            this.EmployeeNumber.Text = Common.Resources.GUIStrings.EmployeeName;
            this.ParentLocationHeader.Text = Common.Resources.GUIStrings.ParentLocationHeader;
            this.ParentLocation.Text = Common.Resources.GUIStrings.ParentLocationHeader;
            this.ChildLocationHeader.Text = Common.Resources.GUIStrings.ChildLocationHeader;
            this.ChildLocation.Text = Common.Resources.GUIStrings.ChildLocationHeader;
            this.workOrderHeader.Text = Common.Resources.GUIStrings.WorkOrder;
            this.WorkOrder.Text = Common.Resources.GUIStrings.WorkOrder;
            // The time is converted with the zone's rules, but the label is always StandardName,
            // even when the converted time falls in daylight time.
            this.dateRun.Text = String.Format("{0} : {1}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString(), timeZone.StandardName);

            this.mTimeZone = timeZone;
            this.mGenerateExcel = generateExcel;

            if (mGenerateExcel)
            {
                this.SpreadBuilderExcelWorkBook = new Workbook();
                var temp = new System.Windows.Forms.Label();
                // The Label only supplies a Graphics in pixel units for MeasureString; the Label
                // is never shown.
                g = temp.CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }

        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                // Controls are visited in Controls order, and mOrderLookup maps each one to its
                // left-to-right sheet column.
                foreach (var item in this.detail.Controls)
                {
                    if (item is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        var col = mOrderLookup[mColumnIndex];
                        var currentColWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)col).Width;
                        var textBox = (GrapeCity.ActiveReports.SectionReportModel.TextBox)item;
                        //Need to convert width from points to width of zero character in 12 pt font width.  14.4 gets us really close.
                        var newColWidth = (Int32)(g.MeasureString(textBox.Text, textBox.Font).Width * 14.4);
                        //Make sure that col widths aren't over the max resulting in totally way off spacing..
                        if (newColWidth > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            newColWidth = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }
                        // A column's width only ever grows, so it fits the widest text written so
                        // far.
                        currentColWidth = currentColWidth > newColWidth ? currentColWidth : newColWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)col).Width = currentColWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, col).SetValue(textBox.Text);
                        mColumnIndex++;
                    }
                }
                // The header is row 4, so the first data row lands on row 5.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        /// <summary>
        /// Returns the stored sequence unchanged.
        /// </summary>
        private IEnumerable<ToolsIssuedData> GetIEnumerableData()
        {
            return mToolsIssuedData;
        }

        private void OnDataInitialize(object sender, EventArgs e)
        {
            this.Fields.Add("BoxName");
            this.Fields.Add("ToolId");
            this.Fields.Add("PartNumber");
            this.Fields.Add("ToolName");
            this.Fields.Add("Drawer");
            this.Fields.Add("DateIssued");
            this.Fields.Add("EmployeeName");
            this.Fields.Add("ParentLocation");
            this.Fields.Add("ChildLocation");
            this.Fields.Add("WorkOrder");
            // A new enumerator is taken on each DataInitialize, so enumeration restarts from the
            // first item on each run.
            mDatasource = GetIEnumerableData().GetEnumerator();
            this.filteringBy.Text = mFilteredBy;
        }

        /// <summary>
        /// Setting EOF to false tells the engine a record is ready; setting it to true ends the
        /// detail section. Field names here must match the detail textboxes' DataField values.
        /// </summary>
        private void OnFetchData(object sender, FetchEventArgs eArgs)
        {
            if (mDatasource.MoveNext())
            {
                this.Fields["BoxName"].Value = mDatasource.Current.BoxName;
                this.Fields["ToolId"].Value = mDatasource.Current.ToolId;
                this.Fields["PartNumber"].Value = mDatasource.Current.PartNumber;
                this.Fields["ToolName"].Value = mDatasource.Current.ToolName;
                this.Fields["Drawer"].Value = mDatasource.Current.Drawer;
                // DateIssued is treated as UTC; ConvertTimeFromUtc throws if its Kind is Local.
                this.Fields["DateIssued"].Value = TimeZoneInfo.ConvertTimeFromUtc(mDatasource.Current.DateIssued, mTimeZone);
                this.Fields["EmployeeName"].Value = mDatasource.Current.EmployeeName;
                // Null optional values become empty strings, so their cells and sheet values are
                // blank rather than null.
                this.Fields["ParentLocation"].Value = mDatasource.Current.ParentLocation ?? "";
                this.Fields["ChildLocation"].Value = mDatasource.Current.ChildLocation ?? "";
                this.Fields["WorkOrder"].Value = mDatasource.Current.WorkOrder ?? "";
                eArgs.EOF = false;
            }
            else
            {
                eArgs.EOF = true;
            }
        }

        private void OnReportStart(object sender, EventArgs e)
        {
            // Check if you should use the specified printer instead of the default printer.
            this.Document.Printer.PrinterName = "";
            filteringBy.Text = mFilteredBy;

            if (mGenerateExcel)
            {
                // The lookup is built only once per instance and reused on later runs, so moving
                // detail controls afterwards has no effect on it.
                if (mOrderLookup == null)
                {
                    // Worked example with the designer's X positions in Controls order (ToolId
                    // 2.763, ParentLocation 13.552, Drawer 1.125, ChildLocation 14.799,
                    // EmployeeNumber 11.284, BoxName 0.043, PartNumber 1.63, DateIssued 9.638,
                    // ToolName 3.284, WorkOrder 16.089): ranking them by X and mapping back gives
                    // [3,7,1,8,6,0,2,5,4,9], so ToolId goes to column 3 and BoxName to column 0.
                    // OrderBy is stable, so equal X values keep Controls order.
                    var columnLocation = new List<float>();
                    foreach (ARControl item in this.detail.Controls)
                    {
                        if (item is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                        {
                            columnLocation.Add(item.Location.X);
                        }
                    }
                    //mOrderLookup tells for each column field ARs rendering index, which is the natural order in which the controllers appear in the Detail section (ie. order index is 0 for first textbox).
                    //Taking this from the actual X axis positions.
                    mOrderLookup = columnLocation
                        .Select((x, i) => new KeyValuePair<float, int>(x, i))
                        .OrderBy(t => t.Key)
                        .Select((t, i) => new KeyValuePair<int, int>(t.Value, i))
                        .OrderBy(s => s.Key)
                        .Select(s => s.Value)
                        .ToArray();
                }
                // A fresh workbook keeps a second run from writing over the previous run's rows.
                this.SpreadBuilderExcelWorkBook = new Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                mRowIndex = 0;
                // Rows 0 to 2 hold the title, filter and run date, row 3 stays empty, and row 4
                // gets the header.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(reportTitle.Text);
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(filteringBy.Text);
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(2, 0).SetValue(dateRun.Text);
                mRowIndex = 4;
                foreach (var item in this.detail.Controls)
                {
                    if (item is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        // Get index of the column ordered by the rendering order
                        var col = mOrderLookup[mColumnIndex];

                        var currentColWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)col).Width;
                        var textBox = (GrapeCity.ActiveReports.SectionReportModel.TextBox)item;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, col).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, col).FontSize = 12;
                        // Header widths are measured in the cell's own font at 12 pt bold, to
                        // match the styling applied just above, not in the textbox font.
                        var f = new Font(SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, col).FontName, 12, System.Drawing.FontStyle.Bold);
                        //Need to convert width from points to width of zero character in 12 pt font width.  14.4 gets us really close.
                        var newColWidth = (Int32)(g.MeasureString(textBox.Text, f).Width * 14.4);
                        // As with data rows, the width only grows, so later data rows can widen it
                        // further but never narrow it.
                        currentColWidth = currentColWidth > newColWidth ? currentColWidth : newColWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)col).Width = currentColWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, col).SetValue(textBox.Text);
                        mColumnIndex++;
                    }
                }
                mRowIndex++;
                // Reset so OnDetailFormat starts at the first textbox on row 5.
                mColumnIndex = 0;
            }
        }

        /// <summary>
        /// Adds no cleanup of its own; the Graphics held in g is not released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout in inches. Each detail textbox shares its Left and Width with its
        /// page-header caption, so the columns line up. The footer shows the running page number
        /// and the total page count through the two PageCount summaries, with a "/" between them.
        /// The FetchData, ReportStart and DataInitialize handlers and the detail Format handler are
        /// attached here.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArToolsIssuedReport));
            this.pageHeader = new PageHeader();
            this.BoxNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ToolIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.PartNumberHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ToolNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.DrawerHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.DateIssuedHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.EmployeeNaneHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ParentLocationHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ChildLocationHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.dateRun = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.workOrderHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.detail = new Detail();
            this.ToolId = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ParentLocation = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Drawer = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ChildLocation = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.EmployeeNumber = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxName = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.PartNumber = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.DateIssued = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ToolName = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.WorkOrder = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.pageFooter = new PageFooter();
            this.PageNofM1_3 = new GrapeCity.ActiveReports.SectionReportModel.Label();
            this.PageNofM1_2 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.PageNofM1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportHeader1 = new ReportHeader();
            this.reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportFooter1 = new ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(this.BoxNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolIdHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumberHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DrawerHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateIssuedHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeNaneHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ParentLocationHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChildLocationHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.workOrderHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ParentLocation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChildLocation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateIssued)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.WorkOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNofM1_3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNofM1_2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNofM1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // pageHeader
            // 
            this.pageHeader.Controls.AddRange(new ARControl[] {
            this.BoxNameHeader,
            this.ToolIdHeader,
            this.PartNumberHeader,
            this.ToolNameHeader,
            this.DrawerHeader,
            this.DateIssuedHeader,
            this.EmployeeNaneHeader,
            this.ParentLocationHeader,
            this.ChildLocationHeader,
            this.dateRun,
            this.workOrderHeader});
            this.pageHeader.Height = 0.529F;
            this.pageHeader.Name = "pageHeader";
            // 
            // BoxNameHeader
            // 
            this.BoxNameHeader.Height = 0.1979167F;
            this.BoxNameHeader.Left = 0.043F;
            this.BoxNameHeader.Name = "BoxNameHeader";
            this.BoxNameHeader.Style = "background-color: LightGrey";
            this.BoxNameHeader.Text = "textBox1";
            this.BoxNameHeader.Top = 0.323F;
            this.BoxNameHeader.Width = 1.082F;
            // 
            // ToolIdHeader
            // 
            this.ToolIdHeader.Height = 0.1979167F;
            this.ToolIdHeader.Left = 2.763F;
            this.ToolIdHeader.Name = "ToolIdHeader";
            this.ToolIdHeader.Style = "background-color: LightGrey; color: Black";
            this.ToolIdHeader.Text = "ToolIdHeader";
            this.ToolIdHeader.Top = 0.319F;
            this.ToolIdHeader.Width = 0.5210004F;
            // 
            // PartNumberHeader
            // 
            this.PartNumberHeader.Height = 0.1979167F;
            this.PartNumberHeader.Left = 1.63F;
            this.PartNumberHeader.Name = "PartNumberHeader";
            this.PartNumberHeader.Style = "background-color: LightGrey; color: Black";
            this.PartNumberHeader.Text = "PartNumberHeader";
            this.PartNumberHeader.Top = 0.319F;
            this.PartNumberHeader.Width = 1.133F;
            // 
            // ToolNameHeader
            // 
            this.ToolNameHeader.Height = 0.1979167F;
            this.ToolNameHeader.Left = 3.284F;
            this.ToolNameHeader.Name = "ToolNameHeader";
            this.ToolNameHeader.Style = "background-color: LightGrey; color: Black";
            this.ToolNameHeader.Text = "ToolNameHeader";
            this.ToolNameHeader.Top = 0.319F;
            this.ToolNameHeader.Width = 6.354F;
            // 
            // DrawerHeader
            // 
            this.DrawerHeader.Height = 0.1979167F;
            this.DrawerHeader.Left = 1.125F;
            this.DrawerHeader.Name = "DrawerHeader";
            this.DrawerHeader.Style = "background-color: LightGrey; color: Black";
            this.DrawerHeader.Text = "DrawerHeader";
            this.DrawerHeader.Top = 0.319F;
            this.DrawerHeader.Width = 0.5050001F;
            // 
            // DateIssuedHeader
            // 
            this.DateIssuedHeader.Height = 0.1979167F;
            this.DateIssuedHeader.Left = 9.638F;
            this.DateIssuedHeader.Name = "DateIssuedHeader";
            this.DateIssuedHeader.Style = "background-color: LightGrey; color: Black";
            this.DateIssuedHeader.Text = "DateIssuedHeader";
            this.DateIssuedHeader.Top = 0.319F;
            this.DateIssuedHeader.Width = 1.646F;
            // 
            // EmployeeNaneHeader
            // 
            this.EmployeeNaneHeader.Height = 0.1979167F;
            this.EmployeeNaneHeader.Left = 11.284F;
            this.EmployeeNaneHeader.Name = "EmployeeNaneHeader";
            this.EmployeeNaneHeader.Style = "background-color: LightGrey; color: Black";
            this.EmployeeNaneHeader.Text = "EmployeeNaneHeader";
            this.EmployeeNaneHeader.Top = 0.319F;
            this.EmployeeNaneHeader.Width = 2.268001F;
            // 
            // ParentLocationHeader
            // 
            this.ParentLocationHeader.Height = 0.1979167F;
            this.ParentLocationHeader.Left = 13.552F;
            this.ParentLocationHeader.Name = "ParentLocationHeader";
            this.ParentLocationHeader.Style = "background-color: LightGrey; color: Black";
            this.ParentLocationHeader.Text = "ParentLocationHeader";
            this.ParentLocationHeader.Top = 0.319F;
            this.ParentLocationHeader.Width = 1.247001F;
            // 
            // ChildLocationHeader
            // 
            this.ChildLocationHeader.Height = 0.1979167F;
            this.ChildLocationHeader.Left = 14.799F;
            this.ChildLocationHeader.Name = "ChildLocationHeader";
            this.ChildLocationHeader.Style = "background-color: LightGrey; color: Black";
            this.ChildLocationHeader.Text = "ChildLocationHeader";
            this.ChildLocationHeader.Top = 0.319F;
            this.ChildLocationHeader.Width = 1.29F;
            // 
            // dateRun
            // 
            this.dateRun.Height = 0.1979167F;
            this.dateRun.Left = 0F;
            this.dateRun.Name = "dateRun";
            this.dateRun.Text = "textBox1";
            this.dateRun.Top = 0.051F;
            this.dateRun.Width = 7.01F;
            // 
            // workOrderHeader
            // 
            this.workOrderHeader.Height = 0.2F;
            this.workOrderHeader.Left = 16.089F;
            this.workOrderHeader.Name = "workOrderHeader";
            this.workOrderHeader.Style = "background-color: LightGrey; color: Black";
            this.workOrderHeader.Text = "workOrderHeader";
            this.workOrderHeader.Top = 0.319F;
            this.workOrderHeader.Width = 1.505001F;
            // 
            // detail
            // 
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new ARControl[] {
            this.ToolId,
            this.ParentLocation,
            this.Drawer,
            this.ChildLocation,
            this.EmployeeNumber,
            this.BoxName,
            this.PartNumber,
            this.DateIssued,
            this.ToolName,
            this.WorkOrder});
            this.detail.KeepTogether = true;
            this.detail.Name = "detail";
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            // 
            // ToolId
            // 
            this.ToolId.CanShrink = true;
            this.ToolId.DataField = "ToolID";
            this.ToolId.Height = 0.206F;
            this.ToolId.Left = 2.763F;
            this.ToolId.Name = "ToolId";
            this.ToolId.Style = "color: Black; text-align: left";
            this.ToolId.Text = "ToolID";
            this.ToolId.Top = 0F;
            this.ToolId.Width = 0.5210001F;
            // 
            // ParentLocation
            // 
            this.ParentLocation.CanShrink = true;
            this.ParentLocation.DataField = "ParentLocation";
            this.ParentLocation.Height = 0.206F;
            this.ParentLocation.Left = 13.552F;
            this.ParentLocation.Name = "ParentLocation";
            this.ParentLocation.Style = "color: Black; text-align: left";
            this.ParentLocation.Text = null;
            this.ParentLocation.Top = 0F;
            this.ParentLocation.Width = 1.247277F;
            // 
            // Drawer
            // 
            this.Drawer.CanShrink = true;
            this.Drawer.DataField = "Drawer";
            this.Drawer.Height = 0.206F;
            this.Drawer.Left = 1.125F;
            this.Drawer.Name = "Drawer";
            this.Drawer.Style = "color: Black; text-align: center";
            this.Drawer.Text = "Drawer";
            this.Drawer.Top = 0F;
            this.Drawer.Width = 0.5050001F;
            // 
            // ChildLocation
            // 
            this.ChildLocation.CanShrink = true;
            this.ChildLocation.DataField = "ChildLocation";
            this.ChildLocation.Height = 0.206F;
            this.ChildLocation.Left = 14.799F;
            this.ChildLocation.Name = "ChildLocation";
            this.ChildLocation.Style = "color: Black; text-align: left; white-space: inherit; ddo-wrap-mode: char-wrap";
            this.ChildLocation.Text = null;
            this.ChildLocation.Top = 0F;
            this.ChildLocation.Width = 1.290002F;
            // 
            // EmployeeNumber
            // 
            this.EmployeeNumber.CanShrink = true;
            this.EmployeeNumber.DataField = "EmployeeName";
            this.EmployeeNumber.Height = 0.206F;
            this.EmployeeNumber.Left = 11.284F;
            this.EmployeeNumber.Name = "EmployeeNumber";
            this.EmployeeNumber.Style = "color: Black; text-align: left; white-space: inherit; ddo-wrap-mode: inherit";
            this.EmployeeNumber.Text = "EmployeeNumber";
            this.EmployeeNumber.Top = 0F;
            this.EmployeeNumber.Width = 2.268001F;
            // 
            // BoxName
            // 
            this.BoxName.CanShrink = true;
            this.BoxName.DataField = "BoxName";
            this.BoxName.Height = 0.206F;
            this.BoxName.Left = 0.043F;
            this.BoxName.Name = "BoxName";
            this.BoxName.Style = "color: Black; text-align: left";
            this.BoxName.Text = "BoxName";
            this.BoxName.Top = 0F;
            this.BoxName.Width = 1.082F;
            // 
            // PartNumber
            // 
            this.PartNumber.CanShrink = true;
            this.PartNumber.DataField = "PartNumber";
            this.PartNumber.Height = 0.206F;
            this.PartNumber.Left = 1.63F;
            this.PartNumber.Name = "PartNumber";
            this.PartNumber.Style = "color: Black; text-align: left";
            this.PartNumber.Text = "PartNumber";
            this.PartNumber.Top = 0F;
            this.PartNumber.Width = 1.133F;
            // 
            // DateIssued
            // 
            this.DateIssued.CanShrink = true;
            this.DateIssued.DataField = "DateIssued";
            this.DateIssued.Height = 0.206F;
            this.DateIssued.Left = 9.638F;
            this.DateIssued.Name = "DateIssued";
            this.DateIssued.Style = "color: Black; text-align: left";
            this.DateIssued.Text = "DateIssued";
            this.DateIssued.Top = 0F;
            this.DateIssued.Width = 1.646F;
            // 
            // ToolName
            // 
            this.ToolName.CanShrink = true;
            this.ToolName.DataField = "ToolName";
            this.ToolName.Height = 0.206F;
            this.ToolName.Left = 3.284F;
            this.ToolName.Name = "ToolName";
            this.ToolName.Style = "color: Black; text-align: left; ddo-shrink-to-fit: none";
            this.ToolName.Text = "ToolName";
            this.ToolName.Top = 0F;
            this.ToolName.Width = 6.354F;
            // 
            // WorkOrder
            // 
            this.WorkOrder.CanShrink = true;
            this.WorkOrder.DataField = "WorkOrder";
            this.WorkOrder.Height = 0.206F;
            this.WorkOrder.Left = 16.089F;
            this.WorkOrder.Name = "WorkOrder";
            this.WorkOrder.Text = "Work Order";
            this.WorkOrder.Top = 0F;
            this.WorkOrder.Width = 1.505001F;
            // 
            // pageFooter
            // 
            this.pageFooter.Controls.AddRange(new ARControl[] {
            this.PageNofM1_3,
            this.PageNofM1_2,
            this.PageNofM1});
            this.pageFooter.Height = 0.2504722F;
            this.pageFooter.Name = "pageFooter";
            // 
            // PageNofM1_3
            // 
            this.PageNofM1_3.Height = 0.1534722F;
            this.PageNofM1_3.HyperLink = null;
            this.PageNofM1_3.Left = 15.349F;
            this.PageNofM1_3.Name = "PageNofM1_3";
            this.PageNofM1_3.Style = "color: Black; text-align: center";
            this.PageNofM1_3.Text = "/";
            this.PageNofM1_3.Top = 0F;
            this.PageNofM1_3.Width = 0.2777778F;
            // 
            // PageNofM1_2
            // 
            this.PageNofM1_2.CanGrow = false;
            this.PageNofM1_2.Height = 0.1534722F;
            this.PageNofM1_2.Left = 15.62678F;
            this.PageNofM1_2.Name = "PageNofM1_2";
            this.PageNofM1_2.Style = "color: Black; text-align: center";
            this.PageNofM1_2.SummaryType = SummaryType.PageCount;
            this.PageNofM1_2.Text = "TotalPageCount";
            this.PageNofM1_2.Top = 0F;
            this.PageNofM1_2.Width = 0.2777778F;
            // 
            // PageNofM1
            // 
            this.PageNofM1.CanGrow = false;
            this.PageNofM1.Height = 0.1534722F;
            this.PageNofM1.Left = 15.07122F;
            this.PageNofM1.Name = "PageNofM1";
            this.PageNofM1.Style = "background-color: White; color: Black; text-align: center";
            this.PageNofM1.SummaryRunning = SummaryRunning.All;
            this.PageNofM1.SummaryType = SummaryType.PageCount;
            this.PageNofM1.Text = "PageNumber";
            this.PageNofM1.Top = 0F;
            this.PageNofM1.Width = 0.2777778F;
            // 
            // reportHeader1
            // 
            this.reportHeader1.Controls.AddRange(new ARControl[] {
            this.reportTitle,
            this.filteringBy});
            this.reportHeader1.Height = 0.2916667F;
            this.reportHeader1.Name = "reportHeader1";
            // 
            // reportTitle
            // 
            this.reportTitle.Height = 0.1979167F;
            this.reportTitle.Left = 0F;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Text = "textBox1";
            this.reportTitle.Top = 0.0365F;
            this.reportTitle.Width = 4F;
            // 
            // filteringBy
            // 
            this.filteringBy.Height = 0.1979167F;
            this.filteringBy.Left = 4.083F;
            this.filteringBy.Name = "filteringBy";
            this.filteringBy.Text = "textBox1";
            this.filteringBy.Top = 0.036F;
            this.filteringBy.Width = 8.480001F;
            // 
            // reportFooter1
            // 
            this.reportFooter1.Name = "reportFooter1";
            // 
            // ArToolsIssuedReport
            // 
            this.MasterReport = false;
            this.PageSettings.DefaultPaperSize = false;
            this.PageSettings.Margins.Bottom = 0.5F;
            this.PageSettings.Margins.Left = 0.2F;
            this.PageSettings.Margins.Right = 0.2F;
            this.PageSettings.Margins.Top = 0.5F;
            this.PageSettings.Orientation = PageOrientation.Landscape;
            this.PageSettings.PaperHeight = 11F;
            this.PageSettings.PaperWidth = 8.5F;
            this.PrintWidth = 17.73F;
            this.Sections.Add(this.reportHeader1);
            this.Sections.Add(this.pageHeader);
            this.Sections.Add(this.detail);
            this.Sections.Add(this.pageFooter);
            this.Sections.Add(this.reportFooter1);
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Arial; font-style: normal; text-decoration: none; font-weight: normal; font-size: 10pt; color: Black", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 16pt; font-weight: bold", "Heading1", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Times New Roman; font-size: 14pt; font-weight: bold; font-style: italic", "Heading2", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 13pt; font-weight: bold", "Heading3", "Normal"));
            this.FetchData += new GrapeCity.ActiveReports.SectionReport.FetchEventHandler(this.OnFetchData);
            this.ReportStart += new System.EventHandler(this.OnReportStart);
            this.DataInitialize += new System.EventHandler(this.OnDataInitialize);
            ((System.ComponentModel.ISupportInitialize)(this.BoxNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolIdHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumberHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DrawerHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateIssuedHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeNaneHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ParentLocationHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChildLocationHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.workOrderHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ParentLocation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ChildLocation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DateIssued)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.WorkOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNofM1_3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNofM1_2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNofM1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

    }
}
