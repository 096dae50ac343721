using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using AlriTra.Common;
using Excel = Microsoft.Office.Interop.Excel;

namespace Common
{
    /// <summary>
    /// One column an import looks for in the header row: its title, whether a sheet without it is
    /// rejected, and (once FindHeaderRow found it) its 1-based column number; 0 while not found.
    /// </summary>
    public class ColumnHeader
    {
        public string Name { get; set; }
        public bool Required { get; set; }
        public int Number { get; set; }
    }

    /// <summary>
    /// Excel workbooks for the admin's imports and exports. The workbook is read and written with
    /// DocumentFormat.OpenXml (.xlsx/.xlsm); its first worksheet is handed to the import as an
    /// Excel-style worksheet (1-based rows and columns from A1 to the last used cell).
    /// </summary>
    public class ExcelTools : IDisposable
    {
        protected Excel.Worksheet mWorkSheet;
        protected readonly string mFilename;

        /// <summary>
        /// Opens the first worksheet of filename; readWrite is false for an import, which only reads it.
        /// </summary>
        public ExcelTools(string filename, bool readWrite)
        {
            mFilename = filename;
            using (var document = SpreadsheetDocument.Open(filename, readWrite))
            {
                WorkbookPart workbookPart = document.WorkbookPart;
                Sheet sheet = workbookPart.Workbook.Sheets.Elements<Sheet>().First();
                var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                mWorkSheet = new Excel.Worksheet(sheet.Name, new Excel.Range(ReadCells(workbookPart, worksheetPart)));
            }
        }

        public void Dispose()
        {
            mWorkSheet = null;
        }

        private static object[,] ReadCells(WorkbookPart workbookPart, WorksheetPart worksheetPart)
        {
            var sharedStrings = workbookPart.SharedStringTablePart == null
                ? new List<string>()
                : workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(i => i.InnerText).ToList();

            var cells = new Dictionary<System.Tuple<int, int>, object>();
            int maxRow = 0, maxColumn = 0;
            foreach (var cell in worksheetPart.Worksheet.Descendants<Cell>())
            {
                object value = CellValue(cell, sharedStrings);
                if (value == null || cell.CellReference == null)
                {
                    continue;
                }
                int row, column;
                ParseReference(cell.CellReference.Value, out row, out column);
                cells[System.Tuple.Create(row, column)] = value;
                maxRow = Math.Max(maxRow, row);
                maxColumn = Math.Max(maxColumn, column);
            }

            var values = new object[maxRow, maxColumn];
            foreach (var cell in cells)
            {
                values[cell.Key.Item1 - 1, cell.Key.Item2 - 1] = cell.Value;
            }
            return values;
        }

        /// <summary>
        /// Cell values as Excel's Value2 gives them: text as string, TRUE/FALSE as bool, numbers and
        /// dates as double.
        /// </summary>
        private static object CellValue(Cell cell, List<string> sharedStrings)
        {
            if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
            {
                return cell.InlineString == null ? null : cell.InlineString.InnerText;
            }
            if (cell.CellValue == null)
            {
                return null;
            }
            string text = cell.CellValue.Text;
            if (cell.DataType == null || cell.DataType.Value == CellValues.Number)
            {
                double number;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (object)number : text;
            }
            if (cell.DataType.Value == CellValues.SharedString)
            {
                return sharedStrings[int.Parse(text, CultureInfo.InvariantCulture)];
            }
            if (cell.DataType.Value == CellValues.Boolean)
            {
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
            return text;
        }

        private static void ParseReference(string reference, out int row, out int column)
        {
            column = 0;
            int i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++)
            {
                column = column * 26 + (char.ToUpperInvariant(reference[i]) - 'A' + 1);
            }
            row = int.Parse(reference.Substring(i), CultureInfo.InvariantCulture);
        }

