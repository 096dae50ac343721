/*
 * Serializable description of one tool: identity, names and part numbers with their defaults,
 * drawer, dates, user fields, the current issue record, status changes and statuses, tag data, a
 * detection type and Roi coordinates. It can travel through DataContract serialization, which
 * reads the DataMember properties, or through field-based [Serializable] serialization, which
 * skips the two fields marked NonSerialized. GetToolIdentifier reduces a tool to its serial number
 * and id, and LogInfo renders most of the fields for logging.
 */
using System;
using System.Linq;
using System.Text;
using AlriTra.Common;

namespace AtcDataContracts
{
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WcfTool
    {
        /// <summary>
        /// NonSerialized affects field-based serialization only, so status updates are dropped
        /// there but still travel through the StatusUpdates DataMember under DataContract
        /// serialization. The hidden backing fields of the auto-properties carry no such mark, so
        /// every other member still goes through field-based serialization.
        /// </summary>
        [NonSerialized]
        private WcfToolStatusChange[] _StatusUpdates;
        
        /// <summary>
        /// Roi is excluded from field-based serialization in the same way, and still travels
        /// through its DataMember property.
        /// </summary>
        [NonSerialized]
        private WcfRoiCoordinates _Roi;

        [System.Runtime.Serialization.DataMember]
        public int ToolId { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string SerialNumber { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ToolName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string PartNumber { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string DefaultToolName { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string DefaultPartNumber { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Drawer { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool VerificationRequired { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? CalibrationDate { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? InspectionDate { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string UserDefinedField01 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string UserDefinedField02 { get; set; }

        [System.Runtime.Serialization.DataMember]
        public WcfIssuedTool IssuedTool { get; set; }
        
        /// <summary>
        /// Reads and writes _StatusUpdates directly, so the NonSerialized mark on that field
        /// decides what happens under field-based serialization.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public WcfToolStatusChange[] StatusUpdates
        {
            get { return this._StatusUpdates; }
            set { this._StatusUpdates = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public WcfToolStatus[] Statuses { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Tag { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int? ColorTag { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DetectionTypeFlags DetectionType { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool Deactivated { get; set; }
        
        [System.Runtime.Serialization.DataMember]
        public WcfRoiCoordinates Roi
        {
            get { return this._Roi; }
            set { this._Roi = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public DateTime? ImageUpdated { get; set; }

        /// <summary>
        /// Builds a new ToolIdentifier on each call, copying the current serial number and id, so
        /// later edits to the tool do not change an identifier that was already returned.
        /// </summary>
        public ToolIdentifier GetToolIdentifier()
        {
            return new ToolIdentifier()
            {
                SerialNumber = SerialNumber,
                ToolId = ToolId
            };
        }

        /// <summary>
        /// Fields are printed in alphabetical order up to VerificationRequired, followed by Type
        /// (from DetectionType), Tag and then the optional parts. Statuses and Roi are not logged.
        /// </summary>
        public string LogInfo()
        {
            StringBuilder logInfo = new StringBuilder();
            logInfo.Append(string.Format("CalibrationDate = {0}; ", CalibrationDate));
            logInfo.Append(string.Format("Deactivated = {0}; ", Deactivated));
            logInfo.Append(string.Format("DefaultPartNumber = {0}; ", DefaultPartNumber));
            logInfo.Append(string.Format("DefaultToolName = {0}; ", DefaultToolName));
            logInfo.Append(string.Format("Drawer = {0}; ", Drawer));
            logInfo.Append(string.Format("ImageUpdated = {0}; ", ImageUpdated));
            logInfo.Append(string.Format("InspectionDate = {0}; ", InspectionDate));
            // The (string)null cast gives both branches of the conditional the same type.
            // string.Format writes nothing for null, so a tool with no issue record logs
            // "IssuedTool = ; ".
            logInfo.Append(string.Format("IssuedTool = {0}; ", IssuedTool == null ? (string)null : IssuedTool.LogInfo()));
            logInfo.Append(string.Format("PartNumber = {0}; ", PartNumber));
            logInfo.Append(string.Format("SerialNumber = {0}; ", SerialNumber));
            logInfo.Append(string.Format("ToolId = {0}; ", ToolId));
            logInfo.Append(string.Format("ToolName = {0}; ", ToolName));
            logInfo.Append(string.Format("UserDefinedField01 = {0}; ", UserDefinedField01));
            logInfo.Append(string.Format("UserDefinedField02 = {0}; ", UserDefinedField02));
            logInfo.Append(string.Format("VerificationRequired = {0}; ", VerificationRequired));
            logInfo.Append(string.Format("Type = {0}; ", DetectionType));
            logInfo.Append(string.Format("Tag = {0}; ", Tag));
            if(ColorTag.HasValue)
            {
                // Written in uppercase hexadecimal and only when a value is present: 16711680
                // becomes FF0000, and a negative value shows its 32-bit two's-complement digits,
                // so -1 becomes FFFFFFFF.
                logInfo.Append(string.Format("ColorTag = {0:X}; ", ColorTag.Value));
            }
            // Each status change gets its own StatusUpdates entry, so three changes repeat the
            // label three times. A null or empty array logs nothing, and a null element in the
            // array throws NullReferenceException.
            if (StatusUpdates != null)
            {
                foreach (WcfToolStatusChange status in this.StatusUpdates)
                {
                    logInfo.Append(string.Format("StatusUpdates = ({0}); ", status.LogInfo()));
                }
            }
            return logInfo.ToString();
        }
    }
}
