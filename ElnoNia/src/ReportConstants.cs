namespace Common.Constants
{
    /// <summary>
    /// Limits shared by the reports that build Excel workbooks.
    /// </summary>
    public static class ReportConstants
    {
        /// <summary>
        /// Widest column a report gives a data cell, in SpreadBuilder column width units (twips,
        /// which the reports reach by scaling measured pixels by 14.4): Excel's limit of 255
        /// characters of 7 pixels, 15 twips each.
        /// </summary>
        public const int MAX_EXCEL_COL_WIDTH = 255 * 7 * 15;
    }
}