        private static string ColumnName(int column)
        {
            string name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
            {
                name = (char)('A' + (column - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>
        /// The first row holding every required header; each header found in it gets its column
        /// Number (headers not in the row keep 0). Titles match trimmed and without regard to case.
        /// Null when no row holds all the required headers.
        /// </summary>
        protected int? FindHeaderRow(Excel.Range range, List<ColumnHeader> columnHeaders)
        {
            for (int row = 1; row <= range.Rows.Count; row++)
            {
                var titles = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                for (int column = range.Columns.ColumnCount; column >= 1; column--)
                {
                    string title = CellGetAndTrimText(range, row, column);
                    if (title != null)
                    {
                        titles[title] = column;
                    }
                }

                bool allRequired = columnHeaders.Where(h => h.Required).All(h => h.Name != null && titles.ContainsKey(h.Name.Trim()));
                if (!allRequired)
                {
                    continue;
                }

                foreach (var header in columnHeaders)
                {
                    int column;
                    header.Number = !string.IsNullOrWhiteSpace(header.Name) && titles.TryGetValue(header.Name.Trim(), out column) ? column : 0;
                }
                return row;
            }
            return null;
        }

        /// <summary>
        /// The cell's text, trimmed; defaultValue when the column is not in the sheet or the cell is blank.
        /// </summary>
        protected string CellGetAndTrimText(Excel.Range range, int row, int column, string defaultValue = null)
        {
            if (column <= 0)
            {
                return defaultValue;
            }
            object value = range.Cells[row, column].Value2;
            string text = value == null ? null : Convert.ToString(value, CultureInfo.CurrentCulture).Trim();
            return string.IsNullOrEmpty(text) ? defaultValue : text;
        }

        /// <summary>
        /// TRUE/FALSE cells, numbers (non-zero is true) and the texts true/false, yes/no, 1/0; blank is false.
        /// </summary>
        protected bool CellGetBool(Excel.Range range, int row, int column)
        {
            if (column <= 0)
            {
                return false;
            }
            object value = range.Cells[row, column].Value2;
            if (value is bool)
            {
                return (bool)value;
            }
            if (value is double)
            {
                return (double)value != 0d;
            }
            string text = CellGetAndTrimText(range, row, column);
            if (text == null)
            {
                return false;
            }
            bool result;
            if (bool.TryParse(text, out result))
            {
                return result;
            }
            return text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text.Equals("y", StringComparison.OrdinalIgnoreCase) || text == "1";
        }

        /// <summary>
        /// Null for a blank cell; a date cell (an OLE automation date number) or a date text in the
        /// current culture. Any other content throws FormatException.
        /// </summary>
        protected DateTime? CellGetDateTime(Excel.Range range, int row, int column)
        {
            if (column <= 0)
            {
                return null;
            }
            object value = range.Cells[row, column].Value2;
            if (value is double)
            {
                return DateTime.FromOADate((double)value);
            }
            string text = CellGetAndTrimText(range, row, column);
            if (text == null)
            {
                return null;
            }
            return DateTime.Parse(text, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Null for a blank cell; a whole number otherwise. A fraction or a non-number throws FormatException.
        /// </summary>
        protected int? CellGetInt(Excel.Range range, int row, int column)
        {
            if (column <= 0)
            {
                return null;
            }
            object value = range.Cells[row, column].Value2;
            if (value is double)
            {
                double number = (double)value;
                if (number != Math.Floor(number))
                {
                    throw new FormatException(string.Format("Not a whole number: {0}", number));
                }
                return checked((int)number);
            }
            string text = CellGetAndTrimText(range, row, column);
            if (text == null)
            {
                return null;
            }
            return int.Parse(text, NumberStyles.Integer, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Writes a new workbook at fileName: one sheet named after the title, the headers in row 1
        /// and values[row, column] below them as text.
        /// </summary>
        public static void ExportToExcel(string title, List<string> headers, string[,] values, string fileName)
        {
            Log.Write("Exporting {0} rows to {1}", values.GetLength(0), fileName);
            using (var document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new SheetData();
                worksheetPart.Worksheet = new Worksheet(sheetData);

                sheetData.Append(TextRow(1, headers));
                for (int r = 0; r < values.GetLength(0); r++)
                {
                    var rowValues = new List<string>();
                    for (int c = 0; c < values.GetLength(1); c++)
                    {
                        rowValues.Add(values[r, c]);
                    }
                    sheetData.Append(TextRow(r + 2, rowValues));
                }

                // Sheet names are limited to 31 characters and may not hold []:*?/\
                string sheetName = new string((title ?? "Sheet1").Where(ch => "[]:*?/\\".IndexOf(ch) < 0).Take(31).ToArray());
                var sheets = workbookPart.Workbook.AppendChild(new Sheets());
                sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = sheetName });
                workbookPart.Workbook.Save();
            }
        }

        private static DocumentFormat.OpenXml.Spreadsheet.Row TextRow(int rowIndex, IList<string> texts)
        {
            var row = new DocumentFormat.OpenXml.Spreadsheet.Row { RowIndex = (uint)rowIndex };
            for (int c = 0; c < texts.Count; c++)
            {
                if (texts[c] == null)
                {
                    continue;
                }
                row.Append(new Cell
                {
                    CellReference = ColumnName(c + 1) + rowIndex,
                    DataType = CellValues.InlineString,
                    InlineString = new InlineString(new Text(texts[c]))
                });
            }
            return row;
        }
    }
}
