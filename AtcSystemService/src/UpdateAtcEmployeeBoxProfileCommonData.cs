/*
 * Carries an update to an employee's box profile, identified by box id, together with an AddDelete
 * flag.
 */
using System.Runtime.Serialization;

namespace AtcSystemService
{
    [DataContract]
    public class UpdateAtcEmployeeBoxProfileCommonData : IExtensibleDataObject
    {
        public ExtensionDataObject ExtensionData { get; set; }

        [DataMember]
        public string BoxId { get; set; }

        /// <summary>
        /// Implicitly provided constructor
        /// </summary>
        public UpdateAtcEmployeeBoxProfileCommonData()
        {
        }

        [DataMember]
        public string EmployeeNumber { get; set; }
        [DataMember]
        public string BoxProfile { get; set; }
        /// <summary>
        /// One boolean covers both operations, so the sender and the receiver must agree on which
        /// value means which.
        /// </summary>
        [DataMember]
        public bool AddDelete { get; set; }

    }
}
