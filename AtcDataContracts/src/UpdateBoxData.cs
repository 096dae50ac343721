/*
 * Bundles a box's configuration, identity, inspection date, status and related employee, location,
 * profile and status lists into one data-contract message. LogInfo summarises only the scalar
 * fields and the two nested objects.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace AtcDataContracts
{
    /// <summary>
    /// Carries only [DataContract] and not [Serializable], unlike the BoxConfigurationData it
    /// contains.
    /// </summary>
    [DataContract]
    public class UpdateBoxData
    {
        [DataMember] 
        public BoxConfigurationData BoxConfiguration { get; set; }        
        [DataMember]
        public string BoxName { get; set; }
        [DataMember]
        public string BoxId { get; set; }
        [DataMember]
        public DateTime? InspectionDate { get; set; }
        [DataMember]
        public bool Deactivated { get; set; }
        [DataMember]
        public WcfUserDefinedTitles UserDefinedTitles { get; set; }
        [DataMember]
        public WcfDeviceEmployee[] Employees { get; set; }
        [DataMember]
        public WcfLocation[] ParentLocations { get; set; }
        [DataMember]
        public WcfProfileData[] CustomProfiles { get; set; }
        [DataMember]
        public WcfStatusType[] CustomStatusTypes { get; set; }
        [DataMember]
        public int ResponsibleEmployeeId { get; set; }

        public string LogInfo()
        {
            var builder = new StringBuilder();

            builder.Append(String.Format("Deactivated = {0}; ", Deactivated));
            builder.Append(String.Format("BoxName = {0}; ", BoxName));
            builder.Append(String.Format("BoxId = {0}; ", BoxId));
            // The inspection date is written only when it has a value. It uses the current
            // culture's short date pattern "d", so its text depends on the machine's culture
            // settings.
            if(InspectionDate != null)
            {
                builder.Append(String.Format("InspectionDate = {0}; ", InspectionDate.Value.ToString("d")));
            }
            // BoxConfiguration must be set before this is called, because its LogInfo is invoked
            // directly. The employee, location, profile and status arrays and
            // ResponsibleEmployeeId are not written.
            builder.Append(String.Format("BoxConfiguration = {0}; ", BoxConfiguration.LogInfo()));            
            builder.Append(String.Format("UserDefinedTitles = {0}; ", UserDefinedTitles.LogInfo()));

            return builder.ToString();
        }
    }
}
