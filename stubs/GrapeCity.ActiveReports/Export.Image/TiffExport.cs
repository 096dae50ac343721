// Stand-in for the report engine's TIFF exporter (GrapeCity.ActiveReports.Export.Image.v7): written from the
// export form (011) and the viewer's Export button (004). No renderer: it writes the same plain text as TextExport.
namespace GrapeCity.ActiveReports.Export.Image.Tiff.Section
{
    using GrapeCity.ActiveReports.Export;

    public class TiffExport : PlainTextExportBase
    {
    }
}
