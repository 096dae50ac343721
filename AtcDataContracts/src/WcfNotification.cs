/*
 * Records which notification events go out by email and which by text message, along with the
 * optional employee, employee group, device serial number or device group they apply to. LogInfo
 * renders this data for logging.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using AlriTra.Common;

namespace AtcDataContracts
{
    [Serializable]
    [DataContract]
    public class WcfNotification
    {
        [DataMember]
        public NotificationEvents[] EmailEvents { get; set; }
        [DataMember]
        public NotificationEvents[] TextEvents { get; set; }
        [DataMember]
        public int? AssociatedEmployeeId { get; set; }       
        [DataMember]
        public int? AssociatedEmployeeGroupId { get; set; }
        [DataMember]
        public string AssociatedDeviceSerialNumber { get; set; }
        [DataMember]
        public int? AssociatedDeviceGroupId { get; set; }                

        /// <summary>
        /// Stores each argument directly and keeps the two arrays by reference.
        /// </summary>
        public WcfNotification(NotificationEvents[] emailEventIds, NotificationEvents[] textEventIds, 
            int? associatedEmployeeId, int? associatedEmployeeGroupId, string associatedDeviceSerialNumber, 
            int? associatedDeviceGroupId)
        {
            EmailEvents = emailEventIds;
            TextEvents = textEventIds;
            AssociatedEmployeeId = associatedEmployeeId;
            AssociatedEmployeeGroupId = associatedEmployeeGroupId;
            AssociatedDeviceSerialNumber = associatedDeviceSerialNumber;
            AssociatedDeviceGroupId = associatedDeviceGroupId;
        }

        public string LogInfo()
        {
            var builder = new StringBuilder();

            // A null event array is treated as empty and prints "EmailEventIds = ; ". Otherwise
            // each entry's ToString text is followed by ", ", which leaves a trailing separator
            // before "; ". Passing the StringBuilder itself to String.Format renders its contents
            // through ToString, which matches the explicit call used for the text events below.
            var emailEvents = new StringBuilder();
            (EmailEvents ?? new NotificationEvents[0]).ToList().ForEach(e => emailEvents.Append(String.Format("{0}, ", e.ToString())));
            builder.Append(String.Format("EmailEventIds = {0}; ", emailEvents));

            var textEvents = new StringBuilder();
            (TextEvents ?? new NotificationEvents[0]).ToList().ForEach(e => textEvents.Append(String.Format("{0}, ", e.ToString())));
            builder.Append(String.Format("TextEventIds = {0}; ", textEvents.ToString()));

            builder.Append(String.Format("AssociatedEmployeeId = {0}; ", AssociatedEmployeeId));
            builder.Append(String.Format("AssociatedEmployeeGroupId = {0}; ", AssociatedEmployeeGroupId));
            builder.Append(String.Format("AssociatedDeviceSerialNumber = {0}; ", AssociatedDeviceSerialNumber));
            builder.Append(String.Format("AssociatedDeviceGroupId = {0}; ", AssociatedDeviceGroupId));

            return builder.ToString();
        }
    }
}
