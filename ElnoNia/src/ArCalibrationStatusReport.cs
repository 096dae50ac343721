/*
 * Turns a sequence of calibration status records into a landscape section report and, when
 * requested, into a single-sheet spreadsheet that mirrors it. The report engine drives the flow:
 * ReportStart sets the title and writes the spreadsheet header, DataInitialize registers fields
 * and opens an enumerator over the data, FetchData moves one record into the fields per call, and
 * each detail Format copies the row's text boxes into the next spreadsheet row. The row counter,
 * the column counter and the column lookup are shared by these handlers, so they must run in that
 * order.
 */
using System;
using Common.Constants;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.SectionReportModel;

namespace ElnoNia
{
    public class ArCalibrationStatusReport : SectionReport
    {
        /// <summary>
        /// Null until OnDataInitialize runs; OnFetchData advances it one record per call.
        /// </summary>
        private IEnumerator<DranoRio.Reports.CalibrationStatusData> mDatasource;

        private IEnumerable<DranoRio.Reports.CalibrationStatusData> mCalibrationStatusData;

        /// <summary>
        /// Replaced by a fresh workbook at every report start, so it holds only the latest run's
        /// output.
        /// </summary>
        public GrapeCity.SpreadBuilder.Workbook SpreadBuilderExcelWorkBook { get; protected set; }

        private string mFilteredBy;

        private bool mGenerateExcel = false;
        /// <summary>
        /// Next spreadsheet row to write; after the header block it starts at 5.
        /// </summary>
        private int mRowIndex = 0;
        /// <summary>
        /// Counts text boxes within one row; it is reset to 0 after each row and used as the index
        /// into mOrderLookup.
        /// </summary>
        private int mColumnIndex = 0;
        private const int SHEET_INDEX = 0;
        /// <summary>
        /// Exists only when generateExcel is true, and is used only for measuring text widths in
        /// pixels.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Maps a detail text box's position in detail.Controls to its spreadsheet column, which is
        /// its left-to-right rank by X position.
        /// </summary>
        private int[] mOrderLookup;

        /// <summary>
        /// When null, the start-date part is left out of the title.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Defaults to also building the spreadsheet.
        /// </summary>
        public ArCalibrationStatusReport(IEnumerable<DranoRio.Reports.CalibrationStatusData> data, string filteredBy, TimeZoneInfo timeZone)
            : this(data, filteredBy, timeZone, true)
        { }

