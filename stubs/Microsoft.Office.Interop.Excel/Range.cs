// Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): no Excel runs here. Only what
// the admin's Excel import (001 ExcelTools / RFIDInventoryImportFromExcel) uses: a worksheet's used range,
// its row and column counts and its cells' values, 1-based as in Excel. The cell values are filled by the
// caller (001's ExcelTools reads the workbook with DocumentFormat.OpenXml).
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// A rectangle of cells; Cells[row, column] is one cell (its Value2 is the cell's value or null).
    /// </summary>
    public class Range
    {
        private readonly object[,] mValues;
        private readonly int mRow;
        private readonly int mColumn;
        private readonly int mRowCount;
        private readonly int mColumnCount;

        /// <summary>
        /// A used range over values[row - 1, column - 1].
        /// </summary>
        public Range(object[,] values)
            : this(values, 1, 1, values.GetLength(0), values.GetLength(1))
        {
        }

        private Range(object[,] values, int row, int column, int rowCount, int columnCount)
        {
            mValues = values;
            mRow = row;
            mColumn = column;
            mRowCount = rowCount;
            mColumnCount = columnCount;
        }

        public Range Rows
        {
            get { return this; }
        }

        public Range Columns
        {
            get { return this; }
        }

        /// <summary>
        /// The number of rows of Rows, of columns of Columns (both read the rectangle).
        /// </summary>
        public int Count
        {
            get { return mRowCount; }
        }

        public int ColumnCount
        {
            get { return mColumnCount; }
        }

        public CellsAccessor Cells
        {
            get { return new CellsAccessor(this); }
        }

        /// <summary>
        /// The value of the range's first cell; null outside the used cells.
        /// </summary>
        public object Value2
        {
            get
            {
                int r = mRow - 1, c = mColumn - 1;
                if (r < 0 || c < 0 || r >= mValues.GetLength(0) || c >= mValues.GetLength(1))
                {
                    return null;
                }
                return mValues[r, c];
            }
        }

        public object Text
        {
            get { return Value2 == null ? string.Empty : System.Convert.ToString(Value2, System.Globalization.CultureInfo.CurrentCulture); }
        }

        public class CellsAccessor
        {
            private readonly Range mOwner;

            internal CellsAccessor(Range owner)
            {
                mOwner = owner;
            }

            public Range this[int row, int column]
            {
                get { return new Range(mOwner.mValues, mOwner.mRow + row - 1, mOwner.mColumn + column - 1, 1, 1); }
            }
        }
    }

    /// <summary>
    /// One sheet of a workbook.
    /// </summary>
    public class Worksheet
    {
        public Worksheet(string name, Range usedRange)
        {
            Name = name;
            UsedRange = usedRange;
        }

        public string Name { get; private set; }

        public Range UsedRange { get; private set; }
    }
}
