// Stand-in for the report engine's export interface (GrapeCity.ActiveReports.Export in GrapeCity.ActiveReports.Document.v7):
// written from the scheduled report creator (004) and the export form (011). No renderer: the stand-in exporters
// (Export.* projects) write the text of the document's pages; HTML and RTF wrap it in the plainest markup of their kind.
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

        protected virtual string Render(IList<string> lines)
        {
            return string.Join("\r\n", lines) + "\r\n";
        }
    }
}
