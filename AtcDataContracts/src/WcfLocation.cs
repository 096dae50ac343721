/*
 * Defines the location data exchanged with clients. Three small pair types link a location to a
 * serial number, a location to a group id, or a parent id to a child id. Two tree-shaped types,
 * WcfDeviceLocation and WcfLocation, each nest child locations of their own type in a Locations
 * array to form a hierarchy. WcfLocation also carries device and group lists, a responsible
 * employee id and an optional zone, and its LogInfo prints only the scalar members.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// Like the other pair types, this one has only a constructor that takes arguments. The
    /// data-contract serializer creates instances without running constructors, so a deserialized
    /// object gets its values from the data alone.
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfLocationDeviceAssociation
    {
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }

        public WcfLocationDeviceAssociation(int locationId, string serialNumber)
        {
            LocationId = locationId;
            SerialNumber = serialNumber;
        }
    }

    [Serializable]
    [DataContract]
    public class WcfLocationGroupAssociation
    {
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public int GroupId { get; set; }

        public WcfLocationGroupAssociation(int locationId, int groupId)
        {
            LocationId = locationId;
            GroupId = groupId;
        }
    }

    [Serializable]
    [DataContract]
    public class WcfLocationLocationAssociation
    {
        [DataMember]
        public int ParentId { get; set; }
        [DataMember]
        public int ChildId { get; set; }

        public WcfLocationLocationAssociation(int parentId, int childId)
        {
            ParentId = parentId;
            ChildId = childId;
        }
    }

    /// <summary>
    /// Unlike the other types here it lacks [Serializable], so only data-contract serialization
    /// applies to it.
    /// </summary>
    [DataContract]
    public class WcfDeviceLocation
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int Type { get; set; }
        [DataMember]
        public String Description { get; set; }
        [DataMember]
        public WcfDeviceLocation[] Locations { get; set; }
    }

    [Serializable]
    [DataContract]
    public class WcfLocation
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int Type { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public bool Deactivated { get; set; }
        [DataMember]
        public bool WorkOrderEntryEnabled { get; set; }

        /// <summary>
        /// [NonSerialized] keeps the child array out of formatter serialization; the data-contract
        /// serializer still carries it through Locations.
        /// </summary>
        [NonSerialized]
        private WcfLocation[] _Locations;
        [DataMember]
        public WcfLocation[] Locations
        {
            get { return _Locations; }
            set { _Locations = value; }
        }

        [DataMember]
        public string[] Devices { get; set; }
        [DataMember]
        public int[] Groups { get; set; }        
        [DataMember]
        public int ResponsibleEmployeeId { get; set; }
        [DataMember]
        public int? ZoneId { get; set; }

        /// <summary>
        /// Stores the arrays as passed without copying them, so later changes to a caller's array
        /// are visible through this object.
        /// </summary>
        public WcfLocation(int id, int type, string name, bool deactivated, bool workOrderEntryEnabled, 
            WcfLocation[] locations, string[] devices, int[] groups, int responsibleEmployeeId, int? zoneId)
        {
            Id = id;
            Type = type;
            Name = name;
            Deactivated = deactivated;
            WorkOrderEntryEnabled = workOrderEntryEnabled;
            Locations = locations;
            Devices = devices;
            Groups = groups;
            ResponsibleEmployeeId = responsibleEmployeeId;
            ZoneId = zoneId;
        }

        /// <summary>
        /// Locations, Devices and Groups are not logged, and a null ZoneId prints as "ZoneId = ; ".
        /// </summary>
        public string LogInfo()
        {
            var builder = new StringBuilder();

            builder.Append(String.Format("Id = {0}; ", Id));
            builder.Append(String.Format("Type = {0}; ", Type));
            builder.Append(String.Format("Name = {0}; ", Name));
            builder.Append(String.Format("Deactivated = {0}; ", Deactivated));
            builder.Append(String.Format("WorkOrderEntryEnabled = {0}; ", WorkOrderEntryEnabled));
            builder.Append(String.Format("ResponsibleEmployeeId = {0}; ", ResponsibleEmployeeId));
            builder.Append(String.Format("ZoneId = {0}; ", ZoneId));

            return builder.ToString();
        }
    }
}