        public ArCalibrationStatusReport(IEnumerable<DranoRio.Reports.CalibrationStatusData> data, string filteredBy, TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();
            mCalibrationStatusData = data;
            mFilteredBy = filteredBy;
            // Each caption goes into both the page-header box and the matching detail box;
            // OnReportStart reads the detail boxes' text back as the spreadsheet's column
            // headings.
            boxIdHeader.Text = Common.Resources.GUIStrings.BoxID;
            BoxId.Text = Common.Resources.GUIStrings.BoxID;
            toolIdHeader.Text = Common.Resources.GUIStrings.ToolID;
            ToolId.Text = Common.Resources.GUIStrings.ToolID;
            toolNameHeader.Text = Common.Resources.GUIStrings.ToolName;
            ToolName.Text = Common.Resources.GUIStrings.ToolName;
            partNumberHeader.Text = Common.Resources.GUIStrings.PartNumber;
            PartNumber.Text = Common.Resources.GUIStrings.PartNumber;
            drawerHeader.Text = Common.Resources.GUIStrings.DrawerAbbrev;
            Drawer.Text = Common.Resources.GUIStrings.DrawerAbbrev;
            calibrationDateHeader.Text = Common.Resources.GUIStrings.CalibrationDate;
            CalibrationDate.Text = Common.Resources.GUIStrings.CalibrationDate;
            // Shows the current time converted from UTC to the given zone, followed by the zone's
            // standard name.
            dateRun.Text = string.Format("{0} : {1}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString(), timeZone.StandardName);
            mGenerateExcel = generateExcel;
            if (mGenerateExcel)
            {
                SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                System.Windows.Forms.Label myLabel = new System.Windows.Forms.Label();
                // A Graphics from an unshown Label gives MeasureString a device to measure
                // against; with PageUnit set to Pixel, widths come back in pixels.
                g = myLabel.CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }

        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (ARControl item in this.detail.Controls)
                {
                    if (item is TextBox)
                    {
                        TextBox currentTextBox = (TextBox)item;
                        // Detail controls are read in the same order used to build the lookup, so
                        // the counter picks the right column.
                        int columnIndex = mOrderLookup[mColumnIndex];
                        int currentColWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width;
                        // Pixel width is scaled by 14.4 and capped, e.g. a 70 px string gives
                        // 1008, unless that exceeds MAX_EXCEL_COL_WIDTH.
                        int stringWidth = (int)(g.MeasureString(currentTextBox.Text, currentTextBox.Font).Width * 14.4);
                        if (stringWidth > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            stringWidth = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }
                        // Columns only grow: the widest heading or value seen so far wins.
                        currentColWidth = currentColWidth > stringWidth ? currentColWidth : stringWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width = currentColWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).SetValue(currentTextBox.Text);
                        mColumnIndex++;
                    }
                }
                // Every formatted detail section becomes exactly one spreadsheet row.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        private IEnumerable<DranoRio.Reports.CalibrationStatusData> GetIEnumerableData()
        {
            return mCalibrationStatusData;
        }

        /// <summary>
        /// Runs before the first FetchData; the field names must match the detail boxes' DataField
        /// values for binding.
        /// </summary>
        private void OnDataInitialize(Object sender, EventArgs e)
        {
            this.Fields.Add("BoxId");
            this.Fields.Add("ToolId");
            this.Fields.Add("ToolName");
            this.Fields.Add("PartNumber");
            this.Fields.Add("Drawer");
            this.Fields.Add("CalibrationDate");
            

            /* Set the enumerator to the data */
            this.mDatasource = this.GetIEnumerableData().GetEnumerator();
            // Also set at report start.
            this.filteringBy.Text = mFilteredBy;
        }

        /// <summary>
        /// Setting EOF to true ends the detail loop; with empty data the first call ends it,
        /// leaving only the title and heading rows in the spreadsheet.
        /// </summary>
        private void OnFetchData(object sender, FetchEventArgs eArgs)
        {
            /* move to the next record */
            if (mDatasource.MoveNext())
            {
                /* Add data for the current record */
                this.Fields["BoxId"].Value = this.mDatasource.Current.BoxId;
                this.Fields["ToolId"].Value = this.mDatasource.Current.ToolId;
                this.Fields["ToolName"].Value = this.mDatasource.Current.ToolName;
                this.Fields["PartNumber"].Value = this.mDatasource.Current.PartNumber;
                this.Fields["Drawer"].Value = this.mDatasource.Current.Drawer;
                this.Fields["CalibrationDate"].Value = this.mDatasource.Current.CalibrationDate;
                eArgs.EOF = false;
            }
            else
            {
                eArgs.EOF = true;
            }
        }

        private void OnReportStart(Object sender, EventArgs e)
        {
            // Builds e.g. "Title: Start = 1/2/2024, End = 1/31/2024" using the culture's short
            // date format, or "Title: End = ..." when StartDate is null.
            this.reportTitle.Text = string.Format("{0}: {1}{2}", Common.Resources.GUIStrings.CalibrationStatusReportTitle, this.StartDate.HasValue ? string.Format("{0} = {1}, ", Common.Resources.GUIStrings.StartDate, this.StartDate.Value.ToString("d")) : string.Empty, string.Format("{0} = {1}", Common.Resources.GUIStrings.EndDate, this.EndDate.ToString("d")));
            this.Document.Printer.PrinterName = "";
            this.filteringBy.Text = mFilteredBy;
        
            if (mGenerateExcel)
            {
                // Built once per instance, so rerunning the report reuses the same lookup.
                if(mOrderLookup == null)
                {
                    // Example: X positions in control order 3.145, 4.448, 1.125, 5.323, 2.588, 0
                    // rank as 3, 4, 1, 5, 2, 0, so the first control goes to column 3.
                    var xOrder = new List<float>();
                    foreach (ARControl item in this.detail.Controls)
                    {
                        if (item is TextBox)
                        {
                            xOrder.Add(item.Location.X);
                        }
                    }
                    // used to rebuild the lookup table correctly without using sortedlist
                    mOrderLookup = xOrder.Select((x, i) => new KeyValuePair<float, int>(x, i))
                                        .OrderBy(t => t.Key)
                                        .Select((t, i) => new KeyValuePair<int, int>(t.Value, i))
                                        .OrderBy(s => s.Key)
                                        .Select(s => s.Value)
                                        .ToArray();
                }
                
                // A new workbook per run means a rerun does not append to the previous output.
                SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                mRowIndex = 0;
                // Rows 0 to 2 hold the title, the filter text and the run time, all in column 0.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(this.reportTitle.Text);
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(this.filteringBy.Text);
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(2, 0).SetValue(this.dateRun.Text);
                // Row 3 stays blank; column headings go on row 4.
                mRowIndex = 4;
                foreach (ARControl item in this.detail.Controls)
                {
                    if (item is TextBox)
                    {
                        TextBox currentTextBox = (TextBox)item;
                        int columnIndex = mOrderLookup[mColumnIndex];
                        int currentColWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontSize = 12;
                        // Text is measured in the same bold 12 pt font applied to the heading
                        // cell; heading widths are not capped, unlike detail widths.
                        Font f = new Font(SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontName, 12, FontStyle.Bold);
                        int stringWidth = (int)(g.MeasureString(currentTextBox.Text, f).Width * 14.4);
                        currentColWidth = currentColWidth > stringWidth ? currentColWidth : stringWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width = currentColWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).SetValue(currentTextBox.Text);
                        mColumnIndex++;
                    }
                }
                mRowIndex++;
                mColumnIndex = 0;
            }
        }
        /// <summary>
        /// Only passes through to the base class; the Graphics created in the constructor is not
        /// released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the sections and controls and wires the handlers: ReportStart, DataInitialize,
        /// FetchData and detail Format. Each page-header box shares its Left and width with its
        /// detail box so captions sit over their values.
        /// </summary>
        private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArCalibrationStatusReport));
			this.pageHeader = new GrapeCity.ActiveReports.SectionReportModel.PageHeader();
			this.boxIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.partNumberHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.drawerHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.dateRun = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.toolIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.toolNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.calibrationDateHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
			this.PartNumber = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.ToolId = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.BoxId = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.ToolName = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.Drawer = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.CalibrationDate = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.pageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
			this.PageNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.reportHeader1 = new GrapeCity.ActiveReports.SectionReportModel.ReportHeader();
			this.reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
			this.reportFooter1 = new GrapeCity.ActiveReports.SectionReportModel.ReportFooter();
			((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.drawerHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.toolIdHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.calibrationDateHeader)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PartNumber)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ToolId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BoxId)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ToolName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Drawer)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CalibrationDate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// pageHeader
			// 
			this.pageHeader.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.boxIdHeader,
            this.partNumberHeader,
            this.drawerHeader,
            this.dateRun,
            this.toolIdHeader,
            this.toolNameHeader,
            this.calibrationDateHeader});
			this.pageHeader.Height = 0.5629167F;
			this.pageHeader.Name = "pageHeader";
			// 
			// boxIdHeader
			// 
			this.boxIdHeader.Height = 0.1979167F;
			this.boxIdHeader.Left = 1.125F;
			this.boxIdHeader.Name = "boxIdHeader";
			this.boxIdHeader.Style = "background-color: LightGrey";
			this.boxIdHeader.Text = "textBox1";
			this.boxIdHeader.Top = 0.365F;
			this.boxIdHeader.Width = 1.391F;
			// 
			// partNumberHeader
			// 
			this.partNumberHeader.Height = 0.1979167F;
			this.partNumberHeader.Left = 3.145F;
			this.partNumberHeader.Name = "partNumberHeader";
			this.partNumberHeader.Style = "background-color: LightGrey";
			this.partNumberHeader.Text = "textBox1";
			this.partNumberHeader.Top = 0.365F;
			this.partNumberHeader.Width = 1.218999F;
			// 
			// drawerHeader
			// 
			this.drawerHeader.Height = 0.1979167F;
			this.drawerHeader.Left = 2.588F;
			this.drawerHeader.Name = "drawerHeader";
			this.drawerHeader.Style = "background-color: LightGrey";
			this.drawerHeader.Text = "textBox1";
			this.drawerHeader.Top = 0.365F;
			this.drawerHeader.Width = 0.493F;
			// 
			// dateRun
			// 
			this.dateRun.Height = 0.1979167F;
			this.dateRun.Left = 0F;
			this.dateRun.Name = "dateRun";
			this.dateRun.Text = "textBox1";
			this.dateRun.Top = 0.083F;
			this.dateRun.Width = 6F;
			// 
			// toolIdHeader
			// 
			this.toolIdHeader.Height = 0.1979167F;
			this.toolIdHeader.Left = 4.448F;
			this.toolIdHeader.Name = "toolIdHeader";
			this.toolIdHeader.Style = "background-color: LightGrey";
			this.toolIdHeader.Text = "textBox1";
			this.toolIdHeader.Top = 0.365F;
			this.toolIdHeader.Width = 0.8130001F;
			// 
			// toolNameHeader
			// 
			this.toolNameHeader.Height = 0.1979167F;
			this.toolNameHeader.Left = 5.323F;
			this.toolNameHeader.Name = "toolNameHeader";
			this.toolNameHeader.Style = "background-color: LightGrey";
			this.toolNameHeader.Text = "textBox1";
			this.toolNameHeader.Top = 0.365F;
			this.toolNameHeader.Width = 5.166999F;
			// 
			// calibrationDateHeader
			// 
			this.calibrationDateHeader.Height = 0.1979167F;
			this.calibrationDateHeader.Left = 0F;
			this.calibrationDateHeader.Name = "calibrationDateHeader";
			this.calibrationDateHeader.Style = "background-color: LightGrey";
			this.calibrationDateHeader.Text = "textBox1";
			this.calibrationDateHeader.Top = 0.365F;
			this.calibrationDateHeader.Width = 1.027F;
			// 
			// detail
			// 
			this.detail.CanShrink = true;
			this.detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.PartNumber,
            this.ToolId,
            this.BoxId,
            this.ToolName,
            this.Drawer,
            this.CalibrationDate});
			this.detail.Name = "detail";
			this.detail.Format += new System.EventHandler(this.OnDetailFormat);
			// 
			// PartNumber
			// 
			this.PartNumber.CanShrink = true;
			this.PartNumber.DataField = "PartNumber";
			this.PartNumber.Height = 0.1534722F;
			this.PartNumber.Left = 3.145F;
			this.PartNumber.Name = "PartNumber";
			this.PartNumber.Style = "color: Black; text-align: left";
			this.PartNumber.Text = "PartNumber";
			this.PartNumber.Top = 0F;
			this.PartNumber.Width = 1.218666F;
			// 
			// ToolId
			// 
			this.ToolId.CanShrink = true;
			this.ToolId.DataField = "ToolId";
			this.ToolId.Height = 0.1534722F;
			this.ToolId.Left = 4.448F;
			this.ToolId.Name = "ToolId";
			this.ToolId.Style = "color: Black; text-align: left";
			this.ToolId.Text = "ToolId";
			this.ToolId.Top = 0F;
			this.ToolId.Width = 0.8125415F;
			// 
			// BoxId
			// 
			this.BoxId.CanShrink = true;
			this.BoxId.DataField = "BoxId";
			this.BoxId.Height = 0.1534722F;
			this.BoxId.Left = 1.125F;
			this.BoxId.Name = "BoxId";
			this.BoxId.Style = "color: Black; text-align: left";
			this.BoxId.Text = "BoxId";
			this.BoxId.Top = 0F;
			this.BoxId.Width = 1.391F;
			// 
			// ToolName
			// 
			this.ToolName.CanShrink = true;
			this.ToolName.DataField = "ToolName";
			this.ToolName.Height = 0.1534722F;
			this.ToolName.Left = 5.323F;
			this.ToolName.Name = "ToolName";
			this.ToolName.Style = "color: Black; text-align: left";
			this.ToolName.Text = "ToolName";
			this.ToolName.Top = 0F;
			this.ToolName.Width = 5.166542F;
			// 
			// Drawer
			// 
			this.Drawer.CanShrink = true;
			this.Drawer.DataField = "Drawer";
			this.Drawer.Height = 0.1534722F;
			this.Drawer.Left = 2.588F;
			this.Drawer.Name = "Drawer";
			this.Drawer.Style = "color: Black; text-align: left";
			this.Drawer.Text = "Drawer";
			this.Drawer.Top = 0F;
			this.Drawer.Width = 0.4926109F;
			// 
			// CalibrationDate
			// 
			this.CalibrationDate.CanShrink = true;
			this.CalibrationDate.DataField = "CalibrationDate";
			this.CalibrationDate.Height = 0.1534722F;
			this.CalibrationDate.Left = 0F;
			this.CalibrationDate.Name = "CalibrationDate";
			this.CalibrationDate.OutputFormat = resources.GetString("CalibrationDate.OutputFormat");
			this.CalibrationDate.Style = "color: Black; text-align: left";
			this.CalibrationDate.Text = "Cal Date";
			this.CalibrationDate.Top = 0F;
			this.CalibrationDate.Width = 1.026917F;
			// 
			// pageFooter
			// 
			this.pageFooter.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.PageNumber1});
			this.pageFooter.Height = 0.2504722F;
			this.pageFooter.Name = "pageFooter";
			// 
			// PageNumber1
			// 
			this.PageNumber1.CanGrow = false;
			this.PageNumber1.Height = 0.1534722F;
			this.PageNumber1.Left = 9.056001F;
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
			this.reportHeader1.Height = 0.4583333F;
			this.reportHeader1.Name = "reportHeader1";
			// 
			// reportTitle
			// 
			this.reportTitle.Height = 0.2F;
			this.reportTitle.Left = 0F;
			this.reportTitle.Name = "reportTitle";
			this.reportTitle.Text = "textBox1";
			this.reportTitle.Top = 0F;
			this.reportTitle.Width = 8F;
			// 
			// filteringBy
			// 
			this.filteringBy.Height = 0.1979167F;
			this.filteringBy.Left = 0F;
			this.filteringBy.Name = "filteringBy";
			this.filteringBy.Text = "textBox1";
			this.filteringBy.Top = 0.26F;
			this.filteringBy.Width = 8F;
			// 
			// reportFooter1
			// 
			this.reportFooter1.Name = "reportFooter1";
			// 
			// ArCalibrationStatusReport
			// 
			this.MasterReport = false;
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
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Arial; font-style: normal; text-decoration: none; font-weight: normal; " +
                        "font-size: 10pt; color: Black", "Normal"));
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 16pt; font-weight: bold", "Heading1", "Normal"));
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Times New Roman; font-size: 14pt; font-weight: bold; " +
                        "font-style: italic", "Heading2", "Normal"));
			this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 13pt; font-weight: bold", "Heading3", "Normal"));
			this.FetchData += new GrapeCity.ActiveReports.SectionReport.FetchEventHandler(this.OnFetchData);
			this.ReportStart += new System.EventHandler(this.OnReportStart);
			this.DataInitialize += new System.EventHandler(this.OnDataInitialize);
			((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.partNumberHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.drawerHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.toolIdHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.toolNameHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.calibrationDateHeader)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PartNumber)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ToolId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BoxId)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ToolName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Drawer)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CalibrationDate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		/// <summary>
		/// Assigned in InitializeComponent, so they are null until it has run in the constructor.
		/// </summary>
		private GrapeCity.ActiveReports.SectionReportModel.PageHeader pageHeader;
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        private GrapeCity.ActiveReports.SectionReportModel.PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.ReportHeader reportHeader1;
        private GrapeCity.ActiveReports.SectionReportModel.ReportFooter reportFooter1;
        private TextBox PageNumber1;
        private TextBox reportTitle;
        private TextBox PartNumber;
        private TextBox ToolId;
        private TextBox BoxId;
        private TextBox ToolName;
        private TextBox Drawer;
        private TextBox CalibrationDate;
        private TextBox boxIdHeader;
        private TextBox toolIdHeader;
        private TextBox toolNameHeader;
        private TextBox partNumberHeader;
        private TextBox drawerHeader;
        private TextBox calibrationDateHeader;
        private TextBox dateRun;
        private TextBox filteringBy;
    }
}
