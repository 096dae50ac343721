// Stand-in for the report engine's SpreadBuilder workbook (GrapeCity.SpreadBuilder): written from the reports (004),
// which fill cells, fonts and column widths row by row. Save hands the workbook on to the Open XML SDK
// (DocumentFormat.OpenXml) and writes a real .xlsx file.
namespace GrapeCity.SpreadBuilder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using X = DocumentFormat.OpenXml.Spreadsheet;

    public enum FileFormat
    {
        Xlsx
    }

    /// <summary>
    /// A column; Width is in twips (1/1440 inch), 0 leaving the sheet's default width.
    /// </summary>
    public class Column
    {
        public int Width { get; set; }
    }

    /// <summary>
    /// One cell: a value and its font.
    /// </summary>
    public class Cell
    {
        internal object Value { get; private set; }

        public bool FontBold { get; set; }

        public double FontSize { get; set; } = 10d;

        public string FontName { get; set; } = "Arial";

        public void SetValue(object value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// A sheet of cells addressed by zero-based row and column.
    /// </summary>
    public class Sheet
    {
        internal readonly SortedDictionary<int, SortedDictionary<int, Cell>> Rows = new SortedDictionary<int, SortedDictionary<int, Cell>>();
        internal readonly SortedDictionary<int, Column> ColumnsByIndex = new SortedDictionary<int, Column>();

        internal Sheet(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public Cell Cell(int row, int column)
        {
            SortedDictionary<int, Cell> cells;
            if (!Rows.TryGetValue(row, out cells))
            {
                cells = new SortedDictionary<int, Cell>();
                Rows.Add(row, cells);
            }
            Cell cell;
            if (!cells.TryGetValue(column, out cell))
            {
                cell = new Cell();
                cells.Add(column, cell);
            }
            return cell;
        }

        public Column Columns(short column)
        {
            Column found;
            if (!ColumnsByIndex.TryGetValue(column, out found))
            {
                found = new Column();
                ColumnsByIndex.Add(column, found);
            }
            return found;
        }
    }

    public class SheetCollection
    {
        private readonly List<Sheet> mSheets = new List<Sheet>();

        internal int Count => mSheets.Count;

        public Sheet this[int index] => mSheets[index];

        public Sheet AddNew()
        {
            var sheet = new Sheet("Sheet" + (mSheets.Count + 1));
            mSheets.Add(sheet);
            return sheet;
        }
    }

    public class Workbook
    {
        public SheetCollection Sheets { get; } = new SheetCollection();

        public FileFormat FileFormat { get; set; } = FileFormat.Xlsx;

        /// <summary>
        /// Writes the workbook as an .xlsx file: strings as inline text, numbers as numbers, dates
        /// as their text, each distinct font as a cell style; a column with a width gets it.
        /// </summary>
        public void Save(string fileName)
        {
            using (SpreadsheetDocument document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new X.Workbook();
                var fonts = new List<Tuple<bool, double, string>>();
                var sheets = workbookPart.Workbook.AppendChild(new X.Sheets());

                for (int i = 0; i < Sheets.Count; i++)
                {
                    Sheet sheet = Sheets[i];
                    WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    var worksheet = new X.Worksheet();
                    List<KeyValuePair<int, Column>> widths = sheet.ColumnsByIndex.Where(c => c.Value.Width > 0).ToList();
                    if (widths.Count > 0)
                    {
                        // Twips to pixels (96 per inch), then to characters of a 7-pixel digit.
                        worksheet.Append(new X.Columns(widths.Select(c => new X.Column
                        {
                            Min = (uint)(c.Key + 1),
                            Max = (uint)(c.Key + 1),
                            Width = Math.Round(c.Value.Width / 15d / 7d + 0.71, 2),
                            CustomWidth = true
                        })));
                    }
                    var sheetData = new X.SheetData();
                    foreach (KeyValuePair<int, SortedDictionary<int, Cell>> row in sheet.Rows)
                    {
                        var xRow = new X.Row { RowIndex = (uint)(row.Key + 1) };
                        foreach (KeyValuePair<int, Cell> entry in row.Value)
                        {
                            xRow.Append(ToXml(entry.Value, CellReference(row.Key, entry.Key), StyleIndex(fonts, entry.Value)));
                        }
                        sheetData.Append(xRow);
                    }
                    worksheet.Append(sheetData);
                    worksheetPart.Worksheet = worksheet;
                    sheets.Append(new X.Sheet
                    {
                        Id = workbookPart.GetIdOfPart(worksheetPart),
                        SheetId = (uint)(i + 1),
                        Name = sheet.Name
                    });
                }

                WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
                stylesPart.Stylesheet = BuildStylesheet(fonts);
                workbookPart.Workbook.Save();
            }
        }

        private static uint StyleIndex(List<Tuple<bool, double, string>> fonts, Cell cell)
        {
            var key = Tuple.Create(cell.FontBold, cell.FontSize, cell.FontName ?? "Arial");
            int index = fonts.IndexOf(key);
            if (index < 0)
            {
                fonts.Add(key);
                index = fonts.Count - 1;
            }
            // Style 0 is the sheet default; each font gets the style after it.
            return (uint)(index + 1);
        }

        private static X.Stylesheet BuildStylesheet(List<Tuple<bool, double, string>> fonts)
        {
            var xFonts = new X.Fonts(new X.Font(new X.FontSize { Val = 10d }, new X.FontName { Val = "Arial" }));
            var formats = new X.CellFormats(new X.CellFormat { FontId = 0, FillId = 0, BorderId = 0, FormatId = 0 });
            for (int i = 0; i < fonts.Count; i++)
            {
                var font = new X.Font();
                if (fonts[i].Item1)
                {
                    font.Append(new X.Bold());
                }
                font.Append(new X.FontSize { Val = fonts[i].Item2 });
                font.Append(new X.FontName { Val = fonts[i].Item3 });
                xFonts.Append(font);
                formats.Append(new X.CellFormat { FontId = (uint)(i + 1), FillId = 0, BorderId = 0, FormatId = 0, ApplyFont = true });
            }
            xFonts.Count = (uint)xFonts.ChildElements.Count;
            formats.Count = (uint)formats.ChildElements.Count;
            return new X.Stylesheet(
                xFonts,
                new X.Fills(
                    new X.Fill(new X.PatternFill { PatternType = X.PatternValues.None }),
                    new X.Fill(new X.PatternFill { PatternType = X.PatternValues.Gray125 })) { Count = 2 },
                new X.Borders(new X.Border(new X.LeftBorder(), new X.RightBorder(), new X.TopBorder(), new X.BottomBorder(), new X.DiagonalBorder())) { Count = 1 },
                new X.CellStyleFormats(new X.CellFormat { FontId = 0, FillId = 0, BorderId = 0 }) { Count = 1 },
                formats,
                new X.CellStyles(new X.CellStyle { Name = "Normal", FormatId = 0, BuiltinId = 0 }) { Count = 1 });
        }

        private static X.Cell ToXml(Cell cell, string reference, uint style)
        {
            var xCell = new X.Cell { CellReference = reference, StyleIndex = style };
            object value = cell.Value;
            if (value == null || value == DBNull.Value)
            {
                return xCell;
            }
            if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
            {
                xCell.DataType = X.CellValues.Number;
                xCell.CellValue = new X.CellValue(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                return xCell;
            }
            xCell.DataType = X.CellValues.InlineString;
            xCell.InlineString = new X.InlineString(new X.Text(value.ToString()) { Space = SpaceProcessingModeValues.Preserve });
            return xCell;
        }

        private static string CellReference(int row, int column)
        {
            string letters = "";
            for (int c = column + 1; c > 0; c = (c - 1) / 26)
            {
                letters = (char)('A' + (c - 1) % 26) + letters;
            }
            return letters + (row + 1);
        }
    }
}
