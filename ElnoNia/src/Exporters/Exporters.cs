using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Export;

namespace ElnoNia.Exporters
{
    /// <summary>
    /// A format whose exporter is created from its type name: Export hands the document to that
    /// exporter, after setting each of the given settings on the exporter property of that name.
    /// </summary>
    public abstract class NamedTypeExporter : SectionReportExporter
    {
        protected NamedTypeExporter(string type, string assembly)
            : base(type, assembly)
        { }

        public override void Export(SectionDocument document, string filename, NameValueCollection settings)
        {
            IDocumentExportEx exporter = GetExporter();
            if (settings != null)
            {
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(exporter);
                foreach (string name in settings.AllKeys)
                {
                    PropertyDescriptor property = properties.Find(name, true);
                    property?.SetValue(exporter, property.Converter.ConvertFromInvariantString(settings[name]));
                }
            }
            exporter.Export(document, filename);
        }
    }

    public class ExcelExporter : NamedTypeExporter
    {
        public ExcelExporter()
            : base("GrapeCity.ActiveReports.Export.Excel.Section.XlsExport", "GrapeCity.ActiveReports.Export.Excel.v7")
        { }

        public override string DefaultExtension => ".xlsx";

        public override string FileDialogFilter => "Excel Workbook (*.xlsx)|*.xlsx";
    }

    public class PdfExporter : NamedTypeExporter
    {
        public PdfExporter()
            : base("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "GrapeCity.ActiveReports.Export.Pdf.v7")
        { }

        public override string DefaultExtension => ".pdf";

        public override string FileDialogFilter => "PDF (*.pdf)|*.pdf";
    }

    public class HtmlExporter : NamedTypeExporter
    {
        public HtmlExporter()
            : base("GrapeCity.ActiveReports.Export.Html.Section.HtmlExport", "GrapeCity.ActiveReports.Export.Html.v7")
        { }

        public override string DefaultExtension => ".html";

        public override string FileDialogFilter => "HTML (*.html)|*.html";
    }

    public class RtfExporter : NamedTypeExporter
    {
        public RtfExporter()
            : base("GrapeCity.ActiveReports.Export.Word.Section.RtfExport", "GrapeCity.ActiveReports.Export.Word.v7")
        { }

        public override string DefaultExtension => ".rtf";

        public override string FileDialogFilter => "Rich Text (*.rtf)|*.rtf";
    }

    public class TextExporter : NamedTypeExporter
    {
        public TextExporter()
            : base("GrapeCity.ActiveReports.Export.Xml.Section.TextExport", "GrapeCity.ActiveReports.Export.Xml.v7")
        { }

        public override string DefaultExtension => ".txt";

        public override string FileDialogFilter => "Text (*.txt)|*.txt";
    }

    public class TiffExporter : NamedTypeExporter
    {
        public TiffExporter()
            : base("GrapeCity.ActiveReports.Export.Image.Tiff.Section.TiffExport", "GrapeCity.ActiveReports.Export.Image.v7")
        { }

        public override string DefaultExtension => ".tiff";

        public override string FileDialogFilter => "TIFF (*.tiff)|*.tiff";
    }
}
