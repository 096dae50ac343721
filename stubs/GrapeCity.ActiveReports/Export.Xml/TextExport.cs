// Stand-in for the report engine's text exporter (GrapeCity.ActiveReports.Export.Xml.v7): written from the scheduled
// report creator (004) and the export form (011). It writes the document's lines (see PlainTextExportBase).
namespace GrapeCity.ActiveReports.Export.Xml.Section
{
    using GrapeCity.ActiveReports.Export;

    public class TextExport : PlainTextExportBase
    {
    }
}
