/*
 * Turns the rows of an Excel worksheet into RFID tool records for an inventory import, using the
 * ExcelTools base for cell access. The header row is found first by matching ten column names, two
 * of which come from the mediator's user-defined field labels. Each row below it becomes a WcfTool
 * issued to the current employee at the current UTC time. Every row is validated, and the first
 * bad row throws an ArgumentException naming that row, so no partial list is returned.
 */
using System;
using System.Collections.Generic;
using AtcDataContracts;
using Common;
using AlriTra.Common;
using Excel = Microsoft.Office.Interop.Excel;
using GUIStrings = Common.Resources.GUIStrings;

namespace ATC_Admin.BusinessClasses
{
    public class RFIDInventoryImportFromExcel : ExcelTools
    {
        public RFIDInventoryImportFromExcel(string filename)
            : base(filename, false)
        {
        }

        /// <summary>
        /// Requires mediator.EmployeeCurrent.EmployeeCurrent to be set, because its Id is stamped
        /// on every tool. Only part number and serial number are marked Required.
        /// </summary>
        public List<WcfTool> Import(AdminMediator mediator)
        {
            Excel.Range usedRange = mWorkSheet.UsedRange;

            ColumnHeader partNumber = new ColumnHeader { Name = GUIStrings.PartNumber, Required = true };
            ColumnHeader toolName = new ColumnHeader { Name = GUIStrings.ToolName, Required = false };
            ColumnHeader serialNumber = new ColumnHeader { Name = GUIStrings.SerialNumber, Required = true };
            ColumnHeader rfidTag = new ColumnHeader { Name = GUIStrings.RfidTag, Required = false };
            ColumnHeader verifRequired = new ColumnHeader { Name = GUIStrings.VerificationRequired, Required = false };
            ColumnHeader calibrationDate = new ColumnHeader { Name = GUIStrings.CalibrationDate, Required = false };
            ColumnHeader inpectionDate = new ColumnHeader { Name = GUIStrings.InspectionDate, Required = false };
            ColumnHeader udf01 = new ColumnHeader
            {
                Name = mediator.UserDefinedFields.Tool01,
                Required = false
            };
            ColumnHeader udf02 = new ColumnHeader
            {
                Name = mediator.UserDefinedFields.Tool02,
                Required = false
            };
            ColumnHeader quantity = new ColumnHeader 
            { 
                Name = GUIStrings.QuantityHeader, 
                Required = false 
            };
            // Below, the Number of each header object is read as the column index of that field
            // within the used range.
            List<ColumnHeader> columnHeaders = new List<ColumnHeader>()
            {
                partNumber,
                toolName,
                serialNumber,
                rfidTag,
                verifRequired,
                calibrationDate,
                inpectionDate,
                udf01, 
                udf02,
                quantity
            };

            // A null result means no row matched the headers, and the import stops before any data
            // row is read.
            int? headerRow = FindHeaderRow(usedRange, columnHeaders);
            if (!headerRow.HasValue)
            {
                Log.Write("Could not find header row");
                throw new ArgumentException(GUIStrings.ColumnHeaderMissingRequired);
            }
            var result = new List<WcfTool>();
            // Row indexes are relative to the used range, and messages report row + 1. For
            // example, loop row 5 is reported as row 6.
            for (int row = headerRow.Value + 1; row <= usedRange.Rows.Count; row++)
            {
                // ToolId -1 marks a tool not yet stored. DefaultPartNumber starts as a copy of the
                // part number.
                WcfTool tool = new WcfTool
                {
                    ToolId = -1,
                    PartNumber = CellGetAndTrimText(usedRange, row, partNumber.Number),
                    DefaultPartNumber = CellGetAndTrimText(usedRange, row, partNumber.Number),
                    SerialNumber = CellGetAndTrimText(usedRange, row, serialNumber.Number),
                    DetectionType = DetectionTypeFlags.Rfid,
                    IssuedTool = new WcfIssuedTool
                    {
                        EmployeeId = mediator.EmployeeCurrent.EmployeeCurrent.Id,
                        DateIssued = DateTime.UtcNow
                    }
                };
                // An empty or whitespace part number aborts the whole import, not just this row.
                if (string.IsNullOrWhiteSpace(tool.PartNumber))
                {
                    throw new ArgumentException(
                        string.Format("{0} ({1}: {2})", 
                        GUIStrings.InventoryInvalidPartNumberDetected, 
                        GUIStrings.Row, 
                        row + 1));
                }
                if (string.IsNullOrWhiteSpace(tool.SerialNumber))
                {
                    // The message gives row + 1 and the column index + 1.
                    throw new ArgumentException(
                        string.Format(
                            "{0}: {1}/{2}", 
                            GUIStrings.SerialNumberInvalidDetected, 
                            row + 1, 
                            serialNumber.Number + 1));
                }
                // The part number is passed as an extra argument here, and the default tool name
                // copies whatever name results.
                tool.ToolName = CellGetAndTrimText(usedRange, row, toolName.Number, tool.PartNumber);
                tool.DefaultToolName = tool.ToolName;
                tool.Tag = CellGetAndTrimText(usedRange, row, rfidTag.Number);
                tool.UserDefinedField01 = CellGetAndTrimText(usedRange, row, udf01.Number);
                tool.UserDefinedField02 = CellGetAndTrimText(usedRange, row, udf02.Number);
                tool.VerificationRequired = CellGetBool(usedRange, row, verifRequired.Number);
                // Date parse failures are logged with the full exception, then rethrown as an
                // ArgumentException that carries only the row.
                try
                {
                    tool.CalibrationDate = CellGetDateTime(usedRange, row, calibrationDate.Number);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Calibration date fail: Row={0}, {1}", row + 1, e);
                    throw new ArgumentException(string.Format("{0}: {1}={2}", GUIStrings.CalibrationDateFormatInvalid, GUIStrings.Row, row + 1));
                }
                try
                {
                    tool.InspectionDate = CellGetDateTime(usedRange, row, inpectionDate.Number);
                }
                catch (Exception e)
                {
                    Log.Write(Log.Type.Error, "Inspection date fail: Row={0}, {1}", row + 1, e);
                    throw new ArgumentException(string.Format("{0}: {1}={2}", GUIStrings.InspectionDateFormatInvalid, GUIStrings.Row, row + 1));
                }
                // Length limits are 255 for the part number, both user-defined fields and the tool
                // name, and 64 for the tag. The part number needs no null check because it was
                // already required to be non-empty.
                if (tool.PartNumber.Length > 255)
                {
                    throw new ArgumentException(string.Format("{0} ({1}: {2})", GUIStrings.InventoryPartNumberExceedsMaxLength, GUIStrings.Row, row + 1));
                }
          
                if (tool.UserDefinedField01 != null && tool.UserDefinedField01.Length > 255)
                {
                    throw new ArgumentException(string.Format("{0} ({1}: {2}/{3})", GUIStrings.InventoryUserDefinedFieldExceedsMaxLength, GUIStrings.Row, row + 1, mediator.UserDefinedFields.Tool01));
                }
                if (tool.UserDefinedField02 != null && tool.UserDefinedField02.Length > 255)
                {
                    throw new ArgumentException(string.Format("{0} ({1}: {2}/{3})", GUIStrings.InventoryUserDefinedFieldExceedsMaxLength, GUIStrings.Row, row + 1, mediator.UserDefinedFields.Tool02));
                }
                if (tool.Tag != null && tool.Tag.Length > 64)
                {
                    throw new ArgumentException(string.Format("{0} ({1}: {2})", GUIStrings.InventoryRfidTagExceedMaxLength, GUIStrings.Row, row + 1));
                }
                if (tool.ToolName != null && tool.ToolName.Length > 255)
                {
                    throw new ArgumentException(string.Format("{0} ({1}: {2})", GUIStrings.InventoryToolNameExceedMaxLength, GUIStrings.Row, row + 1));
                }
                int qty = 1;
                try
                {
                    // An empty quantity cell gives null, which becomes 1. A value that cannot be
                    // parsed throws and is reported with its row and column.
                    qty = CellGetInt(usedRange, row, quantity.Number) ?? 1;
                }
                catch(Exception e)
                {
                    Log.Write(Log.Type.Error, "Quantity parse fail: Row = {0}: {1}", row + 1, e);
                    throw new ArgumentException(string.Format(
                        "{0}: {1}/{2}",
                        GUIStrings.QuantityParseError,
                        row + 1,
                        quantity.Number + 1));
                }
                // Zero or negative quantities are rejected.
                if (qty <= 0)
                {
                    throw new ArgumentException(string.Format("{0}: {1}={2}", GUIStrings.QuantityMustBeGreaterThanZero, GUIStrings.Row, row + 1));
                }
                // A tagged row must have quantity 1. For example, quantity 3 with a tag throws,
                // while quantity 3 without a tag yields three entries.
                if (qty > 1 && !string.IsNullOrWhiteSpace(tool.Tag))
                {
                    throw new ArgumentException(string.Format(
                        "{0}: {1}={2}",
                        GUIStrings.InventoryRfidTagMultipleQuantitiesNotAllowed,
                        GUIStrings.Row,
                        row + 1));
                }
                //Add to list the tool X number of times based on quantity specified in Excel file
                for (int i = 0; i < qty; i++)
                {
                    // The same tool is added qty times, so the copies carry identical field
                    // values.
                    result.Add(tool);
                }
            }
            return result;
        }

    }
}
