/*
 * Carries the employee ids, serial number and optional tool id for one tool transfer, and formats
 * them as a single log line.
 */
using System.Text;

namespace DranoRio
{
    public class ToolTransferData
    {
        public int CurrentEmployeeId;
        public int SourceEmployeeId;
        public int DestinationEmployeeId;
        public string SerialNumber;
        public int? ToolId;

        public string LogInfo()
        {
            StringBuilder str = new StringBuilder();
            str.Append(string.Format("CurrentEmployeeId = {0}; ", CurrentEmployeeId));
            str.Append(string.Format("SourceEmployeeId = {0}; ", SourceEmployeeId));
            str.Append(string.Format("DestinationEmployeeId = {0}; ", DestinationEmployeeId));
            str.Append(string.Format("SerialNumber = {0}; ", SerialNumber));
            // A null ToolId formats as an empty value, giving "ToolId = ; ".
            str.Append(string.Format("ToolId = {0}; ", ToolId));

            return str.ToString();
        }
    }
}
