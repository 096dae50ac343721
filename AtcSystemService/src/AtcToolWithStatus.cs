/*
 * Carries a tool's id, serial number, optional employee, applied date and status id over WCF, with
 * all five set together through the constructor.
 */
using System;
using System.Runtime.Serialization;

namespace AtcSystemService
{
    [DataContract]
    public class AtcToolWithStatus : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// tool properties
        /// </summary>
        [DataMember]
        public int ToolId { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        /// <summary>
        /// Nullable, so a tool can be sent with no employee id.
        /// </summary>
        [DataMember]
        public int? EmployeeId { get; set; }
        [DataMember]
        public DateTime DateApplied { get; set; }
        [DataMember]
        public int StatusId { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public AtcToolWithStatus(int toolId, string serialNumber, int? employeeId, DateTime dateApplied, int statusId)
        {
            // There is no parameterless constructor, which DataContractSerializer does not need,
            // because it creates objects without calling a constructor.
            ToolId = toolId;
            SerialNumber = serialNumber;
            EmployeeId = employeeId;
            DateApplied = dateApplied;
            StatusId = statusId;
        }
    }
}
