using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlriTra.Common;
using Common.Resources;
using ElnoNia.Exporters;
using GrapeCity.ActiveReports.Viewer.Win;

namespace ElnoNia
{
    /// <summary>
    /// The viewer tool bar's Export button: saves the document shown in the viewer in a format
    /// picked in a save dialog. Only formats whose exporter can be created are offered. Excel uses
    /// the workbook the report built row by row (ReportViewingWindow.ExcelWorkBook) when there is
    /// one, else the document's Excel export.
    /// </summary>
    public class ExportToolStripButton : ToolStripButton
    {
        private readonly Viewer mViewer;
        private readonly ReportViewingWindow mWindow;

        public ExportToolStripButton(Viewer viewer, ReportViewingWindow window)
            : base("Export")
        {
            mViewer = viewer;
            mWindow = window;
            Click += OnExportClick;
        }

        private void OnExportClick(object sender, EventArgs e)
        {
            if (mViewer.Document == null)
            {
                return;
            }

            List<SectionReportExporter> exporters = new SectionReportExporter[]
            {
                new ExcelExporter(), new PdfExporter(), new HtmlExporter(), new RtfExporter(), new TextExporter(), new TiffExporter()
            }.Where(x => x.IsAvailable()).ToList();
            if (exporters.Count == 0)
            {
                return;
            }

            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = string.Join("|", exporters.Select(x => x.FileDialogFilter));
                dialog.DefaultExt = exporters[0].DefaultExtension;
                dialog.AddExtension = true;
                dialog.FileName = mWindow.ReportName ?? "";
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // FilterIndex is one-based and follows the order of the filter list.
                SectionReportExporter exporter = exporters[dialog.FilterIndex - 1];
                string fileName = Path.HasExtension(dialog.FileName) ? dialog.FileName : dialog.FileName + exporter.DefaultExtension;
                try
                {
                    if (exporter is ExcelExporter && mWindow.ExcelWorkBook != null)
                    {
                        mWindow.ExcelWorkBook.FileFormat = GrapeCity.SpreadBuilder.FileFormat.Xlsx;
                        mWindow.ExcelWorkBook.Save(fileName);
                    }
                    else
                    {
                        exporter.Export(mViewer.Document, fileName, null);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Type.ERROR, "Exporting the report to {0} failed: {1}", fileName, ex);
                    MessageBox.Show(GUIStrings.FailedToSaveExportedFile);
                }
            }
        }
    }
}
