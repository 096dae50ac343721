/*
 * Builds an ActiveReports section report from a saved layout stream and an EasyQuery query stream,
 * runs the query's SQL into an in-memory DataSet, and can mirror the rendered report into a
 * SpreadBuilder workbook. The constructor loads the layout and fills the data. When Excel output
 * is requested and the layout has exactly one detail section, it also hooks OnReportStart and the
 * detail Format event. OnReportStart orders the columns by detail text box position, starts a
 * fresh workbook, writes header and footer text down column 0 and then bold column titles.
 * OnDetailFormat then writes one row per formatted record. The two handlers share the row and
 * column cursors, the order lookup and the measuring Graphics.
 */
using System;
using Common.Constants;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using AlriTra.Common;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using Korzh.EasyQuery.Db;

namespace ElnoNia
{
    public class CustomReportTemplate : SectionReport
    {
        /// <summary>
        /// First detail section found by the constructor; the Excel handlers are attached only when
        /// it is the sole one.
        /// </summary>
        private GrapeCity.ActiveReports.SectionReportModel.Detail detail;
        /// <summary>
        /// Sheet cursors shared by both handlers: mRowIndex is the next row to write and only grows
        /// during a run, while mColumnIndex counts text boxes within the current row and is reset
        /// to 0 after the title row and after each detail row.
        /// </summary>
        private int mRowIndex, mColumnIndex;

        /// <summary>
        /// Every cell and column write targets this index, which OnReportStart fills with the
        /// workbook's first sheet.
        /// </summary>
        private const int SHEET_INDEX = 0;

        /// <summary>
        /// Null when no Excel handlers were attached; otherwise created in the constructor and
        /// replaced at each report start, so callers read it after Run.
        /// </summary>
        public GrapeCity.SpreadBuilder.Workbook SpreadBuilderExcelWorkBook { get; protected set; }
        // for custom reports we want to conditionally generate the excel sheet where ATC reports will always need to be generated
        private bool mGenerateExcel = true;

        // used to measure text widths
        Graphics g;
        /// <summary>
        /// Maps the i-th detail TextBox, in Controls order, to its spreadsheet column, which is its
        /// rank by left edge; built in the first OnReportStart and reused on later runs.
        /// </summary>
        int[] mOrderLookup;

        public CustomReportTemplate(Stream reportStream, Stream queryStream, string connectionString, bool generateExcel)
        {
            // Sections is only populated after LoadLayout, and the Detail scan below depends on
            // it.
            XmlTextReader reader = new XmlTextReader(reportStream);
            this.LoadLayout(reader);
            reader.Close();

            DbQuery query = new DbQuery();
            DbModel model = new DbModel();
            // LoadDbModel returns the model XML with this connection string written into it, or
            // null when the model file is missing.
            string dbModelXml = LoadDbModel(connectionString);
            model.LoadFromString(dbModelXml);
            query.Model = model;
            query.LoadFromStream(queryStream);

            // GetSqlFromQuery returns null when the query cannot be turned into SQL, and that
            // value goes straight to the adapter.
            string strsql = GetSqlFromQuery(query);

            // The connection closes when the block exits; the DataSet keeps the rows in memory, so
            // the report runs later without a live connection.
            using (SqlConnection sqlconn = new SqlConnection(connectionString))
            {
                sqlconn.Open();
                DataSet ds = new DataSet();
                SqlDataAdapter adapter = new SqlDataAdapter(strsql, sqlconn);
                // All rows land in one table named Temp, and DataMember binds the report to that
                // first table.
                adapter.Fill(ds, "Temp");
                this.DataSource = ds;
                this.DataMember = ds.Tables[0].ToString();
            }

            // Stays true unless a second Detail section is seen.
            bool singleDetail = true;

            mGenerateExcel = generateExcel;
            detail = null;

            // With Excel off, no workbook is created and SpreadBuilderExcelWorkBook stays null.
            if (mGenerateExcel)
            {
                if (this.Sections != null)
                {
                    foreach (Section s in this.Sections)
                    {
                        if (s.Type == SectionType.Detail)
                        {                            
                            if (detail == null)
                            {
                                detail = s as Detail;
                            }
                            else
                            {
                                singleDetail = false;
                            }
                        }
                    }
                }

                // Mirroring is wired only when exactly one detail section exists; with none or
                // several, the workbook stays null and ScheduledReportCreator falls back to its
                // legacy Excel exporter.
                if (mGenerateExcel & singleDetail && detail != null)
                {
                    //attach an event to generate the excel sheet
                    SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();

                    // A Label's Graphics with PageUnit set to Pixel makes MeasureString return
                    // pixel widths, which both handlers use for column sizing.
                    System.Windows.Forms.Label label = new System.Windows.Forms.Label();
                    g = label.CreateGraphics();
                    g.PageUnit = GraphicsUnit.Pixel;

                    // ReportStart fires before any detail Format, so mOrderLookup and the rows
                    // above the data exist before the first record is written.
                    ReportStart += OnReportStart;
                    detail.Format += OnDetailFormat; 
                }
            }
        }

