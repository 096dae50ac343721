/*
 * Lays out box inspection records (box name, box ID, inspection date) as an ActiveReports section
 * report and, when Excel output is on, copies the same text into a SpreadBuilder workbook.
 * ReportStart sets the title and works out the column order from the detail text boxes' X
 * positions. It then writes the title, the run time and a header row. DataInitialize registers the
 * fields and opens an enumerator over the data, and each FetchData call moves it one record. Each
 * detail Format event writes the bound text boxes into the next sheet row, using the shared row,
 * column and order state.
 */
using DranoRio.Reports;
using Common.Constants;
using Common.Resources;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.SpreadBuilder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ElnoNia
{
    public class BoxInspectionReport : SectionReport
    {
        #region Public Members..
        public Workbook SpreadBuilderExcelWorkBook { get; protected set; }

        public DateTime EndDate { get; set; }
        #endregion

        #region Private Members..
        /// <summary>
        /// Created in OnDataInitialize and advanced one record per OnFetchData call.
        /// </summary>
        private IEnumerator<BoxInspectionData> mDatasource;
        private IEnumerable<BoxInspectionData> mBoxInspectionData;

        private bool mGenerateExcel;

        /// <summary>
        /// mRowIndex is the next sheet row to write; mColumnIndex counts text boxes within the
        /// current row and is reset to 0 after each row.
        /// </summary>
        private int mRowIndex, mColumnIndex;

        private const int SHEET_INDEX = 0;

        /// <summary>
        /// Pixel-unit graphics used only to measure text for column widths; it exists only when
        /// Excel output is on.
        /// </summary>
        private Graphics g;

        /// <summary>
        /// Maps a text box's position in detail.Controls to its sheet column, so sheet columns
        /// follow the on-page left-to-right order.
        /// </summary>
        private int[] mOrderLookup;
        #endregion

        #region Report Controls..
        private PageHeader pageHeader;
        private Detail detail;
        private PageFooter pageFooter;
        private ReportHeader reportHeader1;
        private TextBox reportTitle;
        private ReportFooter reportFooter1;
        private TextBox BoxName;
        private TextBox BoxId;
        private TextBox InspectionDate;
        private TextBox boxNameHeader;
        private TextBox boxIdHeader;
        private TextBox inspectionDateHeader;
        private TextBox dateRun;
        #endregion

        #region Constructor..
        public BoxInspectionReport(IEnumerable<BoxInspectionData> data, TimeZoneInfo timeZone) : this(data, timeZone, true) { }
        public BoxInspectionReport(IEnumerable<BoxInspectionData> data, TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();
            mBoxInspectionData = data;
            // The detail text boxes get the label text too, because OnReportStart reads them to
            // write the sheet's header row before any data is bound.
            boxNameHeader.Text = GUIStrings.BoxName;
            BoxName.Text = GUIStrings.BoxName;
            boxIdHeader.Text = GUIStrings.BoxID;
            BoxId.Text = GUIStrings.BoxID;
            inspectionDateHeader.Text = GUIStrings.InspectionDate;
            InspectionDate.Text = GUIStrings.InspectionDate;
            // Shows the current UTC time converted to the given zone, followed by the zone's
            // standard name even during daylight time.
            dateRun.Text = string.Format("{0} : {1}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString(), timeZone.StandardName);

            mGenerateExcel = generateExcel;
            if (mGenerateExcel)
            {
                SpreadBuilderExcelWorkBook = new Workbook();

                // The workbook created above is replaced in OnReportStart.
                g = new System.Windows.Forms.Label().CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }
        #endregion

        #region Private Methods..
        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (ARControl control in detail.Controls)
                {
                    if (control is TextBox)
                    {
                        var columnIndex = mOrderLookup[mColumnIndex];
                        var width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width;

                        var textBox = (TextBox)control;
                        // The measured width is scaled by 14.4 and capped at MAX_EXCEL_COL_WIDTH,
                        // so a measured width of 50 becomes 720 unless the cap is lower.
                        var newWidth = (int)(g.MeasureString(textBox.Text, textBox.Font).Width * 14.4);
                        if (newWidth > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            newWidth = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }
                        // Keeps the larger width, so each column only grows and fits the widest
                        // text written to it so far.
                        width = width > newWidth ? width : newWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width = width;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).SetValue(textBox.Text);
                        mColumnIndex++;
                    }
                }
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        private IEnumerable<BoxInspectionData> GetIEnumerableData()
        {
            return mBoxInspectionData;
        }

        #endregion

        #region ActiveReport Events..
        private void OnDataInitialize(object sender, EventArgs e)
        {
            Fields.Add("BoxName");
            Fields.Add("BoxId");
            Fields.Add("InspectionDate");

            // Every data initialization starts a new pass over the same enumerable.
            mDatasource = GetIEnumerableData().GetEnumerator();
        }
        private void OnFetchData(object sender, FetchEventArgs eArgs)
        {
            // move to the next record
            if (mDatasource.MoveNext())
            {
                // set the field value of the next data record
                Fields["BoxName"].Value = mDatasource.Current.BoxName;
                Fields["BoxId"].Value = mDatasource.Current.BoxId;
                Fields["InspectionDate"].Value = mDatasource.Current.InspectionDate;

                // eof is false, data exist in records
                eArgs.EOF = false;
            }
            else  // no more data records exist
            {
                // Setting EOF ends the detail loop; with empty data the first call lands here and
                // no detail rows are written.
                eArgs.EOF = true;
            }
        }
        private void OnReportStart(object sender, EventArgs e)
        {
            reportTitle.Text = $"{Common.Resources.GUIStrings.BoxInspectionReportTitle}: {Common.Resources.GUIStrings.EndDate} = {EndDate.ToString("d")}";
            this.Document.Printer.PrinterName = "";

            if (mGenerateExcel)
            {
                // for ordering
                if (mOrderLookup == null)
                {
                    var headerRelPos = new List<float>();
                    foreach (ARControl control in detail.Controls)
                    {
                        if (control is TextBox)
                        {
                            headerRelPos.Add(control.Location.X);
                        }
                    }
                    // Ranks each text box by X. In detail order BoxName (4.803), BoxId (2) and
                    // InspectionDate (0), the sorted ranks give [2, 1, 0]. That sends BoxName to
                    // column 2 and InspectionDate to column 0. It is built only once and reused on
                    // later runs.
                    mOrderLookup = headerRelPos.Select((x, i) => new KeyValuePair<float, int>(x, i)).OrderBy(t => t.Key).Select((t, i) => new KeyValuePair<int, int>(t.Value, i)).OrderBy(s => s.Key).Select(s => s.Value).ToArray();
                }

                // Each run starts a fresh workbook, dropping rows from any earlier run.
                SpreadBuilderExcelWorkBook = new Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                mRowIndex = 0;

                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(reportTitle.Text);

                // Row 1 holds the run time, and row 2 stays empty before the header row at 3.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(dateRun.Text);

                mRowIndex = 3;

                foreach (ARControl control in detail.Controls)
                {
                    if (control is TextBox)
                    {
                        var columnIndex = mOrderLookup[mColumnIndex];
                        var width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width;

                        var textBox = (TextBox)control;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontSize = 12;
                        // Measures with the cell's font name at bold 12pt to match the header
                        // styling; unlike detail rows, this width is not capped.
                        var font = new Font(SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).FontName, 12f, FontStyle.Bold);
                        var newWidth = (int)(g.MeasureString(textBox.Text, font).Width * 14.4);

                        width = width > newWidth ? width : newWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)columnIndex).Width = width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, columnIndex).SetValue(textBox.Text);
                        mColumnIndex++;
                    }
                }
                // Data rows begin at row 4, just below the header.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region ActiveReport Designer generated code
        /// <summary>
        /// Builds the layout. The detail text boxes are added in BoxName, BoxId, InspectionDate
        /// order but placed right to left, which is why mOrderLookup reorders them. The header
        /// boxes share each column's Left and Width. Also hooks the Format, FetchData, ReportStart
        /// and DataInitialize handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BoxInspectionReport));
            this.pageHeader = new PageHeader();
            this.inspectionDateHeader = new TextBox();
            this.dateRun = new TextBox();
            this.boxIdHeader = new TextBox();
            this.boxNameHeader = new TextBox();
            this.detail = new Detail();
            this.BoxName = new TextBox();
            this.BoxId = new TextBox();
            this.InspectionDate = new TextBox();
            this.pageFooter = new PageFooter();
            this.reportHeader1 = new ReportHeader();
            this.reportTitle = new TextBox();
            this.reportFooter1 = new ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(this.inspectionDateHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InspectionDate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // pageHeader
            // 
            this.pageHeader.Controls.AddRange(new ARControl[] {
            this.inspectionDateHeader,
            this.dateRun,
            this.boxIdHeader,
            this.boxNameHeader});
            this.pageHeader.Height = 0.533f;
            this.pageHeader.Name = "pageHeader";
            // 
            // inspectionDateHeader
            // 
            this.inspectionDateHeader.Height = 0.1979167f;
            this.inspectionDateHeader.Left = 0f;
            this.inspectionDateHeader.Name = "inspectionDateHeader";
            this.inspectionDateHeader.Style = "background-color: LightGrey; color: Black";
            this.inspectionDateHeader.Text = "InspectionDate";
            this.inspectionDateHeader.Top = 0.333f;
            this.inspectionDateHeader.Width = 1.916f;
            // 
            // dateRun
            // 
            this.dateRun.Height = 0.1979167f;
            this.dateRun.Left = 0f;
            this.dateRun.Name = "dateRun";
            this.dateRun.Style = "color: Black";
            this.dateRun.Text = "dateRun";
            this.dateRun.Top = 0.062f;
            this.dateRun.Width = 5f;
            // 
            // boxIdHeader
            // 
            this.boxIdHeader.Height = 0.1979167f;
            this.boxIdHeader.Left = 2f;
            this.boxIdHeader.Name = "boxIdHeader";
            this.boxIdHeader.Style = "background-color: LightGrey; color: Black";
            this.boxIdHeader.Text = "BoxId";
            this.boxIdHeader.Top = 0.333f;
            this.boxIdHeader.Width = 2.73f;
            // 
            // boxNameHeader
            // 
            this.boxNameHeader.Height = 0.2f;
            this.boxNameHeader.Left = 4.803f;
            this.boxNameHeader.Name = "boxNameHeader";
            this.boxNameHeader.Style = "background-color: LightGrey; color: Black";
            this.boxNameHeader.Text = "BoxName";
            this.boxNameHeader.Top = 0.333f;
            this.boxNameHeader.Width = 2.697f;
            // 
            // detail
            // 
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new ARControl[] {
            this.BoxName,
            this.BoxId,
            this.InspectionDate});
            this.detail.Name = "detail";
            this.detail.RepeatToFill = true;
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            // 
            // BoxName
            // 
            this.BoxName.CanShrink = true;
            this.BoxName.DataField = "BoxName";
            this.BoxName.Height = 0.1979167f;
            this.BoxName.Left = 4.803f;
            this.BoxName.Name = "BoxName";
            this.BoxName.Style = "color: Black";
            this.BoxName.Text = "BoxName";
            this.BoxName.Top = 0f;
            this.BoxName.Width = 2.697f;
            // 
            // BoxId
            // 
            this.BoxId.CanShrink = true;
            this.BoxId.DataField = "BoxId";
            this.BoxId.Height = 0.1979167f;
            this.BoxId.Left = 2f;
            this.BoxId.Name = "BoxId";
            this.BoxId.Style = "color: Black";
            this.BoxId.Text = "BoxId";
            this.BoxId.Top = 0f;
            this.BoxId.Width = 2.73f;
            // 
            // InspectionDate
            // 
            this.InspectionDate.CanShrink = true;
            this.InspectionDate.DataField = "InspectionDate";
            this.InspectionDate.Height = 0.1979167f;
            this.InspectionDate.Left = 0f;
            this.InspectionDate.Name = "InspectionDate";
            this.InspectionDate.OutputFormat = resources.GetString("InspectionDate.OutputFormat");
            this.InspectionDate.Style = "color: Black";
            this.InspectionDate.Text = "InspectionDate";
            this.InspectionDate.Top = 0f;
            this.InspectionDate.Width = 1.916f;
            // 
            // pageFooter
            // 
            this.pageFooter.Name = "pageFooter";
            // 
            // reportHeader1
            // 
            this.reportHeader1.Controls.AddRange(new ARControl[] {
            this.reportTitle});
            this.reportHeader1.Height = 0.2919167f;
            this.reportHeader1.Name = "reportHeader1";
            // 
            // reportTitle
            // 
            this.reportTitle.Height = 0.1979167f;
            this.reportTitle.Left = 0f;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Style = "color: Black";
            this.reportTitle.Text = "Box Inspection Report";
            this.reportTitle.Top = 0.094f;
            this.reportTitle.Width = 4.01f;
            // 
            // reportFooter1
            // 
            this.reportFooter1.Name = "reportFooter1";
            // 
            // BoxInspectionReport
            // 
            this.MasterReport = false;
            this.PageSettings.Margins.Bottom = 0.5f;
            this.PageSettings.Margins.Left = 0.5f;
            this.PageSettings.Margins.Right = 0.5f;
            this.PageSettings.Margins.Top = 0.5f;
            this.PageSettings.PaperHeight = 11f;
            this.PageSettings.PaperWidth = 8.5f;
            this.PrintWidth = 7.500001f;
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
            ((System.ComponentModel.ISupportInitialize)(this.inspectionDateHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxIdHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.boxNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InspectionDate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
    }
}
