// Stand-in for the report engine's Excel exporter (GrapeCity.ActiveReports.Export.Excel.Section): written from the
// scheduled report creator (004) and the export form (011). It writes the document's lines as a real .xlsx through
// the SpreadBuilder stand-in: one row per line, one cell per tab-separated text.
namespace GrapeCity.ActiveReports.Export.Excel.Section
{
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.ActiveReports.Export;

    public enum FileFormat
    {
        Xlsx
    }

    public class XlsExport : IDocumentExportEx
    {
        public FileFormat FileFormat { get; set; } = FileFormat.Xlsx;

        public void Export(SectionDocument document, string filePath)
        {
            var workbook = new GrapeCity.SpreadBuilder.Workbook();
            GrapeCity.SpreadBuilder.Sheet sheet = workbook.Sheets.AddNew();
            int row = 0;
            foreach (PageLine line in document.AllLines())
            {
                if (line.Text == "\f")
                {
                    continue;
                }
                string[] cells = line.Text.Split('\t');
                for (int column = 0; column < cells.Length; column++)
                {
                    sheet.Cell(row, column).SetValue(cells[column]);
                }
                row++;
            }
            workbook.Save(filePath);
        }
    }
}
