// Stand-in for the report engine's RTF exporter (GrapeCity.ActiveReports.Export.Word.v7): written from the scheduled
// report creator (004) and the export form (011). No renderer: the document's lines in the plainest RTF.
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
        protected override string Render(IList<string> lines)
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
