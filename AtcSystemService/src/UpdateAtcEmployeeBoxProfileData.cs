using System.Runtime.Serialization;

namespace AtcSystemService
{
    /// <summary>
    /// One box access change for the web service's UpdateEmployeeBoxProfile: the id form of
    /// UpdateAtcEmployeeBoxProfileCommonData.
    /// </summary>
    [DataContract]
    public class UpdateAtcEmployeeBoxProfileData : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public int EmployeeId { get; set; }

        [DataMember]
        public int BoxProfile { get; set; }

        /// <summary>
        /// True adds (or replaces) the employee's access to the box, false removes it.
        /// </summary>
        [DataMember]
        public bool AddDelete { get; set; }
    }
}
