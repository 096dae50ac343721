/*
 * Builds a landscape tool inventory report from a ToolInventoryData sequence and, when Excel
 * output is on, copies the same content into a SpreadBuilder workbook. The report engine drives it
 * through events. OnReportStart resets the workbook and writes the title, run date and a header
 * row. OnDataInitialize registers six fields and opens an enumerator, and OnFetchData copies one
 * item per call into those fields. OnDetailFormat then copies each formatted detail row into the
 * sheet. The handlers share mRowIndex, mColumnIndex and mOrderLookup, and spreadsheet columns
 * follow the left-to-right position of the detail text boxes rather than their order in the
 * Controls collection.
 */
using Common.Resources;
using DranoRio.Reports;
using System;
using Common.Constants;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace ElnoNia
{
    public class ArToolInventoryReport : GrapeCity.ActiveReports.SectionReport
    {
        /// <summary>
        /// Stays null unless Excel output is requested, and is rebuilt on every ReportStart, so
        /// callers should read it only after the report has run.
        /// </summary>
        public GrapeCity.SpreadBuilder.Workbook SpreadBuilderExcelWorkBook { get; protected set; }
        /// <summary>
        /// Opened in OnDataInitialize and advanced once per FetchData call.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ToolInventoryData> mDatasource;
        private bool mGenerateExcel;
        /// <summary>
        /// Next sheet row to write: rows 0 and 1 hold the title and run date, row 3 the header row,
        /// and detail rows start at 4.
        /// </summary>
        private int mRowIndex;
        /// <summary>
        /// Position of the current TextBox among the detail TextBoxes in Controls order; it is used
        /// as an index into mOrderLookup and reset to 0 after each row.
        /// </summary>
        private int mColumnIndex;
        private const int SHEET_INDEX = 0;
        /// <summary>
        /// Only used to measure text for column widths; it is created only when generateExcel is
        /// true, and every use sits behind that flag.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Maps each detail TextBox's Controls-order index to its spreadsheet column; it is
        /// computed once and kept for later runs.
        /// </summary>
        private int[] mOrderLookup;
        private string mFilteredBy;
        private System.Collections.Generic.IEnumerable<ToolInventoryData> mInventoryData;

        /// <summary>
        /// Excel output defaults to on.
        /// </summary>
        public ArToolInventoryReport(IEnumerable<ToolInventoryData> inventory, string filteredBy, TimeZoneInfo timeZone)
            : this(inventory, filteredBy, timeZone, true)
        {
        }

        public ArToolInventoryReport(IEnumerable<ToolInventoryData> inventory, string filteredBy, TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();
            mInventoryData = inventory;
            mFilteredBy = filteredBy;
            reportTitle.Text = GUIStrings.ToolInventoryReport;
            toolIdHeader.Text = GUIStrings.ToolID;
            // The detail text boxes also receive the localized column titles here, because
            // OnReportStart reads their texts for the spreadsheet header row before any record is
            // formatted into them.
            ToolId1.Text = GUIStrings.ToolID;
            textBox2.Text = GUIStrings.BoxID;
            BoxId1.Text = GUIStrings.BoxID;
            textBox3.Text = GUIStrings.ToolName;
            ToolName1.Text = GUIStrings.ToolName;
            textBox4.Text = GUIStrings.PartNumber;
            PartNumber1.Text = GUIStrings.PartNumber;
            textBox5.Text = GUIStrings.BoxName;
            BoxName1.Text = GUIStrings.BoxName;
            textBox6.Text = GUIStrings.DrawerAbbrev;
            Drawer1.Text = GUIStrings.DrawerAbbrev;
            // The run date is converted from UTC to the given zone, and it is always suffixed with
            // the zone's standard name, even during daylight time.
            dateRun.Text = string.Format("{0} : {1}", System.TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString(),timeZone.StandardName);
            this.mGenerateExcel = generateExcel;
            if (this.mGenerateExcel)
            {
                // OnReportStart replaces this workbook with a fresh one.
                this.SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                System.Windows.Forms.Label templabel = new System.Windows.Forms.Label();
                // Pixel units make MeasureString return pixel widths, which are then scaled for
                // the sheet columns.
                g = templabel.CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }

        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (this.mGenerateExcel)
            {
                foreach (ARControl control in detail.Controls)
                {
                    if (control is TextBox)
                    {
                        int colorder = mOrderLookup[mColumnIndex];
                        int width = this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)(colorder)).Width;
                        TextBox textBox = (TextBox)control;
                        // The measured width is scaled by 14.4 and capped at MAX_EXCEL_COL_WIDTH,
                        // and a column only ever widens: text measuring 50 pixels gives 720, and a
                        // column already at 900 stays 900.
                        int strwidth = (int)(g.MeasureString(textBox.Text, textBox.Font).Width * 14.4);
                        strwidth = strwidth > ReportConstants.MAX_EXCEL_COL_WIDTH ? ReportConstants.MAX_EXCEL_COL_WIDTH : strwidth;
                        width = width > strwidth ? width : strwidth;
                        this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)(colorder)).Width = width;
                        this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colorder).SetValue(textBox.Text);
                        mColumnIndex++;
                    }
                }
                // Advance to the next sheet row and restart the column walk for the next record.
                mRowIndex++;
                mColumnIndex = 0;
            }

        }

        private System.Collections.Generic.IEnumerable<ToolInventoryData> GetIEnumerableData()
        {
            return this.mInventoryData;
        }

        private void OnDataInitialize(object sender, EventArgs e)
        {
            Fields.Add("ToolId");
            Fields.Add("BoxId");
            Fields.Add("ToolName");
            Fields.Add("PartNumber");
            Fields.Add("BoxName");
            Fields.Add("Drawer");
            // A null inventory throws NullReferenceException here.
            this.mDatasource = this.GetIEnumerableData().GetEnumerator();
            this.filteringBy.Text = mFilteredBy;
        }

        private void OnFetchData(object sender, FetchEventArgs eArgs)
        {
            // Each call consumes one item; an empty sequence sets EOF on the first call, leaving
            // only the title, date and header rows in the workbook.
            if (this.mDatasource.MoveNext())
            {
                this.Fields["ToolId"].Value = this.mDatasource.Current.ToolId;
                this.Fields["BoxId"].Value = this.mDatasource.Current.BoxId;
                this.Fields["ToolName"].Value = this.mDatasource.Current.ToolName;
                this.Fields["PartNumber"].Value = this.mDatasource.Current.PartNumber;
                this.Fields["BoxName"].Value = this.mDatasource.Current.BoxName;
                this.Fields["Drawer"].Value = this.mDatasource.Current.Drawer;
                eArgs.EOF = false;
            }
            else
            {
                eArgs.EOF = true;
            }
        }

        private void OnReportStart(object sender, EventArgs e)
        {
            this.Document.Printer.PrinterName = "";
            this.filteringBy.Text = mFilteredBy;
            if (this.mGenerateExcel)
            {
                // The lookup depends only on the designer layout, so later runs reuse it.
                if (mOrderLookup == null)
                {
                    List<float> orderlookup = new List<float>();
                    foreach (ARControl control in detail.Controls)
                    {
                        if (control is TextBox)
                        {
                            orderlookup.Add(control.Location.X);
                        }
                    }
                    // Each X is paired with its Controls index and sorted by X to get its
                    // left-to-right rank, then sorted back by Controls index. With the designer
                    // layout (ToolName1 4.229, BoxId1 0, ToolId1 3.531, PartNumber1 2.223, Drawer1
                    // 1.629, BoxName1 8.771) the result is {4, 0, 3, 2, 1, 5}, so BoxId lands in
                    // column 0 and ToolName in column 4. OrderBy is stable, so equal X values keep
                    // their Controls order.
                    this.mOrderLookup = orderlookup.Select((x, i) => new KeyValuePair<float, int>(x, i)).OrderBy(t => t.Key).Select((t, i) => new KeyValuePair<int, int>(t.Value, i)).OrderBy(s => s.Key).Select(s => s.Value).ToArray();
                }

                // A new workbook per run keeps a rerun from writing over or after the previous
                // run's rows.
                this.SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                this.mRowIndex = 0;
                this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(this.mRowIndex, 0).FontBold = true;
                this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(this.mRowIndex, 0).FontSize = 14;
                this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(this.mRowIndex, 0).SetValue(reportTitle.Text + "  " + filteringBy.Text);
                // Row 2 is left empty as a gap before the header row.
                this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(dateRun.Text);

                mRowIndex = 3;
                foreach (ARControl control in detail.Controls)
                {
                    if (control is TextBox)
                    {
                        int colorder = mOrderLookup[mColumnIndex];
                        int width = this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)(colorder)).Width;
                        TextBox textBox = (TextBox)control;
                        this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colorder).FontBold = true;
                        this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colorder).FontSize = 12;
                        System.Drawing.Font font = new Font(this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colorder).FontName, 12f, System.Drawing.FontStyle.Bold);
                        // Header widths are measured in the cell's font at bold 12 pt and, unlike
                        // detail widths, are not capped.
                        int strwidth = (int)(g.MeasureString(textBox.Text, font).Width * 14.4);
                        width = width > strwidth ? width : strwidth;
                        this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)(colorder)).Width = width;
                        this.SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colorder).SetValue(textBox.Text);
                        mColumnIndex++;
                    }
                }
                // Detail rows written by OnDetailFormat start at row 4.
                mRowIndex++;
                mColumnIndex = 0;
            }

        }

        #region ActiveReports Designer generated code

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// The detail text boxes bind to the six fields through DataField, and their Left values
        /// decide the spreadsheet column order in OnReportStart, so moving a box in this layout
        /// also reorders the Excel columns.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArToolInventoryReport));
            this.pageHeader = new GrapeCity.ActiveReports.SectionReportModel.PageHeader();
            this.toolIdHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.textBox2 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.textBox3 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.textBox4 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.textBox5 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.textBox6 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.dateRun = new GrapeCity.ActiveReports.SectionReportModel.Label();
            this.detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
            this.ToolName1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxId1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.ToolId1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.PartNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Drawer1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxName1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.pageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
            this.PageNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportHeader1 = new GrapeCity.ActiveReports.SectionReportModel.ReportHeader();
            this.reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportFooter1 = new GrapeCity.ActiveReports.SectionReportModel.ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(this.toolIdHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolId1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // pageHeader
            // 
            this.pageHeader.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.toolIdHeader,
            this.textBox2,
            this.textBox3,
            this.textBox4,
            this.textBox5,
            this.textBox6,
            this.dateRun});
            this.pageHeader.Height = 0.6049167F;
            this.pageHeader.Name = "pageHeader";
            // 
            // toolIdHeader
            // 
            this.toolIdHeader.Height = 0.1979167F;
            this.toolIdHeader.Left = 3.531F;
            this.toolIdHeader.Name = "toolIdHeader";
            this.toolIdHeader.Style = "background-color: LightGrey";
            this.toolIdHeader.Text = "textBox1";
            this.toolIdHeader.Top = 0.386F;
            this.toolIdHeader.Width = 0.698F;
            // 
            // textBox2
            // 
            this.textBox2.Height = 0.1979167F;
            this.textBox2.Left = 0F;
            this.textBox2.Name = "textBox2";
            this.textBox2.Style = "background-color: LightGrey";
            this.textBox2.Text = "textBox2";
            this.textBox2.Top = 0.386F;
            this.textBox2.Width = 1.629F;
            // 
            // textBox3
            // 
            this.textBox3.Height = 0.1979167F;
            this.textBox3.Left = 4.229F;
            this.textBox3.Name = "textBox3";
            this.textBox3.Style = "background-color: LightGrey";
            this.textBox3.Text = "textBox2";
            this.textBox3.Top = 0.386F;
            this.textBox3.Width = 4.542001F;
            // 
            // textBox4
            // 
            this.textBox4.Height = 0.1979167F;
            this.textBox4.Left = 2.223F;
            this.textBox4.Name = "textBox4";
            this.textBox4.Style = "background-color: LightGrey";
            this.textBox4.Text = "textBox2";
            this.textBox4.Top = 0.386F;
            this.textBox4.Width = 1.308F;
            // 
            // textBox5
            // 
            this.textBox5.Height = 0.1979167F;
            this.textBox5.Left = 8.771001F;
            this.textBox5.Name = "textBox5";
            this.textBox5.Style = "background-color: LightGrey";
            this.textBox5.Text = "textBox2";
            this.textBox5.Top = 0.386F;
            this.textBox5.Width = 1.598001F;
            // 
            // textBox6
            // 
            this.textBox6.Height = 0.1979167F;
            this.textBox6.Left = 1.629F;
            this.textBox6.Name = "textBox6";
            this.textBox6.Style = "background-color: LightGrey";
            this.textBox6.Text = "textBox2";
            this.textBox6.Top = 0.386F;
            this.textBox6.Width = 0.5940001F;
            // 
            // dateRun
            // 
            this.dateRun.Height = 0.1979167F;
            this.dateRun.HyperLink = null;
            this.dateRun.Left = 0F;
            this.dateRun.Name = "dateRun";
            this.dateRun.Text = "label1";
            this.dateRun.Top = 0.08400001F;
            this.dateRun.Width = 6F;
            // 
            // detail
            // 
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.ToolName1,
            this.BoxId1,
            this.ToolId1,
            this.PartNumber1,
            this.Drawer1,
            this.BoxName1});
            this.detail.Name = "detail";
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            // 
            // ToolName1
            // 
            this.ToolName1.CanShrink = true;
            this.ToolName1.DataField = "ToolName";
            this.ToolName1.Height = 0.206F;
            this.ToolName1.Left = 4.229F;
            this.ToolName1.Name = "ToolName1";
            this.ToolName1.Style = "color: Black; text-align: left";
            this.ToolName1.Text = "ToolName";
            this.ToolName1.Top = 0F;
            this.ToolName1.Width = 4.542001F;
            // 
            // BoxId1
            // 
            this.BoxId1.CanShrink = true;
            this.BoxId1.DataField = "BoxId";
            this.BoxId1.Height = 0.206F;
            this.BoxId1.Left = 0F;
            this.BoxId1.Name = "BoxId1";
            this.BoxId1.Style = "color: Black; text-align: left";
            this.BoxId1.Text = "BoxId";
            this.BoxId1.Top = 0F;
            this.BoxId1.Width = 1.629F;
            // 
            // ToolId1
            // 
            this.ToolId1.CanShrink = true;
            this.ToolId1.DataField = "ToolId";
            this.ToolId1.Height = 0.206F;
            this.ToolId1.Left = 3.531F;
            this.ToolId1.Name = "ToolId1";
            this.ToolId1.Style = "color: Black; text-align: left; ddo-shrink-to-fit: none";
            this.ToolId1.Text = "ToolId";
            this.ToolId1.Top = 0F;
            this.ToolId1.Width = 0.6980557F;
            // 
            // PartNumber1
            // 
            this.PartNumber1.CanShrink = true;
            this.PartNumber1.DataField = "PartNumber";
            this.PartNumber1.Height = 0.206F;
            this.PartNumber1.Left = 2.223F;
            this.PartNumber1.Name = "PartNumber1";
            this.PartNumber1.Style = "color: Black; text-align: left";
            this.PartNumber1.Text = "PartNumber";
            this.PartNumber1.Top = 0F;
            this.PartNumber1.Width = 1.308F;
            // 
            // Drawer1
            // 
            this.Drawer1.CanShrink = true;
            this.Drawer1.DataField = "Drawer";
            this.Drawer1.Height = 0.206F;
            this.Drawer1.Left = 1.629F;
            this.Drawer1.Name = "Drawer1";
            this.Drawer1.Style = "color: Black; text-align: left";
            this.Drawer1.Text = "Drawer";
            this.Drawer1.Top = 0F;
            this.Drawer1.Width = 0.5944445F;
            // 
            // BoxName1
            // 
            this.BoxName1.CanShrink = true;
            this.BoxName1.DataField = "BoxName";
            this.BoxName1.Height = 0.206F;
            this.BoxName1.Left = 8.771001F;
            this.BoxName1.Name = "BoxName1";
            this.BoxName1.Style = "color: Black; text-align: left";
            this.BoxName1.Text = "BoxName";
            this.BoxName1.Top = 0F;
            this.BoxName1.Width = 1.597917F;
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
            this.PageNumber1.Left = 9.326F;
            this.PageNumber1.Name = "PageNumber1";
            this.PageNumber1.Style = "background-color: White; color: Black; text-align: left";
            this.PageNumber1.SummaryRunning = GrapeCity.ActiveReports.SectionReportModel.SummaryRunning.All;
            this.PageNumber1.SummaryType = GrapeCity.ActiveReports.SectionReportModel.SummaryType.PageCount;
            this.PageNumber1.Text = "PageNumber";
            this.PageNumber1.Top = 0.097F;
            this.PageNumber1.Width = 0.6597222F;
            // 
            // reportHeader1
            // 
            this.reportHeader1.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.reportTitle,
            this.filteringBy});
            this.reportHeader1.Height = 0.2604167F;
            this.reportHeader1.Name = "reportHeader1";
            // 
            // reportTitle
            // 
            this.reportTitle.Height = 0.1979167F;
            this.reportTitle.Left = 0F;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Text = "textBox1";
            this.reportTitle.Top = 0.062F;
            this.reportTitle.Width = 3.531F;
            // 
            // filteringBy
            // 
            this.filteringBy.Height = 0.1979167F;
            this.filteringBy.Left = 4.552F;
            this.filteringBy.Name = "filteringBy";
            this.filteringBy.Text = "textBox1";
            this.filteringBy.Top = 0.062F;
            this.filteringBy.Width = 5.490001F;
            // 
            // reportFooter1
            // 
            this.reportFooter1.Name = "reportFooter1";
            // 
            // ArToolInventoryReport
            // 
            this.MasterReport = false;
            this.PageSettings.Margins.Bottom = 0.5F;
            this.PageSettings.Margins.Left = 0.25F;
            this.PageSettings.Margins.Right = 0.25F;
            this.PageSettings.Margins.Top = 0.5F;
            this.PageSettings.Orientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
            this.PageSettings.PaperHeight = 11F;
            this.PageSettings.PaperWidth = 8.5F;
            this.PrintWidth = 10.469F;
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
            ((System.ComponentModel.ISupportInitialize)(this.toolIdHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textBox6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolName1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ToolId1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PartNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Drawer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// The page header boxes print the column titles on each page, while the detail boxes
        /// ending in 1 show each record and also supply the spreadsheet header texts.
        /// </summary>
        private GrapeCity.ActiveReports.SectionReportModel.PageHeader pageHeader;
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        private GrapeCity.ActiveReports.SectionReportModel.PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.ReportHeader reportHeader1;
        private GrapeCity.ActiveReports.SectionReportModel.ReportFooter reportFooter1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox reportTitle;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolName1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxId1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox ToolId1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PartNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Drawer1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxName1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PageNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox toolIdHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox textBox2;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox textBox3;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox textBox4;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox textBox5;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox textBox6;
        private GrapeCity.ActiveReports.SectionReportModel.Label dateRun;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox filteringBy;
        #endregion
    }
}
