using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using AlriTra.Common;

namespace AtcDataContracts
{
    /// <summary>
    /// One device (cabinet) as the admin and service exchange it, without its relationships.
    /// InheritedGroupId names the group whose configuration the device uses, or null for its own.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfDevice
    {
        [DataMember]
        public BoxConfigurationData BoxConfiguration { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public string BoxName { get; set; }
        [DataMember]
        public string BoxId { get; set; }
        [DataMember]
        public string SoftwareVersion { get; set; }
        [DataMember]
        public int? EmployeeId { get; set; }
        [DataMember]
        public DateTime? InspectionDate { get; set; }
        [DataMember]
        public string Notes { get; set; }
        [DataMember]
        public DeviceHardwareTypes DeviceHardware { get; set; }
        [DataMember]
        public int? InheritedGroupId { get; set; }
        [DataMember]
        public int? ZoneId { get; set; }
        [DataMember]
        public bool Deactivated { get; set; }

        public WcfDevice(BoxConfigurationData boxConfiguration, string serialNumber, string boxName, string boxId,
            string softwareVersion, int? employeeId, DateTime? inspectionDate, string notes, DeviceHardwareTypes deviceHardware,
            int? inheritedGroupId, int? zoneId, bool deactivated)
        {
            BoxConfiguration = boxConfiguration;
            SerialNumber = serialNumber;
            BoxName = boxName;
            BoxId = boxId;
            SoftwareVersion = softwareVersion;
            EmployeeId = employeeId;
            InspectionDate = inspectionDate;
            Notes = notes;
            DeviceHardware = deviceHardware;
            InheritedGroupId = inheritedGroupId;
            ZoneId = zoneId;
            Deactivated = deactivated;
        }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("SerialNumber = {0}; ", SerialNumber));
            builder.Append(String.Format("BoxName = {0}; ", BoxName));
            builder.Append(String.Format("BoxId = {0}; ", BoxId));
            builder.Append(String.Format("SoftwareVersion = {0}; ", SoftwareVersion));
            builder.Append(String.Format("EmployeeId = {0}; ", EmployeeId));
            builder.Append(String.Format("InspectionDate = {0}; ", InspectionDate));
            builder.Append(String.Format("Notes = {0}; ", Notes));
            builder.Append(String.Format("DeviceHardware = {0}; ", DeviceHardware));
            builder.Append(String.Format("InheritedGroupId = {0}; ", InheritedGroupId));
            builder.Append(String.Format("ZoneId = {0}; ", ZoneId));
            builder.Append(String.Format("Deactivated = {0}; ", Deactivated));
            builder.Append(String.Format("BoxConfiguration = {0}; ", BoxConfiguration == null ? null : BoxConfiguration.LogInfo()));
            return builder.ToString();
        }
    }

    /// <summary>
    /// A device with its relationships: the employees' device profiles, its groups and its parent
    /// locations. ForceInventoryUpdate asks receivers to reload the device's inventory.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfDeviceUpdateData
    {
        [DataMember]
        public WcfDevice Device { get; set; }
        [DataMember]
        public WcfEmployeeProfiles[] BoxEmployeeProfiles { get; set; }
        [DataMember]
        public int[] GroupIds { get; set; }
        [DataMember]
        public int[] LocationIds { get; set; }
        [DataMember]
        public bool ForceInventoryUpdate { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            builder.Append(String.Format("Device = {0}; ", Device == null ? null : Device.LogInfo()));
            if (BoxEmployeeProfiles != null)
            {
                builder.Append(String.Format("BoxEmployeeProfiles = {0}; ",
                    String.Join(", ", BoxEmployeeProfiles.Select(p => String.Format("{0}:{1}", p.EmployeeId, p.ProfileId)))));
            }
            if (GroupIds != null)
            {
                builder.Append(String.Format("GroupIds = {0}; ", String.Join(", ", GroupIds)));
            }
            if (LocationIds != null)
            {
                builder.Append(String.Format("LocationIds = {0}; ", String.Join(", ", LocationIds)));
            }
            builder.Append(String.Format("ForceInventoryUpdate = {0}; ", ForceInventoryUpdate));
            return builder.ToString();
        }
    }

    /// <summary>
    /// What the service tells a device that joins or connects: whether it is accepted, the
    /// service's version, the streaming port and when the system files last changed.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DeviceConnectionInfo
    {
        [DataMember]
        public bool Connected { get; set; }
        [DataMember]
        public string SoftwareVersion { get; set; }
        [DataMember]
        public int StreamingPort { get; set; }
        [DataMember]
        public DateTime FilesUpdatedTime { get; set; }
    }

    /// <summary>
    /// Answer to a legacy device heartbeat: the service clock, its version, and whether the device
    /// should set its clock from ServiceTime.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfHeartBeatData
    {
        [DataMember]
        public DateTime ServiceTime { get; set; }
        [DataMember]
        public string SoftwareVersion { get; set; }
        [DataMember]
        public bool SynchronizeTime { get; set; }
    }
}