        /// <summary>
        /// Runs once per formatted detail record and writes its text boxes into row mRowIndex.
        /// </summary>
        private void OnDetailFormat(object sender, EventArgs e)
        {
            if (mGenerateExcel)
            {
                foreach (ARControl ctrl in detail.Controls)
                {
                    if (ctrl is TextBox)
                    {
                        // mColumnIndex counts TextBoxes in Controls order, the same order used to
                        // build mOrderLookup, so each box maps to its left-to-right column; with
                        // lookup [2, 0, 1] the first TextBox goes to column 2.
                        int colIndex = mOrderLookup[mColumnIndex];

                        // get width and set column width
                        int width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIndex).Width;
                        TextBox textCtrl = (TextBox)ctrl;
                        // The pixel width is scaled by 14.4 and capped at MAX_EXCEL_COL_WIDTH, and
                        // the column keeps the larger of its current width and this value, so
                        // widths only grow; a 50-pixel string gives 720, which replaces a width of
                        // 500 but not one of 900.
                        int newWidth = (int)(g.MeasureString(textCtrl.Text, textCtrl.Font).Width * 14.4);
                        if (newWidth > ReportConstants.MAX_EXCEL_COL_WIDTH)
                        {
                            newWidth = ReportConstants.MAX_EXCEL_COL_WIDTH;
                        }
                        width = width > newWidth ? width : newWidth;
                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIndex).Width = width;

                        SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIndex).SetValue(textCtrl.Text);
                        mColumnIndex++;
                    }
                }
                // One row per call, then the column cursor restarts for the next record.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds the workbook at each report start and writes everything above the data rows,
        /// leaving mRowIndex at the first data row.
        /// </summary>
        private void OnReportStart(object sender, EventArgs e)
        {
            this.Document.Printer.PrinterName = "";

            if (mGenerateExcel)
            {
                // Computed once per instance; later runs reuse the lookup even though the workbook
                // is recreated.
                if (mOrderLookup == null)
                {
                    // The query below pairs each left edge with its index, sorts by X and records
                    // each original index's rank, then re-sorts by original index to get a rank
                    // per control; X values of 3, 1, 2 give [2, 0, 1], and because OrderBy is
                    // stable, equal X values keep Controls order.
                    List<float> detailColsLeftMostPoint = new List<float>();

                    foreach (ARControl ctrl in detail.Controls)
                    {
                        if (ctrl is TextBox)
                        {
                            detailColsLeftMostPoint.Add(ctrl.Location.X);
                        }
                    }
                    // set up a lookup for the detail col orders
                    mOrderLookup = detailColsLeftMostPoint
                        .Select((x, i) => new KeyValuePair<float, int>(x, i))
                        .OrderBy(t => t.Key)
                        .Select((t, i) => new KeyValuePair<int, int>(t.Value, i))
                        .OrderBy(s => s.Key)
                        .Select(s => s.Value)
                        .ToArray();
                }

                // Each report start begins a new workbook with one sheet; all writing targets sheet
                // 0.
                SpreadBuilderExcelWorkBook = new GrapeCity.SpreadBuilder.Workbook();
                SpreadBuilderExcelWorkBook.Sheets.AddNew();
                
                mRowIndex = 0;

                // Row 0 defaults to 14-point bold, but when a header or footer control lands in
                // row 0, SetCellToMatchLabel or SetCellToMatchTextBox overwrites this with the
                // control's own font.
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontBold = true;
                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, 0).FontSize = 14d;

                // Page header Labels are left out of pageHeaderCtrls because they become the
                // column titles further down.
                List<ARControl> reportHeaderCtrls = new List<ARControl>();
                List<ARControl> pageHeaderCtrls = new List<ARControl>();
                List<ARControl> reportFooterCtrls = new List<ARControl>();
                List<ARControl> pageFooterCtrls = new List<ARControl>();

                // parse out labels and textboxes from the section types
                // report header ( label|textbox )
                // page header ( textbox )
                // report footer ( label|textbox )
                // page footer ( label|textbox )
                foreach (Section section in this.Sections)
                {
                    if (section.Type == SectionType.ReportHeader)
                    {
                        foreach (ARControl ctrl in section.Controls)
                        {
                            if (ctrl is Label || ctrl is TextBox)
                            {
                                reportHeaderCtrls.Add(ctrl);
                            }
                        }
                    }
                    else if (section.Type == SectionType.PageHeader)
                    {
                        foreach (ARControl ctrl in section.Controls)
                        {
                            if (ctrl is TextBox)
                            {
                                pageHeaderCtrls.Add(ctrl);
                            }
                        }
                    }
                    else if (section.Type == SectionType.ReportFooter)
                    {
                        foreach (ARControl ctrl in section.Controls)
                        {
                            if (ctrl is Label || ctrl is TextBox)
                            {
                                reportFooterCtrls.Add(ctrl);
                            }
                        }
                    }
                    else if (section.Type == SectionType.PageFooter)
                    {
                        foreach (ARControl ctrl in section.Controls)
                        {
                            if (ctrl is Label || ctrl is TextBox)
                            {
                                pageFooterCtrls.Add(ctrl);
                            }
                        }
                    }
                }

                // report header
                mRowIndex = 0;
                // Groups are written as report header, page header, page footer, then report
                // footer, one control per row in column 0, each group followed by a blank row.
                if (reportHeaderCtrls.Count > 0)
                {
                    InsertListOfTextCtrlsIntoRows(reportHeaderCtrls);
                    mRowIndex++;
                }

                // page header
                if (pageHeaderCtrls.Count > 0)
                {
                    InsertListOfTextCtrlsIntoRows(pageHeaderCtrls);
                    mRowIndex++;
                }

                // page footer
                if (pageFooterCtrls.Count > 0)
                {
                    InsertListOfTextCtrlsIntoRows(pageFooterCtrls);
                    mRowIndex++;
                }

                // report footer
                if (reportFooterCtrls.Count > 0)
                {
                    InsertListOfTextCtrlsIntoRows(reportFooterCtrls);
                    mRowIndex++;
                }

                // row column headers
                mRowIndex++;
                // One more blank row precedes the titles; two report-header controls use rows 0
                // and 1, rows 2 and 3 stay empty, titles go in row 4 and data starts at row 5.
                foreach (Section section in this.Sections)
                {  
                    if (section.Type == SectionType.PageHeader)
                    {
                        List<Label> labels = new List<Label>();

                        foreach (ARControl ctrl in section.Controls)
                        {
                            if (ctrl is Label)
                            {
                                labels.Add((Label)ctrl);
                            }
                        }

                        // Titles are written only when the page header has as many Labels as the
                        // detail has TextBoxes; sorted by X they fill columns 0, 1, 2 and so on,
                        // matching the detail ranks, and otherwise the title row stays empty.
                        if (labels.Count == mOrderLookup.Length)
                        {
                            labels = labels.OrderBy(c => c.Location.X).ToList();
                            foreach (Label label in labels)
                            {
                                int colIndex = mColumnIndex;
                                int width = SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIndex).Width;
                                string ctrlText = label.Text;
                                int newWidth = 0;

                                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIndex).FontBold = true;
                                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIndex).FontSize = 12d;

                                // Measured with a 12-point bold font in the cell's font name,
                                // matching the styling just applied, and scaled by the same 14.4
                                // as detail cells.
                                System.Drawing.Font textFont = new System.Drawing.Font(SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIndex).FontName, 12f, FontStyle.Bold);
                                newWidth = (int)(g.MeasureString(ctrlText, textFont).Width * 14.4);

                                width = width > newWidth ? width : newWidth;
                                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Columns((short)colIndex).Width = width;

                                SpreadBuilderExcelWorkBook.Sheets[SHEET_INDEX].Cell(mRowIndex, colIndex).SetValue(ctrlText);
                                mColumnIndex++;
                            }
                        }
                        // Only the first page header section supplies titles.
                        break;
                    }
                }
                // The row after the titles becomes the first data row for OnDetailFormat.
                mRowIndex++;
                mColumnIndex = 0;
            }
        }

        /// <summary>
        /// Writes each control into column 0 of its own row in list order and leaves mRowIndex just
        /// past the last one; the caller adds the blank separator.
        /// </summary>
        private void InsertListOfTextCtrlsIntoRows(List<ARControl> textCtrls)
        {
            foreach (ARControl ctrl in textCtrls)
            {
                if (ctrl is Label)
                {
                    SetCellToMatchLabel(SHEET_INDEX, mRowIndex, 0, (Label)ctrl);
                }
                else if (ctrl is TextBox)
                {
                    SetCellToMatchTextBox(SHEET_INDEX, mRowIndex, 0, (TextBox)ctrl);
                }
                mRowIndex++;
            }
        }

        /// <summary>
        /// Copies the label's text and its font bold, size and name into one cell.
        /// </summary>
        private void SetCellToMatchLabel(int sheetIndex, int rowIndex, int colIndex, Label label)
        {
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).SetValue(label.Text);
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).FontBold = label.Font.Bold;
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).FontSize = label.Font.Size;
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).FontName = label.Font.Name;
        }

        /// <summary>
        /// Same copying as SetCellToMatchLabel, for a TextBox.
        /// </summary>
        private void SetCellToMatchTextBox(int sheetIndex, int rowIndex, int colIndex, TextBox textBox)
        {
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).SetValue(textBox.Text);
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).FontBold = textBox.Font.Bold;
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).FontSize = textBox.Font.Size;
            SpreadBuilderExcelWorkBook.Sheets[sheetIndex].Cell(rowIndex, colIndex).FontName = textBox.Font.Name;
        }

        /// <summary>
        /// Converts the loaded query object into an SQL string
        /// </summary>
        /// <returns>The SQL string</returns>
        private string GetSqlFromQuery(Korzh.EasyQuery.Query query)
        {
            // Returns null both when the builder reports it cannot build and when building throws;
            // only the exception case is logged.
            try
            {
                SqlQueryBuilder builder = new SqlQueryBuilder(query as DbQuery);
                if (builder.CanBuild)
                {
                    builder.BuildSQL();
                    return builder.Result.SQL;
                }
            }
            catch (Exception ex)
            {
                Log.Write("Unable to parse query into SQL string while loading query to report. {0}", ex);
            }
            return null;
        }

        /// <summary>
        /// Reads the model file relative to the process's current directory and writes the
        /// connection string into every ConnectionString child of the first DBParams element under
        /// a DataModel element. It returns the XML unchanged when no such element exists. Only a
        /// missing file is caught, giving null; other load errors propagate.
        /// </summary>
        public string LoadDbModel(string connection)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                xmlDoc.Load(".\\AtcReportDataModel.xml");

                XmlNode db_infoNode = xmlDoc.SelectSingleNode("//DataModel//DBParams");
                if (db_infoNode != null)
                {
                    foreach (XmlNode childNode in db_infoNode)
                    {
                        if (childNode.Name == "ConnectionString")
                        {
                            childNode.InnerText = connection;
                        }
                    }
                }

                return xmlDoc.InnerXml;
            }
            catch (FileNotFoundException ex)
            {
                Log.Write("No db config file found {0}", ex);
            }
            return null;
        }

    }
}
