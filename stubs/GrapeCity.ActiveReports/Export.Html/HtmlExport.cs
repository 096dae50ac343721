// Stand-in for the report engine's HTML exporter (GrapeCity.ActiveReports.Export.Html.v7): written from the scheduled
// report creator (004) and the export form (011). No renderer: the document's lines in the plainest HTML.
namespace GrapeCity.ActiveReports.Export.Html.Section
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using GrapeCity.ActiveReports.Export;

    /// <summary>
    /// One paragraph per line; a page break starts a new horizontal rule.
    /// </summary>
    public class HtmlExport : PlainTextExportBase
    {
        protected override string Render(IList<string> lines)
        {
            return "<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\"></head><body>\r\n"
                + string.Join("\r\n", lines.Select(l => l == "\f" ? "<hr/>" : "<p>" + WebUtility.HtmlEncode(l).Replace("\t", "&emsp;") + "</p>"))
                + "\r\n</body></html>\r\n";
        }
    }
}
