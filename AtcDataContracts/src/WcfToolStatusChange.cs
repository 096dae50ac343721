using System;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// One status set on a tool: the status type id, who set it and since when.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfToolStatus
    {
        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public int? EmployeeId { get; set; }
        [DataMember]
        public DateTime DateEffective { get; set; }

        public WcfToolStatus(int status, int? employeeId, DateTime dateEffective)
        {
            Status = status;
            EmployeeId = employeeId;
            DateEffective = dateEffective;
        }
    }

    /// <summary>
    /// A status set (Effect true) or cleared (Effect false) on one tool of one device.
    /// SuppressNotification stops the service from sending notifications for the change.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfToolStatusChange
    {
        [DataMember]
        public WcfToolStatus Status { get; set; }
        [DataMember]
        public int ToolId { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public bool Effect { get; set; }
        [DataMember]
        public bool SuppressNotification { get; set; }

        public WcfToolStatusChange(WcfToolStatus status, int toolId, string serialNumber, bool effect, bool suppressNotification)
        {
            Status = status;
            ToolId = toolId;
            SerialNumber = serialNumber;
            Effect = effect;
            SuppressNotification = suppressNotification;
        }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("SerialNumber = {0}; ", SerialNumber));
            builder.Append(String.Format("ToolId = {0}; ", ToolId));
            builder.Append(String.Format("Effect = {0}; ", Effect));
            builder.Append(String.Format("SuppressNotification = {0}; ", SuppressNotification));
            if (Status != null)
            {
                builder.Append(String.Format("Status = {0}; ", Status.Status));
                builder.Append(String.Format("StatusEmployeeId = {0}; ", Status.EmployeeId));
                builder.Append(String.Format("DateEffective = {0}; ", Status.DateEffective));
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Answer to a device's inventory update for one tool: OriginalId moves to RemapId (-1 when the
    /// item has no slot), or the tool keeps its id and a tag / colour tag conflict is flagged.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfRemap
    {
        [DataMember]
        public int OriginalId { get; set; }
        [DataMember]
        public int RemapId { get; set; }
        [DataMember]
        public bool TagConflict { get; set; }
        [DataMember]
        public bool ColorTagConflict { get; set; }

        public WcfRemap(int originalId, int remapId, bool tagConflict, bool colorTagConflict)
        {
            OriginalId = originalId;
            RemapId = remapId;
            TagConflict = tagConflict;
            ColorTagConflict = colorTagConflict;
        }
    }
}
