/*
 * Carries an employee's box assignment as string values in a WCF data contract. CopyFromWcf fills
 * it from a WcfEmployeeBoxProfileData, taking the source's name-suffixed members into
 * shorter-named properties.
 */
using AtcDataContracts;
using System.Runtime.Serialization;

namespace AtcSystemService
{
    [DataContract]
    public class AtcEmployeeBoxProfileCommonData : IExtensibleDataObject
    {
        /// <summary>
        /// Holds any received members that this contract does not declare, so the
        /// DataContractSerializer can write them back out on a round trip.
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string BoxId { get; set; }

        [DataMember]
        public string EmployeeNumber { get; set; }

        [DataMember]
        public string BoxProfile { get; set; }

        [DataMember]
        public string Group { get; set; }

        [DataMember]
        public string AdminProfile { get; set; }

        //-----------------------------------
        // Method copies data from the SOAP data
        //-----------------------------------
        public void CopyFromWcf(WcfEmployeeBoxProfileData data)
        {
            // copy data from SOAP to WCF object
            BoxId = data.BoxId;
            // A null data argument throws NullReferenceException on the first read, before any
            // property changes.
            EmployeeNumber = data.EmployeeNumber;
            BoxProfile = data.BoxProfileName;
            Group = data.GroupName;
            AdminProfile = data.AdminProfileName;
        }
    }
}
