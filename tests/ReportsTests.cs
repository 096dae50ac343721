using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using AlriTra.Common;
using AtcDataContracts;
using DocumentFormat.OpenXml.Packaging;
using DranoRio;
using DranoRio.Reports;
using ElnoNia;
using ElnoNia.Exporters;
using Xunit;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace AtcTests
{
    /// <summary>
    /// 004 ElnoNia: scheduled built-in reports, the reports' own fetch and format code over rows the
    /// test makes, their Excel workbooks, and a custom report's layout and query. The tests that
    /// build workbooks measure text with a WinForms Label, so under Mono they need an X display
    /// (xvfb-run -a dotnet test).
    /// </summary>
    public class ReportsTests
    {
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "atc-reports-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Text of every cell of the first sheet, by reference (A1, B5 ...).
        /// </summary>
        private static Dictionary<string, string> ReadCells(string xlsxPath)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(xlsxPath, false))
            {
                WorkbookPart workbook = document.WorkbookPart;
                X.Sheet sheet = workbook.Workbook.Descendants<X.Sheet>().First();
                var worksheet = (WorksheetPart)workbook.GetPartById(sheet.Id);
                return worksheet.Worksheet.Descendants<X.Cell>().ToDictionary(
                    c => c.CellReference.Value,
                    c => c.InlineString != null ? c.InlineString.InnerText : c.CellValue?.Text);
            }
        }

        private static RunReportData Scheduled(ReportTypes type, ReportAttachmentType attachment)
        {
            return new RunReportData
            {
                WcfReport = new WcfScheduledReport { Id = 7, ReportId = (int)type, AttachmentType = attachment, TimeZone = "UTC" },
                CustomReportName = type.ToString(),
                FilteredBy = "Box: North",
                StartTime = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc),
                EndTime = new DateTime(2026, 3, 8, 0, 0, 0, DateTimeKind.Utc),
                ScheduledTime = new DateTime(2026, 3, 8, 0, 0, 0, DateTimeKind.Utc)
            };
        }

        [Fact]
        public void ScheduledToolUsageReport_IsWrittenAsHtmlWithItsRows()
        {
            string server = NewFolder();
            RunReportData data = Scheduled(ReportTypes.ToolUsage, ReportAttachmentType.Html);
            data.ToolUsageData = new List<ToolUsageData>
            {
                new ToolUsageData { BoxId = "B-1", PartNumber = "PN-100", Quantity = 2, ToolName = "Torque wrench", TimesIssued = 5 }
            };

            string path = new ScheduledReportCreator("", server).RunScheduledReport(data);

            Assert.Equal(Path.Combine(server, "ScheduledReports", "ToolUsage7.html"), path);
            string html = File.ReadAllText(path);
            Assert.Contains("Box: North", html);
            Assert.Contains("B-1&emsp;PN-100&emsp;2&emsp;Torque wrench&emsp;5", html);
        }

        [Fact]
        public void ScheduledToolsIssuedReport_WritesAWorkbookWithHeaderAndRows()
        {
            string server = NewFolder();
            RunReportData data = Scheduled(ReportTypes.ToolsIssued, ReportAttachmentType.Excel);
            data.ToolsIssuedData = new List<ToolsIssuedData>
            {
                new ToolsIssuedData
                {
                    BoxName = "North", ToolId = 12, PartNumber = "PN-7", ToolName = "Rivet gun", Drawer = 3,
                    DateIssued = new DateTime(2026, 3, 2, 8, 30, 0, DateTimeKind.Utc), EmployeeName = "Ada Lovelace", WorkOrder = "WO-9"
                }
            };

            string path = new ScheduledReportCreator("", server).RunScheduledReport(data);

            Assert.Equal(".xlsx", Path.GetExtension(path));
            Dictionary<string, string> cells = ReadCells(path);
            Assert.Equal("Box: North", cells["A2"]);
            // Row 5 holds the column captions in printed order, row 6 the first record.
            Assert.Equal(Common.Resources.GUIStrings.BoxName, cells["A5"]);
            Assert.Equal(new[] { "North", "3", "PN-7", "12", "Rivet gun" }, new[] { "A6", "B6", "C6", "D6", "E6" }.Select(r => cells[r]));
            Assert.Equal(new DateTime(2026, 3, 2, 8, 30, 0).ToString(), cells["F6"]);
            Assert.Equal("Ada Lovelace", cells["G6"]);
            Assert.Equal("WO-9", cells["J6"]);
        }

        [Fact]
        public void AccessSummaryReport_RunAgainWithFewerRowsKeepsNoRowOfTheFirstRun()
        {
            var rows = new List<AccessSummaryData>
            {
                new AccessSummaryData { BoxName = "North", EmployeeName = "Ada Lovelace", Accesses = 3 },
                new AccessSummaryData { BoxName = "South", EmployeeName = "Alan Turing", Accesses = 1 }
            };
            var report = new ArAccessSummaryReport(rows, "All", TimeZoneInfo.Utc);
            report.Run();
            rows.RemoveAt(1);
            report.Run();
            string file = Path.Combine(NewFolder(), "access.xlsx");
            report.SpreadBuilderExcelWorkBook.Save(file);

            Dictionary<string, string> cells = ReadCells(file);
            Assert.Equal("North", cells["A5"]);
            Assert.False(cells.ContainsKey("A6"));
        }

        [Fact]
        public void EventHistoryReport_ShowsActionTextAndTimeInTheReportZone()
        {
            TimeZoneInfo plusTwo = TimeZoneInfo.CreateCustomTimeZone("Test+2", TimeSpan.FromHours(2), "Test+2", "Test+2");
            var rows = new[]
            {
                new EventHistoryData { EventTime = new DateTime(2026, 3, 2, 10, 0, 0, DateTimeKind.Utc), Action = LogActions.ToolAdded, PartNumber = "PN-5", BoxName = "North" }
            };
            var report = new EventHistoryReport(rows, "All", plusTwo, false)
            {
                StartDate = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc),
                EndDate = new DateTime(2026, 3, 8, 0, 0, 0, DateTimeKind.Utc)
            };
            report.Run();
            string file = Path.Combine(NewFolder(), "history.txt");
            new TextExporter().Export(report.Document, file, null);

            string row = File.ReadAllLines(file).Single(l => l.Contains("PN-5"));
            Assert.StartsWith(new DateTime(2026, 3, 2, 12, 0, 0).ToString("g") + "\tTool added\tPN-5", row);
        }

        [Fact]
        public void CustomReportTemplate_LoadsLayoutAndQueryThenQueriesTheDatabase()
        {
            // The template reads .\AtcReportDataModel.xml from the working folder, as the programs start in theirs.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            const string layout = "<ActiveReportsLayout Name=\"Tools\">"
                + "<Section Type=\"PageHeader\" Name=\"header\"><Control Type=\"Label\" Name=\"l1\" Text=\"Part Number\" /></Section>"
                + "<Section Type=\"Detail\" Name=\"detail\"><Control Type=\"TextBox\" Name=\"t1\" DataField=\"Part Number\" /></Section>"
                + "</ActiveReportsLayout>";
            const string query = "<Query Match=\"All\"><Columns><Column Attribute=\"Tools.PartNumber\" Sort=\"Ascending\" /></Columns>"
                + "<Conditions><Condition Attribute=\"Boxes.BoxName\" Operator=\"Equal\" Value=\"North\" /></Conditions></Query>";

            // The layout, the shipped data model and the query all load; only the database (no SQL
            // Server here) is missing.
            using (var layoutStream = new MemoryStream(Encoding.UTF8.GetBytes(layout)))
            using (var queryStream = new MemoryStream(Encoding.UTF8.GetBytes(query)))
            {
                Assert.Throws<SqlException>(() => new CustomReportTemplate(layoutStream, queryStream,
                    "Data Source=127.0.0.1,1;Initial Catalog=ATC;User ID=atc;Password=atc;Connect Timeout=2", true));
            }
        }
    }
}
