/*
 * Produces the output file for one scheduled report run. RunScheduledReport picks
 * LoadAndRunCustomReport, which builds a CustomReportTemplate from saved layout and query files,
 * or LoadAndRunBuiltInReport, which builds one of the fixed report classes from data already
 * carried in RunReportData. Both loaders run the report and hand back its SpreadBuilder workbook
 * through an out parameter. RunScheduledReport then exports the rendered document in the requested
 * attachment format, or saves that workbook for Excel when one exists, and returns the written
 * path. The connection string and file server path are fixed at construction and shared by every
 * call.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using AtcDataContracts;
using AlriTra.Common;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Export.Excel.Section;
using GrapeCity.ActiveReports.Export.Html.Section;
using GrapeCity.ActiveReports.Export.Pdf.Section;
using GrapeCity.ActiveReports.Export.Word.Section;
using GrapeCity.ActiveReports.Export.Xml.Section;
using Korzh.EasyQuery.Db;

namespace ElnoNia
{
    public class ScheduledReportCreator
    {
        /// <summary>
        /// Used only by the custom path, whose query runs against the database; built-in reports
        /// get their rows from RunReportData.
        /// </summary>
        private readonly string mConnectionString;

        /// <summary>
        /// Root handed to ServiceFilePaths both for the saved report files read and the output
        /// files written.
        /// </summary>
        private readonly string mFileServerPath;

        public ScheduledReportCreator(string connectionString, string fileServerPath)
        {
            mConnectionString = connectionString;
            mFileServerPath = fileServerPath;
        }

        /// <summary>
        /// Returns the full path of the written file, including the extension chosen in the switch.
        /// </summary>
        public string RunScheduledReport(RunReportData data)
        {
            WcfScheduledReport report = data.WcfReport;

            string fileName = null;

            GrapeCity.SpreadBuilder.Workbook excelBook = null; // custom reports can set this

            // Path without extension, keyed by the custom report name plus the schedule id; each
            // case appends its own extension.
            string extLessPath = ServiceFilePaths.GetFilePath(FileTypes.ScheduledReport, mFileServerPath, data.CustomReportName + report.Id);

            // The report is disposed when the block ends, also when an export or the default case
            // throws.
            using (SectionReport activeReport = (report.Custom) ? LoadAndRunCustomReport(report, out excelBook) : LoadAndRunBuiltInReport(data, out excelBook))
            {
                // Only the custom loader returns null, after logging why; the built-in loader
                // throws instead.
                if (activeReport == null)
                {
                    throw new InvalidOperationException(string.Format("Custom report {0} could not be loaded or run", report.ReportId));
                }

                Log.Write("Saving scheduled report as {0}", report.AttachmentType.ToString());

                switch (report.AttachmentType)
                {
                    case ReportAttachmentType.Excel:
                        XlsExport excel = new XlsExport();
                        fileName = extLessPath + ".xlsx";
                        
                        // A workbook exists only when the report mirrored itself into
                        // SpreadBuilder during Run, which for custom templates needs an Excel
                        // attachment and exactly one detail section; otherwise XlsExport renders
                        // the document and a warning is logged.
                        if (excelBook != null)
                        {
                            excelBook.FileFormat = GrapeCity.SpreadBuilder.FileFormat.Xlsx;
                            excelBook.Save(fileName);
                        }
                        else
                        {
                            Log.Write(Log.Type.WARNING, "Using legacy excel exporter");
                            excel.FileFormat = GrapeCity.ActiveReports.Export.Excel.Section.FileFormat.Xlsx;
                            excel.Export(activeReport.Document, fileName);
                        }
                        break;
                    case ReportAttachmentType.Html:
                        HtmlExport html = new HtmlExport();
                        fileName = extLessPath + ".html";
                        html.Export(activeReport.Document, fileName);
                        break;
                    case ReportAttachmentType.Pdf:
                        PdfExport pdf = new PdfExport();
                        fileName = extLessPath + ".pdf";
                        pdf.Export(activeReport.Document, fileName);
                        break;
                    case ReportAttachmentType.Rtf:
                        RtfExport rtf = new RtfExport();
                        fileName = extLessPath + ".rtf";
                        rtf.Export(activeReport.Document, fileName);
                        break;
                    // Comma-delimited and plain text share TextExport and the .txt extension.
                    case ReportAttachmentType.CommaDelimited:
                    case ReportAttachmentType.Text:
                        TextExport text = new TextExport();
                        fileName = extLessPath + ".txt";
                        text.Export(activeReport.Document, fileName);
                        break;
                    // An unknown attachment type throws before any path is returned.
                    default:
                        throw new NotImplementedException(string.Format("Attachment type {0} is not implemented", report.AttachmentType.ToString()));
                }
            }
            return fileName;
        }

        #region Custom Report Logic

        /// <summary>
        /// Path.GetFileName keeps only the file-name part of ReportId plus .rpx before
        /// ServiceFilePaths builds the layout path; the query is expected at the same path with an
        /// .xml extension.
        /// </summary>
        public SectionReport LoadAndRunCustomReport(WcfScheduledReport report, out GrapeCity.SpreadBuilder.Workbook excelBook)
        {
            string rptFilePath = ServiceFilePaths.GetFilePath(FileTypes.SavedReport, mFileServerPath, Path.GetFileName(report.ReportId + ".rpx"));
            string queryFilePath = Path.ChangeExtension(rptFilePath, ".xml");
            // Both files must exist; when both are missing, only the layout file is logged.
            if (File.Exists(rptFilePath) && File.Exists(queryFilePath))
            {
                try
                {
                    using (FileStream reportFileStream = new FileStream(rptFilePath, FileMode.Open, FileAccess.Read))
                    {
                        using (FileStream queryFileStream = new FileStream(queryFilePath, FileMode.Open, FileAccess.Read))
                        {
                            // The constructor consumes both streams, so the returned report no
                            // longer needs them once the using blocks close them.
                            reportFileStream.Seek(0, SeekOrigin.Begin);
                            queryFileStream.Seek(0, SeekOrigin.Begin);
                            // Mirroring is requested only for Excel attachments, so for other
                            // formats SpreadBuilderExcelWorkBook comes back null.
                            CustomReportTemplate customReport = new CustomReportTemplate(reportFileStream, queryFileStream, mConnectionString, report.AttachmentType == ReportAttachmentType.Excel);
                            customReport.Document.Printer.PrinterName = "";
                            // Run fires the template's ReportStart and detail Format handlers,
                            // filling the workbook read next.
                            customReport.Run();
                            
                            excelBook = customReport.SpreadBuilderExcelWorkBook;

                            return customReport;
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    // Any load, query or render failure is logged and swallowed, so control falls
                    // through to return null, which RunScheduledReport turns into an
                    // InvalidOperationException.
                    Log.Write(Log.Type.ERROR, "Failed: {0}", ex);
                }
            } 
            else if (!File.Exists(rptFilePath))
            {
                Log.Write("LoadAndRunCustomReport: The report file {0} did not exist.", rptFilePath);
            }
            else if (!File.Exists(queryFilePath))
            {
                Log.Write("LoadAndRunCustomReport: The query file {0} did not exist.", queryFilePath);
            }
            // The out parameter gets null on every failure path, as C# requires before returning.
            excelBook = null;
            return null;
        }

        #endregion

        #region Built In Report Logic

        /// <summary>
        /// Maps ReportId onto DranoRio.ReportTypes and builds the matching report from the slice of
        /// RunReportData it needs, plus the filter text, the schedule's time zone and the Excel
        /// flag, then runs it and returns it with its workbook. Unlike the custom path it never
        /// returns null: every failure is logged and rethrown.
        /// </summary>
        public SectionReport LoadAndRunBuiltInReport(RunReportData data, out GrapeCity.SpreadBuilder.Workbook excelBook)
        {
            try
            {
                WcfScheduledReport report = data.WcfReport;
                string filterString = data.FilteredBy;
                // FindSystemTimeZoneById throws for an id the machine does not know, and the catch
                // below logs and rethrows it.
                TimeZoneInfo reportTimeZone = TimeZoneInfo.FindSystemTimeZoneById(report.TimeZone);
                bool generateExcelSheet = data.WcfReport.AttachmentType == ReportAttachmentType.Excel;

                Log.Write("Getting report data");

                // The cast accepts any integer; ids without a case reach the default and throw.
                switch ((DranoRio.ReportTypes)report.ReportId)
                {
                    case DranoRio.ReportTypes.ToolInventory:
                    {
                        ArToolInventoryReport inventory = new ArToolInventoryReport(data.ToolInventoryData, filterString, reportTimeZone, generateExcelSheet);
                        inventory.Run();
                        excelBook = inventory.SpreadBuilderExcelWorkBook;

                        return inventory;
                    }
                    case DranoRio.ReportTypes.ToolUsage:
                    {
                        // The window runs from StartTime to ScheduledTime, the same one
                        // AccessSummary and EventHistory use.
                        ArToolUsageReport toolUsageReport = new ArToolUsageReport(data.ToolUsageData, filterString, reportTimeZone, generateExcelSheet)
                        {
                            StartDate = data.StartTime,
                            EndDate = data.ScheduledTime,
                            Column = "TimesIssued",
                            Sort = "Asc"
                        };
                        toolUsageReport.Run();
                        excelBook = toolUsageReport.SpreadBuilderExcelWorkBook;
                        return toolUsageReport;
                    }
                    case DranoRio.ReportTypes.ToolsIssued:
                    {
                        ArToolsIssuedReport toolsIssuedReport = new ArToolsIssuedReport(data.ToolsIssuedData, filterString, reportTimeZone, generateExcelSheet);
                        toolsIssuedReport.Run();
                        excelBook = toolsIssuedReport.SpreadBuilderExcelWorkBook;
                        return toolsIssuedReport;
                    }
                    case DranoRio.ReportTypes.AccessSummary:
                    {
                        ArAccessSummaryReport accessSummaryReport = new ArAccessSummaryReport(data.AccessSummaryData, filterString, reportTimeZone, generateExcelSheet)
                        {
                            StartDate = data.StartTime,
                            EndDate = data.ScheduledTime
                        };
                        accessSummaryReport.Run();
                        excelBook = accessSummaryReport.SpreadBuilderExcelWorkBook;
                        return accessSummaryReport;
                    }
                    case DranoRio.ReportTypes.ToolStatus:
                    {
                        ArToolStatusReport toolStatusReport = new ArToolStatusReport(data.ToolStatusData, filterString, reportTimeZone, generateExcelSheet);
                        toolStatusReport.Run();
                        excelBook = toolStatusReport.SpreadBuilderExcelWorkBook;
                        return toolStatusReport;
                    }
                    case DranoRio.ReportTypes.BoxInspection:
                    {
                        // Box inspection takes no filter string and sets only an end date.
                        BoxInspectionReport inspectionReport = new BoxInspectionReport(data.BoxInspectionData, reportTimeZone, generateExcelSheet)
                        {
                            EndDate = data.EndTime
                        };
                        inspectionReport.Run();
                        excelBook = inspectionReport.SpreadBuilderExcelWorkBook;
                        return inspectionReport;
                    }
                    case DranoRio.ReportTypes.CalibrationStatus:
                    {
                        // Calibration and inspection status set no start date and are bounded only
                        // by EndTime.
                        ArCalibrationStatusReport calibrationStatusReport = new ArCalibrationStatusReport(data.CalibrationStatusData, filterString, reportTimeZone, generateExcelSheet)
                        {
                            StartDate = null,
                            EndDate = data.EndTime
                        };
                        calibrationStatusReport.Run();
                        excelBook = calibrationStatusReport.SpreadBuilderExcelWorkBook;
                        return calibrationStatusReport;
                    }
                    case DranoRio.ReportTypes.InspectionStatus:
                    {
                        ArInspectionStatusReport inspectionStatusReport = new ArInspectionStatusReport(data.InspectionStatusData, filterString, reportTimeZone, generateExcelSheet)
                        {
                            StartDate = null,
                            EndDate = data.EndTime
                        };
                        inspectionStatusReport.Run();
                        excelBook = inspectionStatusReport.SpreadBuilderExcelWorkBook;
                        return inspectionStatusReport;
                    }
                    case DranoRio.ReportTypes.EventHistory:
                    {
                        EventHistoryReport eventHistoryReport = new EventHistoryReport(data.EventHistoryData, filterString, reportTimeZone, generateExcelSheet)
                        {
                            StartDate = data.StartTime,
                            EndDate = data.ScheduledTime
                        };
                        eventHistoryReport.Run();
                        excelBook = eventHistoryReport.SpreadBuilderExcelWorkBook;
                        return eventHistoryReport;
                    }
                    case DranoRio.ReportTypes.DeviceAccess:
                    {
                        DeviceAccess deviceAccessReport = new DeviceAccess(data.DeviceAccessData, filterString, reportTimeZone, generateExcelSheet);
                        deviceAccessReport.Run();
                        excelBook = deviceAccessReport.SpreadBuilderExcelWorkBook;
                        return deviceAccessReport;
                    }
                    default:
                        throw new NotImplementedException(string.Format("Report type id {0} not implemented", report.ReportId));
                }
            }
            catch (Exception ex)
            {
                Log.Write(Log.Type.ERROR, "LoadAndRunBuiltInReport failed: {0}", ex);
                // throw; rethrows the same exception with its original stack trace after logging.
                throw;
            }
        }

        #endregion
    }
}
