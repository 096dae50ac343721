using System;
using System.Runtime.Serialization;

namespace AtcDataContracts
{
    /// <summary>
    /// One employee's access to one device: the device profile, the group it comes from and the
    /// employee's admin profile. As a query filter, -1 in an id field (and a null serial number)
    /// means "any".
    /// </summary>
    [Serializable]
    [DataContract]
    public class WcfEmployeeBoxProfileData
    {
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public string BoxId { get; set; }
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public string EmployeeNumber { get; set; }
        [DataMember]
        public int BoxProfile { get; set; }
        [DataMember]
        public string BoxProfileName { get; set; }
        [DataMember]
        public int GroupId { get; set; }
        [DataMember]
        public string GroupName { get; set; }
        [DataMember]
        public int AdminProfile { get; set; }
        [DataMember]
        public string AdminProfileName { get; set; }
    }
}
