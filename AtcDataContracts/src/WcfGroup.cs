using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// A device group without its relationships. ConfigEnabled tells whether the group's
    /// BoxConfiguration is offered to its member devices.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfGroup
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public bool Deactivated { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public BoxConfigurationData BoxConfiguration { get; set; }
        [DataMember]
        public bool ConfigEnabled { get; set; }
        [DataMember]
        public int? ZoneId { get; set; }

        public WcfGroup(int id, bool deactivated, string name, BoxConfigurationData boxConfiguration, bool configEnabled, int? zoneId)
        {
            Id = id;
            Deactivated = deactivated;
            Name = name;
            BoxConfiguration = boxConfiguration;
            ConfigEnabled = configEnabled;
            ZoneId = zoneId;
        }
    }

    /// <summary>
    /// A group with its relationships. ApplyOptionsToMemberDevices makes every member device
    /// inherit the group's configuration.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfGroupUpdateData
    {
        [DataMember]
        public WcfGroup Group { get; set; }
        [DataMember]
        public WcfEmployeeProfiles[] GroupEmployeeProfiles { get; set; }
        [DataMember]
        public string[] DeviceSerialNumbers { get; set; }
        [DataMember]
        public int[] LocationIds { get; set; }
        [DataMember]
        public int CurrentEmployeeId { get; set; }
        [DataMember]
        public bool ApplyOptionsToMemberDevices { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();
            if (Group != null)
            {
                builder.Append(String.Format("Id = {0}; ", Group.Id));
                builder.Append(String.Format("Name = {0}; ", Group.Name));
                builder.Append(String.Format("Deactivated = {0}; ", Group.Deactivated));
                builder.Append(String.Format("ConfigEnabled = {0}; ", Group.ConfigEnabled));
                builder.Append(String.Format("ZoneId = {0}; ", Group.ZoneId));
                builder.Append(String.Format("BoxConfiguration = {0}; ", Group.BoxConfiguration == null ? null : Group.BoxConfiguration.LogInfo()));
            }
            if (GroupEmployeeProfiles != null)
            {
                builder.Append(String.Format("GroupEmployeeProfiles = {0}; ",
                    String.Join(", ", GroupEmployeeProfiles.Select(p => String.Format("{0}:{1}", p.EmployeeId, p.ProfileId)))));
            }
            if (DeviceSerialNumbers != null)
            {
                builder.Append(String.Format("DeviceSerialNumbers = {0}; ", String.Join(", ", DeviceSerialNumbers)));
            }
            if (LocationIds != null)
            {
                builder.Append(String.Format("LocationIds = {0}; ", String.Join(", ", LocationIds)));
            }
            builder.Append(String.Format("CurrentEmployeeId = {0}; ", CurrentEmployeeId));
            builder.Append(String.Format("ApplyOptionsToMemberDevices = {0}; ", ApplyOptionsToMemberDevices));
            return builder.ToString();
        }
    }

    /// <summary>
    /// Links one device, by serial number, to a group.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfGroupDeviceAssociation
    {
        [DataMember]
        public int GroupId { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }

        public WcfGroupDeviceAssociation(int groupId, string serialNumber)
        {
            GroupId = groupId;
            SerialNumber = serialNumber;
        }
    }

    /// <summary>
    /// The device profile one employee has on a device or in a group; ProfileId -1 means none.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfEmployeeProfiles
    {
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public int ProfileId { get; set; }

        public WcfEmployeeProfiles(int employeeId, int profileId)
        {
            EmployeeId = employeeId;
            ProfileId = profileId;
        }
    }
}
