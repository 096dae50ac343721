/*
 * Builds a section report of device access rows, each showing an employee, a device and a source,
 * and can mirror the same content into a SpreadBuilder workbook. ReportStart writes the title,
 * filter text and run date into the first sheet, then a bold header row taken from the detail text
 * boxes. DataInitialize opens an enumerator over the supplied rows, FetchData advances it once per
 * record, and each detail Format copies the bound text boxes into the next sheet row. mRowIndex,
 * mColumnIndex, mOrderLookup and the measuring Graphics are shared by these handlers, and column
 * widths only ever grow to fit the widest text seen.
 */
using DranoRio.Reports;
using GrapeCity.ActiveReports;
using GrapeCity.SpreadBuilder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ElnoNia
{
    public class DeviceAccess : SectionReport
    {
        /// <summary>
        /// Enumerator opened in OnDataInitialize and advanced by OnFetchData; it must exist before
        /// the first fetch.
        /// </summary>
        private System.Collections.Generic.IEnumerator<DeviceAccessData> mDatasource;
        private IEnumerable<DeviceAccessData> mDeviceAccessData;
        private string mFilteredBy;
        private bool mGenerateExcel;
        private int mRowIndex;
        private int mColumnIndex;
        private const int SHEET_INDEX = 0;
        private Graphics g;
        /// <summary>
        /// Maps each detail text box, in the order of detail.Controls, to its left-to-right rank,
        /// which is used as its sheet column.
        /// </summary>
        int[] mOrderLookup;

        public Workbook SpreadBuilderExcelWorkBook { get; protected set; }

        /// <summary>
        /// Same as the full constructor with Excel generation switched on.
        /// </summary>
        public DeviceAccess(IEnumerable<DeviceAccessData> data, string filteredBy, TimeZoneInfo timeZone)
            : this(data, filteredBy, timeZone, true)
        { }

        public DeviceAccess(IEnumerable<DeviceAccessData> data, string filteredBy, TimeZoneInfo timeZone, bool generateExcel)
        {
            InitializeComponent();
            mDeviceAccessData = data;
            mFilteredBy = filteredBy;

            EmployeeHeader.Text = Common.Resources.GUIStrings.Employee;
            BoxNameHeader.Text = Common.Resources.GUIStrings.BoxName;
            SourceHeader.Text = Common.Resources.GUIStrings.Source;
            // Shows the current time converted from UTC into the given zone, always labelled with
            // that zone's StandardName.
            dateRun.Text = string.Format("{0} : {1}", TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString(), timeZone.StandardName);

            mGenerateExcel = generateExcel;
            if (mGenerateExcel)
            {
                this.SpreadBuilderExcelWorkBook = new Workbook();
                System.Windows.Forms.Label label = new System.Windows.Forms.Label();
                // Graphics from a throwaway label, used only to measure text in pixels for column
                // widths; it is created only when Excel output is on, so g stays null otherwise.
                g = label.CreateGraphics();
                g.PageUnit = GraphicsUnit.Pixel;
            }
        }

        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl n in detail.Controls)
                {
                    if (n is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        // Uses the text box's rank, not its position in Controls, so the sheet
                        // columns follow the on-page left-to-right order.
                        int colIdx = mOrderLookup[mColumnIndex];
                        int width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIdx).Width;

                        GrapeCity.ActiveReports.SectionReportModel.TextBox cell = (GrapeCity.ActiveReports.SectionReportModel.TextBox)n;
                        // The measured pixel width is scaled by 14.4, and the larger of the old
                        // and new widths is kept, so a column never shrinks.
                        int newWidth = (int)(g.MeasureString(cell.Text, cell.Font).Width * 14.4);
                        width = width > newWidth ? width : newWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIdx).Width = width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIdx).SetValue(cell.Text);

                        mColumnIndex++;
                    }
                }
                mRowIndex++;
                // Resetting here makes the next detail row start again at the first text box.
                mColumnIndex = 0;
            }
        }

        private System.Collections.Generic.IEnumerable<DeviceAccessData> GetIEnumerableData()
        {
            return mDeviceAccessData;
        }

        private void OnDataInitialize(object sender, EventArgs e)
        {
            //define fields
            this.Fields.Add("Employee");
            this.Fields.Add("Device");
            this.Fields.Add("Source");

            this.mDatasource = this.GetIEnumerableData().GetEnumerator();
        }

        private void OnFetchData(object sender, FetchEventArgs eArgs) 
        {
            if (this.mDatasource.MoveNext())
            {
                // These field names match the DataField values of the detail text boxes, so
                // "Device" feeds the BoxName box.
                this.Fields["Employee"].Value = this.mDatasource.Current.Employee;
                this.Fields["Device"].Value = this.mDatasource.Current.Device;
                this.Fields["Source"].Value = this.mDatasource.Current.Source;
                eArgs.EOF = false;
            }
            else
            {
                // Setting EOF ends the detail loop once the enumerator is exhausted; an empty
                // sequence yields no detail rows.
                eArgs.EOF = true;
            }
        }

        private void OnReportStart(object sender, EventArgs e)
        {
            this.reportTitle.Text = Common.Resources.GUIStrings.DeviceAccessTitle;
            this.filteringBy.Text = mFilteredBy;
            //so the user is always prompted to pick a printer when printing
            this.Document.Printer.PrinterName = "";

            if (mGenerateExcel)
            {
                // Computed only once per instance and reused when the report runs again.
                if (mOrderLookup == null)
                {
                    List<float> locations = new List<float>();
                    foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl c in detail.Controls)
                    {
                        if (c is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                        {
                            locations.Add(c.Location.X);
                        }
                    }
                    // Ranks each text box by X. For X = [2.614, 0.083, 5.427], sorting gives
                    // indexes 1, 0, 2 with ranks 0, 1, 2; sorting back by index gives [1, 0, 2].
                    mOrderLookup = locations.Select((x, i) => new KeyValuePair<float, int>(x, i)).OrderBy(t => t.Key).Select((t, i) => new KeyValuePair<int, int>(t.Value, i)).OrderBy(s => s.Key).Select(s => s.Value).ToArray();
                }

                // A new workbook on every run, so rows from an earlier run are not carried over.
                this.SpreadBuilderExcelWorkBook = new Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                mRowIndex = 0;

                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).SetValue(this.reportTitle.Text);
                // Rows 0 to 2 hold the title, the filter text and the run date, all in column 0.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(1, 0).SetValue(this.filteringBy.Text);
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(2, 0).SetValue(this.dateRun.Text);
                // Row 3 is left blank, and the column headers go on row 4.
                mRowIndex = 4;

                foreach (GrapeCity.ActiveReports.SectionReportModel.ARControl n in detail.Controls)
                {
                    // The header texts come from the detail text boxes' current Text, since no
                    // record has been bound yet at report start.
                    if (n is GrapeCity.ActiveReports.SectionReportModel.TextBox)
                    {
                        int colIdx = mOrderLookup[mColumnIndex];
                        int width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIdx).Width;

                        GrapeCity.ActiveReports.SectionReportModel.TextBox cell = (GrapeCity.ActiveReports.SectionReportModel.TextBox)n;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIdx).FontBold = true;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIdx).FontSize = 12;
                        // Measures with a 12pt bold font so the width fits the bold header styling
                        // set just above, not the text box's own font.
                        Font font = new Font(SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIdx).FontName, 12, FontStyle.Bold);
                        int newWidth = (int)(g.MeasureString(cell.Text, font).Width * 14.4);
                        width = width > newWidth ? width : newWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIdx).Width = width;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIdx).SetValue(cell.Text);

                        mColumnIndex++;
                    }
                }

                mRowIndex++;
                // Leaves the data rows starting on row 5 with the column counter at zero, the
                // state OnDetailFormat expects.
                mColumnIndex = 0;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region ActiveReports Designer generated code 
        private GrapeCity.ActiveReports.SectionReportModel.PageHeader pageHeader;
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        private GrapeCity.ActiveReports.SectionReportModel.PageFooter pageFooter;
        private GrapeCity.ActiveReports.SectionReportModel.ReportHeader reportHeader1;
        private GrapeCity.ActiveReports.SectionReportModel.ReportFooter reportFooter1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox PageNumber1;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox reportTitle;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox filteringBy;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox EmployeeHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxNameHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox SourceHeader;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Employee;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox BoxName;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox Source;
        private GrapeCity.ActiveReports.SectionReportModel.TextBox dateRun;
        /// <summary>
        /// The Left values of Employee, BoxName and Source set in this method decide their Excel
        /// column order through mOrderLookup.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DeviceAccess));
            this.pageHeader = new GrapeCity.ActiveReports.SectionReportModel.PageHeader();
            this.EmployeeHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxNameHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.SourceHeader = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.detail = new GrapeCity.ActiveReports.SectionReportModel.Detail();
            this.Employee = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.BoxName = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.Source = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.pageFooter = new GrapeCity.ActiveReports.SectionReportModel.PageFooter();
            this.PageNumber1 = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportHeader1 = new GrapeCity.ActiveReports.SectionReportModel.ReportHeader();
            this.reportTitle = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.filteringBy = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.dateRun = new GrapeCity.ActiveReports.SectionReportModel.TextBox();
            this.reportFooter1 = new GrapeCity.ActiveReports.SectionReportModel.ReportFooter();
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxNameHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SourceHeader)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Employee)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Source)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // pageHeader
            // 
            this.pageHeader.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.EmployeeHeader,
            this.BoxNameHeader,
            this.SourceHeader});
            this.pageHeader.Height = 0.3020833F;
            this.pageHeader.Name = "pageHeader";
            // 
            // EmployeeHeader
            // 
            this.EmployeeHeader.Height = 0.1979167F;
            this.EmployeeHeader.Left = 0.083F;
            this.EmployeeHeader.Name = "EmployeeHeader";
            this.EmployeeHeader.Style = "background-color: LightGrey; color: Black";
            this.EmployeeHeader.Text = "textBox1";
            this.EmployeeHeader.Top = 0.052F;
            this.EmployeeHeader.Width = 2.469F;
            // 
            // BoxNameHeader
            // 
            this.BoxNameHeader.Height = 0.1979167F;
            this.BoxNameHeader.Left = 2.614F;
            this.BoxNameHeader.Name = "BoxNameHeader";
            this.BoxNameHeader.Style = "background-color: LightGrey; color: Black";
            this.BoxNameHeader.Text = "textBox1";
            this.BoxNameHeader.Top = 0.052F;
            this.BoxNameHeader.Width = 2.75F;
            // 
            // SourceHeader
            // 
            this.SourceHeader.Height = 0.1979167F;
            this.SourceHeader.Left = 5.427F;
            this.SourceHeader.Name = "SourceHeader";
            this.SourceHeader.Style = "background-color: LightGrey; color: Black";
            this.SourceHeader.Text = "textBox1";
            this.SourceHeader.Top = 0.052F;
            this.SourceHeader.Width = 2.459F;
            // 
            // detail
            // 
            this.detail.CanShrink = true;
            this.detail.Controls.AddRange(new GrapeCity.ActiveReports.SectionReportModel.ARControl[] {
            this.Employee,
            this.BoxName,
            this.Source});
            this.detail.Name = "detail";
            this.detail.Format += new System.EventHandler(this.OnDetailFormat);
            // 
            // Employee
            // 
            this.Employee.CanShrink = true;
            this.Employee.DataField = "Employee";
            this.Employee.Height = 0.1979167F;
            this.Employee.Left = 0.08299994F;
            this.Employee.Name = "Employee";
            this.Employee.Style = "color: Black; text-align: left";
            this.Employee.Text = "Employee";
            this.Employee.Top = 0F;
            this.Employee.Width = 2.469F;
            // 
            // BoxName
            // 
            this.BoxName.CanShrink = true;
            this.BoxName.DataField = "Device";
            this.BoxName.Height = 0.1979167F;
            this.BoxName.Left = 2.614F;
            this.BoxName.Name = "BoxName";
            this.BoxName.Style = "color: Black; text-align: left";
            this.BoxName.Text = "Box Name";
            this.BoxName.Top = 0F;
            this.BoxName.Width = 2.75F;
            // 
            // Source
            // 
            this.Source.CanShrink = true;
            this.Source.DataField = "Source";
            this.Source.Height = 0.1979167F;
            this.Source.Left = 5.427F;
            this.Source.Name = "Source";
            this.Source.Style = "color: Black; text-align: left";
            this.Source.Text = "Source";
            this.Source.Top = 0F;
            this.Source.Width = 2.459F;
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
            this.PageNumber1.Left = 7.226F;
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
            this.filteringBy,
            this.dateRun});
            this.reportHeader1.Height = 0.8229167F;
            this.reportHeader1.Name = "reportHeader1";
            // 
            // reportTitle
            // 
            this.reportTitle.Height = 0.1979167F;
            this.reportTitle.Left = 0.083F;
            this.reportTitle.Name = "reportTitle";
            this.reportTitle.Text = "report title";
            this.reportTitle.Top = 0F;
            this.reportTitle.Width = 7.016F;
            // 
            // filteringBy
            // 
            this.filteringBy.Height = 0.1979167F;
            this.filteringBy.Left = 0.083F;
            this.filteringBy.Name = "filteringBy";
            this.filteringBy.Text = "filtering report by...";
            this.filteringBy.Top = 0.282F;
            this.filteringBy.Width = 7.016F;
            // 
            // dateRun
            // 
            this.dateRun.Height = 0.1979167F;
            this.dateRun.Left = 0.083F;
            this.dateRun.Name = "dateRun";
            this.dateRun.Style = "color: Black";
            this.dateRun.Text = "Date Run";
            this.dateRun.Top = 0.552F;
            this.dateRun.Width = 4.948F;
            // 
            // reportFooter1
            // 
            this.reportFooter1.Height = 1.53125F;
            this.reportFooter1.Name = "reportFooter1";
            // 
            // DeviceAccess
            // 
            this.MasterReport = false;
            this.PageSettings.DefaultPaperSize = false;
            this.PageSettings.Margins.Left = 0.25F;
            this.PageSettings.Margins.Right = 0.25F;
            this.PageSettings.Orientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait;
            this.PageSettings.PaperHeight = 11F;
            this.PageSettings.PaperWidth = 8.5F;
            this.PrintWidth = 7.968753F;
            this.Sections.Add(this.reportHeader1);
            this.Sections.Add(this.pageHeader);
            this.Sections.Add(this.detail);
            this.Sections.Add(this.pageFooter);
            this.Sections.Add(this.reportFooter1);
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Arial; font-style: normal; text-decoration: none; font-weight: normal; fon" +
                        "t-size: 10pt; color: Black", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 16pt; font-weight: bold", "Heading1", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-family: Times New Roman; font-size: 14pt; font-weight: bold; font-style: it" +
                        "alic", "Heading2", "Normal"));
            this.StyleSheet.Add(new DDCssLib.StyleSheetRule("font-size: 13pt; font-weight: bold", "Heading3", "Normal"));
            this.FetchData += new GrapeCity.ActiveReports.SectionReport.FetchEventHandler(this.OnFetchData);
            this.ReportStart += new System.EventHandler(this.OnReportStart);
            this.DataInitialize += new System.EventHandler(this.OnDataInitialize);
            ((System.ComponentModel.ISupportInitialize)(this.EmployeeHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxNameHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SourceHeader)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Employee)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.BoxName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Source)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PageNumber1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.reportTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filteringBy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateRun)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

    }
}
