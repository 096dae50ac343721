/*
 * Renders an inspection status listing as a section report and, on request, copies it into a
 * one-sheet SpreadBuilder workbook. The constructor sets captions and the run timestamp. At
 * ReportStart the title is built, the detail text boxes are ranked left to right into a column
 * lookup, and the sheet receives its title rows and header row. DataInitialize registers six
 * fields and opens an enumerator over the data, FetchData advances it once per detail row, and
 * each detail Format copies the bound text box values into the next sheet row. Row and column
 * counters are shared across these handlers, so they depend on the engine calling them in that
 * order.
 */
namespace ElnoNia
{
    #region Using Directives
    using Common.Constants;
    using DranoRio.Reports;
    using Common.Resources;
    using GrapeCity.ActiveReports;
    using GrapeCity.ActiveReports.Export.Excel.Section;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    #endregion

    /// <summary>
    /// Section report whose Excel copy stays in SpreadBuilderExcelWorkBook after the run, with each
    /// column widened to the widest text measured for it.
    /// </summary>
    public class ArInspectionStatusReport : SectionReport
    {
        #region Private Members
        /// <summary>
        /// Created in OnDataInitialize and advanced by OnFetchData; it stays null until
        /// DataInitialize has run.
        /// </summary>
        private IEnumerator<InspectionStatusData> mDatasource;
        private IEnumerable<InspectionStatusData> mInspectionStatusData = null;
        private string mFilteredBy;
        private bool mGenerateExcel;
        /// <summary>
        /// Next sheet row to write: set to 4 for the header row, then raised by one after the
        /// header and after each detail row.
        /// </summary>
        private int mRowIndex;
        /// <summary>
        /// Position among the detail text boxes within the current row; reset to 0 after every row
        /// so it indexes mOrderLookup from the start again.
        /// </summary>
        private int mColumnIndex;
        private const int SHEET_INDEX = 0;
        /// <summary>
        /// Pixel-unit graphics taken from a new Label and used only to measure text for column
        /// widths; it is created only when Excel output is on, and every use sits behind the same
        /// flag.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Maps each detail text box's index in detail.Controls to its left-to-right rank, which is
        /// the sheet column it is written to; built once and kept for later runs.
        /// </summary>
        private int[] mOrderLookup;
        #endregion Private Members

        #region Properties
        /// <summary>
        /// ReportStart assigns a new workbook on each run, so this holds only the latest run's
        /// sheet.
        /// </summary>
        public GrapeCity.SpreadBuilder.Workbook SpreadBuilderExcelWorkBook { get; protected set; }
        /// <summary>
        /// When null, the title leaves out the start date part.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime EndDate { get; set; }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Defaults to producing the Excel copy.
        /// </summary>
        public ArInspectionStatusReport(IEnumerable<InspectionStatusData> data, string filteredBy, TimeZoneInfo timeZone)
            : this(data, filteredBy, timeZone, true)
        {
        }

