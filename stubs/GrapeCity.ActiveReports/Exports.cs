// Stand-in for the report engine's exporters (GrapeCity.ActiveReports.Export.*): written from the scheduled report
// creator (004) and the export form (011). No renderer: each writes the text of the document's pages. HTML and RTF
// wrap it in the plainest markup of their kind; the PDF and TIFF stand-ins write the same plain text as TextExport.
namespace GrapeCity.ActiveReports.Export
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using GrapeCity.ActiveReports.Document;

    /// <summary>
    /// An exporter of a rendered document to a file.
    /// </summary>
    public interface IDocumentExportEx
    {
        void Export(SectionDocument document, string filePath);
    }

    /// <summary>
    /// Shared by the stand-in exporters: the document's lines, pages separated by a form feed.
    /// </summary>
    public abstract class PlainTextExportBase : IDocumentExportEx
    {
        public void Export(SectionDocument document, string filePath)
        {
            File.WriteAllText(filePath, Render(document.AllLines().Select(l => l.Text).ToList()), new UTF8Encoding(false));
        }

        internal virtual string Render(IList<string> lines)
        {
            return string.Join("\r\n", lines) + "\r\n";
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Xml.Section
{
    using GrapeCity.ActiveReports.Export;

    public class TextExport : PlainTextExportBase
    {
    }
}

namespace GrapeCity.ActiveReports.Export.Pdf.Section
{
    using GrapeCity.ActiveReports.Export;

    public class PdfExport : PlainTextExportBase
    {
    }
}

namespace GrapeCity.ActiveReports.Export.Image.Tiff.Section
{
    using GrapeCity.ActiveReports.Export;

    public class TiffExport : PlainTextExportBase
    {
    }
}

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
        internal override string Render(IList<string> lines)
        {
            return "<!DOCTYPE html>\r\n<html><head><meta charset=\"utf-8\"></head><body>\r\n"
                + string.Join("\r\n", lines.Select(l => l == "\f" ? "<hr/>" : "<p>" + WebUtility.HtmlEncode(l).Replace("\t", "&emsp;") + "</p>"))
                + "\r\n</body></html>\r\n";
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Word.Section
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using GrapeCity.ActiveReports.Export;

    /// <summary>
    /// One paragraph per line; a page break becomes \page.
    /// </summary>
    public class RtfExport : PlainTextExportBase
    {
        internal override string Render(IList<string> lines)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20" + "\r\n");
            foreach (string line in lines)
            {
                rtf.Append(line == "\f" ? @"\page" : Escape(line) + @"\par").Append("\r\n");
            }
            return rtf.Append("}\r\n").ToString();
        }

        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}') escaped.Append('\\').Append(c);
                else if (c == '\t') escaped.Append(@"\tab ");
                else if (c > 127) escaped.Append(@"\u").Append((int)(short)c).Append('?');
                else escaped.Append(c);
            }
            return escaped.ToString();
        }
    }
}
