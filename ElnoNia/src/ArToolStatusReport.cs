/*
 * Builds a landscape tool status report from a sequence of tool records and, when requested, also
 * copies its rows into a one-sheet spreadsheet workbook. The constructor sets localized column
 * captions and a run timestamp. The report engine then fires ReportStart, DataInitialize and
 * FetchData, and the detail Format event runs once per fetched record. ReportStart writes the
 * title, filter, date and header row to the workbook, and each detail Format appends one data row.
 * Both share the row and column cursors and a lookup that maps each detail text box to a
 * spreadsheet column by its horizontal position.
 */
using DranoRio.Reports;
using Common.Resources;
using Common.Constants;

namespace ElnoNia
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using GrapeCity.SpreadBuilder;

    /// <summary>
    /// Summary description for ArToolStatus.
    /// </summary>
    public class ArToolStatusReport : GrapeCity.ActiveReports.SectionReport
    {
        #region Fields

        /// <summary>
        /// Created in OnDataInitialize and advanced one record per OnFetchData call, so it must not
        /// be used before DataInitialize has run.
        /// </summary>
        private IEnumerator<ToolStatusData> mDatasource;
        private IEnumerable<ToolStatusData> mToolStatusData;
        private string mFilteredBy;
        private bool mGenerateExcel;
        /// <summary>
        /// Next spreadsheet row to write: 0 to 2 for title, filter and date, 4 for the header row,
        /// and 5 onward for one row per record.
        /// </summary>
        private int mRowIndex;
        /// <summary>
        /// Counts text boxes visited within the current row; it is an index into mOrderLookup, not
        /// a spreadsheet column, and is reset to 0 after each row.
        /// </summary>
        private int mColumnIndex;
        private const int SHEET_INDEX = 0;
        /// <summary>
        /// Created only when the workbook is generated, and used only to measure text for column
        /// widths.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Entry i holds the spreadsheet column for the i-th text box in detail.Controls. It is
        /// built once in OnReportStart and reused if the report runs again.
        /// </summary>
        private int[] mOrderLookup;

        #endregion Fields 

        public ArToolStatusReport(IEnumerable<ToolStatusData> toolStatusData, string filteredBy, TimeZoneInfo timeZone) :
            this(toolStatusData, filteredBy, timeZone, true)
        {
        }

        /// <summary>
        /// When generateExcel is false, no workbook or measuring graphics are created, and the
        /// Excel branches in the event handlers are skipped.
        /// </summary>
        public ArToolStatusReport(IEnumerable<ToolStatusData> toolStatusData, string filteredBy, TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();

            mToolStatusData = toolStatusData;
            mFilteredBy = filteredBy;
            reportTitle.Text = GUIStrings.ToolStatusReportTitle;
            toolIdHeader.Text = GUIStrings.ToolID;
            // The detail text boxes also get the caption text because OnReportStart copies their
            // Text into the spreadsheet header row before any record has been bound.
            ToolId1.Text = GUIStrings.ToolID;
            boxNameHeader.Text = GUIStrings.BoxName;
            BoxName1.Text = GUIStrings.BoxName;
            partNumberHeader.Text = GUIStrings.PartNumber;
            PartNumber1.Text = GUIStrings.PartNumber;
            toolNameHeader.Text = GUIStrings.ToolName;
            ToolName1.Text = GUIStrings.ToolName;
            drawerHeader.Text = GUIStrings.DrawerAbbrev;
            Drawer1.Text = GUIStrings.DrawerAbbrev;
            statusHeader.Text = GUIStrings.Status;
            Status.Text = GUIStrings.Status;

            // The current UTC time is converted to the given zone and labelled with that zone's
            // StandardName.
            dateRun.Text = string.Format(@"{0} : {1}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString(), timeZone.StandardName);

            mGenerateExcel = generateExcel;
            if (mGenerateExcel)
            {
                SpreadBuilderExcelWorkBook = new Workbook();
                var lbl = new Label();
                // A throwaway Label provides a Graphics object in pixel units, so that
                // MeasureString results can be scaled into column widths.
                g = lbl.CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }

        #region Event Handlers

       
        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (var control in detail.Controls)
                {
                    if (control is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        // Maps the visit order of the text box to its left-to-right column, so
                        // cells line up with the printed layout even though detail.Controls is not
                        // in position order.
                        var col = mOrderLookup[mColumnIndex];
                        // populate .xlsx
                        var width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)col).Width;
                            // just in case width was already increased
                        var textbox = (GrapeCity.ActiveReports.SectionReportModel.TextBox)control;
                        // get size of text in pixels then convert to width
                        var colWidth = (int)(g.MeasureString(textbox.Text, textbox.Font).Width * 14.4);
                        // Data cells are capped at the configured maximum width, so a very long
                        // value cannot widen its column past it.
                        if (colWidth > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            colWidth = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }
                        // A column only ever grows. It keeps the widest of the header and every
                        // row measured so far, so one short value does not shrink it.
                        width = (width > colWidth) ? width : colWidth;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)col).Width = width;

                        // add row data to spreadbuilder worksheet
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, col).SetValue(textbox.Text);
                        mColumnIndex++; // done with this cell on the current row, move to next (to right)
                    }
                }
                // Runs once per detail section, so each fetched record produces exactly one
                // spreadsheet row.
                mRowIndex++; // done with the current row, move on to next row
                mColumnIndex = 0; // reset column to left most position
            }
        }

        private IEnumerable<ToolStatusData> GetIEnumerableData()
        {
            return mToolStatusData;
        }

        /// <summary>
        /// Registers the six field names that OnFetchData fills. The names must match each text
        /// box's DataField for the detail section to bind.
        /// </summary>
        private void OnDataInitialize(object sender, EventArgs e)
        {
            // Initialize the fields collection, so we can assign data to it.
            Fields.Add("ToolId");
            Fields.Add("BoxName");
            Fields.Add("PartNumber");
            Fields.Add("ToolName");
            Fields.Add("Drawer");
            Fields.Add("Status");

            mDatasource = GetIEnumerableData().GetEnumerator();

            filteringBy.Text = mFilteredBy;
        }

        /// <summary>
        /// Each call moves to the next record and copies its six properties into the fields. When
        /// the sequence is empty, the first call sets EOF to true and no detail rows are produced.
        /// </summary>
        private void OnFetchData(object sender, GrapeCity.ActiveReports.SectionReport.FetchEventArgs eArgs)
        {
            // An EOF value of False mean there are more records, just like an ADO recordset.
            if (mDatasource.MoveNext())
            {
                Fields["ToolId"].Value = mDatasource.Current.ToolId;
                Fields["BoxName"].Value = mDatasource.Current.BoxName;
                Fields["PartNumber"].Value = mDatasource.Current.PartNumber;
                Fields["ToolName"].Value = mDatasource.Current.ToolName;
                Fields["Drawer"].Value = mDatasource.Current.Drawer;
                Fields["Status"].Value = mDatasource.Current.Status;
                eArgs.EOF = false;
            }
            else
            {
                eArgs.EOF = true;
            }
        }

        private void OnReportStart(object sender, EventArgs e)
        {
            Document.Printer.PrinterName = string.Empty;
            filteringBy.Text = mFilteredBy;

            if (mGenerateExcel)
            {
                // Ranks the X positions of the detail text boxes. Example with the designer
                // layout, in Controls order Drawer1 1.428, Status 8.49, PartNumber1 1.872,
                // BoxName1 0, ToolName1 3.8, ToolId1 3.238: sorting gives BoxName1, Drawer1,
                // PartNumber1, ToolId1, ToolName1, Status. Re-sorting by original index then
                // yields [1,5,2,0,4,3].
                if (mOrderLookup == null)
                {
                    var data = new List<float>();
                    foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl control in detail.Controls)
                    {
                        if (control is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                        {
                            data.Add(control.Location.X);
                        }
                    }
                    // The first Select pairs each X with its original index. Ordering by X and
                    // taking the new position gives each box its rank. Ordering back by original
                    // index, and keeping only the rank, gives the lookup.
                    mOrderLookup = data.Select((x, i) => new KeyValuePair<float, int>(x, i))
                                           .OrderBy(t => t.Key)
                                           .Select((t, i) => new KeyValuePair<int, int>(t.Value, i))
                                           .OrderBy(s => s.Key)
                                           .Select(s => s.Value)
                                           .ToArray();
                }

                // add new worksheet
                SpreadBuilderExcelWorkBook = new Workbook();
                // A fresh workbook is built on every report start, replacing the one from the
                // constructor, so a re-run does not append to an earlier sheet.
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                mRowIndex = 0; // start at top of worksheet

                //add report header info to spreadbuilder worksheet
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14.0;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(reportTitle.Text);
                

                //add date/time info to spreadbuilder worksheet
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(filteringBy.Text);
                // Row 3 is left empty to separate the report information from the header row at
                // row 4.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(2, 0).SetValue(dateRun.Text);
                
                //start header columns   two rows down
                mRowIndex = 4; // skip 2 lines

                //add report header info to spreadbuilder worksheet
                foreach (var control in detail.Controls)
                {
                    if (control is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        var colNdx = mOrderLookup[mColumnIndex];
                        // populate .xlsx
                        var width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colNdx).Width;
                        var textbox = (GrapeCity.ActiveReports.SectionReportModel.TextBox)control;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colNdx).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colNdx).FontSize = 12.0;
                        // The header text is measured in a bold 12-point font to match the cell
                        // style, so the column fits the heading. The header width is not capped,
                        // unlike the data cells.
                        var boldStyle = new Font(SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colNdx).FontName, 12.0f, FontStyle.Bold);

                        // get size of text in pixels then convert to width
                        var colWidth = (int)(g.MeasureString(textbox.Text, boldStyle).Width * 14.4);
                        width = (width > colWidth) ? width : colWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colNdx).Width = width;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colNdx).SetValue(textbox.Text);
                        mColumnIndex++;
                    }
                }

                mRowIndex++; // now go to next row down
                // Leaves the cursors at row 5, column index 0, ready for the first OnDetailFormat
                // call.
                mColumnIndex = 0; // set to left most column
            }
        }

        #endregion Event Handlers 

        #region Properties

        /// <summary>
        /// Holds the workbook built during the last report run; it is null when Excel output was
        /// not requested.
        /// </summary>
        public GrapeCity.SpreadBuilder.Workbook SpreadBuilderExcelWorkBook { get; protected set; }

        #endregion Properties 

        #region Methods (2) 

        // Protected Methods (1) 

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        // Private Methods (1) 

        #region Designer generated code

        private GrapeCity.ActiveReports.SectionReportModel.PageHeader pageHeader;
        /// <summary>
        /// The order of text boxes in this section's Controls decides the visit order in both
        /// spreadsheet loops. Adding or removing a text box here changes the positions used by
        /// mOrderLookup.
        /// </summary>
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        private GrapeCity.ActiveReports.SectionReportModel.PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox toolIdHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox boxNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox partNumberHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox toolNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox drawerHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox statusHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Drawer1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Status;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PartNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxName1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolName1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolId1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PageNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.ReportHeader reportHeader1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox reportTitle;
        private GrapeCity.ActiveReports.SectionReportModel.ReportFooter reportFooter1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox dateRun;
        /// <summary>
        /// Its Text is assigned from mFilteredBy in both OnReportStart and OnDataInitialize, and
        /// OnReportStart copies it into spreadsheet row 1.
        /// </summary>
        private GrapeCity.ActiveReports.SectionReportModel.TextBox filteringBy;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArToolStatusReport));
            pageHeader = new GrapeCity.ActiveReports.SectionReportModel.PageHeader();
            boxNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            partNumberHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            toolNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            drawerHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            statusHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            dateRun = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            toolIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
            Drawer1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            Status = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            PartNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            BoxName1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            ToolName1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            ToolId1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            pageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
            PageNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            reportHeader1 = new GrapeCity.ActiveReports.SectionReportModel.ReportHeader();
            reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            reportFooter1 = new GrapeCity.ActiveReports.SectionReportModel.ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(boxNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(partNumberHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(toolNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(drawerHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(statusHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(toolIdHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(Drawer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(Status)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(PartNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(BoxName1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ToolName1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(ToolId1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(PageNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(filteringBy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            //
            // pageHeader
            //
            this.pageHeader.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.boxNameHeader,
            this.partNumberHeader,
            this.toolNameHeader,
            this.drawerHeader,
            this.statusHeader,
            this.dateRun,
            this.toolIdHeader});
            this.pageHeader.Height = 0.5209167F;
            this.pageHeader.Name = "pageHeader";
            //
            // boxNameHeader
            //
            this.boxNameHeader.Height = 0.1979167F;
            this.boxNameHeader.Left = 0F;
            this.boxNameHeader.Name = "boxNameHeader";
            this.boxNameHeader.Style = "background-color: LightGrey";
            this.boxNameHeader.Text = "textBox1";
            this.boxNameHeader.Top = 0.323F;
            this.boxNameHeader.Width = 1.428F;
            //
            // partNumberHeader
            //
            this.partNumberHeader.Height = 0.1979167F;
            this.partNumberHeader.Left = 1.872F;
            this.partNumberHeader.Name = "partNumberHeader";
            this.partNumberHeader.Style = "background-color: LightGrey";
            this.partNumberHeader.Text = "textBox1";
            this.partNumberHeader.Top = 0.323F;
            this.partNumberHeader.Width = 1.366F;
            //
            // toolNameHeader
            //
            this.toolNameHeader.Height = 0.1979167F;
            this.toolNameHeader.Left = 3.8F;
            this.toolNameHeader.Name = "toolNameHeader";
            this.toolNameHeader.Style = "background-color: LightGrey";
            this.toolNameHeader.Text = "textBox1";
            this.toolNameHeader.Top = 0.323F;
            this.toolNameHeader.Width = 4.690001F;
            //
            // drawerHeader
            //
            this.drawerHeader.Height = 0.1979167F;
            this.drawerHeader.Left = 1.428F;
            this.drawerHeader.Name = "drawerHeader";
            this.drawerHeader.Style = "background-color: LightGrey";
            this.drawerHeader.Text = "textBox1";
            this.drawerHeader.Top = 0.323F;
            this.drawerHeader.Width = 0.4439995F;
            //
            // statusHeader
            //
            this.statusHeader.Height = 0.1979167F;
            this.statusHeader.Left = 8.490001F;
            this.statusHeader.Name = "statusHeader";
            this.statusHeader.Style = "background-color: LightGrey";
            this.statusHeader.Text = "textBox1";
            this.statusHeader.Top = 0.323F;
            this.statusHeader.Width = 1.997F;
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
            // toolIdHeader
            //
            this.toolIdHeader.Height = 0.1979167F;
            this.toolIdHeader.Left = 3.238F;
            this.toolIdHeader.Name = "toolIdHeader";
            this.toolIdHeader.Style = "background-color: LightGrey";
            this.toolIdHeader.Text = "textBox1";
            this.toolIdHeader.Top = 0.323F;
            this.toolIdHeader.Width = 0.562F;
            //
            // detail
            //
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.Drawer1,
            this.Status,
            this.PartNumber1,
            this.BoxName1,
            this.ToolName1,
            this.ToolId1});
            this.detail.Name = "detail";
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            //
            // Drawer1
            //
            this.Drawer1.CanShrink = true;
            this.Drawer1.DataField = "Drawer";
            this.Drawer1.Height = 0.209F;
            this.Drawer1.Left = 1.428F;
            this.Drawer1.Name = "Drawer1";
            this.Drawer1.Style = "color: Black; text-align: center";
            this.Drawer1.Text = "Drawer";
            this.Drawer1.Top = 0F;
            this.Drawer1.Width = 0.4444444F;
            //
            // Status
            //
            this.Status.CanShrink = true;
            this.Status.DataField = "Status";
            this.Status.Height = 0.209F;
            this.Status.Left = 8.490001F;
            this.Status.Name = "Status";
            this.Status.Style = "color: Black; text-align: left";
            this.Status.Text = "Status";
            this.Status.Top = 0F;
            this.Status.Width = 1.997F;
            //
            // PartNumber1
            //
            this.PartNumber1.CanShrink = true;
            this.PartNumber1.DataField = "PartNumber";
            this.PartNumber1.Height = 0.209F;
            this.PartNumber1.Left = 1.872F;
            this.PartNumber1.Name = "PartNumber1";
            this.PartNumber1.Style = "color: Black; text-align: left";
            this.PartNumber1.Text = "PartNumber";
            this.PartNumber1.Top = 0F;
            this.PartNumber1.Width = 1.366F;
            //
            // BoxName1
            //
            this.BoxName1.CanShrink = true;
            this.BoxName1.DataField = "BoxName";
            this.BoxName1.Height = 0.209F;
            this.BoxName1.Left = 0F;
            this.BoxName1.Name = "BoxName1";
            this.BoxName1.Style = "color: Black; text-align: left";
            this.BoxName1.Text = "BoxName";
            this.BoxName1.Top = 0F;
            this.BoxName1.Width = 1.428F;
            //
            // ToolName1
            //
            this.ToolName1.CanShrink = true;
            this.ToolName1.DataField = "ToolName";
            this.ToolName1.Height = 0.209F;
            this.ToolName1.Left = 3.8F;
            this.ToolName1.Name = "ToolName1";
            this.ToolName1.Style = "color: Black; text-align: left";
            this.ToolName1.Text = "ToolName";
            this.ToolName1.Top = 0F;
            this.ToolName1.Width = 4.690001F;
            //
            // ToolId1
            //
            this.ToolId1.CanShrink = true;
            this.ToolId1.DataField = "ToolId";
            this.ToolId1.Height = 0.209F;
            this.ToolId1.Left = 3.238F;
            this.ToolId1.Name = "ToolId1";
            this.ToolId1.Style = "color: Black; text-align: left";
            this.ToolId1.Text = "ToolId";
            this.ToolId1.Top = 0F;
            this.ToolId1.Width = 0.5625F;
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
            this.PageNumber1.Left = 9.126F;
            this.PageNumber1.Name = "PageNumber1";
            this.PageNumber1.Style = "background-color: White; color: Black; text-align: left";
            this.PageNumber1.SummaryRunning = GrapeCity.ActiveReports.SectionReportModel.SummaryRunning.All;
            this.PageNumber1.SummaryType = GrapeCity.ActiveReports.SectionReportModel.SummaryType.PageCount;
            this.PageNumber1.Text = "PageNumber";
            this.PageNumber1.Top = 0F;
            this.PageNumber1.Width = 0.6631944F;
            //
            // reportHeader1
            //
            this.reportHeader1.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.reportTitle,
            this.filteringBy});
            this.reportHeader1.Height = 0.3541667F;
            this.reportHeader1.Name = "reportHeader1";
            //
            // reportTitle
            //
            this.reportTitle.Height = 0.1979167F;
            this.reportTitle.Left = 0F;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Text = "textBox1";
            this.reportTitle.Top = 0.07300001F;
            this.reportTitle.Width = 3.739F;
            //
            // filteringBy
            //
            this.filteringBy.Height = 0.1979167F;
            this.filteringBy.Left = 5.01F;
            this.filteringBy.Name = "filteringBy";
            this.filteringBy.Text = "textBox1";
            this.filteringBy.Top = 0.07300001F;
            this.filteringBy.Width = 4.998F;
            //
            // reportFooter1
            //
            this.reportFooter1.Name = "reportFooter1";
            //
            // ArToolStatusReport
            //
            this.MasterReport = false;
            this.PageSettings.Margins.Bottom = 0.5F;
            this.PageSettings.Margins.Left = 0.25F;
            this.PageSettings.Margins.Right = 0.25F;
            this.PageSettings.Margins.Top = 0.5F;
            this.PageSettings.Orientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
            this.PageSettings.PaperHeight = 11F;
            this.PageSettings.PaperWidth = 8.5F;
            this.PrintWidth = 10.48717F;
            this.Sections.Add(this.reportHeader1);
            this.Sections.Add(this.pageHeader);
            this.Sections.Add(this.detail);
            this.Sections.Add(this.pageFooter);
            this.Sections.Add(this.reportFooter1);
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Arial; font-style: normal; text-decoration: none; font-weight: normal; " +
                        "font-size: 10pt; color: Black", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 16pt; font-weight: bold", "Heading1", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Times New Roman; font-size: 14pt; font-weight: bold; font-style: italic", "Heading2", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 13pt; font-weight: bold", "Heading3", "Normal"));
            this.FetchData += new GrapeCity.ActiveReports.SectionReport.FetchEventHandler(this.OnFetchData);
            this.ReportStart += new System.EventHandler(this.OnReportStart);
            this.DataInitialize += new System.EventHandler(this.OnDataInitialize);
            ((System.ComponentModel.ISupportInitialize)(boxNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(partNumberHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(toolNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(drawerHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(statusHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(toolIdHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(Drawer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(Status)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(PartNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(BoxName1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ToolName1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(ToolId1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(PageNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(filteringBy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }

        #endregion

        #endregion Methods 
    }
}