        public ArInspectionStatusReport(IEnumerable<InspectionStatusData> data, string filteredBy, TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();
            this.mInspectionStatusData = data;
            this.mFilteredBy = filteredBy;
            // Detail text boxes get the captions too, because the Excel header row in
            // OnReportStart reads the detail boxes' Text before any data is bound.
            this.boxIdHeader.Text = GUIStrings.BoxID;
            this.BoxId.Text = GUIStrings.BoxID;
            this.toolIdHeader.Text = GUIStrings.ToolID;
            this.ToolId.Text = GUIStrings.ToolID;
            this.toolNameHeader.Text = GUIStrings.ToolName;
            this.ToolName.Text = GUIStrings.ToolName;
            this.partNumberHeader.Text = GUIStrings.PartNumber;
            this.PartNumber.Text = GUIStrings.PartNumber;
            this.drawerHeader.Text = GUIStrings.DrawerAbbrev;
            this.Drawer.Text = GUIStrings.DrawerAbbrev;
            this.inspectionDateHeader.Text = GUIStrings.InspectionDate;
            this.InspectionDate.Text = GUIStrings.InspectionDate;
            // Shows the current time converted from UTC into the given zone, followed by that
            // zone's standard name.
            this.dateRun.Text = string.Format("{0} : {1}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone), timeZone.StandardName);

            this.mGenerateExcel = generateExcel;
            if (this.mGenerateExcel)
            {
                this.SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                var lbl = new Label();
                g = lbl.CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }
        #endregion Constructor

        #region Event Handlers
        /// <summary>
        /// For each detail row, writes each text box's current Text into row mRowIndex at column
        /// mOrderLookup[mColumnIndex], walking the boxes in detail.Controls order.
        /// </summary>
        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl control in this.detail.Controls)
                {
                    if (control is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        int colOrderIndex = mOrderLookup[mColumnIndex];
                        int calWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colOrderIndex).Width;
                        GrapeCity.ActiveReports.SectionReportModel.TextBox tb = (GrapeCity.ActiveReports.SectionReportModel.TextBox)control;
                        // Pixel width is scaled by 14.4 and capped at MAX_EXCEL_COL_WIDTH; the
                        // column only widens, keeping the larger of its current width and this
                        // value.
                        int textBoxMeasure = (int)(g.MeasureString(tb.Text, tb.Font).Width * 14.4);
                        if (textBoxMeasure > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            textBoxMeasure = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }
                        calWidth = calWidth > textBoxMeasure ? calWidth : textBoxMeasure;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colOrderIndex).Width = calWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colOrderIndex).SetValue(tb.Text);
                        mColumnIndex++;
                    }
                }
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        private IEnumerable<InspectionStatusData> GetIEnumerableData()
        {
            // A null sequence here makes GetEnumerator in OnDataInitialize throw a
            // NullReferenceException.
            return mInspectionStatusData;
        }

        private void OnDataInitialize(object sender, EventArgs e)
        {
            // Add the data to the report
            Fields.Add("BoxId");
            // These field names match the DataField of the detail text boxes, so each value set in
            // OnFetchData appears in the matching box.
            Fields.Add("ToolId");
            Fields.Add("ToolName");
            Fields.Add("PartNumber");
            Fields.Add("Drawer");
            Fields.Add("InspectionDate");

            mDatasource = GetIEnumerableData().GetEnumerator();

            this.filteringBy.Text = this.mFilteredBy;
        }

        /// <summary>
        /// Each call loads one record. Setting EOF to true once the enumerator is exhausted ends
        /// the detail rows, so an empty sequence gives no detail rows and the sheet ends at the
        /// header row.
        /// </summary>
        private void OnFetchData(object sender, FetchEventArgs eArgs)
        {
            // Attach the data to the report;
            if (mDatasource.MoveNext())
            {
                // Load the data into the fields
                this.Fields["BoxId"].Value = this.mDatasource.Current.BoxId;
                this.Fields["ToolId"].Value = this.mDatasource.Current.ToolId;
                this.Fields["ToolName"].Value = this.mDatasource.Current.ToolName;
                this.Fields["PartNumber"].Value = this.mDatasource.Current.PartNumber;
                this.Fields["Drawer"].Value = this.mDatasource.Current.Drawer;
                this.Fields["InspectionDate"].Value = this.mDatasource.Current.InspectionDate;
                // More data for more rows
                eArgs.EOF = false;
            }
            else
            {
                // Signal that there is no more data
                eArgs.EOF = true;
            }
        }

        private void OnReportStart(object sender, EventArgs e)
        {
            // Builds "title: start label = date, end label = date" in short date format, dropping
            // the start part when StartDate is null.
            this.reportTitle.Text =
                    string.Format("{0}: {1}{2}",
                    GUIStrings.InspectionStatusReportTitle,
                    StartDate == null ? string.Empty : string.Format("{0} = {1}, ", GUIStrings.StartDate, ((DateTime)StartDate).ToString("d")),
                    string.Format("{0} = {1}", GUIStrings.EndDate, EndDate.ToString("d")));

            this.Document.Printer.PrinterName = "";
            this.filteringBy.Text = this.mFilteredBy;

            if (mGenerateExcel)
            {
                // Keep column order
                if (mOrderLookup == null)
                {
                    // Sort in column order
                    List<float> colPositions = new List<float>();
                    foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl control in this.detail.Controls)
                    {
                        if (control is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                        {
                            colPositions.Add(control.Location.X);
                        }
                    }
                    // Pairs each X with its control index, sorts by X, tags each pair with its
                    // rank, sorts back by index and keeps the rank. For the designer layout BoxId
                    // 1.166, ToolId 4.464, ToolName 5.334, PartNumber 3.187, Drawer 2.635,
                    // InspectionDate 0, this gives [1,4,5,3,2,0], so InspectionDate lands in
                    // column 0 and ToolName in column 5. OrderBy is stable, so equal X values keep
                    // control order.
                    var orderedPositions = (colPositions.Select((x, i) => new KeyValuePair<float, int>(x, i)).OrderBy(t => t.Key)).Select((t, i) => new KeyValuePair<int, int>(t.Value, i)).OrderBy(s => s.Key).Select(s => s.Value).ToArray();
                    this.mOrderLookup = orderedPositions;
                }

                this.SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                mRowIndex = 0;
                // Rows 0 to 2 hold the title, filter text and run time in column 0; row 3 stays
                // empty and the headers go on row 4.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(reportTitle.Text); // Title
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(filteringBy.Text); // Filtering
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(2, 0).SetValue(dateRun.Text); // Run at a Specified DateTime
                mRowIndex = 4;
                // Print Headers
                foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl control in this.detail.Controls)
                {
                    if (control is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        int colOrderIndex = mOrderLookup[mColumnIndex];
                        int calWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colOrderIndex).Width;
                        GrapeCity.ActiveReports.SectionReportModel.TextBox tb = (GrapeCity.ActiveReports.SectionReportModel.TextBox)control;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colOrderIndex).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colOrderIndex).FontSize = 12;
                        // The header width is measured with a bold font at the cell's font name
                        // and size 12, matching the cell styling; unlike detail rows, this width
                        // is not capped.
                        var font = new Font(
                               SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colOrderIndex).FontName,
                               (float)SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colOrderIndex).FontSize,
                               FontStyle.Bold);
                        int textBoxMeasure = (int)(g.MeasureString(tb.Text, font).Width * 14.4);
                        calWidth = calWidth > textBoxMeasure ? calWidth : textBoxMeasure;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colOrderIndex).Width = calWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colOrderIndex).SetValue(tb.Text);

                        mColumnIndex++;
                    }
                }
                // Leaves mRowIndex at 5 for the first detail row.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }
        #endregion Event Handlers
        #region ActiveReports Designer generated code
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The order in detail.Controls (BoxId, ToolId, ToolName, PartNumber, Drawer,
        /// InspectionDate) is the index order the Excel loops walk, and each box's Left sets its
        /// sheet column through mOrderLookup. This method also wires the four event handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArInspectionStatusReport));
            this.pageHeader = new GrapeCity.ActiveReports.SectionReportModel.PageHeader();
            this.partNumberHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.drawerHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.dateRun = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.inspectionDateHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.boxIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.toolIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.toolNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
            this.BoxId = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ToolId = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ToolName = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.PartNumber = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Drawer = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.InspectionDate = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.pageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
            this.PageNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportHeader1 = new GrapeCity.ActiveReports.SectionReportModel.ReportHeader();
            this.reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportFooter1 = new GrapeCity.ActiveReports.SectionReportModel.ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.drawerHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.inspectionDateHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolIdHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InspectionDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // pageHeader
            // 
            this.pageHeader.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.partNumberHeader,
            this.drawerHeader,
            this.dateRun,
            this.inspectionDateHeader,
            this.boxIdHeader,
            this.toolIdHeader,
            this.toolNameHeader});
            this.pageHeader.Height = 0.5F;
            this.pageHeader.Name = "pageHeader";
            // 
            // partNumberHeader
            // 
            this.partNumberHeader.Height = 0.1979167F;
            this.partNumberHeader.Left = 3.187F;
            this.partNumberHeader.Name = "partNumberHeader";
            this.partNumberHeader.Style = "background-color: LightGrey";
            this.partNumberHeader.Text = "textBox1";
            this.partNumberHeader.Top = 0.302F;
            this.partNumberHeader.Width = 1.218999F;
            // 
            // drawerHeader
            // 
            this.drawerHeader.Height = 0.1979167F;
            this.drawerHeader.Left = 2.635F;
            this.drawerHeader.Name = "drawerHeader";
            this.drawerHeader.Style = "background-color: LightGrey";
            this.drawerHeader.Text = "textBox1";
            this.drawerHeader.Top = 0.302F;
            this.drawerHeader.Width = 0.493F;
            // 
            // dateRun
            // 
            this.dateRun.Height = 0.1979167F;
            this.dateRun.Left = 0F;
            this.dateRun.Name = "dateRun";
            this.dateRun.Text = "textBox1";
            this.dateRun.Top = 0.052F;
            this.dateRun.Width = 6.01F;
            // 
            // inspectionDateHeader
            // 
            this.inspectionDateHeader.Height = 0.1979167F;
            this.inspectionDateHeader.Left = 0F;
            this.inspectionDateHeader.Name = "inspectionDateHeader";
            this.inspectionDateHeader.Style = "background-color: LightGrey";
            this.inspectionDateHeader.Text = "textBox1";
            this.inspectionDateHeader.Top = 0.302F;
            this.inspectionDateHeader.Width = 1.027001F;
            // 
            // boxIdHeader
            // 
            this.boxIdHeader.Height = 0.1979167F;
            this.boxIdHeader.Left = 1.166F;
            this.boxIdHeader.Name = "boxIdHeader";
            this.boxIdHeader.Style = "background-color: LightGrey";
            this.boxIdHeader.Text = "textBox1";
            this.boxIdHeader.Top = 0.302F;
            this.boxIdHeader.Width = 1.401F;
            // 
            // toolIdHeader
            // 
            this.toolIdHeader.Height = 0.1979167F;
            this.toolIdHeader.Left = 4.464F;
            this.toolIdHeader.Name = "toolIdHeader";
            this.toolIdHeader.Style = "background-color: LightGrey";
            this.toolIdHeader.Text = "textBox1";
            this.toolIdHeader.Top = 0.302F;
            this.toolIdHeader.Width = 0.813F;
            // 
            // toolNameHeader
            // 
            this.toolNameHeader.Height = 0.1979167F;
            this.toolNameHeader.Left = 5.334F;
            this.toolNameHeader.Name = "toolNameHeader";
            this.toolNameHeader.Style = "background-color: LightGrey";
            this.toolNameHeader.Text = "textBox1";
            this.toolNameHeader.Top = 0.302F;
            this.toolNameHeader.Width = 5.156F;
            // 
            // detail
            // 
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.BoxId,
            this.ToolId,
            this.ToolName,
            this.PartNumber,
            this.Drawer,
            this.InspectionDate});
            this.detail.Name = "detail";
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            // 
            // BoxId
            // 
            this.BoxId.CanShrink = true;
            this.BoxId.DataField = "BoxId";
            this.BoxId.Height = 0.1534722F;
            this.BoxId.Left = 1.166F;
            this.BoxId.Name = "BoxId";
            this.BoxId.Style = "color: Black; text-align: left";
            this.BoxId.Text = "BoxId";
            this.BoxId.Top = 0F;
            this.BoxId.Width = 1.401F;
            // 
            // ToolId
            // 
            this.ToolId.CanGrow = false;
            this.ToolId.CanShrink = true;
            this.ToolId.DataField = "ToolId";
            this.ToolId.Height = 0.1534722F;
            this.ToolId.Left = 4.464F;
            this.ToolId.Name = "ToolId";
            this.ToolId.Style = "color: Black; text-align: left";
            this.ToolId.Text = "ToolId";
            this.ToolId.Top = 0F;
            this.ToolId.Width = 0.8125417F;
            // 
            // ToolName
            // 
            this.ToolName.CanShrink = true;
            this.ToolName.DataField = "ToolName";
            this.ToolName.Height = 0.1534722F;
            this.ToolName.Left = 5.334F;
            this.ToolName.Name = "ToolName";
            this.ToolName.Style = "color: Black; text-align: left";
            this.ToolName.Text = "ToolName";
            this.ToolName.Top = 0F;
            this.ToolName.Width = 5.155542F;
            // 
            // PartNumber
            // 
            this.PartNumber.CanShrink = true;
            this.PartNumber.DataField = "PartNumber";
            this.PartNumber.Height = 0.1534722F;
            this.PartNumber.Left = 3.187F;
            this.PartNumber.Name = "PartNumber";
            this.PartNumber.Style = "color: Black; text-align: left";
            this.PartNumber.Text = "PartNumber";
            this.PartNumber.Top = 0F;
            this.PartNumber.Width = 1.218666F;
            // 
            // Drawer
            // 
            this.Drawer.CanGrow = false;
            this.Drawer.CanShrink = true;
            this.Drawer.DataField = "Drawer";
            this.Drawer.Height = 0.1534722F;
            this.Drawer.Left = 2.635F;
            this.Drawer.Name = "Drawer";
            this.Drawer.Style = "color: Black; text-align: left";
            this.Drawer.Text = "Drawer";
            this.Drawer.Top = 0F;
            this.Drawer.Width = 0.4926109F;
            // 
            // InspectionDate
            // 
            this.InspectionDate.CanGrow = false;
            this.InspectionDate.CanShrink = true;
            this.InspectionDate.DataField = "InspectionDate";
            this.InspectionDate.Height = 0.1534722F;
            this.InspectionDate.Left = 0F;
            this.InspectionDate.Name = "InspectionDate";
            this.InspectionDate.OutputFormat = resources.GetString("InspectionDate.OutputFormat");
            this.InspectionDate.Style = "color: Black; text-align: left";
            this.InspectionDate.Text = "Cal Date";
            this.InspectionDate.Top = 0F;
            this.InspectionDate.Width = 1.026917F;
            // 
            // pageFooter
            // 
            this.pageFooter.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.PageNumber1});
            this.pageFooter.Name = "pageFooter";
            // 
            // PageNumber1
            // 
            this.PageNumber1.CanGrow = false;
            this.PageNumber1.Height = 0.1534722F;
            this.PageNumber1.Left = 8.998F;
            this.PageNumber1.Name = "PageNumber1";
            this.PageNumber1.Style = "background-color: White; color: Black; text-align: left";
            this.PageNumber1.SummaryRunning = GrapeCity.ActiveReports.SectionReportModel.SummaryRunning.All;
            this.PageNumber1.SummaryType = GrapeCity.ActiveReports.SectionReportModel.SummaryType.PageCount;
            this.PageNumber1.Text = "PageNumber";
            this.PageNumber1.Top = 0F;
            this.PageNumber1.Width = 0.6597222F;
            // 
            // reportHeader1
            // 
            this.reportHeader1.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.reportTitle,
            this.filteringBy});
            this.reportHeader1.Height = 0.5F;
            this.reportHeader1.Name = "reportHeader1";
            // 
            // reportTitle
            // 
            this.reportTitle.Height = 0.2F;
            this.reportTitle.Left = 0F;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Text = "textBox1";
            this.reportTitle.Top = 0F;
            this.reportTitle.Width = 8.01F;
            // 
            // filteringBy
            // 
            this.filteringBy.Height = 0.1979167F;
            this.filteringBy.Left = 0F;
            this.filteringBy.Name = "filteringBy";
            this.filteringBy.Text = "textBox1";
            this.filteringBy.Top = 0.302F;
            this.filteringBy.Width = 8.01F;
            // 
            // reportFooter1
            // 
            this.reportFooter1.Name = "reportFooter1";
            // 
            // ArInspectionStatusReport
            // 
            this.MasterReport = false;
            this.PageSettings.DefaultPaperSize = false;
            this.PageSettings.Margins.Bottom = 0.5F;
            this.PageSettings.Margins.Left = 0.25F;
            this.PageSettings.Margins.Right = 0.25F;
            this.PageSettings.Margins.Top = 0.5F;
            this.PageSettings.Orientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
            this.PageSettings.PaperHeight = 11F;
            this.PageSettings.PaperWidth = 8.5F;
            this.PrintWidth = 10.49F;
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
            ((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.drawerHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.inspectionDateHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolIdHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InspectionDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// The pageHeader caption boxes appear only in the rendered report; the Excel header row is
        /// taken from the detail boxes instead.
        /// </summary>
        private GrapeCity.ActiveReports.SectionReportModel.PageHeader pageHeader;
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        private GrapeCity.ActiveReports.SectionReportModel.PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.ReportHeader reportHeader1;
        private GrapeCity.ActiveReports.SectionReportModel.ReportFooter reportFooter1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PageNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox reportTitle;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxId;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolId;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolName;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PartNumber;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Drawer;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox InspectionDate;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox boxIdHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox toolIdHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox toolNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox partNumberHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox drawerHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox inspectionDateHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox dateRun;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox filteringBy;
        #endregion
    }
}
