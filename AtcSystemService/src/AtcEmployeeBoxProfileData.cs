/*
 * Carries an employee's box profile assignment, keyed by serial number and integer ids, and
 * converts it both ways with WcfEmployeeBoxProfileData: CopyToWcf builds a new object and
 * CopyFromWcf overwrites this instance.
 */
using System.Runtime.Serialization;
using AtcDataContracts;

namespace AtcSystemService
{
    [DataContract]
    public class AtcEmployeeBoxProfileData : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public int EmployeeId { get; set; }
        [DataMember]
        public int BoxProfile { get; set; }
        [DataMember]
        public int GroupId { get; set; }
        [DataMember]
        public int AdminProfile { get; set; }

        /// <summary>
        /// Each call returns a fresh object, so later changes to it do not reach this instance;
        /// ExtensionData is not carried over.
        /// </summary>
        public WcfEmployeeBoxProfileData CopyToWcf()
        {
            return new WcfEmployeeBoxProfileData()
            {SerialNumber = this.SerialNumber, EmployeeId = this.EmployeeId, BoxProfile = this.BoxProfile, GroupId = this.GroupId, AdminProfile = this.AdminProfile};
        }
        /// <summary>
        /// Copies member by member into the existing instance; a null argument throws
        /// NullReferenceException before any field is changed.
        /// </summary>
        public void CopyFromWcf(WcfEmployeeBoxProfileData data)
        {
            this.SerialNumber = data.SerialNumber;
            this.EmployeeId = data.EmployeeId;
            this.BoxProfile = data.BoxProfile;
            this.GroupId = data.GroupId;
            this.AdminProfile = data.AdminProfile;
        }
    }
}
