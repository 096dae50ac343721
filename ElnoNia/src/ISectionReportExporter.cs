/*
 * Describes an export format: availability, exporter instance, default extension and file dialog
 * filter.
 */
using GrapeCity.ActiveReports.Export;

namespace ElnoNia
{
    public interface ISectionReportExporter
    {
        bool IsAvailable();
        IDocumentExportEx GetExporter();
        string DefaultExtension { get; }
        string FileDialogFilter { get; }
    }
}
