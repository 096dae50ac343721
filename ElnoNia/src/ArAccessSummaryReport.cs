/*
 * Renders an access summary as an ActiveReports section report, with one detail row per item
 * showing box name, employee name and access count, and can mirror the same content into a
 * SpreadBuilder workbook. The report engine drives the flow. DataInitialize registers the three
 * fields and opens an enumerator over the supplied data, FetchData pulls one item per call until
 * it runs out, and each detail Format copies that row into the sheet. When the workbook is on,
 * ReportStart must run before any detail Format, because it builds the column lookup, creates a
 * fresh workbook and writes the title, filter and header rows. These handlers share the row and
 * column cursors.
 */
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using Common.Constants;
using System.Collections.Generic;
using System.Linq;
using DranoRio.Reports;
using DranoRio.DisplayClasses;
using Common.Resources;
using System.Drawing;
using GrapeCity.SpreadBuilder;

namespace ElnoNia
{
    public class ArAccessSummaryReport : SectionReport
    {
        /// <summary>
        /// Opened in OnDataInitialize and advanced once per OnFetchData call; it stays null until
        /// the report initializes its data.
        /// </summary>
        private System.Collections.Generic.IEnumerator<AccessSummaryData> mDatasource;

        private IEnumerable<AccessSummaryData> mAccessSummaryData;
        private string mFilteredBy = string.Empty;
        private TimeZoneInfo mTimeZone;
        private bool mGenerateExcel;
        public Workbook SpreadBuilderExcelWorkBook { get; protected set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Next sheet row to write; OnReportStart leaves it at 4 after the title, filter and header
        /// rows.
        /// </summary>
        private int mRowIndex;
        /// <summary>
        /// Position within the current row, counted over the detail textboxes in control order; it
        /// is translated to a sheet column through mOrderLookup and reset to 0 after each row.
        /// </summary>
        private int mColumnIndex;
        private const int SHEET_INDEX = 0;
        /// <summary>
        /// Surface used to measure text when sizing sheet columns; it is created and used only when
        /// the workbook is enabled.
        /// </summary>
        private Graphics g;

        /// <summary>
        /// Maps each detail textbox's index in detail.Controls to its sheet column, so columns
        /// follow the left-to-right layout rather than control order.
        /// </summary>
        private int[] mOrderLookup;

        /// <summary>
        /// Convenience overload that turns workbook output on.
        /// </summary>
        public ArAccessSummaryReport(IEnumerable<AccessSummaryData> data, string filteredBy, TimeZoneInfo timeZone) : this(data, filteredBy, timeZone, true)
        {
        }

        public ArAccessSummaryReport(IEnumerable<AccessSummaryData> data, string filteredBy, TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();

            mAccessSummaryData = data;
            mFilteredBy = filteredBy;

            // Header and detail textboxes get the same caption; OnReportStart copies the detail
            // captions into the sheet's header row, since no data has been bound yet at that
            // point.
            boxNameHeader.Text = GUIStrings.BoxName;
            BoxName.Text = GUIStrings.BoxName;

            employeeNameHeader.Text = GUIStrings.EmployeeName;
            EmployeeName.Text = GUIStrings.EmployeeName;

            accessesHeader.Text = GUIStrings.AccessesHeader;
            Accesses.Text = GUIStrings.AccessesHeader;
            // Run time is taken now in UTC, converted into the given zone and labelled with that
            // zone's standard name.
            dateRun.Text = $"{TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString()} : {timeZone.StandardName}";
            mTimeZone = timeZone;

            mGenerateExcel = generateExcel;

            if (mGenerateExcel)
            {
                SpreadBuilderExcelWorkBook = new Workbook();

                // A throwaway label supplies a Graphics object so text widths can be measured in
                // pixels.
                System.Windows.Forms.Label l = new System.Windows.Forms.Label();
                g = l.CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }


        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (ARControl c in detail.Controls)
                {
                    if (c is TextBox)
                    {
                        // Translates this control's position in the collection into its
                        // left-to-right sheet column.
                        int columnIndex = mOrderLookup[mColumnIndex];
                        int colWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width;

                        TextBox textbox = (TextBox)c;

                        // The pixel width of the bound text is scaled by 14.4 and then capped; for
                        // example, 50 px becomes 720 unless that exceeds MAX_EXCEL_COL_WIDTH.
                        int width = (int)(g.MeasureString(textbox.Text, textbox.Font).Width * 14.4);
                        if (width > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            width = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }

                        // A column only ever widens, so it ends up fitting the widest text written
                        // to it.
                        colWidth = colWidth > width ? colWidth : width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width = colWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).SetValue(textbox.Text);

                        mColumnIndex++;
                    }
                }
                // Moves to the next row and restarts at lookup index 0 for the next record.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        private IEnumerable<AccessSummaryData> GetIEnumerableData()
        {
            return mAccessSummaryData;
        }

        private void OnDataInitialize(object sender, EventArgs e)
        {
            Fields.Add("BoxName");
            Fields.Add("EmployeeName");
            Fields.Add("Accesses");

            mDatasource = GetIEnumerableData().GetEnumerator();
            filteringBy.Text = mFilteredBy;
        }

        private void OnFetchData(object sender, FetchEventArgs eArgs)
        {
            // Each call consumes one item; when MoveNext fails, EOF ends the report, so empty data
            // yields no detail rows.
            if (mDatasource.MoveNext())
            {
                Fields["BoxName"].Value = mDatasource.Current.BoxName;
                Fields["EmployeeName"].Value = mDatasource.Current.EmployeeName;
                Fields["Accesses"].Value = mDatasource.Current.Accesses;
                eArgs.EOF = false;
            }
            else
                eArgs.EOF = true;
        }

        private void OnReportEnd(object sender, EventArgs e)
        {
        }

        private void OnReportStart(object sender, EventArgs e)
        {
            // StartDate and EndDate are treated as UTC and shown in the report's zone using the
            // short "g" date-time format.
            reportTitle.Text = $"{GUIStrings.AccessSummaryReportTitle}: {GUIStrings.StartDate} = {TimeZoneInfo.ConvertTimeFromUtc(StartDate, mTimeZone).ToString("g")}, {GUIStrings.EndDate} = {TimeZoneInfo.ConvertTimeFromUtc(EndDate, mTimeZone).ToString("g")}";
            filteringBy.Text = mFilteredBy;

            Document.Printer.PrinterName = "";

            if (mGenerateExcel)
            {
                // Built on the first run and reused by later runs of the same instance.
                if (mOrderLookup == null)
                {
                    List<float> xPositions = new List<float>();

                    foreach (ARControl c in detail.Controls)
                    {
                        if (c is TextBox)
                        {
                            xPositions.Add(c.Location.X);
                        }
                    }

                    // Traced with the designer layout: the controls are Accesses (x 5.771),
                    // EmployeeName (2.818) and BoxName (0) at indices 0, 1 and 2. Sorting by x
                    // ranks them 2, 1 and 0, and re-sorting by original index gives [2, 1, 0], so
                    // BoxName lands in column 0 and Accesses in column 2.
                    mOrderLookup = xPositions
                        .Select((x, i) => new KeyValuePair<float, int>(x, i))
                        .OrderBy(t => t.Key)
                        .Select((t, i) => new KeyValuePair<int, int>(t.Value, i))
                        .OrderBy(s => s.Key)
                        .Select(s => s.Value).ToArray();
                }

                // Each run starts with a new workbook, so rows from an earlier run are not kept;
                // the rows below address sheet SHEET_INDEX.
                SpreadBuilderExcelWorkBook = new Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                mRowIndex = 0;

                // Row 0 holds the title in 14pt bold and row 1 holds the filter text, both in
                // column 0.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(reportTitle.Text);
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(filteringBy.Text);

                // Row 2 is left blank; the header row goes at 3 and data starts at 4.
                mRowIndex = 3;

                foreach (ARControl c in detail.Controls)
                {
                    if (c is TextBox)
                    {
                        int columnIndex = mOrderLookup[mColumnIndex];
                        int colWidth = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width;

                        TextBox textbox = (TextBox)c;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontSize = 12;

                        // Header cells are bold 12pt, so their width is measured with a matching
                        // font rather than the textbox's own font.
                        Font f = new Font(SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontName, 12, FontStyle.Bold);
                        int width = (int)(g.MeasureString(textbox.Text, f).Width * 14.4);

                        colWidth = colWidth > width ? colWidth : width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width = colWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).SetValue(textbox.Text);

                        mColumnIndex++;
                    }

                }

                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the sections and wires the FetchData, ReportStart, ReportEnd, DataInitialize
        /// and detail Format handlers. The detail textboxes' DataField values match the field names
        /// added in OnDataInitialize, and their Left positions decide the sheet column order.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArAccessSummaryReport));
            this.pageHeader = new GrapeCity.ActiveReports.SectionReportModel.PageHeader();
            this.boxNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.employeeNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.accessesHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.dateRun = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
            this.Accesses = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.EmployeeName = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxName = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.pageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
            this.PageNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportHeader1 = new GrapeCity.ActiveReports.SectionReportModel.ReportHeader();
            this.reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportFooter1 = new GrapeCity.ActiveReports.SectionReportModel.ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(this.boxNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.employeeNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.accessesHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Accesses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // pageHeader
            // 
            this.pageHeader.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.boxNameHeader,
            this.employeeNameHeader,
            this.accessesHeader,
            this.dateRun});
            this.pageHeader.Height = 0.53125F;
            this.pageHeader.Name = "pageHeader";
            // 
            // boxNameHeader
            // 
            this.boxNameHeader.Height = 0.1979167F;
            this.boxNameHeader.Left = 0F;
            this.boxNameHeader.Name = "boxNameHeader";
            this.boxNameHeader.Style = "background-color: LightGrey";
            this.boxNameHeader.Text = "textBox1";
            this.boxNameHeader.Top = 0.333F;
            this.boxNameHeader.Width = 2.75F;
            // 
            // employeeNameHeader
            // 
            this.employeeNameHeader.Height = 0.1979167F;
            this.employeeNameHeader.Left = 2.818F;
            this.employeeNameHeader.Name = "employeeNameHeader";
            this.employeeNameHeader.Style = "background-color: LightGrey";
            this.employeeNameHeader.Text = "textBox1";
            this.employeeNameHeader.Top = 0.333F;
            this.employeeNameHeader.Width = 2.86F;
            // 
            // accessesHeader
            // 
            this.accessesHeader.Height = 0.1979167F;
            this.accessesHeader.Left = 5.771F;
            this.accessesHeader.Name = "accessesHeader";
            this.accessesHeader.Style = "background-color: LightGrey";
            this.accessesHeader.Text = "textBox1";
            this.accessesHeader.Top = 0.333F;
            this.accessesHeader.Width = 2.094F;
            // 
            // dateRun
            // 
            this.dateRun.Height = 0.1979167F;
            this.dateRun.Left = 0F;
            this.dateRun.Name = "dateRun";
            this.dateRun.Text = "textBox1";
            this.dateRun.Top = 0.07300001F;
            this.dateRun.Width = 5F;
            // 
            // detail
            // 
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.Accesses,
            this.EmployeeName,
            this.BoxName});
            this.detail.Name = "detail";
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            // 
            // Accesses
            // 
            this.Accesses.CanShrink = true;
            this.Accesses.DataField = "Accesses";
            this.Accesses.Height = 0.209F;
            this.Accesses.Left = 5.771F;
            this.Accesses.Name = "Accesses";
            this.Accesses.Style = "color: Black; text-align: center";
            this.Accesses.Text = "Accesses";
            this.Accesses.Top = 0F;
            this.Accesses.Width = 2.094F;
            // 
            // EmployeeName
            // 
            this.EmployeeName.CanShrink = true;
            this.EmployeeName.DataField = "EmployeeName";
            this.EmployeeName.Height = 0.209F;
            this.EmployeeName.Left = 2.818F;
            this.EmployeeName.Name = "EmployeeName";
            this.EmployeeName.Style = "color: Black; text-align: left";
            this.EmployeeName.Text = "EmployeeName";
            this.EmployeeName.Top = 0F;
            this.EmployeeName.Width = 2.859722F;
            // 
            // BoxName
            // 
            this.BoxName.CanShrink = true;
            this.BoxName.DataField = "BoxName";
            this.BoxName.Height = 0.209F;
            this.BoxName.Left = 0F;
            this.BoxName.Name = "BoxName";
            this.BoxName.Style = "color: Black; text-align: left";
            this.BoxName.Text = "BoxName";
            this.BoxName.Top = 0F;
            this.BoxName.Width = 2.75F;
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
            this.PageNumber1.Height = 0.1569444F;
            this.PageNumber1.Left = 7.127F;
            this.PageNumber1.Name = "PageNumber1";
            this.PageNumber1.Style = "background-color: White; color: Black; text-align: left";
            this.PageNumber1.SummaryRunning = GrapeCity.ActiveReports.SectionReportModel.SummaryRunning.All;
            this.PageNumber1.SummaryType = GrapeCity.ActiveReports.SectionReportModel.SummaryType.PageCount;
            this.PageNumber1.Text = "PageNumber";
            this.PageNumber1.Top = 0.093F;
            this.PageNumber1.Width = 0.6631944F;
            // 
            // reportHeader1
            // 
            this.reportHeader1.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.reportTitle,
            this.filteringBy});
            this.reportHeader1.Height = 0.5937499F;
            this.reportHeader1.Name = "reportHeader1";
            // 
            // reportTitle
            // 
            this.reportTitle.Height = 0.1979167F;
            this.reportTitle.Left = 0F;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Text = "textBox1";
            this.reportTitle.Top = 0.052F;
            this.reportTitle.Width = 7.865F;
            // 
            // filteringBy
            // 
            this.filteringBy.Height = 0.1979167F;
            this.filteringBy.Left = 0.49F;
            this.filteringBy.Name = "filteringBy";
            this.filteringBy.Text = "textBox1";
            this.filteringBy.Top = 0.323F;
            this.filteringBy.Width = 7.375F;
            // 
            // reportFooter1
            // 
            this.reportFooter1.Name = "reportFooter1";
            // 
            // Report
            // 
            this.MasterReport = false;
            this.PageSettings.Margins.Bottom = 0.5F;
            this.PageSettings.Margins.Left = 0.25F;
            this.PageSettings.Margins.Right = 0.25F;
            this.PageSettings.Margins.Top = 0.5F;
            this.PageSettings.PaperHeight = 11F;
            this.PageSettings.PaperWidth = 8.5F;
            this.PrintWidth = 7.96875F;
            this.Sections.Add(this.reportHeader1);
            this.Sections.Add(this.pageHeader);
            this.Sections.Add(this.detail);
            this.Sections.Add(this.pageFooter);
            this.Sections.Add(this.reportFooter1);
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Arial; font-style: normal; text-decoration: none; font-weight: normal; font" +
                        "-size: 10pt; color: Black", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 16pt; font-weight: bold", "Heading1", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Times New Roman; font-size: 14pt; font-weight: bold; font-style: " +
                        "italic", "Heading2", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 13pt; font-weight: bold", "Heading3", "Normal"));
            this.FetchData += new GrapeCity.ActiveReports.SectionReport.FetchEventHandler(this.OnFetchData);
            this.ReportStart += new System.EventHandler(this.OnReportStart);
            this.ReportEnd += new System.EventHandler(this.OnReportEnd);
            this.DataInitialize += new System.EventHandler(this.OnDataInitialize);
            ((System.ComponentModel.ISupportInitialize)(this.boxNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.employeeNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.accessesHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Accesses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #region ActiveReport Designer generated fields
        private GrapeCity.ActiveReports.SectionReportModel.PageHeader pageHeader;
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        private GrapeCity.ActiveReports.SectionReportModel.PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PageNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.ReportHeader reportHeader1;
        private TextBox reportTitle;
        private GrapeCity.ActiveReports.SectionReportModel.ReportFooter reportFooter1;
        private TextBox Accesses;
        private TextBox EmployeeName;
        private TextBox BoxName;
        private TextBox boxNameHeader;
        private TextBox employeeNameHeader;
        private TextBox accessesHeader;
        private TextBox dateRun;
        private TextBox filteringBy;
        #endregion

        /// <summary>
        /// Treats two event entries as equal only when both have a non-null Device and Employee and
        /// each pair matches with ==; an entry missing either one equals nothing, not even itself.
        /// </summary>
        internal class MyEventLogComparer : EqualityComparer<EventDisplay>
        {
            public override bool Equals(EventDisplay x, EventDisplay y)
            {
                return x.Device != null && y.Device != null && x.Employee != null && y.Employee != null &&
                    x.Device == y.Device && x.Employee == y.Employee;
            }

            public override int GetHashCode(EventDisplay obj)
            {
                // A null item hashes to 0; otherwise the hash combines the item's Device and Employee.
                if (obj == null)
                {
                    return 0;
                }

                return (obj.Device == null ? 0 : obj.Device.GetHashCode()) ^ (obj.Employee == null ? 0 : obj.Employee.GetHashCode());
            }
        }
    }
}
