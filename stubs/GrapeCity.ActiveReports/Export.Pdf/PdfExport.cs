// Stand-in for the report engine's PDF exporter (GrapeCity.ActiveReports.Export.Pdf.v7): written from the scheduled
// report creator (004) and the export form (011). No renderer: it writes the same plain text as TextExport.
namespace GrapeCity.ActiveReports.Export.Pdf.Section
{
    using GrapeCity.ActiveReports.Export;

    public class PdfExport : PlainTextExportBase
    {
    }
}
